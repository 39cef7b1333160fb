using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Wireless.Common.Communication
{
    internal class DataLink : IDisposable
    {

        /// This enum is used to label constants against their values.
        private enum GeneralConstants
        {
            MAX_RFFRAME_DATASIZE = 0x5F, /* = 95 = XBEE max rf data buffer size (handled internally) */
            MAX_BYTES_BUFFER = 8192, /* Safe number of bytes we can receive at any one time, but also area overflow safe with extra allocation */
            MILLISECONDS_PER_SECOND = 1000,
            API_RECEIVE_PACKET_DELIM = 0x81, /* Packet Delimiter for normal RX */
            API_TRANSMIT_PACKET_DELIM = 0x81, /* Packet Delimiter for normal TX */
            API_TRANSMIT_COMPLETE_DELIM = 0x82, /* Frame Delimiter for TX Complete */
            API_AT_COMMAND_DELIM = 0xCC, /* Frame Delimiter for AT Command */
            API_AT_COMMAND_RESPONSE_DELIM = 0xCC, /* Frame Delimiter for AT Command Response */
            APIFRAME_OVERHEAD = 7, /* Protocol overhead, Delimiter, Length, FrameType, MAC - 3 Bytes, Checksum */
            APIFRAME_DELIM = 0x7E, /* Protocol frame delimiter Old Custom Protocol */
            NR_OF_TEMP_BYTES = 8, /* = 8 Extra bytes allocated just to the temporary buffer. *** This will never be Beyond 8 bytes. Do not modifiy this logic. */
            MAX_FRAME_TIMEOUT = 3000, /* Max Module Frame Timeout, in milli seconds */
            MAX_FRAME_REM_TIMEOUT = 2000, /* Max Module Remaining Frame Timeout, in milli seconds */
            MAX_DISCONNECT_TIMEOUT = 4000, /* Max timeout when no Data from Module, in milli seconds */
            STANDARD_STATUSMSG_INTERVAL = 10000 /* Status message interval siuggested by the XBEE Module Spec, in milli seconds */
        };

        private int _expectedBytes;
        private int _bytesInReceivedBuffer = 0;
        private Thread _readFromSerialPortThread;
        private byte[] _receivedBuffer = new byte[(int)GeneralConstants.MAX_BYTES_BUFFER];
        private bool _readFromSerialPort = true;
        private byte[] _atCommandResponseFrame;
        private AutoResetEvent _dataReceivedWaitHandle = new AutoResetEvent(false);
        private SerialPort _serialPort;
        private bool _disposed = false;
        private bool _isDisposing = false;
        private readonly bool _persistOpeningPort;
        private bool _isPolling;
        private Thread _pollingThread;
        private Stopwatch _acknowledgementStopwatch = new Stopwatch();
        private AutoResetEvent _acknowledgementWaitHandle;
        private uint _activeDestination;
        private bool _successfulTransmit;
        /// <summary>
        /// -1 means no AT reply is awaited, 0 means an unframed reply is expected, and a positive
        /// value is the byte count of a framed reply. Only the reader thread resets it to -1 on
        /// success, and the waiting caller polls it, hence volatile.
        /// </summary>
        private volatile int _atBytesPending = -1;
        private byte[] _atPendingUnframedResponse = new byte[2];

        /// <summary>
        /// This action is invoked whenever an error has occurred that occurred outside of the transfer process
        /// </summary>
        public event Action<WirelessDriverException> FatalExceptionOccured = a => { };
        /// <summary>
        /// This action is invoked whenever the module is found or the port sniffing thread.
        /// </summary>
        public event Action<bool> Connected = a => { };


        /// <summary>
        /// Handler for Wirless RF Data Packets (This can be used to receive TX Status also)
        /// This handler is extensively used in the driver.
        /// </summary>
        public event MessageReceivedHandler WirelessMessageReceivedHandler;

        /// <summary>
        /// Handler for Wirless RF TX message status.
        /// This handler is extensively used in the driver.
        /// </summary>
        public event MessageTxStatusReceivedHandler WirelessMessageTxStatusReceivedHandler;


        /// <summary>
        /// Constructs a new DataLink instance.
        /// </summary>
        /// <param name="serialSettings">The serial settings to be used by the driver</param>
        public DataLink(SerialSettings serialSettings)
            :
            this(serialSettings, false)
        {

        }

        /// <summary>
        /// Constructs a new DataLink instance.
        /// </summary>
        /// <param name="serialSettings">The serial settings to be used by the driver</param>
        /// <param name="persistOpeningPort">Set to true to keep trying to open the port until you get a valid type.</param>
        public DataLink(SerialSettings serialSettings, bool persistOpeningPort)
        {
            _persistOpeningPort = persistOpeningPort;
            try
            {
                _serialPort = new SerialPort(serialSettings.PortName, serialSettings.BaudRate, serialSettings.Parity, serialSettings.DataBits, serialSettings.StopBits)
                {
                    Handshake = Handshake.None,
                    ReadTimeout = 500,
                    WriteTimeout = 500
                };

                _serialPort.ErrorReceived += (o, e) => WirelessLogger.LogException(new WirelessDriverException(string.Format("Error received on COM port {0} of type {1}.", _serialPort.PortName, e.EventType)));
                _acknowledgementWaitHandle = new AutoResetEvent(false);
                _serialPort.PinChanged += _serialPort_PinChanged;
                _serialPort.DataReceived += _serialPort_DataReceived;
                _serialPort.Open();
                _readFromSerialPortThread = new Thread(ReadFromSerialPort);
                _readFromSerialPortThread.Start();
                // The reader thread is started only after a successful open. The persistent-mode
                // catch paths do not start it.
                Connected?.Invoke(true);
            }
            catch (UnauthorizedAccessException ex)
            {
                // In persistent mode, open failures are not thrown. Polling then retries the open
                // once per second.
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("Unable to open the requested port.", ex);
                }

                StartPolling();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("One or more of the settings to open the requested port are invalid.", ex);
                }

                StartPolling();
            }
            catch (ArgumentException ex)
            {
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("The requested port does not exist.", ex);
                }

                StartPolling();
            }
            catch (System.IO.IOException ex)
            {
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("The requested port is in an invalid state and can not be opened.", ex);
                }

                StartPolling();
            }
            catch (InvalidOperationException ex)
            {
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("The requested port is already open.", ex);
                }

                StartPolling();
            }
            catch (Exception ex)
            {
                if (!_persistOpeningPort)
                {
                    throw new WirelessDriverException("A general exception occurred when opening the requested port.", ex);
                }
                StartPolling();
            }

        }

        private void ReadFromSerialPort()
        {
            try
            {

                while (_readFromSerialPort)
                {
                    // The 20 ms timeout lets the loop notice _readFromSerialPort being cleared,
                    // and it still reads data if a DataReceived signal was missed.
                    _dataReceivedWaitHandle.WaitOne(20);
                    int bytesToRead = _serialPort.BytesToRead;

                    if (bytesToRead > 0)
                    {   //  process whatever is in the serial buffer now
                        byte[] readData = new byte[bytesToRead];
                        _serialPort.Read(readData, 0, bytesToRead);
                        ProcessSerialRec(readData);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while disposing is expected when the port closes under the read, so it
                // is not reported as fatal.
                if (!_isDisposing)
                {
                    FatalExceptionOccured(new WirelessDriverException("Serial communication failed", ex));
                }
                return;
            }
        }

        /// <summary>
        /// Gets the connection state of the data link.
        /// </summary>
        public bool IsConnected
        {
            // This reflects only the polling state, not whether a module answers.
            get { return !_isPolling; }
        }

        private void _serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // In persistent mode, a CTS change is treated as a possible loss of the device and
            // starts polling.
            if (e.EventType == SerialPinChange.CtsChanged && _persistOpeningPort)
            {
                StartPolling();
            }
        }

        private void StartPolling()
        {
            // This guard prevents a second polling thread when several failures or pin changes
            // arrive.
            if (!_isPolling)
            {
                Connected?.Invoke(false);
                _pollingThread = new Thread(Poll);
                _isPolling = true;
                _pollingThread.Start();
            }

        }

        private void Poll()
        {
            while (_isPolling)
            {
                Thread.Sleep(1000);
                try
                {
                    if (!_serialPort.IsOpen)
                    {
                        _serialPort.Open();
                    }
                    if (_readFromSerialPortThread == null)
                    {
                        _readFromSerialPortThread = new Thread(ReadFromSerialPort);
                        _readFromSerialPortThread.Start();
                    }
                    // Clearing the flag ends the loop after this pass and makes IsConnected report
                    // true.
                    _isPolling = false;
                    Connected?.Invoke(true);
                }
                catch (Exception)
                {
                    //
                    // we were not able to open the port we are now polling for.
                }
                WirelessLogger.LogMessage("Polled " + _serialPort?.PortName + ": no device connected.");
            }
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            _dataReceivedWaitHandle?.Set();
        }

        /// <summary>
        /// Performs an AT command with the electrode and waits for a response.
        /// </summary>
        /// <param name="command">The command to be send.</param>
        /// <param name="responseLength">The length of the response to expect.</param>
        /// <returns>The response received from the electrode.</returns>
        public byte[] WirelessPerformAtCommand(byte[] command, int responseLength)
        {
            //
            // only one thread at a time is allowed to execute this routine
            // because it uses the data link singleton from the driver
            //
            lock (_serialPort)
            {
                try
                {
                    //
                    // make sure there is nothing in the serial buffers before we start
                    //
                    _serialPort.DiscardOutBuffer();
                    if (_atBytesPending >= 0)
                    {
                        _atBytesPending = -1;
                    }
                    // The short pause lets bytes already in transit arrive, so DiscardInBuffer
                    // removes them and they are not parsed as this command's reply.
                    Thread.Sleep(6); // allow 5 msecs for in transit data to arrive.
                    _serialPort.DiscardInBuffer();
                    _atBytesPending = -1;

                    //
                    // if this is an unframed AT command then set up to expect an unframed response
                    // otherwise there will be a framed response of the specified length.
                    //
                    if (command.Length >= 5 && command[0] == (byte)GeneralConstants.API_AT_COMMAND_DELIM && command[1] == 0xC1)
                    {
                        _atPendingUnframedResponse[0] = command[2];
                        _atPendingUnframedResponse[1] = command[3];
                        _atBytesPending = 0;
                    }
                    else if (responseLength > 0)
                    {
                        _atBytesPending = responseLength;
                    }

                    //
                    // send the command
                    //
                    WirelessLogger.LogSample(string.Format("TxAt: {0}", BitConverter.ToString(command)));
                    _serialPort.Write(command, 0, command.Length);

                    //
                    // wait (max 1s) for the response
                    //
                    for (int count = 0; responseLength > 0 && count < 10; count++)
                    {
                        WirelessLogger.LogSample(string.Format("TxAt: waiting for {0} bytes", _atBytesPending));
                        if (_atBytesPending < 0)
                        {
                            // _atBytesPending drops below zero only after the reader thread has
                            // stored _atCommandResponseFrame, so the frame is ready when this
                            // check passes.
                            return _atCommandResponseFrame;
                        }
                        Thread.Sleep(100);
                    }

                    //
                    // return null if the response was not received.
                    //
                    _atBytesPending = -1;
                    return null;
                }
                catch (Exception ex)
                {
                    WirelessLogger.LogException(ex);
                    _atBytesPending = -1;
                }

                return null;
            }
        }

        /// <summary>
        /// Sends a signle wireless frame including retries in module firmware.  Waits for Cts or module acknowledgement before return.
        /// </summary>
        /// <param name="Destination">The MAC to send to.</param>
        /// <param name="buffer">The raw buffer to be sent.</param>
        /// <param name="retries">The number of retries.</param>
        /// <returns>The result.</returns>
        public bool WirelessTxFrame(uint Destination, byte[] buffer, byte retries)
        {
            // Locking on the port makes frame sends and AT commands run one at a time, so
            // _activeDestination and the acknowledgement state belong to a single pending
            // transmit.
            lock (_serialPort)
            {
                _activeDestination = Destination;
                _successfulTransmit = false;
                // The frame is the payload plus 8 bytes: delimiter, length, a zero byte, retries,
                // three MAC bytes and a trailing checksum. A 10-byte payload gives an 18-byte
                // frame.
                int frameLen = buffer.Length;
                frameLen += 8;

                byte[] tempBuffer = new byte[frameLen];
                byte[] frameArray = new byte[(int)GeneralConstants.NR_OF_TEMP_BYTES * 2];
                byte CheckSum = 0; //BOI

                tempBuffer[0] = (byte)GeneralConstants.API_TRANSMIT_PACKET_DELIM;
                // Delimiter

                tempBuffer[1] = (byte)(buffer.Length + 1);
                tempBuffer[2] = 0;
                tempBuffer[3] = retries;
                //  Add 0x0000 in network order
                frameArray = BitConverter.GetBytes((int)Destination);

                // Only the low three bytes of Destination are sent, most significant first, on a
                // little-endian host. 0x00123456 goes out as 12 34 56, and the top byte is
                // dropped. ProcessReceivedFrame rebuilds the same value from these three bytes.
                tempBuffer[4] = frameArray[2];
                tempBuffer[5] = frameArray[1];
                tempBuffer[6] = frameArray[0];

                buffer.CopyTo(tempBuffer, (int)GeneralConstants.APIFRAME_OVERHEAD); // We fill from position 7. The last byte is the checksum.

                CheckSum = 0; //BOI
                // The checksum covers only the payload, from offset 7 up to the byte before the
                // checksum. The header bytes are not included.
                for (int j = (int)GeneralConstants.APIFRAME_OVERHEAD; j < frameLen - 1; j++)
                {
                    CheckSum += tempBuffer[j];
                }

                // The checksum is 0xFF minus the byte-wrapped payload sum, so payload plus
                // checksum sums to 0xFF. For payload 10 20 the sum is 0x30 and the checksum is
                // 0xCF. This is the same test ProcessSerialRec applies to received frames.
                tempBuffer[frameLen - 1] = (byte)(0xff - (CheckSum & 0xffff));

                try
                {
                    var command = "TxRaw: " + BitConverter.ToString(tempBuffer);
                    WirelessLogger.LogSample(command);
                    _acknowledgementStopwatch.Reset();
                    _acknowledgementStopwatch.Start();
                    _acknowledgementWaitHandle.Reset();
                    _serialPort.Write(tempBuffer, 0, frameLen);
                    //
                    // wait until acknowledged or 500ms.
                    //
                    _acknowledgementWaitHandle.WaitOne(TimeSpan.FromMilliseconds(500));
                    return _successfulTransmit;
                }
                catch (Exception ex)
                {
                    WirelessLogger.LogSample(string.Format("WirelessTxFrame: {0}.", ex.Message));
                    return false;
                }
            }
        }

        private void ProcessSerialRec(byte[] readData)
        {
            //
            // we will start byte-wise processing on the next loop if there is a partial frame
            // at the end of this block of data
            //
            bool processNextFrame = true;
            WirelessLogger.LogSample(string.Format("RxRaw: {0}", BitConverter.ToString(readData)));

            //
            // append this data to the array
            //
            // when the buffer cannot hold the new data, the oldest bytes are dropped
            //
            int sourceOffset = 0;
            // When the new data would not fit, the oldest buffered bytes are dropped first. With
            // 8000 bytes held and 500 read, overflow is 308 and those 308 bytes go. With 100 held
            // and 9000 read, all 100 go and the first 808 read bytes are skipped, so the buffer
            // ends exactly full at 8192.
            int overflow = _bytesInReceivedBuffer + readData.Length - _receivedBuffer.Length;
            if (overflow > 0)
            {
                int dropped = Math.Min(overflow, _bytesInReceivedBuffer);
                _bytesInReceivedBuffer -= dropped;
                System.Array.Copy(_receivedBuffer, dropped, _receivedBuffer, 0, _bytesInReceivedBuffer);
                sourceOffset = overflow - dropped;
            }
            System.Array.Copy(readData, sourceOffset, _receivedBuffer, _bytesInReceivedBuffer, readData.Length - sourceOffset);
            _bytesInReceivedBuffer += readData.Length - sourceOffset;

            //
            // byte wise catch start of frame by including the 'idle' frames
            // of CTS etc. Add 7 for api framing for each end as well as
            // length of the data. Check against how many bytes we have
            // so far in the queue.
            //
            int position = 0;
            int frameLength = 0;
            // The non-short-circuit & evaluates both sides, which is harmless here since neither
            // side has side effects.
            while (_bytesInReceivedBuffer > position & processNextFrame)
            {
                switch (_receivedBuffer[position])
                {
                    case (byte)GeneralConstants.API_RECEIVE_PACKET_DELIM:   // 0x81
                        //
                        // has to have at least 2 bytes for length so we can determine size of the complete message
                        //
                        if (_bytesInReceivedBuffer - position >= 2)
                        {
                            // The length byte counts the payload plus one, so the whole frame is
                            // that value plus 7. A length of 11 means 18 bytes: a 10-byte payload
                            // and the checksum.
                            _expectedBytes = _receivedBuffer[position + 1];
                            _expectedBytes += (int)GeneralConstants.APIFRAME_OVERHEAD;
                            //
                            // has to have the complete frame before it is processed
                            //
                            if (_bytesInReceivedBuffer - position >= _expectedBytes)
                            {
                                byte CheckSum = 0;
                                //
                                // sum the bytes of the frame to check the frame
                                //
                                for (int i = ((int)GeneralConstants.API_RECEIVE_PACKET_DELIM - 0x7a); i < _expectedBytes; i++)
                                {
                                    CheckSum += _receivedBuffer[position + i];
                                }

                                if (CheckSum == 0xff)
                                {
                                    ProcessReceivedFrame(position);
                                    frameLength = _expectedBytes;
                                }
                                else
                                {
                                    // A bad checksum skips only this delimiter byte, so the scan
                                    // can find a real frame start inside the rejected bytes.
                                    position++;
                                }
                            }
                            else
                            {
                                // An incomplete frame stops the scan and stays buffered. It is
                                // completed by the next serial read.
                                processNextFrame = false;
                            }
                        }
                        else
                        {
                            processNextFrame = false;
                        }
                        break;

                    case (byte)GeneralConstants.API_TRANSMIT_COMPLETE_DELIM:   // 0x82
                        //
                        // has to have at least 4 bytes for a tx complete message
                        //
                        if (_bytesInReceivedBuffer - position >= 4)
                        {
                            // A transmit-complete frame is always 4 bytes: delimiter, a byte that
                            // is not read, retries remaining, and status.
                            _expectedBytes = 4;
                            ProcessReceivedFrame(position);
                            frameLength = _expectedBytes;
                        }
                        else
                        {
                            processNextFrame = false;
                        }
                        break;

                    case (byte)GeneralConstants.API_AT_COMMAND_DELIM:   // 0xCC
                        //
                        // this is a framed AT response packet
                        //
                        if (_atBytesPending > 0)
                        {
                            //
                            // has to have enough bytes for the complete message
                            //
                            if (_bytesInReceivedBuffer - position >= (1 + _atBytesPending))
                            {
                                frameLength = 1 + _atBytesPending;
                                ProcessAtResponse(position);
                            }
                            else
                            {
                                processNextFrame = false;
                            }
                        }
                        else
                        {
                            // unrequested message - just discard it.
                            position++;
                        }
                        break;

                    default:
                        //
                        // this is an unframed AT response 'OK'
                        //
                        if (_atBytesPending == 0)
                        {
                            //
                            // first char of 'OK'
                            //
                            if (_receivedBuffer[position] == _atPendingUnframedResponse[0])
                            {
                                //
                                // has to have enough bytes for the complete message
                                //
                                if (_bytesInReceivedBuffer - position >= 2)
                                {
                                    //
                                    // second char of 'OK'
                                    //
                                    if (_receivedBuffer[position + 1] == _atPendingUnframedResponse[1])
                                    {
                                        //
                                        // must have \r after the OK too
                                        //
                                        if (_bytesInReceivedBuffer - position >= 3)
                                        {
                                            frameLength = 3;
                                            ProcessAtUnframedResponse(position);
                                        }
                                        else
                                        {
                                            processNextFrame = false;
                                        }
                                    }
                                    else
                                    {
                                        position++;
                                    }
                                }
                                else
                                {
                                    processNextFrame = false;
                                }
                            }
                            else
                            {
                                position++;
                            }
                        }
                        else
                        {
                            position++;
                        }
                        break;
                }

                //
                // correct the buffer by shuffling all memory contents down by the number of bytes
                // processed and reset the number of bytes remaining
                //
                if (frameLength > 0)
                {
                    _bytesInReceivedBuffer -= (position + frameLength);
                    System.Array.Copy(_receivedBuffer, (position + frameLength), _receivedBuffer, 0, _bytesInReceivedBuffer);
                    position = 0;
                    frameLength = 0;
                }
            }
        }

        private void ProcessReceivedFrame(int offset)
        {
            //
            // received data packet
            //
            if (_receivedBuffer[offset] == (byte)GeneralConstants.API_RECEIVE_PACKET_DELIM) // 0x81)
            {
                //
                // split out the actual data payload from the framed message
                //
                if (_expectedBytes > (int)GeneralConstants.APIFRAME_OVERHEAD + 1)
                {
                    byte[] data = new byte[_expectedBytes - (int)GeneralConstants.APIFRAME_OVERHEAD - 1];
                    // The payload starts at offset 7 and excludes the trailing checksum, so it is
                    // _expectedBytes minus 8 bytes. Frames with an empty payload are not passed
                    // on.
                    System.Array.Copy(_receivedBuffer, (offset + (int)GeneralConstants.APIFRAME_OVERHEAD), data, 0, (_expectedBytes - (int)GeneralConstants.APIFRAME_OVERHEAD - 1));

                    //
                    // re-order mac bytes
                    //
                    byte[] tempMac = new byte[4];
                    // The three MAC bytes are placed at index 1 to 3 and the array is reversed.
                    // For 12 34 56 this yields 0x00123456 on a little-endian host, matching the
                    // value sent.
                    Array.Copy(_receivedBuffer, offset + 4, tempMac, 1, 3);
                    Array.Reverse(tempMac, 0, 4);
                    uint mac = BitConverter.ToUInt32(tempMac, 0);

                    //
                    // retrieve RSSI value
                    //
                    int rxRSSI = _receivedBuffer[offset + 3];

                    //
                    // pass on message frame to any interested party
                    //
                    if (WirelessMessageReceivedHandler != null)
                    {
                        WirelessMessageReceivedHandler(rxRSSI, mac, data);
                    }
                }
            }
            //
            // Transmit complete data packet
            //
            else if (_receivedBuffer[offset] == (byte)GeneralConstants.API_TRANSMIT_COMPLETE_DELIM) // 0x82)
            {
                int retriesRem = _receivedBuffer[offset + 2];
                int txStatus = _receivedBuffer[offset + 3];
                // Any nonzero status byte counts as success. The destination reported is the one
                // of the last frame sent, not a value read from this frame.
                _successfulTransmit = (txStatus != 0);
                var success = _successfulTransmit ? "success" : "failed";
                var mac = _activeDestination;
                WirelessLogger.LogMessage($"Module {_activeDestination:X} Acknowledgement ({success} after {_acknowledgementStopwatch.ElapsedMilliseconds}ms)");
                // The handle is signalled before the status event is raised, so a handler that
                // blocks cannot delay WirelessTxFrame.
                _acknowledgementWaitHandle.Set();
                WirelessMessageTxStatusReceivedHandler?.Invoke(retriesRem, mac, _successfulTransmit);
            }
        }

        /// <summary>
        /// This method is called when a framed AT response message (OK) is received.
        /// </summary>
        /// <param name="offset"></param>
        private void ProcessAtResponse(int offset)
        {
            //
            // copy the response to the local buffer for collection by whatever is waiting for it
            //
            int bytesPending = _atBytesPending;
            if (bytesPending <= 0)
            {
                return;
            }
            _atCommandResponseFrame = new byte[bytesPending];
            // The frame is stored before the counter is cleared, because the waiting thread reads
            // it as soon as the counter drops below zero.
            System.Array.Copy(_receivedBuffer, (offset + 1), _atCommandResponseFrame, 0, bytesPending);
            _atBytesPending = -1;
        }

        /// <summary>
        /// This method is called when an unframed AT response message (OK) is received.
        /// </summary>
        /// <param name="offset"></param>
        private void ProcessAtUnframedResponse(int offset)
        {
            //
            // copy the response to the local buffer for collection by whatever is waiting for it
            //
            _atCommandResponseFrame = new byte[1];
            // Only the byte after the two matched bytes is returned as the response.
            _atCommandResponseFrame[0] = _receivedBuffer[(offset + 2)];
            _atBytesPending = -1;
        }

        ~DataLink()
        {
           CleanUp(dispose: false);
        }

        /// <summary>
        /// Disposes the data link.
        /// The serial connection is closed and all threads are terminated.
        /// </summary>
        public void Dispose()
        {
            CleanUp();
        }

        private void CleanUp(bool dispose = true)
        {
            if (!_disposed)
            {
                _isDisposing = true;
                _isPolling = false;
                if (_pollingThread != null)
                {
                    _pollingThread.Join();
                    _pollingThread = null;
                }
                // The flag is cleared and the reader thread is joined before the port is closed,
                // so the thread is not left reading a closed port. The join can take up to one 20
                // ms wait cycle.
                _readFromSerialPort = false;
                if (_readFromSerialPortThread != null)
                {
                    _readFromSerialPortThread.Join();
                    _readFromSerialPortThread = null;
                }

                _acknowledgementWaitHandle?.Dispose();

                try
                {
                    if (_serialPort != null)
                    {
                        _serialPort.DataReceived -= _serialPort_DataReceived;
                        _serialPort.PinChanged -= _serialPort_PinChanged;
                        _serialPort.Close();
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // From the finalizer, a close failure is swallowed, because throwing there
                    // would fail finalization.
                    if (dispose)
                    {
                        throw new WirelessDriverException("The requested port is in an invalid state and can not be disposed.", ex);
                    }
                }

                if (dispose)
                {
                    GC.SuppressFinalize(this);
                }

                // This is set only after cleanup completes. If Close throws during Dispose, a
                // later call repeats the cleanup.
                _disposed = true;
            }
        }
    }
}
