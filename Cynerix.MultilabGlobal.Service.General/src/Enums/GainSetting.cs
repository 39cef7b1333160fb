/*
 * Gain setting indices 0 to 5, numbered implicitly after GAINSETTING_0.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum GainSetting
    {
        GAINSETTING_0 = 0,
        GAINSETTING_1,
        GAINSETTING_2,
        GAINSETTING_3, 
        GAINSETTING_4,
        GAINSETTING_5
    }
}
