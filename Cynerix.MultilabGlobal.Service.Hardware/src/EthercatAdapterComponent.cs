using Cynerix.MultilabGlobal.Service.General.Hardware;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {
	/// <summary>
	/// Gets information about the physical ethercat apadapter
	/// </summary>
	[HardwareComponentDirective(Type = HardwareComponentType.EthercatAdapter)]
	public class EthercatAdapterComponent : AdapterComponentBase {
		/// <summary>
		/// Must match the Windows name of the EtherCAT interface exactly, including case.
		/// </summary>
		protected override string LanAdapterName { get { return "EtherCAT"; } }
	}
}
