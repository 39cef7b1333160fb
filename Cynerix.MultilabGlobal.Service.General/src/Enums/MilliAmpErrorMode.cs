/*
 * Milliamp error modes: zero threshold 0, min 1, max 2.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MilliAmpErrorMode
    {
        ZeroThreshold = 0,
        MinThreshold,
        MaxThreshold
    }
}
