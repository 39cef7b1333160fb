/*
 * Reads the EtherCAT state and version strings of one hardware component over ADS. When a test
 * cycle starts, the current TwinCAT configuration is scanned once into a static list shared by
 * every subclass. The list maps component types to the port, index group and offset of their State
 * variable. Each instance keeps the coordinates of the single item that matches its
 * HardwareComponentType. The install and operational checks read that state word, split it into
 * enum flags and look for a wanted state, retrying if a subclass asks for that. PostTestCycle
 * drops the cached configuration and the list so the next cycle scans again.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponentType = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType;
using Cynerix.iM2.General.Utils;
using Cynerix.iM2.Logging;

using System.Xml;
using TCatSysManagerTypeLib;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Cynerix.MultilabGlobal.Service.Hardware.Components {
  public abstract class AdsComponentBase : HardwareComponent {
		/// <summary>
		/// Holds the ADS address of one component's State variable, as read from the configuration
		/// tree, tagged with the component type it belongs to.
		/// </summary>
		public class AdsItemInformation {
			public Int32 Port { get; set; }
			public Int32 IndexGroup { get; set; }
			public Int32 IndexOffset { get; set; }
			public HardwareComponentType Component { get; set; }
		}

    #region install state
    /// <summary>
    /// Six bytes read in NewTestCycleStarts, used as the target of the version reads.
    /// </summary>
    private byte[] _masterNetId;
    /// <summary>
    /// The value -1 means not located; it stays -1 until NewTestCycleStarts finds exactly one
    /// matching item, and IsComponentInState then returns false.
    /// </summary>
    private int _port = -1;
    private int _indexGroup = -1;
    private int _indexOffset = -1;

    /// <summary>
    /// Gets installation state
    /// </summary>
    /// <returns></returns>
    protected override InstallState GetInstallState() {
      // Each failed attempt waits 5 s, except when NumberOfRetries is 1. For example, with 3
      // retries a component that never leaves the undefined state costs 3 reads and 15 s before
      // NotInstalled.
      for (int i = 0; i < NumberOfRetries; i++) {
        if (!IsComponentInState(EtherCATComponentStateType.EC_COMPONENT_STATE_UNDEFINED)) return InstallState.Installed;
        Thread.Sleep(5000 * (NumberOfRetries == 1 ? 0 : 1));
      }
      return InstallState.NotInstalled;
    }

    protected virtual int NumberOfRetries {
      get {
        return 1;
      }
    }
  
    protected override OperationalState GetOperationalState() {
      for (int i = 0; i < NumberOfRetries; i++) {
        if (IsComponentInState(EtherCATComponentStateType.SLAVE_OP_STATE)) return OperationalState.Operational;
        Thread.Sleep(5000 * (NumberOfRetries == 1 ? 0 : 1));
      }
      return OperationalState.NotOperational;
    }

    protected override string GetHardwareVersion() {
      if (InstallState != InstallState.Installed) return string.Empty;
      try {
        // The four bytes are listed in reverse order on big-endian machines, so ToInt32 yields the
        // same offset value on either byte order.
        return (String)AdsManager.ReadString(_masterNetId, (int)HardwareComponentType, 0xF342, BitConverter.IsLittleEndian ? BitConverter.ToInt32(new byte[] { 0x01, 0x00, 0x09, 0x10 }, 0) : BitConverter.ToInt32(new byte[] { 0x10, 0x09, 0x00, 0x01 }, 0), typeof(String), 30);
      } catch {
        return string.Empty;
      }
    }
    
    protected override string GetSoftwareVersion() {
      if (InstallState != InstallState.Installed) return string.Empty;
      try {
        return (String)AdsManager.ReadString(_masterNetId, (int)HardwareComponentType, 0xF342, BitConverter.IsLittleEndian ? BitConverter.ToInt32(new byte[] { 0x01, 0x00, 0x0A, 0x10 }, 0) : BitConverter.ToInt32(new byte[] { 0x10, 0x0A, 0x00, 0x01 }, 0), typeof(String), 30);
      } catch {
        return string.Empty;
      }
    }
    #endregion

    #region reset
    public override void PostTestCycle() {
      // do _tsm = null earlier because this returns the cached tsm which e.g. missing
      // data in case of simulation usage.
      _tsm = null;
			// Replacing the shared list empties it, which makes the next ScanTsm, from any
			// component, rescan the configuration.
			AvailableItems = new List<AdsItemInformation>();
    }
    
    public override void NewTestCycleStarts() {
      // The net id must be read before the scan, and the coordinates are only replaced when
      // exactly one item matches. With zero or several matches the previous values, or -1, remain.
      _masterNetId = (byte[])AdsManager.ReadAny(301, 0xF020, 0x10, typeof(byte[]), new int[] { 6 });
			ScanTsm();			
			lock (AvailableItems) {
				IEnumerable<AdsItemInformation> matchingItems = AvailableItems.Where(i=>i.Component == HardwareComponentType);
				if (matchingItems != null && matchingItems.Count() == 1) {
					_port = matchingItems.FirstOrDefault().Port;
					_indexGroup = matchingItems.FirstOrDefault().IndexGroup;
					_indexOffset = matchingItems.FirstOrDefault().IndexOffset;
				}
			}
		}
    #endregion

		#region retrieve maps of all hardware components by scanning product netids
		/// <summary>
		/// Static and shared by all subclasses, so whichever component starts a cycle first fills
		/// it for the others.
		/// </summary>
		public static List<AdsItemInformation> AvailableItems = new List<AdsItemInformation>();
		private static LockingObject _locker = new LockingObject();

		private static TcSysManager _tsm;
		/// <summary>
		/// Opens CurrentConfig.tsm under the TwinCATBoot directory setting, with c:/Twincat/Boot as
		/// the default. The instance is then cached until PostTestCycle clears it.
		/// </summary>
		public static TcSysManager GetCurrentConfiguration() {
			lock(_locker) {
				// init y config and cache in static member
				if (_tsm == null) {
					_tsm = new TcSysManager();
					_tsm.OpenConfiguration(ConfigurationFile.readString("TwinCATBoot", "c:/Twincat/Boot") + "/CurrentConfig.tsm");
				} 
			}
			return _tsm;
		}	
		private bool IsComponentInState(EtherCATComponentStateType requestedState) {
			try {
				// Coordinates still at -1 mean the component was not found in the configuration.
				if(_port == -1 || _indexOffset == -1 || _indexGroup == -1) return false;
				var states = GetDeviceState();
				return states != null && states.Contains(requestedState);
			}
			catch {
				// A failed ADS read counts as the undefined state, so the install check treats an
				// unreachable component as not installed, and every other state query is false.
				return requestedState == EtherCATComponentStateType.EC_COMPONENT_STATE_UNDEFINED;
			}			
		}

		private List<EtherCATComponentStateType> GetDeviceState() {
			ushort state;
			state = (ushort) AdsManager.ReadAny(_port, _indexGroup, _indexOffset, typeof(ushort));
			return DetectStates(state);
		}
		
		private List<EtherCATComponentStateType> DetectStates(ushort state) {
			MlgLogger.Instance.WriteLogEntryAssync(string.Format("Reading states for component {0}, parsing state ushort {1}", HardwareComponentType.ToString(), state.ToString()));
			var detectedStates = new List<EtherCATComponentStateType>();
			// Greedily takes the largest enum value that still fits and subtracts it. For example,
			// if the enum held 8, 4, 2 and 1, a state of 10 would yield 8, then 2, then stop at
			// zero. A state of 0 yields an empty list.
			foreach (var sortedState in Enum.GetValues(typeof(EtherCATComponentStateType)).Cast<EtherCATComponentStateType>().Where(t => (ushort)t <= state).Select(t => t).OrderByDescending(t => t)) {
				if(state == 0) break;
				if (state >= (ushort)sortedState) {
					state -= (ushort)sortedState;
					detectedStates.Add(sortedState);
				}
			}
			return detectedStates;
		}
		
		private void ScanTsm() {
			lock (AvailableItems) {
       	// The scan runs only while the list is empty, starting from the configuration tree item
       	// named TIID.
       	if (AvailableItems.Count == 0) {
					var product = GetCurrentConfiguration().LookupTreeItem("TIID");
       		ScanNode(product);
       	}
			}
		}
		
		private AdsItemInformation GetNodeInformation(ITcSmTreeItem node, HardwareComponentType componentType) {
			// Looks for an InfoData child of the node and a State child under that, then reads the
			// AdsInfo block of the State item's exported XML. A missing child, missing element or
			// unparsable number gives null, which makes ScanNode search the node's children
			// instead.
			if (node != null && node.ItemType == 5) {
				try {
					var moduleNode = node.Cast<ITcSmTreeItem>().First(s => s.ItemType == 8 && s.Name == "InfoData");
					
				var item = moduleNode.Cast<ITcSmTreeItem>().First(s => s.ItemType == 7 && s.Name == "State");
					
					var doc = new XmlDocument();
					doc.LoadXml(item.ProduceXml(true));
					var adsInfo = doc.SelectSingleNode ("TreeItem/VarDef/AdsInfo");
					
					return new AdsItemInformation {
						Port = Int32.Parse(adsInfo["AmsAddress"]["AmsPort"].InnerText),
						IndexGroup = Int32.Parse (adsInfo["IndexGroup"].InnerText),
						IndexOffset = Int32.Parse (adsInfo["IndexOffset"].InnerText),
						Component = componentType                    
					};
				}
				catch(Exception) {
					return null;
				}
				
			}
			return null;
		}
		
		private void ScanNode(ITcSmTreeItem startNode) {
			var xmlContent = startNode.ProduceXml(true);
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xmlContent);
			// The XPath takes the first FieldbusAddress element anywhere in the exported XML.
			var fieldBusAddressNode = xmlDocument.SelectSingleNode("//FieldbusAddress");
			// A node whose fieldbus address is a defined component type and whose read succeeds is
			// not descended into; any other node is searched through its children.
			AdsItemInformation info = null;
			// A non-numeric address throws here, and the exception is not caught in this method,
			// so it propagates out of ScanTsm.
			if (fieldBusAddressNode != null && Enum.IsDefined(typeof(HardwareComponentType), Int32.Parse(fieldBusAddressNode.InnerText))) {
				info = GetNodeInformation(startNode, (HardwareComponentType)(Int32.Parse(fieldBusAddressNode.InnerText)));
			}
			if (info != null) AvailableItems.Add(info);
			else {
				foreach(ITcSmTreeItem childNode in startNode) {
       		ScanNode(childNode);
       	}
      }
    }
    #endregion
  }
}
