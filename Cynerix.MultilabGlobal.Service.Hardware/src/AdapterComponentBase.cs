/*
 * Reports the state of one network interface, found by exact name in the Netsh interface list,
 * with subclasses supplying the name. A component counts as installed when the interface exists
 * and as in use when it is administratively enabled and connected. The operational check also
 * needs the interface enabled, and then reads the TwinCAT net driver flag from the TwinCAT
 * System.xml file. Every read of Adapter runs a new Netsh query, so each method copies it once
 * into a local.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponent = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {
	
	/// <summary>
	/// Adds standard behaviour in the context of lan / ethercat adapters
	/// </summary>
	public abstract class AdapterComponentBase : HardwareComponent {
		protected const string PATH_SYSTEM_PROPERTIES 	= "C:\\TwinCAT\\System.xml";
		private const string TAG_TWINCAT_NET_DRIVER = "TwincatNetDriverInstalled";
		
		protected abstract string LanAdapterName { get; }

		/// <summary>
		/// Returns the first interface whose name equals LanAdapterName with a case-sensitive
		/// ordinal comparison, or null when none matches.
		/// </summary>
		protected Netsh.NetInterfaceInfo? Adapter {
			get {
				var interfaces = Netsh.GetNetInterfaces().Where(x => x.InterfaceName.Equals(LanAdapterName)).ToList();
				return interfaces.Count == 0 ? (Netsh.NetInterfaceInfo?) null : interfaces[0];
			}
		}

		protected override InstallState GetInstallState() {
			return Adapter.HasValue ? InstallState.Installed : InstallState.NotInstalled;
		}

		protected override OperationalState GetOperationalState() {
			var adapter = Adapter;
			if (!adapter.HasValue) return OperationalState.NotOperational;
			if (adapter.Value.AdminState != "Enabled") return OperationalState.NotOperational;
			// A missing System.xml gives Unspecified rather than NotOperational, because the
			// interface itself is enabled.
			if(!File.Exists(PATH_SYSTEM_PROPERTIES)) return OperationalState.Unspecified;
			try {
				var xml = new XmlDocument();
  			xml.Load(PATH_SYSTEM_PROPERTIES);
  			var elements = xml.DocumentElement.GetElementsByTagName(TAG_TWINCAT_NET_DRIVER);
  			// Zero or several driver elements throw here, and the catch below turns that into
  			// NotOperational.
  			if (elements.Count != 1) throw new FormatException(string.Format("1 match of {0} expected", TAG_TWINCAT_NET_DRIVER));
  			var driverElement = elements[0] as XmlElement;
  			var state = driverElement.InnerText;
  			bool result = false;
  			// If parsing fails, result stays false, so text such as "1" or an empty element yields
  			// Warning, while "true" in any letter case yields Operational.
  			Boolean.TryParse (state, out result);
  			return result ? OperationalState.Operational : OperationalState.Warning;
			} catch(Exception ex) {
				// Any failure in this block is logged, including an unreadable or malformed file,
				// and the component is reported as not operational.
				MlgLogger.Instance.WriteLogEntryAssync(ex, "failure checking operationability of " + LanAdapterName, System.Diagnostics.TraceEventType.Warning, PriorityFilter.Logfile | PriorityFilter.Error);
				return OperationalState.NotOperational;
			}
		}

		protected override bool GetInUse(SettingsDetails settings) {
			var adapter = Adapter;
			if (!adapter.HasValue) return false;
			if (adapter.Value.AdminState != "Enabled") return false;
			// Both the admin state and the connection state must match these exact strings for the
			// adapter to count as in use.
			if (adapter.Value.State != "Connected") return false;
			return true;
		}
	}
}
