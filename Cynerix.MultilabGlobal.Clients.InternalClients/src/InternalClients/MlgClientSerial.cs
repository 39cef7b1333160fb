/*
 * Sends and receives telegrams over serial ports for the Level2 client. MlgClientSerial keeps one
 * Controller per port name. ConfigPort creates or reuses a controller, applies the settings and
 * opens its port. ExecuteSend turns telegram data into bytes and queues them on the worker thread
 * of each matching controller. Each controller talks to an IPort: local ports use
 * System.IO.Ports.SerialPort, while COM7 and COM8 go through PLC variables over ADS. Received
 * bytes are buffered per controller until a whole telegram is found, parsed and handed to
 * Level2InputExecutor.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO.Ports;
using System.Linq;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients.IO;
using Cynerix.MultilabGlobal.Clients.InternalClients.Protocols;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Input;
using Telegram = Cynerix.MultilabGlobal.Telegrams.Telegram;

#endregion

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Level2 sender for serial communication. All per-port state lives in the Controller objects
    /// held in _controllerCollection; this class only routes configuration, probe events and send
    /// requests to them.
    /// </summary>
    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
    public class MlgClientSerial : MlgClientLevel2SenderBase
    {
        #region fields

        /// <summary>
        /// Controllers keyed by port name. Entries are added by the debug port setup and by
        /// ConfigPort, and StopAll disposes and removes all of them.
        /// </summary>
        private ControllerCollection _controllerCollection = new ControllerCollection();

        #endregion

        #region constructor + methods

        /// <summary>
        /// A non-blank debugPort adds a debug controller at construction. With null or whitespace
        /// the client has no controllers until ConfigPort runs.
        /// </summary>
        public MlgClientSerial( String debugPort = null )
        {
            ConfigureDebugPort( debugPort );
            LogHelper.Log( "MlgClientSerial: instance created", System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
        }

        /// <summary>
        /// The debug controller uses NoProtocol and is opened at once; an open failure is only
        /// logged by TryOpenPort. Only this method creates it, so it does not come back after
        /// StopAll clears the collection.
        /// </summary>
        private void ConfigureDebugPort( String debugPort )
        {
            if ( !String.IsNullOrWhiteSpace( debugPort ) )
            {
                Controller controller = new Controller( debugPort, Protocol.NoProtocol ) { IsDebug = true };
                controller.TryOpenPort();
                this._controllerCollection.Add( controller );
            }
        }

        /// <summary>
        /// Called when a configuration update for the serial ports was received.
        /// Configures the port according to the setting type (RS232 or RS485).
        /// </summary>
        /// <param name="conf">
        /// Complete serial port configuration.
        /// Contains also RS232 configu
        /// </param>
        public override ActionResult ConfigPort( MlgOperationArgumentOutputSettings conf )
        {
            // An argument that is null or is not serial settings is ignored, and the method still
            // returns Done.
            if ( conf != null && conf is MlgOperationArgumentOutputSettingsSerial )
            {
                var port = (MlgOperationArgumentOutputSettingsSerial) conf;

                #region main context

                // Failures while creating, configuring or opening the controller are logged and
                // reported as an action log, not thrown; the caller gets Done either way.
                try
                {
                    //section for OS and hardware surveillance
                    var controller = this._controllerCollection.EnsureAvailable( port.COMPort, port.Protocol );
                    // Configure closes the port when its settings change and does not reopen
                    // it, so OpenPort must follow it.
                    controller.Configure( port );
                    controller.OpenPort();

                    //second section: execute function on hardware
                    var text = string.Format( "MlgClientSerial: Configured port {0}", port.COMPort );
                    LogHelper.Log( text, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, text, port.COMPort ) );
                }
                catch ( Exception ex )
                {
                    LogHelper.LogException( ex, string.Format( "MlgClientSerial: Configuring port {0} failure", port.COMPort ), System.Diagnostics.TraceEventType.Error, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "MlgClientSerial: Configured port {0} failure: {1}", port.COMPort, ex.Message ), port.COMPort ) );
                }

                #endregion
            }
            return ActionResult.Done;
        }

        /// <summary>
        /// Disposes every controller, which detaches its receive handler, disposes its worker,
        /// closes its port and clears its configs. The collection is then emptied, so the next
        /// ConfigPort for a port builds a new controller.
        /// </summary>
        public override ActionResult StopAll()
        {
            foreach ( var controller in this._controllerCollection.Values )
            {
                controller.Dispose();
            }
            this._controllerCollection.Clear();
            LogHelper.Log( "MlgClientSerial: StopAll performed", System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
            MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, "Stopping all serial communication", null ) );

            return ActionResult.Done;
        }

        /// <summary>
        /// Each controller decides on its own whether the probe's place concerns it; only those
        /// holding a config for that place clear their pending output.
        /// </summary>
        public override ActionResult OnProbeDetected( MlgOperationArgumentProbeDetected arg )
        {
            foreach ( var controller in this._controllerCollection.Values )
            {
                controller.OnProbeDetected( arg );
            }
            return ActionResult.Done;
        }
        #endregion

        #region Methods - Non Static

        /// <summary>
        /// internal send method
        /// will be called by the Level2 client after all preparations have been made
        /// the force flag has been already evaluated and therefore the send will be forced without evaluation.
        /// </summary>
        /// <param name="place">telegram's target place</param>
        /// <param name="requestedCommunicationType">reason of send</param>
        /// <param name="data">telegram's data</param>
        protected override ActionResult ExecuteSend( Places place, TelegramData data, CommunicationType requestedCommunicationType, String requestedTelegramString = null, ExpandoObject AdditionalData = null )
        {
            // Stays Done unless preparing a telegram fails on at least one controller; the
            // remaining controllers are still served after such a failure.
            ActionResult ret = ActionResult.Done;

            if ( this._controllerCollection != null )
            {
                foreach ( var controller in this._controllerCollection.Values )
                {
                    #region check if e.g. probechanged and such can be executed

                    // A controller sends only if it holds a config for the place and one of two
                    // cases applies. Either the request is Serial and AdditionalData names this
                    // controller's port in its COMPort member, read through dynamic binding at run
                    // time, or the request is Unknown and ShouldSend approves it for that config.
                    // Any other communication type sends nothing here.
                    if ( controller.ConfigCollection.ContainsKey( place ) && ( ( requestedCommunicationType == CommunicationType.Serial && AdditionalData != null && controller.Port.PortName == ( (dynamic) AdditionalData ).COMPort ) || ( requestedCommunicationType == CommunicationType.Unknown && ShouldSend( place, controller.ConfigCollection[place], data, requestedCommunicationType ) ) ) )
                    {
                        #endregion

                        try
                        {
                            var telegramString = null as String;
                            // An explicit telegram string overrides the configured one. Otherwise
                            // the template is looked up in the place's config, by place and by the
                            // telegram application type of the data for that place.
                            if ( !String.IsNullOrEmpty( requestedTelegramString ) )
                            {
                                //requested special telegram
                                telegramString = requestedTelegramString;
                            }
                            else
                            {
                                //default telegram handling
                                Utils.TryAction( () => telegramString = controller.ConfigCollection[place].Telegrams[place][data[place].TelegramAppType] );
                            }
                            // When no template string was found, nothing is queued and the result
                            // stays Done.
                            if ( !String.IsNullOrEmpty( telegramString ) )
                            {
                                var telegram = Telegram.Deserialize( telegramString );
                                controller.QueueSend( place, telegram, data );
                            }
                        }
                        catch ( Exception ex )
                        {
                            // Deserialization or queuing errors mark the whole call Failed and are
                            // logged with port and place; the loop then continues with the next
                            // controller.
                            ret = ActionResult.Failed;
                            var msg = "MlgClientSerial: error preparing telegram on serial port " + controller.Port.PortName + " for place " + place.ToString();
                            LogHelper.LogException( ex, msg, System.Diagnostics.TraceEventType.Error, PriorityFilter.Telegram );
                            MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, msg, controller.Port.PortName ) );
                        }
                    }
                    // Debug controllers are handled after the normal check and on every call,
                    // whatever the place and request type.
                    if ( controller.IsDebug )
                    {
                        LogHelper.Log( "MlgClientSerial: sending debug telegram on port " + controller.Port.PortName, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
                        try
                        {
                            // The debug template is read from debugTelegram.xml on each call; a
                            // missing or invalid file is logged and does not change the result.
                            var telegram = Telegram.DeserializeFile( "debugTelegram.xml" );
                            controller.QueueSend( place, telegram, data );
                        }
                        catch ( Exception ex )
                        {
                            LogHelper.LogException( ex, "MlgClientSerial: error sending debug telegram on port " + controller.Port.PortName, System.Diagnostics.TraceEventType.Error, PriorityFilter.Telegram );
                        }
                    }
                }
            }
            return ret;
        }
        #endregion


        /// <summary>
        /// Serial settings per place for one controller. Only configs that carry telegram templates
        /// are stored, and a later config for the same place replaces the earlier one.
        /// </summary>
        private sealed class ConfigCollection : SerializableDictionary<Places, MlgOperationArgumentOutputSettingsSerial>
        {
            /// <summary>
            /// Throws on null. A config with null or empty Telegrams is ignored, so any config
            /// already stored for that place stays in effect.
            /// </summary>
            public void UpdateConfiguration( MlgOperationArgumentOutputSettingsSerial config )
            {
                //validate
                if ( config == null ) { throw new ArgumentNullException( "config" ); }

                //proceed
                if ( config.Telegrams != null && config.Telegrams.Count > 0 )
                {
                    if ( this.ContainsKey( config.Place ) )
                    {
                        //replace existing
                        this[config.Place] = config;
                    }
                    else
                    {
                        //add
                        this.Add( config.Place, config );
                    }
                }
            }

            /// <summary>
            /// True as soon as one stored config expects ASCII telegram input. An empty collection
            /// gives false, which makes OnDataReceived discard received bytes.
            /// </summary>
            public bool HasInputProcessingEnabled()
            {
                foreach ( var config in Values )
                {
                    if ( config != null && config.InputType == TelegramInputType.AsciiTelegram )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Controllers keyed by the names of their ports, so there is one controller per port.
        /// </summary>
        private sealed class ControllerCollection : SerializableDictionary<string, Controller>
        {
            /// <summary>
            /// Throws on null; the key is taken from the controller's port name.
            /// </summary>
            public void Add( Controller controller )
            {
                //validate
                if ( controller == null ) { throw new ArgumentNullException( "controller" ); }

                //ban duplicates
                this.Add( controller.Port.PortName, controller );
            }

            /// <summary>
            /// Returns the existing controller for the name, or creates, stores and returns a new
            /// one. The protocol argument only applies to a new controller; an existing one keeps
            /// its protocol until Configure sets it.
            /// </summary>
            public Controller EnsureAvailable( string portName, Protocol protocol )
            {
                //validate
                if ( portName == null ) { throw new ArgumentNullException( "portName" ); }

                //proceed
                if ( !this.ContainsKey( portName ) )
                {
                    var controller = new Controller( portName, protocol );
                    this.Add( controller );
                    return controller;
                }
                else
                {
                    return this[portName];
                }
            }
        }

        /// <summary>
        /// Windows based serial port implementation.
        /// </summary>
        private sealed class WindowsSerialPort : SerialPort, IPort
        {
            /// <summary>
            /// Backing fields for the IPort members that SerialPort lacks. This class only stores
            /// them and passes none of them to the port.
            /// </summary>
            private Boolean _highPriority;
            private Int32 _sendDBNr;
            private Int32 _remoteDBNr;


            #region constructor

            /// <summary>
            /// Subscribes to the base DataReceived event so that received bytes are forwarded
            /// through PortReceivedData with this port's name.
            /// </summary>
            public WindowsSerialPort( String portName )
                : base( portName )
            {
                this.DataReceived += this.WindowsSerialPort_DataReceived;
            }

            private void WindowsSerialPort_DataReceived( Object sender, SerialDataReceivedEventArgs e )
            {
                // Reads everything currently buffered in one call and raises PortReceivedData with
                // the port name and the bytes. SerialPort raises DataReceived on a secondary
                // thread, so the controller's receive handling runs there.
                var port = sender as SerialPort;
                Int32 bytesToRead = port.BytesToRead;
                Byte[] recvData = new Byte[bytesToRead];
                port.Read( recvData, 0, bytesToRead );
                if ( PortReceivedData != null )
                {
                    PortReceivedData( PortName, recvData );
                }
            }

            protected override void Dispose( Boolean disposing )
            {
                base.Dispose( disposing );
            }

            #endregion

            #region SerialPort

            /// <summary>
            /// Carries the port name and the bytes read; the Controller filters on the name.
            /// </summary>
            public event Action<String, Byte[]> PortReceivedData;

            #endregion

            public Protocol UsedProtocol { get; set; }
            public bool HighPriority { get => _highPriority; set => _highPriority = value; }
            public int SendDBNr { get => _sendDBNr; set => _sendDBNr = value; }
            public int RemoteDBNr { get => _remoteDBNr; set => _remoteDBNr = value; }
        }

        /// <summary>
        /// Beckhoff PLC serial port adapter.
        /// </summary>
        private sealed class PlcSerialPort : IPort
        {
            /// <summary>
            /// Port settings are only held here. Open pushes them to the PLC, so changes take
            /// effect the next time the port is opened.
            /// </summary>
            private String _portName;
            private Int32 _baudRate;
            private Int32 _dataBits;
            private Parity _parity;
            private StopBits _stopBits;
            private Handshake _handshake;
            private Boolean _isOpen;
            private Protocol _usedProtocol;
            private bool _highPriority;
            private int _sendDBNr;
            private int _remoteDBNr;
            private byte[] _masterNetId;

            public string PortName { get => _portName; set => _portName = value; }
            public int BaudRate { get => _baudRate; set => _baudRate = value; }
            public int DataBits { get => _dataBits; set => _dataBits = value; }
            public Parity Parity { get => _parity; set => _parity = value; }
            public StopBits StopBits { get => _stopBits; set => _stopBits = value; }
            /// <summary>
            /// BytesToRead is not available for the PLC port and throws. BytesToWrite is always 0,
            /// so the wait loop in WriteData ends at once after a write.
            /// </summary>
            public int BytesToRead => throw new NotSupportedException();
            public int BytesToWrite => 0;
            public Handshake Handshake { get => _handshake; set => _handshake = value; }
            public bool IsOpen => _isOpen;
            public Protocol UsedProtocol { get => _usedProtocol; set => this._usedProtocol = value; }
            public bool HighPriority { get => _highPriority; set => _highPriority = value; }
            public int SendDBNr { get => _sendDBNr; set => _sendDBNr = value; }
            public int RemoteDBNr { get => _remoteDBNr; set => _remoteDBNr = value; }

            //As the twincat 3.1 supports serial communication via ams port number 811  we are using it.
            private int _plcPort = 811;
            /// <summary>
            /// Handle of the receive-block notification, -1 until Open registers one. Close removes
            /// it together with the notification handler.
            /// </summary>
            private int _receivedDataNotifier = -1;
            private TwinCAT.Ads.AdsNotificationEventHandler _receivedDataHandler;

            /// <summary>
            /// Initializes a new instance of the <see cref="PlcSerialPort"/> class.
            /// DB9 -> SendData
            /// DB10 -> ReceivedData
            /// </summary>
            /// <param name="portName">Name of the port.</param>
            public PlcSerialPort( String portName )
            {
                PortName = portName;
                // The net id is read once here from the process image and is the target of the
                // interface configuration writes in Open.
                this._masterNetId = (byte[])AdsManager.ReadAny( (int)AdsPort.TCProcessImage, 0xF030, 16, typeof( byte[] ), new int[] { 6 } );
            }

            public void Close()
            {
                // Clears the PLC flag that enables this channel. COM7 selects the variables ending
                // in 1 and any other name those ending in 2; the same choice repeats in Open and
                // Write.
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".UsePlcCOMPort1" : ".UsePlcCOMPort2", false );
                // The notification handle and its handler are released on close. Open creates new
                // ones, so open and close must stay paired.
                AdsManager.RemoveVariableHandle( this._plcPort, this._receivedDataNotifier );
                AdsManager.RemoveAdsNotification( this._plcPort, this._receivedDataHandler );
                this._isOpen = false;
            }

            /// <summary>
            /// Configures the serial driver, then the interface, then the PLC channel variables,
            /// and finally registers for changes of the receive block. Each Open registers a new
            /// notification, which the removal in Close matches.
            /// </summary>
            public void Open()
            {
                #region Configure Driver
                try
                {
                    //Dummy because the SerialPort driver needs to be setup at least once before communication to PLC
                    SerialPort dummyPort = new SerialPort( PortName, BaudRate, Parity, DataBits, StopBits );

                    dummyPort.Open();
                    dummyPort.Close();
                    dummyPort.Dispose();
                }

                catch ( Exception e )
                {
                    // A failure of the dummy port is only logged, and Open continues with the ADS
                    // writes.
                    MlgLogger.Instance.WriteLogEntryAssync( e, "Configure Serial port", System.Diagnostics.TraceEventType.Error, PriorityFilter.Communication );
                }

                #endregion

                #region Configure interface (CONFIGURE_INTERFACE)
                // Writes the translated baud rate and data frame to the offsets of this channel;
                // COM7 picks the first channel's offsets. The helper class supplies both the
                // offsets and the translated values.
                AdsManager.WriteAny( this._masterNetId, 1008, 62210L /*SERIAL_PORTS*/, BeckhoffSerialPortHelper.BaudRateOffset( this.PortName == "COM7" ), BeckhoffSerialPortHelper.TranslateBaudRate( BaudRate ) );
                AdsManager.WriteAny( this._masterNetId, 1008, 62210L /*SERIAL_PORTS*/, BeckhoffSerialPortHelper.DataFrameOffset( this.PortName == "COM7" ), BeckhoffSerialPortHelper.TranslateDataFrame( DataBits, (int)StopBits, Parity ) );
                #endregion

                // Enables the channel, then tells the PLC whether to use the 3964R procedure,
                // which is true only for Serial_3964R and not for Serial_3964R_RK512.
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".UsePlcCOMPort1" : ".UsePlcCOMPort2", true );
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".COM1_VIA_3964R" : ".COM2_VIA_3964R", UsedProtocol == Protocol.Serial_3964R );
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".HighPriority1" : ".HighPriority2", HighPriority );
                // Both block numbers are cast to byte, so only values 0 to 255 reach the PLC
                // unchanged; 300, for example, would arrive as 44.
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".SendFetchDBNr1" : ".SendFetchDBNr2", (byte)SendDBNr );
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".RemoteDBNr1" : ".RemoteDBNr2", (byte)RemoteDBNr );

                // The length is computed once per Open and captured by the handler below. A
                // protocol change therefore needs a close and reopen, which Configure does when
                // HasChanges sees a different protocol.
                var recvStreamLength = GetStreamLength();
                // Registers for changes of the receive block, .DB10 for COM7 and .DB12 otherwise,
                // reading recvStreamLength bytes as a byte array.
                this._receivedDataNotifier = AdsManager.AddDeviceNotification( this._plcPort, PortName == "COM7" ? ".DB10" : ".DB12"
                , recvStreamLength, TransferMode.OnChange, 10, 0, typeof( byte[] ) );

                var hndlr = new AdsManager.NotificationHandler( ( sender, e ) =>
                {
                    // Notifications for other handles, or arriving with no subscriber, are
                    // ignored.
                    if ( e.NotificationHandle == this._receivedDataNotifier && PortReceivedData != null )
                    {
                        PortReceivedData( PortName, AdsManager.GetBytes( e, recvStreamLength ) );
                        // After forwarding, the receive block is overwritten with zeros, so the
                        // next telegram written there is again a change, even when its bytes
                        // repeat the last one.
                        AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".DB10" : ".DB12", new byte[recvStreamLength] );
                    }
                } );
                this._receivedDataHandler = AdsManager.AdsNotification( this._plcPort, hndlr );
                this._isOpen = true;
            }

            /// <summary>
            /// Block size used on the PLC side for this protocol: 128 bytes for Serial_3964R_RK512
            /// and 255 for every other protocol.
            /// </summary>
            private int GetStreamLength()
            {
                const int defaultStreamLength = 255;
                const int smallStreamLength = 128;
                //if undefined stream length it will return VB byte array database error.
                if ( UsedProtocol == Protocol.Serial_3964R_RK512 )
                {
                    return smallStreamLength;
                }
                return defaultStreamLength;
            }

            /// <summary>
            /// Copies the data into the send block, writes its length, then sets the start flag for
            /// the protocol. The start flag is written last, after the data and length are in
            /// place.
            /// </summary>
            public void Write( Byte[] buffer, Int32 offset, Int32 count )
            {
                var length = buffer.Length;
                var streamLength = GetStreamLength();
                // Example with a 255-byte block: 300 bytes are logged as resized, and only the
                // first 255 are sent, with length 255.
                if ( buffer.Length > streamLength )
                {
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format("{3} {2}: Data length was {0} bytes and is resized to the maximum buffer capacity of {1} bytes.", 
                        buffer.Length, streamLength, CommunicationType.Serial.ToString(),PortName), PortName ) );
                    length = streamLength;
                }

                // Pads or cuts the local copy to the block size, because the send variable is
                // written as a full block. 10 bytes become 255 with zeros after the data, while
                // the length stays 10. The caller's array is not modified.
                Array.Resize( ref buffer, streamLength );
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".DB9" : ".DB11", buffer );
            
                // The length is written as one byte; the block sizes keep it at 255 or below.
                AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".DB9Length" : ".DB11Length", (byte)length );
                // Serial_3964R is started through the 3964R transmit flag; every other protocol,
                // Serial_3964R_RK512 included, through the plain send flag.
                if ( UsedProtocol == Protocol.Serial_3964R )
                {
                    AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".P3964R1_TxStart" : ".P3964R2_TxStart", true );
                }
                else
                {
                    AdsManager.WriteAny( this._plcPort, PortName == "COM7" ? ".Send1" : ".Send2", true );
                }
            }

            public event Action<String, Byte[]> PortReceivedData;
        }

        /// <summary>
        /// Controller class which manages a serial port connection.
        /// </summary>
        private sealed class Controller : IDisposable
        {
            #region internal constants and enumerations
            /// <summary>
            /// COM7 and COM8 decide the port type in the constructor and the driver mode write in
            /// Configure.
            /// </summary>
            public const String RS485_1 = "COM5";
            public const String RS485_2 = "COM6";
            public const String RS232_1 = "COM7";
            public const String RS232_2 = "COM8";
            #endregion

            private IPort _port;
            /// <summary>
            /// Place configs for this port. HasInputProcessingEnabled over them decides whether
            /// received data is parsed, and ExecuteSend reads the telegram templates from them.
            /// </summary>
            private ConfigCollection _configCollection = new ConfigCollection();
            /// <summary>
            /// Worker that runs WriteData for each queued buffer, so writes happen off the caller's
            /// thread; OnProbeDetected clears its pending items.
            /// </summary>
            private WorkerThread _outputWorker;
            /// <summary>
            /// Bytes received so far that do not yet form a parsed telegram. It is cleared after a
            /// successful parse, on a protocol change and when input processing is off.
            /// </summary>
            private Queue<Byte> _inputBuffer = new Queue<Byte>();
            private Protocol _protocol;
            /// <summary>
            /// Marks Dispose as done, so a second call does nothing.
            /// </summary>
            private volatile Boolean _disposed;

            #region constructor

            /// <summary>
            /// Binds the controller to the port, subscribes to its received data and starts the
            /// output worker, named after the port, before any send can be queued.
            /// </summary>
            public Controller( IPort port )
            {
                //validate
                if ( port == null )
                {
                    throw new ArgumentNullException( "port" );
                }

                //proceed
                this._port = port;
                this._port.PortReceivedData += this.OnDataReceived;

                this._outputWorker = new WorkerThread( this._port.PortName + "_Worker" );
                this._outputWorker.EmptyQueueOnDisposal = false;
                this._outputWorker.Start();
            }

            /// <summary>
            /// COM7 and COM8 are the PLC's serial terminals (reached over ADS); any other name is a local serial port.
            /// </summary>
            public Controller( String portName, Protocol protocol )
                : this( portName == RS232_1 || portName == RS232_2 ? (IPort)new PlcSerialPort( portName ) : new WindowsSerialPort( portName ) )
            {
                // Set after the chained constructor has run, so the port and worker exist first.
                // It is written to the field, so the property's buffer clear and log do not run
                // here.
                this._protocol = protocol;
            }

            /// <summary>
            /// Packs the driver mode flags of a config into the byte that Configure writes to the
            /// process image.
            /// </summary>
            private static byte generateByte( MlgOperationArgumentOutputSettingsSerial conf )
            {
                return generateByte( conf.RxActive, conf.TxActive, conf.RtsActive, conf.CtsActive, conf.SelectTTY_RS232, conf.Loopback, conf.RS232Active );
            }

            private static byte generateByte( 
                bool TTY_RX_Active
            ,   bool TTY_TX_Active
            ,   bool TTY_RTS_Active
            ,   bool TTY_CTS_Active
            ,   bool SelectTTY_RS232
            ,   bool Loopback
            ,   bool RS232Active 
            )
            {
                // Each flag is one bit, from RX in bit 0 up to RS232 mode in bit 6; bit 7 stays 0.
                // Example: RX, TX and RS232 active and the rest false give 1 + 2 + 64 = 67 (0x43).
                return
                (byte)(
                    ( TTY_RX_Active ? 1 : 0 ) << 0
                    //00000001 - RCV - In Driver.  Out over USB

                |   ( TTY_TX_Active ? 1 : 0 ) << 1
                    //00000010 - Trans - In Driver.  Out over USB

                |   ( TTY_RTS_Active ? 1 : 0 ) << 2
                    //00000100 - RTS - In Driver

                |   ( TTY_CTS_Active ? 1 : 0 ) << 3
                    //00001000 - CTS - In Driver

                |   ( SelectTTY_RS232 ? 1 : 0 ) << 4
                    //00010000 - Not used in PLC

                |   ( Loopback ? 1 : 0 ) << 5
                    //00100000 - Loop Back - PLC

                |   ( RS232Active ? 1 : 0 ) << 6
                    //01000000 - RS0232 - Mode Select - PLC
                )
                ;
            }
            #endregion

            #region private methods

            /// <summary>
            /// Checks if the given <paramref name="config"/> parameter will alter the configuration.
            /// </summary>
            /// <param name="config">The new configuration.</param>
            /// <returns>
            /// True, if the handle needs to be closed and opened to apply the new configuration.
            /// </returns>
            private Boolean HasChanges( MlgOperationArgumentOutputSettingsSerial config )
            {
                // Compares each setting in turn and returns true at the first difference. A config
                // that matches the port's current values therefore leaves the port open and its
                // settings untouched.
                if ( Port.BaudRate != config.BaudRate )
                {
                    return true;
                }
                if ( Port.Parity != config.Parity )
                {
                    return true;
                }
                if ( Port.DataBits != config.DataBit )
                {
                    return true;
                }
                if ( Port.StopBits != config.StopBits )
                {
                    return true;
                }
                if ( Port.Handshake != config.Handshake )
                {
                    return true;
                }
                // The PLC port hands protocol, priority and block numbers to the PLC on open.
                if ( Port.UsedProtocol != config.Protocol || Port.HighPriority != config.HighPriority
                || Port.SendDBNr != config.SendDBNr || Port.RemoteDBNr != config.RemoteDBNr )
                {
                    return true;
                }

                return false;
            }

            [SuppressMessage( "Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope" )]
            private void WriteData( Object state )
            {
                try
                {
                    // Runs on the output worker with the copied range from QueueSend, so later
                    // changes to the caller's array do not affect it.
                    var bytes = (Byte[])state;

                    //output log
                    var hexaString = "0x " + BitConverter.ToString( bytes ).Replace( '-', ' ' );
                    var asciiString = ByteConverter.ExtendedASCIIEncoding.GetString( bytes );
                    var log = string.Format( "{0} data scheduled to send:\r\nHex: {1}\r\nAscii: {2}", Port.PortName, hexaString, asciiString );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );

                    // Opens the port again if it was closed, for example by Configure. A failed
                    // open is logged by TryOpenPort, and the write is still attempted.
                    TryOpenPort();

                    //output
                    this.Port.Write( bytes, 0, bytes.Length );

                    //output log
                    log = string.Format( "{0} data send started:\r\nHex: {1}\r\nAscii: {2}", Port.PortName, hexaString, asciiString );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );

                    // Polls every 5 ms until the driver's output buffer is empty before logging
                    // completion. For the PLC port BytesToWrite is 0, so the loop is skipped.
                    while ( this.Port.BytesToWrite != 0 )
                    {
                        System.Threading.Thread.Sleep( 5 );
                    }

                    //output log
                    log = string.Format( "{0} data send completed:\r\nHex: {1}\r\nAscii: {2}", Port.PortName, hexaString, asciiString );

                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );

                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );
                }
                catch ( Exception ex )
                {
                    // Send errors are logged and reported here and are not rethrown to the worker.
                    LogHelper.LogException( ex, "failure sending message ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Communication );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, "failure sending message: " + ex.Message, Port.PortName ) );
                }
            }

            /// <summary>
            /// Assembles telegrams from received chunks. Bytes are appended to _inputBuffer until
            /// the parser finds a telegram. A buffer that is too short, fails frame validation or
            /// fails to parse is kept for the next chunk; only a successful parse clears it.
            /// </summary>
            private void DataReceived( byte[] data, string portName )
            {
                LogHelper.Log( string.Format( "{0} >> Data received: [{1}] (Lenght={2})", portName, ByteConverter.ExtendedASCIIEncoding.GetString( data ), data.Length ), System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "{0} >> Data received: [{1}] (Lenght={2})", portName, ByteConverter.ExtendedASCIIEncoding.GetString( data ), data.Length ), portName ) );

                //prepare
                var inputTelegram = new InputTelegram();

                var length = 0;
                // For both 3964R protocols the chunk alone is first cut to the telegram length
                // found in it, so bytes after that telegram are not buffered; -1 leaves the chunk
                // whole.
                if ( this.Protocol == Protocol.Serial_3964R || this.Protocol == Protocol.Serial_3964R_RK512 )
                {
                    length = inputTelegram.GetTelegramLength( new Queue<Byte>( data ) );
                    if ( length != -1 )
                    {
                        Array.Resize( ref data, length );
                    }
                }
                foreach ( var item in data )
                {
                    this._inputBuffer.Enqueue( item );
                }
                // The length is then measured over everything buffered so far; -1 means no
                // telegram yet, and the bytes stay buffered.
                length = inputTelegram.GetTelegramLength( this._inputBuffer );
                if ( length == -1 )
                {
                    // no telegram found -> return
                    return;
                }



                // For the STX protocols the three frame bytes, STX, ETX and BCC, are added to the
                // length the parser found.
                switch ( this._protocol )
                {
                    case Protocol.STX_BCC_ETX:
                    case Protocol.STX_ETX_BCC:
                        //ending characters
                        length += 3;
                        break;
                    default:
                        break;
                }

                // Example: a 10-byte payload in STX framing needs 13 buffered bytes; with 11 bytes
                // buffered the method logs and waits.
                if ( this._inputBuffer.Count < length )
                {
                    LogHelper.Log( string.Format( "{0} ! Waiting for more bytes ... (Buffer size: {1})", portName, _inputBuffer.Count ), System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "{0} ! Waiting for more bytes ... (Buffer size: {1})", portName, _inputBuffer.Count ), portName ) );
                    // telegram is incomplete -> wait for more data
                    return;
                }

                // Drops bytes from the front until exactly length remain, so only the newest
                // length bytes form the telegram. With 15 buffered and length 13, the two oldest
                // bytes are discarded.
                while ( this._inputBuffer.Count > length )
                {
                    this._inputBuffer.Dequeue();
                }
                var buffer = new Byte[length];
                var input = this._inputBuffer.ToArray();

                switch ( this._protocol )
                {
                    case Protocol.STX_BCC_ETX:
                    case Protocol.STX_ETX_BCC:
                        //validate
                        try
                        {
                            // Checks the frame with the BCC before or after ETX. Any failure is
                            // treated as an incomplete telegram, and the buffer is kept. On
                            // success, length − 3 payload bytes, starting after STX, are copied to
                            // buffer.
                            StxEtxProtocol.Validate( input, ( this._protocol == Protocol.STX_BCC_ETX ? StxEtxProtocol.BccPosition.BeforeEtxChar : StxEtxProtocol.BccPosition.AfterEtxChar ) );
                        }
                        catch ( Exception ex )
                        {
                            LogHelper.Log( string.Format( "{0} ! Waiting for more bytes ... ({1})", portName, ex.Message ), System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                            MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "{0} ! Waiting for more bytes ... ({1})", portName, ex.Message ), portName ) );
                            // telegram is incomplete -> wait for more data
                            return;
                        }

                        //process
                        Array.Copy( input, 1, buffer, 0, length - 3 );
                        break;
                    // Other protocols pass the buffered bytes to the parser unchanged.
                    default:
                        //default packaging
                        buffer = input;
                        break;
                }
                try
                {
                    // Parsed input goes to Level2InputExecutor. The buffer is cleared only after
                    // that call returns, so a parse or execution error keeps the bytes for the
                    // next chunk.
                    Level2InputExecutor.ExecuteAsciiInputTelegram( inputTelegram.Parse( buffer ) );
                    this._inputBuffer.Clear();
                }
                catch ( Exception ex )
                {
                    LogHelper.Log( string.Format( "{0} ! Waiting for more bytes ... ({1})", portName, ex.Message ), System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "{0} ! Waiting for more bytes ... ({1})", portName, ex.Message ), portName ) );
                    // telegram is incomplete -> wait for more data
                    return;
                }
                // The success log shows the bytes that were parsed, as hex and as extended ASCII.
                var hexaString = "0x " + BitConverter.ToString( buffer ).Replace( '-', ' ' );
                var asciiString = ByteConverter.ExtendedASCIIEncoding.GetString( buffer );
                var log = string.Format( "COM port {0} data received {1} -> {2}", portName, hexaString, asciiString );
                LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, portName ) );
            }

            #endregion

            /// <summary>
            /// Set only for the controller created from the constructor's debug port; ExecuteSend
            /// then queues debugTelegram.xml on it for every send.
            /// </summary>
            public Boolean IsDebug { get; set; }

            public IPort Port
            {
                get
                {
                    return this._port;
                }
            }

            public ConfigCollection ConfigCollection
            {
                get
                {
                    return this._configCollection;
                }
            }

            /// <summary>
            /// Protocol used to frame output in QueueSend and to split input in DataReceived.
            /// </summary>
            public Protocol Protocol
            {
                get
                {
                    return this._protocol;
                }
                set
                {
                    // Only a real change clears the input buffer and logs the change, because
                    // bytes gathered under the old framing cannot be completed under the new one.
                    if ( this._protocol != value )
                    {
                        this._protocol = value;
                        if ( this._inputBuffer != null )
                        {
                            this._inputBuffer.Clear();
                        }
                        var log = string.Format( "protocol for port {0} changed: {1}", Port.PortName, this._protocol.ToString() );
                        LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                        MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );
                    }
                }
            }

            /// <summary>
            /// Called when serial communication is received detected.
            /// </summary>
            /// <param name="portName">Name of the port.</param>
            /// <param name="data">The data.</param>
            private void OnDataReceived( string portName, byte[] data )
            {
                // Ignores events that carry another port's name.
                if ( portName == this.Port.PortName )
                {
                    try
                    {
                        // Without a config that expects ASCII input, received bytes are dropped
                        // and any partial telegram is cleared.
                        if ( this._configCollection.HasInputProcessingEnabled() )
                        {
                            DataReceived( data, portName );
                        }
                        else
                        {
                            _inputBuffer.Clear();
                        }
                    }
                    catch ( Exception ex )
                    {
                        // Receive errors are logged at Information level and reported; they are
                        // not passed back to the port's event.
                        LogHelper.LogException( ex, string.Format( "COM port {0} received data failure", portName ), System.Diagnostics.TraceEventType.Information, PriorityFilter.Debug );
                        MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "COM port {0} received data failure: {1}", portName, ex.Message ), portName ) );
                    }
                }
            }

            /// <summary>
            /// Configures the serial port.
            /// </summary>
            /// <param name="config">The configuration which should be applied.</param>
            public void Configure( MlgOperationArgumentOutputSettingsSerial config )
            {
                //validate
                if ( config == null )
                {
                    throw new ArgumentNullException( "config" );
                }

                //safety net for debugging
                if ( config.COMPort != this.Port.PortName )
                {
                    // A config for another port is rejected with ArgumentException before anything
                    // changes.
                    throw new ArgumentException( string.Format( "config {0} is not applicable to port {1}", config.COMPort, this.Port.PortName ), "config" );
                }

                // Only when a setting differs is the port closed and every setting, the PLC ones
                // included, copied to it. Equal settings keep an open port running.
                if ( HasChanges( config ) )
                {
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, "Starting serial communication on " + config.COMPort, config.COMPort ) );

                    //close port
                    TryClosePort();

                    //applied changed parameters
                    this.Port.BaudRate = config.BaudRate;
                    this.Port.Parity = config.Parity;
                    this.Port.DataBits = config.DataBit;
                    this.Port.StopBits = config.StopBits;
                    this.Port.Handshake = config.Handshake;
                    this.Port.UsedProtocol = config.Protocol;
                    this.Port.HighPriority = config.HighPriority;
                    this.Port.RemoteDBNr = config.RemoteDBNr;
                    this.Port.SendDBNr = config.SendDBNr;

                    #region log

                    var log = string.Format( "COM port {0} configured with Baudrate {1}; Parity {2}; Databits {3}; Stopbits {4}; Handshake {5}"
                    , config.COMPort
                    , config.BaudRate
                    , config.Parity
                    , config.DataBit
                    , config.StopBits
                    , config.Handshake );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, config.COMPort ) );
                    #endregion
                }

                //Configure Driver Mode, Loopback etc.
                if ( Port.PortName == RS232_1 || Port.PortName == RS232_2 )
                {
                    // For the PLC ports the driver mode byte is written on every Configure,
                    // changed or not, to the process image variable Serial1 for COM7 and Serial2
                    // otherwise.
                    var param = generateByte( config );

                    string s = "Internal Automation.Outputs.Serial";
                    s = s + ( config.COMPort == RS232_1 ? "1" : "2" );


                    AdsManager.WriteAny( (int)AdsPort.TCProcessImage, s, param );

                    LogHelper.Log( "MlgClientSerial: Ads serial output automation written for " + Port.PortName, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
                }

                //updated saved config
                this.ConfigCollection.UpdateConfiguration( config );
                // The config is stored before the protocol is set; a protocol change then clears
                // the input buffer.
                this.Protocol = config.Protocol;
            }

            /// <summary>
            /// Looks for a stored config for the probe's place. A null argument, or a place without
            /// a config, does nothing.
            /// </summary>
            public void OnProbeDetected( MlgOperationArgumentProbeDetected arg )
            {
                if ( arg != null )
                {
                    var place = arg.Place;
                    var resultPlace = this.ConfigCollection.Values.ToList().FirstOrDefault( delegate ( MlgOperationArgumentOutputSettingsSerial config ) { return config.Place == place; } );

                    if ( resultPlace != null )
                    {
                        // Removes all buffers still waiting on the output worker for this port.
                        this._outputWorker.Clear();
                        var log = string.Format( "{0} probe detected on {1}: {2} expired all messages queued to be send", arg.ProbeType.ToString(), place.ToString(), Port.PortName );
                        LogHelper.Log( log, System.Diagnostics.TraceEventType.Warning, PriorityFilter.Communication );
                        MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );
                    }
                }
            }

            /// <summary>
            /// Builds bytes from the template and the data for place, frames them for the protocol
            /// and queues them. Returns false when data or telegram is null, or when framing yields
            /// null.
            /// </summary>
            public Boolean QueueSend( Places place, Telegram telegram, TelegramData data )
            {
                if ( data == null )
                {
                    // needed data is missing
                    LogHelper.Log( "MlgClientSerial: no data available for place " + place.ToString(), System.Diagnostics.TraceEventType.Warning, PriorityFilter.Communication );
                    return false;
                }

                if ( telegram == null )
                {
                    LogHelper.Log( "MlgClientSerial: could not deserialize telegram for place " + place.ToString(), System.Diagnostics.TraceEventType.Warning, PriorityFilter.Communication );
                    return false;
                }

                var buffer = telegram.GetBytes( data[place] );

                // STX protocols wrap the bytes with the BCC before or after ETX. NoProtocol and
                // all other protocols, the 3964R ones included, send the bytes unchanged.
                switch ( this._protocol )
                {
                    case Protocol.STX_BCC_ETX:
                        buffer = StxEtxProtocol.CreateStxEtxMessage( buffer, StxEtxProtocol.BccPosition.BeforeEtxChar );
                        break;
                    case Protocol.STX_ETX_BCC:
                        buffer = StxEtxProtocol.CreateStxEtxMessage( buffer, StxEtxProtocol.BccPosition.AfterEtxChar );
                        break;
                    case Protocol.NoProtocol:
                        // no changes to the data because transparent mode is used here
                        break;
                    default:
                        break;
                }
                if ( buffer == null )
                {
                    LogHelper.Log( "MlgClientSerial: wanted to send for place " + place.ToString() + ", but nothing to send.", System.Diagnostics.TraceEventType.Warning, PriorityFilter.Communication );
                    return false;
                }
                return QueueSend( buffer, 0, buffer.Length );
            }

            /// <summary>
            /// Queues a string to be send on the serial port.
            /// </summary>
            /// <param name="message">The string content.</param>
            /// <returns>True, if message was queued.</returns>
            public Boolean QueueSend( String message )
            {

                //validate file
                if ( message == null )
                {
                    return false;
                }

                //proceed
                var buffer = System.Text.Encoding.ASCII.GetBytes( message );
                // ASCII encoding turns characters outside ASCII into '?'. A null message returns
                // false; an empty one yields no bytes, which the byte overload rejects.
                return QueueSend( buffer, 0, buffer.Length );
            }

            /// <summary>
            /// Queues binary data to be send on the serial port.
            /// </summary>
            /// <param name="output">Output buffer.</param>
            /// <param name="offset">Offset.</param>
            /// <param name="length">Length of data to read.</param>
            /// <returns>True, if data is queued successfully, otherwise false.</returns>
            public Boolean QueueSend( Byte[] output, Int32 offset, Int32 length )
            {
                //validate
                if ( output == null || output.Length == 0
                || offset < 0 || offset >= output.Length
                || length <= 0 || ( offset + length ) > output.Length )
                {
                    // Rejects a null or empty array and any range outside it. Example: for 5
                    // bytes, offset 2 with length 3 is accepted, but offset 2 with length 4 is
                    // not.
                    return false;
                }

                try
                {
                    // take the range of bytes from the buffer to be send
                    var buffer = new Byte[length];
                    // The range is copied so that the queued work does not share the caller's
                    // array.
                    Array.Copy( output, offset, buffer, 0, length );

                    //output log
                    var hexaString = "0x " + BitConverter.ToString( buffer ).Replace( '-', ' ' );
                    var asciiString = ByteConverter.ExtendedASCIIEncoding.GetString( buffer );
                    var log = string.Format( "{0} queuing message to send:\r\nHex: {1}\r\nAscii: {2}", Port.PortName, hexaString, asciiString );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Communication );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );

                    //queue for sending
                    this._outputWorker.QueueUserWorkItem( this.WriteData, buffer );

                    //done
                    return true;
                }
                catch ( Exception ex )
                {
                    LogHelper.LogException( ex, "failure queuing message to send", System.Diagnostics.TraceEventType.Error, PriorityFilter.Communication );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, "failure queuing message to send: " + ex.Message, Port.PortName ) );
                    return false;
                }
            }

            /// <summary>
            /// Attempts to opens the serial port but doesn't propagate any errors.
            /// </summary>
            /// <returns></returns>
            public Boolean TryOpenPort()
            {
                // Used where an open failure should not stop the caller, such as the debug port
                // setup and WriteData.
                try
                {
                    OpenPort();
                    return true;
                }
                catch ( Exception ex )
                {
                    LogHelper.LogException( ex, string.Format( "MlgClientSerial: port {0} opening failure", Port.PortName ), System.Diagnostics.TraceEventType.Error, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "MlgClientSerial: port {0} opening failure: {1}", Port.PortName, ex.Message ), Port.PortName ) );
                    return false;
                }
            }

            /// <summary>
            /// Opens the serial port if not already opened.
            /// </summary>
            public void OpenPort()
            {
                // Opening an already open port is skipped, so repeated calls just return.
                if ( !Port.IsOpen )
                {
                    Port.Open();
                    var log = string.Format( "MlgClientSerial: port {0} opened", Port.PortName );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );
                }
            }

            /// <summary>
            /// Attempts to close the serial port but doesn't propagate any errors.
            /// </summary>
            /// <returns></returns>
            public Boolean TryClosePort()
            {
                // Used by Configure and Dispose, so a close failure is logged instead of thrown.
                try
                {
                    ClosePort();
                    return true;
                }
                catch ( Exception ex )
                {
                    LogHelper.LogException( ex, string.Format( "MlgClientSerial: port {0} closing failure", Port.PortName ), System.Diagnostics.TraceEventType.Error, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, string.Format( "MlgClientSerial: port {0} closing failure: {1}", Port.PortName, ex.Message ), Port.PortName ) );
                    return false;
                }
            }

            /// <summary>
            /// Closes the serial port if not already closed.
            /// </summary>
            public void ClosePort()
            {
                // Closing an already closed port does nothing; for the PLC port, Close also
                // removes the receive notification.
                if ( Port.IsOpen )
                {
                    Port.Close();
                    var log = string.Format( "MlgClientSerial: port {0} closed", Port.PortName );
                    LogHelper.Log( log, System.Diagnostics.TraceEventType.Information, PriorityFilter.Telegram );
                    MlgClientManager.Instance.Execute( new MlgOperationArgumentLevel2ActionLog( CommunicationType.Serial, log, Port.PortName ) );
                }
            }

            /// <summary>
            /// Detaches from the port first, so no received data reaches the controller while it is
            /// torn down. It then clears the buffer, disposes the worker, closes the port and
            /// clears the configs; _disposed turns later calls into no-ops.
            /// </summary>
            [SuppressMessage( "Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults" )]
            public void Dispose()
            {
                if ( !this._disposed )
                {
                    this.Port.PortReceivedData -= this.OnDataReceived;
                    Utils.TryAction( () => this._inputBuffer.Clear() );
                    Utils.TryAction( () => this._outputWorker.Dispose() );
                    TryClosePort();
                    Utils.TryAction( () => this.ConfigCollection.Clear() );
                    this._disposed = true;
                }
            }
        }

        /// <summary>
        /// Serial port abstraction used by the controller.
        /// </summary>
        public interface IPort
        {
            /// <summary>
            /// Members shared by both port kinds. Protocol, priority and block numbers are sent to
            /// the PLC only by the PLC port when it opens, and HasChanges compares all of them.
            /// </summary>
            String PortName { get; set; }
            Int32 BaudRate { get; set; }
            Int32 DataBits { get; set; }
            Parity Parity { get; set; }
            StopBits StopBits { get; set; }
            Int32 BytesToRead { get; }
            Int32 BytesToWrite { get; }
            Handshake Handshake { get; set; }
            Boolean IsOpen { get; }
            Protocol UsedProtocol { get; set; }
            Boolean HighPriority { get; set; }
            Int32 SendDBNr { get; set; }
            Int32 RemoteDBNr { get; set; }

            /// <summary>
            /// Raised with the port name and the received bytes; the Controller subscribes in its
            /// constructor and unsubscribes in Dispose.
            /// </summary>
            event Action<String, Byte[]> PortReceivedData;

            /// <summary>
            /// The controller calls Open and Close only after checking IsOpen, so a PLC port's
            /// notification is added and removed in pairs.
            /// </summary>
            void Close();
            void Open();
            void Write( Byte[] buffer, Int32 offset, Int32 count );
        }

    }
}
