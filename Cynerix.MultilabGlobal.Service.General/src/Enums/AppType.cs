/*
 * Application types with explicit ids; no member has value 0 or 2.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum AppType
    {
        TempCelox = 1,
        Slac = 3,
        DDL = 4,
        TapTip = 5,
        Carbon = 6
    }
}
