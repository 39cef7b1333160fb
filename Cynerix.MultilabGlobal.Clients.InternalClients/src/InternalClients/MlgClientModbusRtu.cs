/*
 * Sends level-2 data as raw bytes over Modbus RTU by writing PLC variables through ADS, and
 * receives input through an ADS change notification. The constructor reads a net id that is used
 * later for the serial port settings, and registers the input notification; registration throws
 * for any communication type other than ModbusRtu1. OnConfigPort test-opens the local serial port
 * with the requested parameters, then writes baud rate, data frame and slave id to the controller.
 * Incoming notifications reach the base class's ProcessDataRead only while IsActive; otherwise
 * they are logged and dropped.
 */
using System;
using System.IO.Ports;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Clients.InternalClients.IO;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Clients.Classes;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Sender over Modbus RTU.
    /// 
    /// </summary>
    public class MlgClientModbusRtu : MlgClientLevel2BusSenderBase<MlgOperationArgumentOutputSettingsModbusRtu>
    {
        /// <summary>
        /// Low byte and high byte are swapped.
        /// </summary>
        protected override bool SwapLoByteHiByte
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Read once in the constructor; OnConfigPort uses it as the target of the serial parameter
        /// writes.
        /// </summary>
        private byte[] _masterNetId;

        private Service.General.Enums.CommunicationType _commtype;

        /// <summary>
        /// ADS port used for every Modbus variable and for the input notification.
        /// </summary>
        private int _adsPort = 811;

        public MlgClientModbusRtu(Service.General.Enums.CommunicationType communicationType)
        {
            _commtype = communicationType;
            // The cast throws if ReadAny does not return a byte array.
            _masterNetId = (byte[])Ads.AdsManager.ReadAny((int)AdsPort.TCProcessImage, 61472L, 16L, typeof(byte[]), new int[] { 6 });

            // Registration runs during construction, so an unsupported communication type makes
            // the constructor throw NotSupportedException.
            RegisterInputEvents();
        }

        /// <summary>
        /// Handle returned by AddDeviceNotification; the callback compares against it to ignore
        /// other notifications on the same port.
        /// </summary>
        private int _valueIn;

        private void RegisterInputEvents()
        {
            string pointer = string.Empty;

            if (_commtype == Service.General.Enums.CommunicationType.ModbusRtu1)
                pointer = ".Inputs_Modbus_RTU_PlaceA";
            else
                throw new NotSupportedException("This communication type is not supported for ModbusRTU");

            _valueIn = AdsManager.AddDeviceNotification(_adsPort, pointer, BufferCapacity, TransferMode.OnChange, 100, 100, null);


            AdsManager.AdsNotification(_adsPort,
                (object sender, NotificationEventArgs e) =>
                {
                    if (e.NotificationHandle == _valueIn)
                    {
                        string skipMessage = null;
                        // While the sender is inactive, the data is reported to both the verbose
                        // log and the level-2 action log and then discarded.
                        if (!IsActive)
                            skipMessage = string.Format("data received on {0}: skipped -> processing input is not allowed in the current state", GetType().Name);
                        

                        if (!string.IsNullOrEmpty(skipMessage))
                        {
                            LogHelper.Log(skipMessage, System.Diagnostics.TraceEventType.Verbose, PriorityFilter.SubResult13);
                            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(this.CommunicationType, skipMessage));
                            return;
                        }
                        else
                        {
                            ProcessDataRead(e);
                        }
                    }
                });
        }

        /// <summary>
        /// Registers the input notification again and stores the new handle in _valueIn.
        /// </summary>
        public override ActionResult OnTwincatRestarted(MlgOperationArgumentTwincatRestarted arg)
        {
            RegisterInputEvents();
            return ActionResult.Done;
        }

        protected override void OnConfigPort(MlgOperationArgumentOutputSettingsModbusRtu conf)
        {
            if (conf != null)
            {
                if (conf is MlgOperationArgumentOutputSettingsModbusRtu && conf.CommunicationType == _commtype)
                {
                    MlgOperationArgumentOutputSettingsModbusRtu sett = conf;
                    // Opening and closing the port checks whether the parameters are accepted; any
                    // exception is only logged, and the controller writes below still happen.
                    try
                    {
                        SerialPort p = new SerialPort(_commtype == Service.General.Enums.CommunicationType.ModbusRtu1 ? "COM13" : "COM14", sett.BaudRate, sett.Parity, sett.DataBit, sett.StopBits);
                        p.Open();
                        p.Close();
                        p.Dispose();
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Configure Serial port", System.Diagnostics.TraceEventType.Error, PriorityFilter.SubResult13);
                    }

                    // BeckhoffSerialPortHelper translates the baud rate and data frame and picks
                    // the offsets for the first or second port.
                    AdsManager.WriteAny(_masterNetId, 1022, 62210L, BeckhoffSerialPortHelper.BaudRateOffset(_commtype == Service.General.Enums.CommunicationType.ModbusRtu1), BeckhoffSerialPortHelper.TranslateBaudRate(sett.BaudRate));
                    AdsManager.WriteAny(_masterNetId, 1022, 62210L, BeckhoffSerialPortHelper.DataFrameOffset(_commtype == Service.General.Enums.CommunicationType.ModbusRtu1), BeckhoffSerialPortHelper.TranslateDataFrame(sett.DataBit, (int)sett.StopBits, sett.Parity));

                    // Only ModbusRtu1 gets a slave id, written as ushort.
                    if (_commtype == Service.General.Enums.CommunicationType.ModbusRtu1)
                        AdsManager.WriteAny(_adsPort, ".SlaveID_PlaceA", (ushort)sett.SlaveId);
                }
            }
        }

        protected override void OnFinalize()
        {

        }

        protected override void WriteData(byte[] data, Places place)
        {
            // The place argument is not used; the bytes go to a single output variable, and other
            // communication types write nothing.
            if (_commtype == Service.General.Enums.CommunicationType.ModbusRtu1)
                AdsManager.WriteAny(_adsPort, ".Outputs_Modbus_RTU_PlaceA", data);
        }

        public override CommunicationType CommunicationType
        {
            // This value also tags the action log entries raised by the input callback.
            get { return _commtype; }
        }
    }
}
