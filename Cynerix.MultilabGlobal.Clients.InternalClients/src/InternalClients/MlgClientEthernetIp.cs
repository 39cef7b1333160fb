/*
 * Exchanges EtherNet/IP data with TwinCAT through ADS process-image variables, and can switch the
 * EtherNet/IP device on or off in the TwinCAT configuration. The constructor subscribes to change
 * notifications on one input variable. The callback passes the data to ProcessDataRead only while
 * the client is active, and otherwise logs and reports why it was skipped. WriteData maps a place
 * to one of two output variables and writes the bytes there. After a TwinCAT restart the
 * subscription is registered again.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Logging;
using Cynerix.iM2.General.Utils;
using System.Diagnostics;
using TCatSysManagerTypeLib;
using System.IO;
using System.Xml;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Extensions;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Clients.Classes;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// client for ethernetip communication
    /// </summary>
    public class MlgClientEthernetIp : MlgClientLevel2BusSenderBase<MlgOperationArgumentOutputSettingsEthernetIp>
    {
        #region members

        //Ethernet IP sockets
        private int _valueIn;
        #endregion

        #region constructor

        /// <summary>
        /// The input subscription is set up as soon as an instance is created, so incoming data can
        /// arrive before any other call.
        /// </summary>
        public MlgClientEthernetIp() : base()
        {
            RegisterInputEvents();
        }

        /// <summary>
        /// register for incoming ethernet ip data notification
        /// </summary>
        private void RegisterInputEvents()
        {

            //define output PLC variables for each device
            var varNameIn = "Internal Automation.Inputs.EthernetIpLegacyIn0";

            // The returned handle is kept in _valueIn so the port-wide callback below can
            // recognise notifications for this variable.
            _valueIn = AdsManager.AddDeviceNotification((int)AdsPort.TCProcessImage, varNameIn, BufferCapacity, Ads.Enums.TransferMode.OnChange, 100, 100, null);
            // The callback is attached to the whole process-image port, so it also sees
            // notifications for other handles on that port.
            AdsManager.AdsNotification((int)AdsPort.TCProcessImage, (sender, e) =>
            {

                // Notifications for other handles are ignored; only the stored input handle is
                // processed.
                if (e.NotificationHandle == _valueIn)
                {
                    string reasonToDeny = null;

                    // While the client is inactive, incoming data is dropped rather than queued.
                    if (!IsActive)
                    {
                        reasonToDeny = String.Format("data received on {0}: skipped -> processing input is not allowed in the current state", this.GetType().Name);
                    }

                    // A denied read is logged at verbose level and also sent through the client
                    // manager as a level-2 action log entry.
                    if (reasonToDeny != null)
                    {
                        LogHelper.Log(reasonToDeny, TraceEventType.Verbose, PriorityFilter.Priority2);
                        MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, reasonToDeny));
                    }
                    else
                    {
                        ProcessDataRead(e);
                    }

                }
            });

        }

        #endregion

        /// <summary>
        /// Registering again stores a new handle in _valueIn, so matching uses the handle from the
        /// latest registration.
        /// </summary>
        public override ActionResult OnTwincatRestarted(MlgOperationArgumentTwincatRestarted arg)
        {
            RegisterInputEvents();
            return ActionResult.Done;
        }

        public override CommunicationType CommunicationType
        {
            get { return CommunicationType.EthernetIp; }
        }

        protected override void WriteData(byte[] data, Places place)
        {

            string varNameOut;

            // Place1 writes to Out0 and Place2 to Out1. Any other place throws
            // NotSupportedException before anything is logged or written.
            switch (place)
            {
                case Places.Place1:
                    varNameOut = "Internal Automation.Outputs.EthernetIpLegacyOut0";
                    break;
                case Places.Place2:
                    varNameOut = "Internal Automation.Outputs.EthernetIpLegacyOut1";
                    break;
                default:
                    throw new NotSupportedException("This place is not supported for EthernetIp");
            }
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("{0}: writing Ads {1}", this.GetType().Name, varNameOut), CategorySource.CLIENT);
            // The bytes are written unchanged to the chosen output variable.
            AdsManager.WriteAny((int)AdsPort.TCProcessImage, varNameOut, data);
        }

        /// <summary>
        /// configures ethenetip device (activate/deactivate)
        /// </summary>
        /// <param name="enabled"></param>
        public static void EnableOrDisableEthernetIp(bool enabled)
        {
            // Any failure in the steps below is logged, reported as a failed action log entry, and
            // rethrown to the caller.
            try
            {
                // Config Ethernet IP elements in TwinCat
                TcSysManager TcSysMgr = new TcSysManager();
                // The configuration path is built from the TwinCATBoot setting.
                TcSysMgr.OpenConfiguration(ConfigurationFile.readString("TwinCATBoot") + "/CurrentConfig.tsm");
                ITcSmTreeItem EthernetIpDevice = TcSysMgr.LookupTreeItem("TIID^Device 3 (Ethernet I/P Slave)");
                // The item must be found and have item type 2. Otherwise an IOException is thrown,
                // and the catch block handles it.
                if (EthernetIpDevice != null && EthernetIpDevice.ItemType == 2)
                {
                    //activate or deactivate ethernetip device
                    XmlDocument XmlDoc = new XmlDocument();
                    XmlDoc.LoadXml(EthernetIpDevice.ProduceXml(true));
                    // The Disabled node is set to "0" to enable the device or "1" to disable it.
                    XmlDoc.SelectSingleNode("TreeItem/Disabled").InnerText = enabled ? "0" : "1";
                    StringWriter StrWriter = new StringWriter();
                    XmlDoc.Save(StrWriter);
                    // The edited XML is written back to the tree item, which changes the loaded
                    // configuration.
                    EthernetIpDevice.ConsumeXml(StrWriter.ToString());
                }
                else
                {
                    throw new IOException("EthernetIp device could not be found, enable/disable failed.");
                }
                //Activate and save configuration file
                MlgLogger.Instance.WriteLogEntryAssync(string.Format($"MlgClientEthernetIp: activating new configuration"), CategorySource.CLIENT);
                // The order is save, then activate, then restart, so TwinCAT restarts with the
                // edited configuration.
                TcSysMgr.SaveConfiguration("");
                TcSysMgr.ActivateConfiguration();
                TcSysMgr.SafeStartRestartTwinCAT();
                // Success is reported only after the restart call returns without an exception.
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.EthernetIp, "Ethernet IP set enabled to " + enabled));
                return;
            }
            catch (Exception e)
            {
                MlgLogger.Instance.WriteLogEntryAssync(e, "MlgClientEthernetIP: Error enable/disable", CategorySource.CLIENT);
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.EthernetIp, "Failed to set ethernet IP enabled to " + enabled));
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
