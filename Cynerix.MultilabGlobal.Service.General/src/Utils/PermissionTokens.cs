namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  /// <summary>
  /// The privilege name must be enabled on the process token before changing the time zone, or the
  /// Win32 call fails with an access error.
  /// </summary>
  public static class PermissionTokens
  {
    /// <summary>
    /// Token for change time operation
    /// </summary>
    public const string SE_TIME_ZONE_NAMETEXT = "SeTimeZonePrivilege";
  }
}
