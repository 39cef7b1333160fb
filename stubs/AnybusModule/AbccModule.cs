// Stands in for an HMS Anybus CompactCom 30/40 module on the host's UART (serial ping-pong
// protocol): each host telegram [control][16-byte message fragment][write process data][CRC-16]
// is answered by one module telegram [status][fragment][read process data][CRC-16]; the toggle
// bit is echoed and a repeated toggle gets the previous answer again. Object messages (8-byte
// header: source, object, instance, command, size, extension 0/1) are gathered from the
// fragments, answered from the Anybus, Network, Network Configuration and Network Ethernet
// objects, and sent back fragment by fragment. Setup Complete moves the module through
// NW_INIT and WAIT_PROCESS to PROCESS_ACTIVE. The port shows up as /dev/ttySAbcc<n>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using WirelessReceiver;

namespace AnybusModule
{
    public sealed class AbccModule : IDisposable
    {
        public const byte Setup = 0, NwInit = 1, WaitProcess = 2, ProcessActive = 4;
        private const int MinTelegram = 1 + 16 + 2;
        private readonly PseudoTerminal _pty = new PseudoTerminal();
        private readonly object _lock = new object();
        private readonly List<byte> _input = new List<byte>();
        private readonly List<byte> _request = new List<byte>();
        private readonly Queue<byte[]> _fragments = new Queue<byte[]>();
        private readonly Dictionary<ushort, byte[]> _configuration = new Dictionary<ushort, byte[]>();
        private byte[] _lastReply;
        private int _lastToggle = -1, _corruptReplies;
        private bool _setupComplete;
        private byte[] _writeData = new byte[0];

        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int unlink(string path);

        public AbccModule(ushort networkType, ushort moduleType = 0x0403)
        {
            NetworkType = networkType;
            ModuleType = moduleType;
            // Listed by SerialPort.GetPortNames like a real serial port (/dev/ttyS*).
            PortName = "/dev/ttySAbcc" + _pty.SlavePath.Substring(_pty.SlavePath.LastIndexOf('/') + 1);
            unlink(PortName);
            if (symlink(_pty.SlavePath, PortName) != 0)
                throw new IOException($"Cannot link {PortName} to {_pty.SlavePath}: errno {Marshal.GetLastWin32Error()}");
            _pty.Received += OnReceived;
        }

        public string PortName { get; }
        public ushort NetworkType { get; }
        public ushort ModuleType { get; }
        public uint SerialNumber { get; set; } = 0x12345678;
        public byte[] FirmwareVersion { get; set; } = { 1, 5, 3 };
        public byte State { get; private set; } = Setup;
        public ushort WatchdogTimeout { get; private set; }
        public int WriteSize { get; private set; }
        public int ReadSize { get; private set; }
        /// <summary>Read process data sent to the host (zeros when null).</summary>
        public byte[] InputData { get; set; }
        /// <summary>A silent module answers nothing.</summary>
        public bool Silent { get; set; }
        public int Telegrams { get; private set; }

        /// <summary>The last write process data received from the host.</summary>
        public byte[] WriteData { get { lock (_lock) return _writeData; } }

        /// <summary>Value of a Network Configuration object instance, null when never set.</summary>
        public byte[] Configuration(ushort instance)
        {
            lock (_lock) return _configuration.TryGetValue(instance, out var value) ? value : null;
        }

        /// <summary>The next answer goes out with a wrong CRC (a line fault).</summary>
        public void CorruptNextReply()
        {
            lock (_lock) _corruptReplies++;
        }

        public static byte[] Mac(int port) => new byte[] { 0x00, 0x30, 0x11, 0x0A, 0xBC, (byte)port };

        public static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        private void OnReceived(byte[] chunk)
        {
            lock (_lock)
            {
                if (Silent)
                    return;
                _input.AddRange(chunk);
                var telegram = _input.ToArray();
                var length = telegram.Length;
                // A telegram carries write process data (WriteSize bytes) or none; a bad CRC is ignored.
                if (length < MinTelegram || (length != MinTelegram && length != MinTelegram + WriteSize))
                {
                    if (length > MinTelegram + WriteSize)
                        _input.Clear();
                    return;
                }
                if (Crc16(telegram, length - 2) != (telegram[length - 2] << 8 | telegram[length - 1]))
                {
                    if (length == MinTelegram + WriteSize)
                        _input.Clear();
                    return;
                }
                _input.Clear();
                Handle(telegram);
            }
        }

