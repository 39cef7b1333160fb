/*
 * Connects one of two Profinet nodes to the client stack through ADS on port 303, with a buffer
 * capacity of 200. The constructor stores the node type and subscribes to one change notification.
 * Its handler ignores other handles, drops data while inactive and otherwise calls
 * ProcessDataRead, while WriteData sends to the node's output terminal. Separately, static state
 * collects one 6-byte hardware reading per node: ReadMacAddresses first reads a net id, which
 * ReadMacAddress then uses as the target of each read.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using HardwareComponentType = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType;
using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// For parsing the Profinet
    /// </summary>
    public class MlgClientProfinet : MlgClientLevel2BusSenderBase<MlgOperationArgumentOutputSettingProfinet>
    {
        /// <summary>
        /// Keyed by Profinet1 and Profinet2, filled only by ReadMacAddresses, and shared by all
        /// instances.
        /// </summary>
        public static Dictionary<CommunicationType, string> ProfinetMacAddresses = new Dictionary<CommunicationType, string>();

        /// <summary>
        /// Null until ReadMacAddresses runs, and ReadMacAddress needs it set first.
        /// </summary>
        private static byte[] _masterNetId = null;
        public static void ReadMacAddresses()
        {
            // Reads 6 bytes from the process-image port to serve as the target id of the per-node
            // reads.
            _masterNetId = (byte[])AdsManager.ReadAny((int)AdsPort.TCProcessImage,
                                                          0xF020L,
                                                          16L,
                                                          typeof(byte[]),
                                                          new int[] { 6 });
            // Clearing first lets ReadMacAddresses run again, because Dictionary.Add throws on a
            // key that already exists.
            ProfinetMacAddresses.Clear();
            ReadMacAddress(CommunicationType.Profinet1, HardwareComponentType.PROFINET_0);
            ReadMacAddress(CommunicationType.Profinet2, HardwareComponentType.PROFINET_1);
        }

        private static void ReadMacAddress(CommunicationType communicationType, HardwareComponentType hardwareType)
        {
            // Stays "Unknown" if the read throws.
            string deviceNetId = "Unknown";
            try
            {
                // BitConverter.ToString formats the 6 bytes as hyphen-separated hex pairs. Each
                // byte order of the offset array yields the same integer on its own platform, so
                // the read uses one offset on either endianness.
                deviceNetId = System.BitConverter.ToString(((byte[])AdsManager.ReadAny(_masterNetId,
                    (int)hardwareType,
                    0xF302L,
                    (System.BitConverter.IsLittleEndian ?
                            BitConverter.ToInt32(new byte[4] { 1, 0, 0xF0, 0xF8 }, 0) :
                            BitConverter.ToInt32(new byte[4] { 0xF8, 0xF0, 0, 1 }, 0)),
                    typeof(byte[]),
                    new int[] { 6 })));
            }
            finally
            {
                // The entry is added even when the read throws, holding "Unknown", and the
                // exception still propagates afterward. In ReadMacAddresses this leaves the second
                // node's read unrun.
                ProfinetMacAddresses.Add(communicationType, deviceNetId);
            }
        }

        /// <summary>
        /// Default Ads Port for Profinet
        /// </summary>
        const int ADS_PORT = 303;

        private CommunicationType _requiredConfigurationType;

        protected override int BufferCapacity => 200; // Profinet input and output buffers are set to 200

        public override CommunicationType CommunicationType => _requiredConfigurationType;

        protected override void WriteData(byte[] data, Places place)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}: writing Ads Profinet output automation");
            // Profinet1 writes ProfinetOutputTerminal0 and Profinet2 writes
            // ProfinetOutputTerminal1; the place argument is ignored.
            switch (_requiredConfigurationType)
            {
                case CommunicationType.Profinet1:
                    AdsManager.WriteAny(ADS_PORT, "ProfinetTask.Outputs.ProfinetOutputTerminal0", data);
                    break;
                case CommunicationType.Profinet2:
                    AdsManager.WriteAny(ADS_PORT, "ProfinetTask.Outputs.ProfinetOutputTerminal1", data);
                    break;
                default:
                    throw new NotSupportedException("This communication type is not supported for Profinet");
            }
        }

        /// <summary>
        /// For parsing the Profinet
        /// </summary>
        /// <param name="communicationType">Specifies which specific Profinet node is being intended to use. For example instruments have 2 in total</param>
        public MlgClientProfinet(CommunicationType communicationType) : base()
        {
            _requiredConfigurationType = communicationType;
            RegisterInputEvents();
        }

        int _valueIn;
        private void RegisterInputEvents()
        {
            string name = string.Empty;
            switch (_requiredConfigurationType)
            {
                case CommunicationType.Profinet1:
                    name = "ProfinetTask.Inputs.ProfinetInputTerminal0";
                    break;
                case CommunicationType.Profinet2:
                    name = "ProfinetTask.Inputs.ProfinetInputTerminal1";
                    break;
                default:
                    throw new NotSupportedException("This communication type is not supported for Profibus");
            }

            // Uses BufferCapacity, so the notification length is 200. It passes 10 for both timing
            // arguments where the other bus clients pass 100.
            _valueIn = AdsManager.AddDeviceNotification(ADS_PORT, name, BufferCapacity, TransferMode.OnChange, 10, 10, null);

            AdsManager.AdsNotification(ADS_PORT, (o, e) =>
            {
                if (e.NotificationHandle == _valueIn)
                {
                    string verboseMessage = null;
                    if (!IsActive)
                    {
                        verboseMessage = $"data received on {GetType().Name}: skipped -> processing input is not allowed in the current state";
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

        public override bool OnShouldUseConfig(MlgOperationArgumentBase conf)
        {
            // Takes only settings whose RequiredCommunicationType names this node, so two Profinet
            // clients don't both apply one setting.
            return base.OnShouldUseConfig(conf) && (conf as MlgOperationArgumentOutputSettingProfinet).RequiredCommunicationType == CommunicationType;
        }
    }
}
