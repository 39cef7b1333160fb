using System;

namespace Cynerix.MultilabGlobal.Service.General.Hardware
{
    /// <summary>
    /// Marks a HardwareComponent class as the checker of one component type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class HardwareComponentDirectiveAttribute : Attribute
    {
        public HardwareComponentType Type { get; set; }
    }
}
