using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Ports;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    /// <summary>
    /// Owns the serial port and one background read loop; a lock serialises writes with reads and
    /// frames are built from an accumulating buffer.
    /// </summary>
    internal sealed class SerialPortController : ISerialPortController
    {
        #region Fields

        private readonly string _portName;

        private SerialPort _port;
        private byte[] _dataBuffer;
        private CancellationTokenSource _cts;
        private ISerialDataListener _listener;

        private readonly object _portLock = new object();

        #endregion

        #region Constructor

        public SerialPortController(string portName)
        {
            _portName = portName;
            ReadSleep = 50;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Settable so another incoming frame parser can be injected; it defaults to the standard
        /// factory.
        /// </summary>
        internal IIncomingTelegramFrameFactory FrameFactory { private get; set; } = new FrameFactory();

        /// <summary>
        /// Delay in milliseconds between polls of the read loop; the default of 50 is about 20
        /// polls per second.
        /// </summary>
        public int ReadSleep { get; private set; }

        #endregion

        #region ISerialPortController implementation

        public void Start()
        {
            // check whether given port name exists in the list of all available serialports in this machine
            var currentPorts = SerialPort.GetPortNames();
            // The comparison ignores case, so "com3" finds COM3, and a name such as /dev/ttyS0
            // keeps its case for opening.
            if (currentPorts.All(cp => !string.Equals(cp, _portName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException(
                    $"Port '{_portName}' is not found on this machine. The available ports are {string.Join(", ", currentPorts)}.");
            }

            // create the cancellationtoken source 
            _cts = new CancellationTokenSource();

            // assign the port name to the serial port
            _port = new SerialPort(_portName, 115200, Parity.None, 8, StopBits.One);
            // Port errors are only logged; they never stop the read loop.
            _port.ErrorReceived += _port_ErrorReceived;

            #region Open port

            // open the port
            _port.Open();

            // the Anybus communication reference documentation 1.11 page 18
            // set RTS to false --> Module can send data to the AnValidyBus-X interface
            _port.RtsEnable = true;
            // RTS is pulsed high then left low; low lets the module send data to the interface.
            _port.RtsEnable = false;

            // DTR signal indicates to the module whether the communication bus is activated.
            _port.DtrEnable = true;
            // DTR is pulsed high and then left low; the module reads this line as the state of the
            // communication bus.
            _port.DtrEnable = false;

            #endregion

            // clear databuffer
            _dataBuffer = new byte[0];

            // Listen to the serial port
            Task.Factory.StartNew(StartSerialPortListener, _cts.Token);

            AnybusLogger.Trace("{0} started on {1}.", GetType().Name, _portName);
        }

        #region port eventhandlers

        private void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            AnybusLogger.Warning($"{GetType().Name} port error: {e} - {e.EventType}.");
        }

        #endregion

        /// <summary>
        /// Sets the poll delay as 1000 / frequency, using integer division: 20 gives 50 ms and 3
        /// gives 333 ms. A frequency of zero throws DivideByZeroException.
        /// </summary>
        public void SetFrequency(byte communicationFrequency)
        {
            // convert the frequency to sleep (1000 / frequency)
            ReadSleep = 1000 / communicationFrequency;
        }

        public void AttachListener(ISerialDataListener listener)
        {
            _listener = listener;
        }

        public void DetachListener()
        {
            _listener = null;
        }

        /// <summary>
        /// Recomputes the checksum, drops any partly received bytes, then writes under the port
        /// lock. Write errors are logged and not rethrown, so the caller never sees them.
        /// </summary>
        public void Send(IOutgoingTelegramFrame telegram)
        {
            // re-calculate the CRC of the message because it is still possible that the message is modified before the call of this method
            telegram.CalculateCrc();

            // Serialised after the checksum, so the bytes include the current value.
            var data = telegram.ToBytes();

            // clear databuffer
            _dataBuffer = new byte[0];

            // the listener reads from the same port so we have to make sure that there is only
            // one active send/receive call at one point in time.
            try
            {
                lock (_portLock)
                {
                    if (_port.IsOpen)
                    {
                        // send the generated bytes
                        _port.Write(data, 0, data.Length);

                        AnybusAnalytics.FrameSend();
                    }
                }
            }
            catch (Exception ex)
            {
                AnybusLogger.Exception(ex, ex.Message);
            }
        }

        #endregion

        #region SerialPort private methods

        /// <summary>
        /// Runs until the token is cancelled or the source is cleared. Each pass reads whatever is
        /// waiting, appends it to the buffer, and tries to parse a frame before sleeping.
        /// </summary>
        private void StartSerialPortListener()
        {
            while (true)
            {
                if (_cts == null || _cts.IsCancellationRequested)
                {
                    break;
                }


                lock (_portLock)
                {
                    if (_port.IsOpen)
                    {
                        var available = _port.BytesToRead;
                        if (available > 0)
                        {
                            var buffer = new byte[available];
                            _port.Read(buffer, 0, available);

                            // append received bytes to the currently available dataBuffer
                            var newRootBuffer = new byte[_dataBuffer.Length + buffer.Length];

                            // The old bytes go first and the new bytes after them, so a frame
                            // split across reads can be reassembled, e.g. 4 buffered bytes plus 6
                            // new bytes make 10.
                            Buffer.BlockCopy(_dataBuffer, 0, newRootBuffer, 0, _dataBuffer.Length);
                            Buffer.BlockCopy(buffer, 0, newRootBuffer, _dataBuffer.Length, buffer.Length);

                            _dataBuffer = newRootBuffer;

                            // try to create a valid Frame
                            if (FrameFactory.TryCreate(_dataBuffer, out var frame))
                            {
                                AnybusAnalytics.FrameReceived();

                                // a valid frame is detected
                                _listener?.Receive(frame);
                            }
                        }
                    }
                }

                // The sleep is outside the lock, so Send can take the port between polls.
                Thread.Sleep(ReadSleep);
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Cancels the loop and closes the port only on the first call, so repeated Dispose calls
        /// only log.
        /// </summary>
        public void Dispose()
        {
            if (_cts != null && !_cts.IsCancellationRequested)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;

                lock (_portLock)
                {
                    _port.ErrorReceived -= _port_ErrorReceived;
                    _port.Close();
                    _port.Dispose();
                    _port = null;
                }
            }

            AnybusLogger.Trace("{0} disposed.", GetType().Name);
        }

        #endregion

        #endregion
    }
}