        private void Handle(byte[] telegram)
        {
            Telegrams++;
            var toggle = telegram[0] >> 7;
            if (toggle == _lastToggle && _lastReply != null)
            {
                _pty.Write(_lastReply);
                return;
            }
            _lastToggle = toggle;
            if (telegram.Length > MinTelegram)
                _writeData = telegram.Skip(17).Take(WriteSize).ToArray();
            // Fragments flagged M make up a message; the first telegram without M ends it.
            if ((telegram[0] & 0x40) != 0)
                _request.AddRange(telegram.Skip(1).Take(16));
            else if (_request.Count > 0)
            {
                Answer(_request.ToArray());
                _request.Clear();
            }
            if (_setupComplete && State != ProcessActive)
                State = State == Setup ? NwInit : State == NwInit ? WaitProcess : ProcessActive;

            var fragment = _fragments.Count > 0 ? _fragments.Dequeue() : null;
            var processData = _setupComplete ? InputData ?? new byte[ReadSize] : new byte[0];
            var reply = new byte[MinTelegram + processData.Length];
            reply[0] = (byte)(toggle << 7 | (fragment != null ? 0x40 : 0) | 0x20 | State);
            Buffer.BlockCopy(fragment ?? new byte[16], 0, reply, 1, 16);
            Buffer.BlockCopy(processData, 0, reply, 17, processData.Length);
            var crc = Crc16(reply, reply.Length - 2);
            reply[reply.Length - 2] = (byte)(crc >> 8);
            reply[reply.Length - 1] = (byte)crc;
            _lastReply = reply;
            if (_corruptReplies > 0)
            {
                _corruptReplies--;
                reply = (byte[])reply.Clone();
                reply[reply.Length - 1] ^= 0xFF;
            }
            _pty.Write(reply);
        }

        private void Answer(byte[] request)
        {
            var obj = request[1];
            var instance = (ushort)(request[2] | request[3] << 8);
            var command = (byte)(request[4] & 0x3F);
            var data = request.Skip(8).Take(request[5]).ToArray();
            var result = Execute(obj, instance, command, request[6], data, out var error);
            if (error != 0)
                result = new[] { error };
            var response = new byte[8 + result.Length];
            Array.Copy(request, response, 8);
            response[4] = (byte)((error != 0 ? 0x80 : 0) | command);
            response[5] = (byte)result.Length;
            Buffer.BlockCopy(result, 0, response, 8, result.Length);
            for (var offset = 0; offset < response.Length; offset += 16)
            {
                var fragment = new byte[16];
                Array.Copy(response, offset, fragment, 0, Math.Min(16, response.Length - offset));
                _fragments.Enqueue(fragment);
            }
        }

        /// <summary>
        /// Error codes: 3 unsupported object, 4 unsupported instance, 5 unsupported command,
        /// 6 invalid attribute (CmdExt0).
        /// </summary>
        private byte[] Execute(byte obj, ushort instance, byte command, byte attribute, byte[] data, out byte error)
        {
            const byte Get = 1, Set = 2, MapWriteArea = 0x10, MapReadArea = 0x11;
            error = 0;
            if (obj != 1 && obj != 3 && obj != 4 && obj != 12)
            {
                error = 3;
                return null;
            }
            if (instance == 0 || (obj != 4 && instance != 1))
            {
                error = 4;
                return null;
            }
            switch (obj * 256 + command)
            {
                case 1 * 256 + Get:
                    switch (attribute)
                    {
                        case 1: return BitConverter.GetBytes(ModuleType);
                        case 2: return FirmwareVersion;
                        case 3: return BitConverter.GetBytes(SerialNumber);
                        case 4: return BitConverter.GetBytes(WatchdogTimeout);
                        case 5: return new[] { (byte)(_setupComplete ? 1 : 0) };
                        case 6: return new byte[] { 0 };
                    }
                    break;
                case 1 * 256 + Set:
                    if (attribute == 4)
                    {
                        WatchdogTimeout = BitConverter.ToUInt16(data, 0);
                        return new byte[0];
                    }
                    if (attribute == 5)
                    {
                        _setupComplete = data[0] != 0;
                        return new byte[0];
                    }
                    break;
                case 3 * 256 + Get:
                    switch (attribute)
                    {
                        case 1: return BitConverter.GetBytes(NetworkType);
                        case 5: return BitConverter.GetBytes((ushort)WriteSize);
                        case 6: return BitConverter.GetBytes((ushort)ReadSize);
                        case 7: return new byte[] { 0 };
                    }
                    break;
                case 3 * 256 + MapWriteArea:
                case 3 * 256 + MapReadArea:
                    // Data: ADI data type, number of elements, order number (UINT16).
                    var size = data[1] * new byte[] { 1, 1, 2, 4, 1, 2, 4, 1, 1 }[data[0]];
                    if (command == MapWriteArea)
                        WriteSize += size;
                    else
                        ReadSize += size;
                    return new byte[0];
                case 4 * 256 + Get:
                    if (attribute == 5 && _configuration.TryGetValue(instance, out var value))
                        return value;
                    break;
                case 4 * 256 + Set:
                    if (attribute == 5)
                    {
                        _configuration[instance] = data;
                        return new byte[0];
                    }
                    break;
                case 12 * 256 + Get:
                    if (attribute >= 1 && attribute <= 3)
                        return Mac(attribute - 1);
                    break;
                default:
                    error = 5;
                    return null;
            }
            error = 6;
            return null;
        }

        public void Dispose()
        {
            _pty.Dispose();
            unlink(PortName);
        }
    }
}
