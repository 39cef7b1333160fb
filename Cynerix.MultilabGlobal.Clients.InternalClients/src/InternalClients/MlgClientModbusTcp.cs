/*
 * Connects a Modbus TCP link to the client stack through ADS on port 302. On construction, and
 * again from OnTwincatRestarted, it subscribes to change notifications on two PLC variables and
 * sends both into one handler. That handler logs and drops the data while the client is inactive,
 * and otherwise passes it to the base class's ProcessDataRead. Outgoing data comes through
 * WriteData, which picks one of two PLC variables by place.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using System;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// For parsing the Modbus TCP
    /// </summary>
    public class MlgClientModbusTcp : MlgClientLevel2BusSenderBase<MlgOperationArgumentOutputSettingsModbusTcp>
    {
        /// <summary>
        /// Default Ads Port for Modbus TCP
        /// </summary>
        const int ADS_PORT = 302;

        /// <summary>
        /// Holds the two notification handles: index 0 for Modbus_OUT1 and index 1 for Modbus_OUT2.
        /// The handler reads these when each notification arrives, so registering again replaces
        /// them.
        /// </summary>
        private int[] _valuesIn = new int[2];

        /// <summary>
        /// For parsing the Modbus TCP
        /// </summary>
        public MlgClientModbusTcp() : base()
        {
            RegisterInputEvents();
        }

        protected override bool SwapLoByteHiByte { get => true; }

        private void RegisterInputEvents()
        {
            string variableNameAnalogResult = "ModbusTCP.Outputs.Modbus_OUT1";
            _valuesIn[0] = AdsManager.AddDeviceNotification(ADS_PORT, variableNameAnalogResult, BufferCapacity, TransferMode.OnChange, 100, 100, null);
            string variableNameAnalogResult2 = "ModbusTCP.Outputs.Modbus_OUT2";
            _valuesIn[1] = AdsManager.AddDeviceNotification(ADS_PORT, variableNameAnalogResult2, BufferCapacity, TransferMode.OnChange, 100, 100, null);

            AdsManager.AdsNotification(ADS_PORT, (o, e) =>
            {
                // A notification on this port that carries neither stored handle is ignored.
                if (e.NotificationHandle == _valuesIn[0] || e.NotificationHandle == _valuesIn[1])
                {
                    string verboseMessage = null;
                    // While the client is inactive the data is not processed. The skip is written
                    // to the trace log at Verbose and sent as a level-2 action log, then the
                    // handler returns.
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
            // Subscribes again so _valuesIn holds the handles returned after the restart.
            RegisterInputEvents();
            return ActionResult.Done;
        }

        public override CommunicationType CommunicationType => CommunicationType.ModbusTcp;

        /// <summary>
        /// write data to output ads
        /// </summary>
        /// <param name="data"></param>
        /// <param name="place"></param>
        protected override void WriteData(byte[] data, Places place)
        {
            var variable = string.Empty;
            // Place1 maps to Modbus_IN1 and Place2 to Modbus_IN2. Any other place throws
            // NotSupportedException before anything is logged or written.
            switch (place)
            {
                case Places.Place1: variable = "ModbusTCP.Inputs.Modbus_IN1"; break;
                case Places.Place2: variable = "ModbusTCP.Inputs.Modbus_IN2"; break;
                default:
                    throw new NotSupportedException("This place is not supported for ModbusTcp");
            }
            MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}: writing Ads {variable}");
            AdsManager.WriteAny(ADS_PORT, variable, data);
        }

        public static void EnableOrDisableModbusTcp(bool enable)
        {
        }
    }
}
