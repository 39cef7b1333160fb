/*
 * Connects one of two Profibus nodes to the client stack through ADS on port 301, and the
 * communication type given to the constructor fixes which node. Input is a single change
 * notification whose handle is checked in a handler that drops data while inactive and otherwise
 * calls ProcessDataRead. Output goes through WriteData to the matching output variable.
 * Configuration arguments are accepted only when their required communication type matches this
 * node. A static method separately edits the station number in the saved system configuration,
 * activates it and restarts the runtime.
 */
using Cynerix.iM2.Logging;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Extensions;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.IO;
using System.Xml;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// For parsing the Profibus
    /// </summary>
    public class MlgClientProfibus : MlgClientLevel2BusSenderBase<MlgOperationArgumentOutputSettingsProfibus>
    {
        /// <summary>
        /// Set once in the constructor before RegisterInputEvents runs, because the input variable,
        /// the output variable and CommunicationType all depend on it.
        /// </summary>
        private CommunicationType _requiredConfigurationType;
        /// <summary>
        /// Default Ads Port for Profibus
        /// </summary>
        const int ADS_PORT = 301;

        /// <summary>
        /// For parsing the Profibus
        /// </summary>
        /// <param name="requiredConfigurationType">Specifies which specific Profibus node is being intended to use. For example instruments have 2 in total</param>
        public MlgClientProfibus(CommunicationType requiredConfigurationType) : base()
        {
            _requiredConfigurationType = requiredConfigurationType;
            RegisterInputEvents();
        }

        /// <summary>
        /// Handle of the current input notification; it is replaced each time RegisterInputEvents
        /// runs.
        /// </summary>
        int _valueIn;

        private void RegisterInputEvents()
        {
            string name = string.Empty;
            // Profibus1 reads ProfibusLegacyIn0 and Profibus2 reads ProfibusLegacyIn1. Any other
            // type throws, so constructing with a non-Profibus type fails.
            switch (_requiredConfigurationType)
            {
                case CommunicationType.Profibus1:
                    name = "Internal Automation.Inputs.ProfibusLegacyIn0";
                    break;
                case CommunicationType.Profibus2:
                    name = "Internal Automation.Inputs.ProfibusLegacyIn1";
                    break;
                default:
                    throw new NotSupportedException("This communication type is not supported for Profibus");
            }

            _valueIn = AdsManager.AddDeviceNotification(ADS_PORT, name, BufferCapacity, TransferMode.OnChange, 100, 100, null);

            AdsManager.AdsNotification(ADS_PORT, (o, e) =>
            {
                // Only the notification registered above is handled. While inactive, the handler
                // logs at Verbose, sends a level-2 action log and returns without processing.
                if (e.NotificationHandle == _valueIn)
                {
                    string verboseMessage = null;
                    if (!IsActive)
                    {
                        verboseMessage =$"data received on {GetType().Name}: skipped -> processing input is not allowed in the current state";
                    }
                    if (verboseMessage != null)
                    {
                        LogHelper.Log(verboseMessage, System.Diagnostics.TraceEventType.Verbose);
                        MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, verboseMessage));
                        return;
                    }
                    ProcessDataRead(e);
                }
            });
        }

        public override ActionResult OnTwincatRestarted(MlgOperationArgumentTwincatRestarted arg)
        {
            // Registers again so _valueIn holds the handle issued after the restart.
            RegisterInputEvents();
            return ActionResult.Done;
        }

        public override CommunicationType CommunicationType => _requiredConfigurationType;

        public override bool OnShouldUseConfig(MlgOperationArgumentBase conf)
        {
            // Narrows the base check so that, when two Profibus clients exist, each takes only
            // settings whose RequiredCommunicationType names its own node.
            return base.OnShouldUseConfig(conf) && (conf as MlgOperationArgumentOutputSettingsProfibus).RequiredCommunicationType == CommunicationType;
        }

        protected override void WriteData(byte[] data, Places place)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}: writing Ads ProfibusLegacyOut automation");
            // Profibus1 writes ProfibusLegacyOut0 and Profibus2 writes ProfibusLegacyOut1; the
            // place argument is not used here.
            switch (_requiredConfigurationType)
            {
                case CommunicationType.Profibus1:
                    AdsManager.WriteAny(ADS_PORT, "Internal Automation.Outputs.ProfibusLegacyOut0", data);
                    break;
                case CommunicationType.Profibus2:
                    AdsManager.WriteAny(ADS_PORT, "Internal Automation.Outputs.ProfibusLegacyOut1", data);
                    break;
                default:
                    throw new NotSupportedException("This communication type is not supported for Profibus");
            }
        }

        /// <summary>
        /// set the station ID of profibus
        /// </summary>
        /// <param name="stationId"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="IOException"></exception>
        public static void SetStationID(int stationId, CommunicationType requiredCommunication)
        {
            // Accepts 1 to 125 inclusive. A value such as 0 or 126 throws
            // ArgumentOutOfRangeException before anything is logged or opened.
            if (stationId < 1 || stationId > 125)
            {
                throw new ArgumentOutOfRangeException(nameof(stationId), stationId, "Not a valid Station ID for ProfiBus, should be between 0 and 126");
            }
            MlgLogger.Instance.WriteLogEntryAssync($"MlgClientProfibus: Setting station ID: " + stationId);

            var deviceId = string.Empty;
            // Selects the tree path for the chosen node. Other types throw NotSupportedException
            // outside the try, so they are not reported as a failed change.
            switch (requiredCommunication)
            {
                case CommunicationType.Profibus1:
                    deviceId = "TIID^Device 2 (EL6731-0010)";
                    break;
                case CommunicationType.Profibus2:
                    deviceId = "TIID^Device 4 (EL6731-0010)";
                    break;
                default:
                    throw new NotSupportedException("This communication type is not supported for Profibus");
            }
         
            try
            {
                TCatSysManagerTypeLib.TcSysManager tcSysManager = new TCatSysManagerTypeLib.TcSysManager();
                // The configuration file is found under the directory read from the TWINCATBOOT
                // configuration key.
                tcSysManager.OpenConfiguration(ConfigurationFile.readString(ConfigurationKeys.TWINCATBOOT) + "/CurrentConfig.tsm");
                TCatSysManagerTypeLib.ITcSmTreeItem profibus = tcSysManager.LookupTreeItem(deviceId);

                // The edit goes ahead only when the item exists and both its type and subtype
                // match. Otherwise an IOException is thrown, which the catch below logs and
                // rethrows.
                if (profibus != null && profibus.ItemType == TwinCatConstants.TREE_ITEM_TYPE_DEVICE && profibus.ItemSubType == 97)
                {
                    // get current configuration and change the master node property.
                    XmlDocument xmlDocument = new XmlDocument();
                    // Round-trips the item through XML: ProduceXml exports it, StationNo under the
                    // master definition is replaced, and ConsumeXml imports the edited text back.
                    xmlDocument.LoadXml(profibus.ProduceXml(true));
                    xmlDocument.SelectSingleNode("TreeItem/DeviceDef/PbMaster/StationNo").InnerText = stationId.ToString();

                    StringWriter stringWriter = new StringWriter();
                    xmlDocument.Save(stringWriter);

                    profibus.ConsumeXml(stringWriter.ToString());

                    // also set the device node property
                    TCatSysManagerTypeLib.ITcSmTreeItem device = tcSysManager.LookupTreeItem($"{deviceId}^Box 1 (EL6731-0010)");

                    // The child box under the same device gets the same number in its
                    // FieldbusAddress, so master and box carry equal values.
                    xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(device.ProduceXml(true));
                    xmlDocument.SelectSingleNode("TreeItem/BoxDef/FieldbusAddress").InnerText = stationId.ToString();

                    stringWriter = new StringWriter();
                    xmlDocument.Save(stringWriter);

                    device.ConsumeXml(stringWriter.ToString());

                    MlgLogger.Instance.WriteLogEntryAssync($"MlgClientProfibus: station ID set");
                }
                else
                {
                    throw new IOException("ProfiBus device could not be found, setting Station ID failed.");
                }

                MlgLogger.Instance.WriteLogEntryAssync($"MlgClientProfibus: activating new configuration");
                // Saving, activating and restarting run in this order, and only after both XML
                // edits have succeeded.
                tcSysManager.SaveConfiguration("");
                tcSysManager.ActivateConfiguration();
                tcSysManager.SafeStartRestartTwinCAT();
                MlgLogger.Instance.WriteLogEntryAssync($"MlgClientProfibus: new configuration activated");
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Profibus1, $"Profibus station ID changed to {stationId}"));
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, $"MlgClientProfibus: Error setting station ID");
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Profibus1, $"Failed to set profibus station ID to {stationId}"));
                throw;
            }
        }
    }
}
