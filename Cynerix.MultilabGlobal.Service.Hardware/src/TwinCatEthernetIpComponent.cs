using System;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Data = Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Xml;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components
{
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using HardwareComponentType = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType;

    /// <summary>
    /// Component to monitor the hardware status of the TwinCat EthernetIp Slave.
    /// </summary>
    [HardwareComponentDirective(Type = HardwareComponentType.TwinCatEthernetIp)]
    public class TwinCatEthernetIpComponent : TwinCatComponentBase
    {
        /// <summary>
        /// Gets the name of the product as it is registered in the windows registry.
        /// </summary>
        /// <value>The name of the product.</value>
        protected override string ProductName
        {
            get { return "TwinCAT EthernetIP Slave"; }
        }

        /// <summary>
        /// Gets the install state.
        /// </summary>
        /// <returns></returns>
        protected override InstallState GetInstallState()
        {
            // When the base class reports Installed, the Disabled flag in the TwinCAT
            // configuration is checked as well through GetComponentInstallState.
            InstallState state = base.GetInstallState();
            if (state == InstallState.Installed)
            {
                return GetComponentInstallState();
            }
            return state;
        }

        /// <summary>
        /// Reads the device tree item's XML and reports Installed only when TreeItem/Disabled
        /// exists and parses to 0. A missing node or a nonzero value gives IncorrectlyInstalled,
        /// and a non-integer value throws from int.Parse.
        /// </summary>
        private InstallState GetComponentInstallState()
        {
            // get the current configuration of the TwinCat per AdsComponentBase ...
            TCatSysManagerTypeLib.ITcSmTreeItem treeItem = AdsComponentBase.GetCurrentConfiguration().LookupTreeItem("TIID^Device 3 (Ethernet I/P Slave)");

            // get the Xml description of the communication device item from the configuration ...
            XmlDocument xmlDeviceConfig = new XmlDocument();
            // ProduceXml(true) includes child items, so the XPath below looks only at the root
            // TreeItem's own Disabled element.
            xmlDeviceConfig.LoadXml(treeItem.ProduceXml(true));

            // try to find the state node in the Xml-representation ...
            XmlNode disabledNode = xmlDeviceConfig.SelectSingleNode("TreeItem/Disabled");

            // node found?
            if (disabledNode != null)
            {
                // is the configuration of the device set to active?
                if (Convert.ToBoolean(int.Parse(disabledNode.InnerText)) == false)
                {
                    return InstallState.Installed;
                }
            }

            return InstallState.IncorrectlyInstalled;
        }

        /// <summary>
        /// Gets the state of the operational.
        /// </summary>
        /// <returns></returns>
        protected override OperationalState GetOperationalState()
        {
            // Operational follows the install state alone. Nothing is checked at runtime for this
            // slave, and anything other than Installed is reported as needing a restart.
            if (InstallState == InstallState.Installed)
            {
                return OperationalState.Operational;
            }
            else
            {
                return OperationalState.RestartRequired;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the curernt communication setting is using the component ...
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        protected override bool GetInUse(Data.SettingsDetails settings)
        {
            // Any failure, such as null settings or a null CommunicationSettings, is treated as
            // not in use, so a broken settings object never marks this component as faulty.
            try
            {
                return settings.CommunicationSettings.ToList().FindAll(c => c.CommunicationType == CommunicationType.EthernetIp && c.IsActive == true).Count > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
