using Cynerix.MultilabGlobal.Service.General.Hardware;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper
{
    /// <summary>A hardware test result line: the component and whether it needs the user's attention.</summary>
    public class HardwareComponentWrapper
    {
        public HardwareComponent Component { get; set; }

        /// <summary>A component in use that is not installed correctly or not (fully) operational.</summary>
        public bool RequiresAttention
        {
            get
            {
                return Component != null && Component.IsInUse &&
                       (Component.InstallState != InstallState.Installed || Component.OperationalState != OperationalState.Operational);
            }
        }
    }
}
