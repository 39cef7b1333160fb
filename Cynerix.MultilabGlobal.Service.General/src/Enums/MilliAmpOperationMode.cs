/*
 * Milliamp ranges: four to twenty is 0, zero to twenty 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MilliAmpOperationMode
    {
        FourToTwenty = 0,
        ZeroToTwenty
    }
}
