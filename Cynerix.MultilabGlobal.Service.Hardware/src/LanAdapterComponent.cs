using Cynerix.MultilabGlobal.Service.General.Hardware;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {  
	///<summary>
	/// Gets information about the physical lan apadapter
	///</summary>
	[HardwareComponentDirective(Type = HardwareComponentType.LanAdapter)]
	public class LanAdapterComponent : AdapterComponentBase {
		/// <summary>
		/// Must match the Windows name of the LAN interface exactly, including case.
		/// </summary>
		protected override string LanAdapterName { get { return "LAN"; } }
	}
}
