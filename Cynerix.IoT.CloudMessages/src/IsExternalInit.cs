namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// net48 lacks this marker type; the compiler needs it for the records' init accessors.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
