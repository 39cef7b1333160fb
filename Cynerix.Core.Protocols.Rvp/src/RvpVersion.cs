namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// Version1 is first, so an unset version reads as Version1.
    /// </summary>
    public enum RvpVersion
    {
        Version1,
        Version2,
    }
}
