// Stands in for the iM2 wireless receiver box (radio access point) on a serial port: the AT command
// dialogue (PAN id in IRAM/EEPROM, random back-off, client/server mode, digital inputs, soft reset),
// API data frames to modules with a TX acknowledge, and the modules' frames back to the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WirelessReceiver
{
    public sealed class ReceiverBox : IDisposable
    {
        private static readonly byte[] EnterAt = Encoding.ASCII.GetBytes("AT+++\r");
        private readonly PseudoTerminal _pty = new PseudoTerminal();
        private readonly List<byte> _input = new List<byte>();
        private readonly Dictionary<uint, ProbeModule> _modules = new Dictionary<uint, ProbeModule>();
        private readonly List<byte[]> _heldFrames = new List<byte[]>();
        private readonly object _writeLock = new object();
        private readonly byte[] _iram = new byte[256];
        private readonly byte[] _eeprom = new byte[256];
        private bool _atMode;

        public ReceiverBox(byte panId = 7)
        {
            _eeprom[0x40] = _eeprom[0x76] = panId;
            SoftReset();
            _pty.Received += OnReceived;
        }

        /// <summary>The port name the driver opens.</summary>
        public string PortName { get { return _pty.SlavePath; } }

        public bool ServerMode { get; private set; }

        /// <summary>Another server in range: the digital input bit 0 reads clear.</summary>
        public bool OtherServerActive { get; set; }

        public byte EepromPanId { get { return _eeprom[0x40]; } }

        /// <summary>Optional trace of what the box sees (requests to modules).</summary>
        public Action<string> Trace { get; set; }

        public ProbeModule AddModule(ProbeModule module)
        {
            lock (_modules) _modules[module.Mac] = module;
            module.Attach(this);
            return module;
        }

        private void SoftReset()
        {
            _iram[0x41] = _eeprom[0x40];
            _iram[0x76] = _eeprom[0x76];
        }

        /// <summary>Sends a module's payload to the host as an API receive frame.</summary>
        internal void SendFromModule(uint mac, byte[] payload, byte rssi)
        {
            var frame = new byte[payload.Length + 8];
            frame[0] = 0x81;
            frame[1] = (byte)(payload.Length + 1);
            frame[3] = rssi;
            frame[4] = (byte)(mac >> 16);
            frame[5] = (byte)(mac >> 8);
            frame[6] = (byte)mac;
            payload.CopyTo(frame, 7);
            frame[frame.Length - 1] = (byte)(0xFF - payload.Sum(b => b));
            lock (_writeLock)
            {
                // In command mode the radio passes no data to the host; it follows on ATO.
                if (_atMode)
                    _heldFrames.Add(frame);
                else
                    _pty.Write(frame);
            }
        }

        private void Reply(params byte[] bytes)
        {
            lock (_writeLock) _pty.Write(bytes);
        }

        private void OnReceived(byte[] chunk)
        {
            _input.AddRange(chunk);
            while (_input.Count > 0)
            {
                int used = _atMode ? AtCommand() : _input[0] == 0x81 ? DataFrame() : StartAt();
                if (used == 0)
                    break;
                _input.RemoveRange(0, used);
            }
        }

        private bool Starts(byte[] prefix)
        {
            for (int i = 0; i < prefix.Length && i < _input.Count; i++)
                if (_input[i] != prefix[i])
                    return false;
            return true;
        }

        /// <summary>"AT+++\r" enters command mode; anything else outside a frame is skipped.</summary>
        private int StartAt()
        {
            if (!Starts(EnterAt))
                return 1;
            if (_input.Count < EnterAt.Length)
                return 0;
            lock (_writeLock) _atMode = true;
            Reply(0xCC, (byte)'C', (byte)'O', (byte)'M');
            return EnterAt.Length;
        }

        /// <summary>One command-mode request; returns the bytes used, 0 while incomplete.</summary>
        private int AtCommand()
        {
            if (_input[0] == 'A')
                return StartAt();
            if (_input[0] != 0xCC)
                return 1;
            if (_input.Count < 2)
                return 0;
            byte code = _input[1];
            int need = code == 0x41 ? 5 : code == 0x0A || code == 0x03 ? 3 : code == 0x0B || code == 0xC0 || code == 0xC1 ? 4 : 2;
            if (code == 0xC1 && _input.Count >= 4)
                need += _input[3];
            if (_input.Count < need)
                return 0;
            byte a = need > 2 ? _input[2] : (byte)0;
            switch (code)
            {
                case 0x41: // "ATO\r": back to data mode, pass on what was held
                    lock (_writeLock)
                    {
                        _atMode = false;
                        _pty.Write(new byte[] { 0xCC, (byte)'D', (byte)'A', (byte)'T' });
                        foreach (var frame in _heldFrames)
                            _pty.Write(frame);
                        _heldFrames.Clear();
                    }
                    break;
                case 0x0A: Reply(0xCC, _iram[a]); break;
                case 0x0B: _iram[a] = _input[3]; Reply(0xCC, a, _iram[a]); break;
                case 0xC0: Reply(0xCC, 0xC0, 0x01, _eeprom[a]); break;
                case 0xC1:
                    int n = _input[3];
                    for (int i = 0; i < n; i++)
                        _eeprom[(byte)(a + i)] = _input[4 + i];
                    Reply(a, (byte)n, _input[need - 1]); // unframed: address, count, last byte
                    break;
                case 0xFF: SoftReset(); break;
                case 0x03: ServerMode = a == 2; Reply(0xCC, 0x03, a); break;
                case 0x20: Reply(0xCC, (byte)(OtherServerActive ? 0x00 : 0x01)); break;
                default: return 1;
            }
            return need;
        }

        /// <summary>Host to module: 81 len 00 retries mac[3] payload checksum, acknowledged by 82.</summary>
        private int DataFrame()
        {
            if (_input.Count < 2)
                return 0;
            int total = _input[1] + 7;
            if (_input.Count < total)
                return 0;
            var payload = _input.Skip(7).Take(total - 8).ToArray();
            if ((byte)(payload.Sum(b => b) + _input[total - 1]) != 0xFF)
                return 1;
            byte retries = _input[3];
            uint mac = (uint)(_input[4] << 16 | _input[5] << 8 | _input[6]);
            ProbeModule module;
            lock (_modules) _modules.TryGetValue(mac, out module);
            bool delivered = module != null && !module.Silent;
            Reply(0x82, 0x00, delivered ? retries : (byte)0, delivered ? (byte)1 : (byte)0);
            if (delivered)
            {
                Trace?.Invoke(string.Format("{0:X6} <- {1}", mac, BitConverter.ToString(payload)));
                module.Receive(payload);
            }
            return total;
        }

        public void Dispose()
        {
            lock (_modules)
                foreach (var module in _modules.Values)
                    module.Dispose();
            _pty.Dispose();
        }
    }
}
