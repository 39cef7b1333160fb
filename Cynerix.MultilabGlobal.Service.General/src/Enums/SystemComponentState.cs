/*
 * Serializable states for system components, from NotFound 0 to Indeterminable 5, plus a component
 * type split into EtherCAT and other.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    using System;

    [Serializable]
    public enum SystemComponentState
    {
        NotFound = 0,
        NotActive = 1,
        FaultyState = 2,
        Operational = 3,
        Undefined = 4,
        Indeterminable = 5
    }

    public enum SystemComponentType
    {
        Ethercat = 0,
        Other = 1
    }
}
