/*
 * Drives a wireless access point over a DataLink built from serial settings. It sends radio
 * payloads, forwards received frames and fatal link errors as events, and reads or programs module
 * settings through AT command frames. Each setting operation enters command mode, does one or more
 * IRAM or EEPROM reads or writes, and then sends the leave command whether or not the earlier
 * steps worked, before judging the outcome. Failed public setting operations raise
 * WirelessDriverException, while the digital-input read reports failure as 0xff. The DataLink
 * belongs to this object and is released by Dispose or the finalizer.
 */
namespace Cynerix.iM2.Wireless.Common.Communication
{
    using System;

    public class AccessPoint : IDisposable
    {
        /// <summary>
        /// Link to the serial port that carries both radio frames and command-mode exchanges;
        /// created in the constructor and disposed in CleanUp.
        /// </summary>
        private DataLink _dataLink;

        /// <summary>
        /// True if <seealso cref="AccessPoint.Dispose()"/> has been called.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// True if an Access point is at Server Mode. False if at Client mode.
        /// </summary>
        public bool Server
        {
            // Write-only: switches the module through a full command-mode round trip and throws
            // WirelessDriverException if the reply does not confirm the requested mode.
            set
            {
                ClientServerMode(value);
            }
        }

        /// <summary>
        /// True if there is communication with the Acess Point.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _dataLink.IsConnected;
            }
        }

        /// <summary>
        /// True only when the digital-input byte was read and is even, e.g. 0x02 gives true and
        /// 0x03 false; a failed read returns 0xff, which is odd and so also yields false. Each read
        /// enters and leaves command mode.
        /// </summary>
        public bool OtherServersActive
        {
            get
            {
                bool result = false;
                byte value = ReadDigitalInputs();
                if (value != 0xff)
                    result = ((value % 2) == 0);

                return result;
            }
        }

        /// <summary>
        /// Subscriptions go straight to the DataLink event, so the link raises these handlers
        /// itself and this class never invokes them.
        /// </summary>
        public event Action<bool> Connected
        {
            add { _dataLink.Connected += value; }
            remove { _dataLink.Connected -= value; }
        }

        public event MessageReceivedHandler MessageReceived;

        public event MessageTxStatusReceivedHandler StatusMessageReceived;

        public AccessPoint(SerialSettings serialSettings, bool useCommandCode)
            : this(serialSettings, useCommandCode, false)
        {
        }

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check; the constructor
        /// forwards the DataLink's fatal errors here.
        /// </summary>
        public event Action<WirelessDriverException> FatalExceptionOccured = (a) => { };
        public AccessPoint(SerialSettings serialSettings, bool useCommandCode, bool persistOpeningPort)
        {
            _dataLink = new DataLink(serialSettings, persistOpeningPort);
			// Incoming radio frames reach OnMessageReceived, which re-raises them as
			// MessageReceived; CleanUp removes this subscription again.
			_dataLink.WirelessMessageReceivedHandler += this.OnMessageReceived;
            _dataLink.FatalExceptionOccured += (ex) => { FatalExceptionOccured(ex); };
            _disposed = false;
        }

        /// <summary>
        /// Rejects payloads longer than 95 bytes with InvalidOperationException before anything is
        /// sent; otherwise returns what the DataLink reports for the transmission with the given
        /// retry count.
        /// </summary>
        public bool WriteMessage(uint mac, byte[] data, byte nrOfRetries)
        {
            int maxMessageLength = 95;
            if (data.Length > maxMessageLength)
            {
                throw new InvalidOperationException(string.Format("Attempt to send {0} bytes to a wireless module while {1} bytes is the maximum allowed payload", data.Length, maxMessageLength));
            }

            return _dataLink.WirelessTxFrame(mac, data, nrOfRetries);
        }

        /// <summary>
        /// Copies the event to a local before the null test so a concurrent unsubscribe cannot null
        /// it between the check and the call.
        /// </summary>
        private void OnMessageReceived(int rxRSSI, uint mac, byte[] data)
        {
            MessageReceivedHandler handler = MessageReceived;
            if (handler != null)
            {
                handler(rxRSSI, mac, data);
            }
        }

        /// <summary>
        /// Raises StatusMessageReceived with the receive RSSI, MAC and success flag; the transmit
        /// RSSI is not passed on.
        /// </summary>
        private void OnStatusMessageReceived(int txRSSI, int rxRSSI, uint mac, bool success)
        {
            MessageTxStatusReceivedHandler handler = StatusMessageReceived;
            if (handler != null)
            {
                handler(rxRSSI, mac, success);
            }
        }

        /// <summary>
        /// Sends the fixed enter or leave sequence and succeeds only if the reply is exactly three
        /// bytes matching the fixed pattern for that direction; a null or differently sized reply
        /// gives false.
        /// </summary>
        private bool AtCommandMode(bool on)
        {
            byte[] msg;
            if (on)
            {
                msg = new byte[] { 65, 84, 43, 43, 43, 13 };
            }
            else
            {
                msg = new byte[] { 204, 65, 84, 79, 13 };
            }

            byte[] result = _dataLink.WirelessPerformAtCommand(msg, 3);
            if (result != null && result.Length == 3)
            {
                if (on)
                {
                    return result[0] == 67 && result[1] == 79 && result[2] == 77;
                }
                else
                {
                    return result[0] == 68 && result[1] == 65 && result[2] == 84;
                }
            }

            return false;
        }

        /// <summary>
        /// Frame layout is 0xCC, 0xC1, start address, byte count, then the data; the count must fit
        /// in one byte, so more than 255 bytes returns false without sending.
        /// </summary>
        private bool AtEEPROMWrite(byte addr, byte[] data)
        {
            if ((data.Length > 0xFF) || (data.Length < 0))
            {
                return false;
            }

            byte[] msg = new byte[4 + data.Length];
            msg[0] = 0xCC;
            msg[1] = 0xC1;
            msg[2] = addr;
            msg[3] = (byte)data.Length;
            Array.Copy(data, 0, msg, 4, data.Length);

            byte[] result = _dataLink.WirelessPerformAtCommand(msg, 1);
            // Success is judged by a one-byte reply equal to the last byte written, e.g. writing {
            // 7 } needs the reply 7.
            return result != null && result.Length == 1 && result[0] == data[data.Length - 1];
        }

        /// <summary>
        /// Single-byte read through the array overload; value stays 0 when the read fails.
        /// </summary>
        private bool AtEEPROMRead(byte addr, out byte value)
        {
            value = 0x00;
            byte[] responseMessage;
            bool success = AtEEPROMRead(addr, 1, out responseMessage);
            if (success)
            {
                value = responseMessage[0];
            }

            return success;
        }

        /// <summary>
        /// Sends 0xCC, 0xC0, address, 0x01 and waits for responseLength + 2 bytes; with
        /// responseLength 1 it needs 3 bytes and returns only the third.
        /// </summary>
        private bool AtEEPROMRead(byte addr, int responseLength, out byte[] value)
        {
            byte[] msg = new byte[4];
            msg[0] = 0xCC;
            msg[1] = 0xC0;
            msg[2] = addr;
            msg[3] = 0x01;

            // +2: the count of +1 is because of iM2, not documented.
            // +1 is because of checksum
            byte[] result = _dataLink.WirelessPerformAtCommand(msg, responseLength + 2);

            // remove both 0xcc and 0xc? prefix
            if (result != null && result.Length == responseLength + 2)
            {
                value = new byte[responseLength];
                Buffer.BlockCopy(result, 2, value, 0, responseLength);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Sends 0xCC, 0x0A, address and expects one data byte; on any other reply value is 0xff
        /// and false is returned.
        /// </summary>
        private bool AtIRAMRead(byte addr, out byte value)
        {
            byte[] msg = new byte[3];
            msg[0] = 0xCC;
            msg[1] = 0x0A;
            msg[2] = addr;

            byte[] result = _dataLink.WirelessPerformAtCommand(msg, 1);
            if (result != null && result.Length == 1)
            {
                value = result[0];
                return true;
            }
            else
            {
                value = 0xff;
                return false;
            }
        }

        /// <summary>
        /// Sends 0xCC, 0x0B, address, value and expects the module to echo address and value back.
        /// </summary>
        private bool AtIRAMWrite(byte addr, byte value)
        {
            byte[] msg = new byte[4];
            msg[0] = 0xCC;
            msg[1] = 0x0B;
            msg[2] = addr;
            msg[3] = value;
            byte[] result = _dataLink.WirelessPerformAtCommand(msg, 2); // +2: the count of +1 is because of iM2, not documented.

            // result is only true if the returned result is equal to the write command
            // there is no write error code.
            return (result != null && result.Length == 2 && addr == result[0] && value == result[1]);
        }

        /// <summary>
        /// Sends 0xCC, 0xFF and asks for no reply bytes, so the outcome is never checked; callers
        /// use it only after a successful EEPROM write.
        /// </summary>
        private void AtSoftReset()
        {
            byte[] msg = new byte[2];
            msg[0] = 0xCC;
            msg[1] = 0xFF;
            _dataLink.WirelessPerformAtCommand(msg, 0);
        }

        /// <summary>
        /// Logs the request, sends mode byte 2 or 3 and checks the second reply byte: a server
        /// request needs 2, a client request accepts 1 or 3.
        /// </summary>
        private bool AtClientServer(bool server)
        {
            WirelessLogger.LogMessage(string.Format("Activate server mode: {0}", server));

            byte[] msg = new byte[3];
            msg[0] = 0xCC;
            msg[1] = 0x03;
            msg[2] = (server == true) ? (byte)2 : (byte)3; // 2 = server; 3 = client

            byte[] result = _dataLink.WirelessPerformAtCommand(msg, 2);
            return (result != null && result.Length == 2 && ((server == true && result[1] == 2) || (server == false && (result[1] == 1 || result[1] == 3))));
        }

        /// <summary>
        /// Volatile, and any Memory value not listed, writes IRAM 0x41 and 0x76; NonVolatile writes
        /// EEPROM 0x40 and 0x76 and soft-resets only if both writes succeeded. The leave command is
        /// sent either way, then a failure throws WirelessDriverException.
        /// </summary>
        public void SetPanId(byte id, Memory memory)
        {
            bool result = false;
            WirelessLogger.LogMessage(string.Format("Programming Pan Id to value {0} in {1} memory", id, memory));

            if (AtCommandMode(true))
            {
                switch (memory)
                {
                    case Memory.Volatile:
                    default:
                        // && stops after a failed first write, so the second location is then left
                        // untouched.
                        result = AtIRAMWrite(0x0041, id) && AtIRAMWrite(0x0076, id);
                        break;
                    case Memory.NonVolatile:
                        byte[] data = new byte[] { id };
						result = AtEEPROMWrite(0x0040, data) && AtEEPROMWrite(0x0076, data);
                        if (result)
                        {
                            AtSoftReset();
                        }
                        break;
                }
            }

            AtCommandMode(false);

            if (!result)
            {
                throw new WirelessDriverException(string.Format("Error programming {0} Pan Id", memory));
            }
        }

        /// <summary>
        /// Reads IRAM 0x76 and 0x41 and accepts the id only if both hold the same value; a failed
        /// read or a mismatch throws WirelessDriverException, otherwise the 0x76 value is returned.
        /// </summary>
        public byte GetPanId()
        {
            bool result = false;
            byte iram65 = 0xff;
            byte iram118 = 0xfe;

            WirelessLogger.LogMessage("Reading Pan Id.");

            if (AtCommandMode(true))
            {
                if (AtIRAMRead(0x0076, out iram118))
                {
                    if (AtIRAMRead(0x0041, out iram65))
                    {
                        result = (iram65 == iram118);
                    }
                }
            }

            AtCommandMode(false);

            if (!result)
            {
                throw new WirelessDriverException("Error reading Pan Id.");
            }

            return iram118;
        }

        /// <summary>
        /// Reads the current value first, in its own command-mode round trip that throws if the
        /// read fails, and returns without writing when it already matches, avoiding an EEPROM
        /// write and reset. Otherwise writes EEPROM 0xC3 and soft-resets on success.
        /// </summary>
        public void SetRandomBackOff(byte randomBackOff)
        {
            bool result = false;

            if (GetRandomBackOff() == randomBackOff)
                return;

            WirelessLogger.LogMessage(string.Format("Programming RandomBackOff to value {0} in {1} memory", randomBackOff, Memory.NonVolatile));

            if (AtCommandMode(true))
            {
                byte[] data = new byte[] { randomBackOff };
                result = AtEEPROMWrite(0xC3, data);
                if (result)
                {
                    AtSoftReset();
                }
            }

            AtCommandMode(false);

            if (!result)
            {
                throw new WirelessDriverException(string.Format("Error programming {0} RandomBackOff", Memory.NonVolatile));
            }
        }

        /// <summary>
        /// Reads EEPROM 0xC3 only if command mode was entered, sends the leave command either way,
        /// and throws WirelessDriverException if either step failed.
        /// </summary>
        public byte GetRandomBackOff()
        {
            bool result = false;
            byte randomBackOff = 0x00;

            WirelessLogger.LogMessage("Reading RandomBackOff.");

            if (AtCommandMode(true) && AtEEPROMRead(0xC3, out randomBackOff))
            {
                result = true;
            }

            AtCommandMode(false);

            if (!result)
            {
                throw new WirelessDriverException("Error reading RandomBackOff.");
            }

            return randomBackOff;
        }

        /// <summary>
        /// Backs the Server setter with the same enter, act, leave, throw-on-failure sequence as
        /// the other setters.
        /// </summary>
        private void ClientServerMode(bool server)
        {
            bool result = false;
            if (AtCommandMode(true))
            {
                result = AtClientServer(server);
            }

            AtCommandMode(false);

            if (!result)
                throw new WirelessDriverException("Error setting client/server mode");
        }

        /// <summary>
        /// Sends 0xCC, 0x20 inside a command-mode round trip and returns the single reply byte; any
        /// failure yields 0xff instead of an exception, which OtherServersActive relies on.
        /// </summary>
        private byte ReadDigitalInputs()
        {
            byte result = 0xff;

            WirelessLogger.LogMessage("Reading Digital Inputs.");

            if (AtCommandMode(true))
            {
                byte[] msg = new byte[2];
                msg[0] = 0xCC;
                msg[1] = 0x20;
                byte[] res = _dataLink.WirelessPerformAtCommand(msg, 1);
                if (res != null && res.Length == 1)
                {
                    result = res[0];
                }
            }

            AtCommandMode(false);

            return result;
        }

        #region ============================== nested types ==============================

        private enum GeneralConstants
        {
            MESSAGE_RETRIES = 3,
            MILLISECONDS_IN_SEC = 1000,
            MAX_MESSAGE_STATE_TIME = 500 * 1000,    //	stay max. 500 seconds in message states
            MAX_SENT_STATE_TIME    = 10 * 1000      //  max. time to stay in sent states
        }

        private enum ProgrammingCommands
        {
            CMD_RESET = 0x24,
            CMD_PROGRAM_HEADER = 0x30,
            CMD_PROGRAM_HEADER_ACK = 0x31,
            CMD_PROGRAM = 0x32,
            CMD_PROGRAM_ACK = 0x33,
            CMD_PROGRAM_GET_RESULT = 0x34,
            CMD_PROGRAM_RESULT = 0x35,
            CMD_PROGRAM_FIRST = 0x36,
            CMD_PROGRAM_FIRST_ACK = 0x37,
            CMD_PROGRAM_GETSANITY = 0x38, 
            CMD_PROGRAM_RETSANITY = 0x39,
        }

        #endregion ============================== nested types ==============================

        #region ============================== destructors ==============================

        /// <summary>
        /// Finalizer path: CleanUp(false) still unsubscribes and disposes the DataLink but skips
        /// SuppressFinalize.
        /// </summary>
        ~AccessPoint()
        {
            CleanUp(false);
        }

        public void Dispose()
        {
            CleanUp(true);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing; the Dispose path also suppresses the
        /// finalizer so cleanup runs once.
        /// </summary>
        private void CleanUp(bool dispose)
        {
            if (!_disposed)
            {
                if (_dataLink != null)
                {
					_dataLink.WirelessMessageReceivedHandler -= this.OnMessageReceived;
                    _dataLink.Dispose();
                }

                if (dispose)
                {
                    GC.SuppressFinalize(this);
                }

                _disposed = true;
            }
        }

        #endregion ============================== destructors ==============================
    };
}
