/*
 * Serializable choices for whether a hardware component is enabled, and whether it is optional or
 * standard.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    using System;

    [Serializable]
    public enum HardwareComponentEnabled
    {
        Disabled = 0,
        Enabled = 1
    }

    [Serializable]
    public enum HardwareComponentType
    {
        Optional = 0,
        Standard = 1
    }
}
