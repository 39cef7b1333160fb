/*
 * External event kinds from 0 to 6: bath level, DDL slag and steel, and four bath level EMF
 * variants.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum ExternalEventType
    {
        BathLevel = 0,
        DDL_Slag = 1,
        DDL_Steel = 2,
        BathLevelEmfRealTime = 3,
        BathLevelEmfPostCalc = 4,
        BathLevelEmfWirelessTranslatedTimestamp = 5,
        BathLevelEmf_EmfOnly = 6
    }
}
