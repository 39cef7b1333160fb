// Stands in for one iM2 wireless probe module behind the receiver box: it announces itself with
// Status frames, answers requests with code+1 (sequence byte, error code, data), sends Sample frames
// once in run mode Normal, keeps a microsecond clock for time probes and takes a firmware image
// block by block (replying with the next block number). Each channel's sample carries the checksum
// of the settings the module was given (gain, burnout, DDL). A scoreboard module (product 50) sends
// no samples: the RVP bytes it gets as variable data go to its display (stubs/RvpViewer's Viewer),
// whose answers go back as variable data.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RvpViewer;

namespace WirelessReceiver
{
    public sealed class ProbeModule : IDisposable
    {
        private const byte Normal = 1, Association = 3, FirmwareUpdate = 4;
        public const byte Scoreboard = 50;
        private readonly object _lock = new object();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Timer _timer;
        private ReceiverBox _box;
        private int _ticks;
        private ushort _output;
        private uint _imageStart, _imageEnd, _imageChecksum;
        private List<byte> _image = new List<byte>();
        private int _nextBlock, _lastBlock = -1;
        private readonly Dictionary<int, byte[]> _settings = new Dictionary<int, byte[]>();
        private byte _dataCount;

        public ProbeModule(uint mac, byte productId, byte place = 1)
        {
            Mac = mac;
            ProductId = productId;
            Place = place;
            ModuleId = 0x11223300000000UL | mac;
            RunMode = Association;
            // Device data read back through GetCalibration / GetBatteryStatus.
            for (byte ch = 0; ch < 2; ch++)
                foreach (byte gain in new byte[] { 0, 3, 4, 5, 6, 7 })
                    Calibration[Tuple.Create(ch, gain)] = Tuple.Create(-12 * (ch + 1) - gain, 1 + gain / 1024.0);
            if (productId == 5)
                ChannelVoltages = new[] { 409600 }; // the blue module has one channel
            if (productId == Scoreboard)
                Display = new Viewer(rvp => Send(new byte[] { 0x92, _dataCount++ }, rvp));
            _timer = new Timer(o => Tick(), null, 50, 50);
        }

        public uint Mac { get; }
        public byte ProductId { get; }
        public byte Place { get; }
        public ulong ModuleId { get; }
        public ushort FirmwareVersion { get; set; } = 530;
        public byte RunMode { get; private set; }
        /// <summary>A silent module sends nothing and is out of the box's reach.</summary>
        public bool Silent { get; set; }
        public int[] ChannelVoltages { get; set; } = { 409600, 204800 };
        public short CjTempHundredths { get; set; } = 2150;
        /// <summary>StateOfCharge, TimeToEmpty, Health, CycleCount, Temperature, Voltage, Current, SerialNumber.</summary>
        public ushort[] BatteryInformation { get; } = { 85, 600, 98, 12, 25, 3700, 120, 4711 };
        public Dictionary<Tuple<byte, byte>, Tuple<int, double>> Calibration { get; } = new Dictionary<Tuple<byte, byte>, Tuple<int, double>>();
        /// <summary>Request code -> error code the module answers with.</summary>
        public Dictionary<byte, byte> ErrorCodes { get; } = new Dictionary<byte, byte>();
        private readonly List<string> _requests = new List<string>();
        /// <summary>Requests seen so far, as "code(data)" in hex, e.g. "22(01)".</summary>
        public string[] Requests { get { lock (_lock) return _requests.ToArray(); } }
        /// <summary>The last image that passed the result check.</summary>
        public byte[] ProgrammedImage { get; private set; }
        /// <summary>The display of a scoreboard module: what it was shown.</summary>
        public Viewer Display { get; }

        /// <summary>Module clock in microseconds, wrapping at 2^31.</summary>
        private int Now { get { return (int)((_clock.ElapsedTicks * 1000000L / Stopwatch.Frequency) & 0x7FFFFFFF); } }

        /// <summary>The module goes to sleep: it says so in a status frame and is heard no more.</summary>
        public void GoToSleep()
        {
            lock (_lock)
            {
                RunMode = 0;
                SendStatus();
                Silent = true;
            }
        }

        internal void Attach(ReceiverBox box)
        {
            _box = box;
        }

        private void Send(params byte[][] parts)
        {
            if (!Silent && _box != null)
                _box.SendFromModule(Mac, parts.SelectMany(p => p).ToArray(), 0x30);
        }

        private void Tick()
        {
            lock (_lock)
            {
                _ticks++;
                if (RunMode == Normal && Display == null)
                    SendSample();
                if (_ticks % (RunMode == Association ? 4 : 20) == 0)
                    SendStatus();
            }
        }

        private void SendStatus()
        {
            var status = new List<byte> { 0x01 };
            status.AddRange(BitConverter.GetBytes(ModuleId));
            status.AddRange(BitConverter.GetBytes(FirmwareVersion));
            status.AddRange(BitConverter.GetBytes((ushort)0x0102));
            status.Add(Place);
            status.AddRange(new byte[] { RunMode, 0, 0, 0 });
            status.AddRange(BitConverter.GetBytes(Now));
            status.Add((byte)BatteryInformation[0]);
            // The old steel module's frame ends here (23 bytes); newer ones add product id and protocol.
            if (ProductId != 0xFF)
                status.AddRange(new byte[] { ProductId, 3 });
            Send(status.ToArray());
        }

        private void SendSample()
        {
            var sample = new List<byte> { 0x0B };
            sample.AddRange(BitConverter.GetBytes(Now));
            sample.AddRange(BitConverter.GetBytes(CjTempHundredths));
            sample.Add((byte)ChannelVoltages.Length);
            for (int channel = 0; channel < ChannelVoltages.Length; channel++)
            {
                sample.AddRange(BitConverter.GetBytes(ChannelVoltages[channel]));
                sample.AddRange(BitConverter.GetBytes(SettingsChecksum(Settings(channel))));
            }
            Send(sample.ToArray());
        }

        /// <summary>
        /// A channel's settings as the module keeps them, 12 bytes: temperature table (none here), gain
        /// (the factor), sample rate (none), burnout enabled, burnout voltage in mV (Int16), DDL enabled.
        /// All zero until the host sets them.
        /// </summary>
        private byte[] Settings(int channel)
        {
            byte[] block;
            if (!_settings.TryGetValue(channel, out block))
                _settings[channel] = block = new byte[12];
            return block;
        }

        /// <summary>
        /// The module's CRC unit: CRC-32 (polynomial 04C11DB7, start FFFFFFFF, no reflection) over the
        /// block taken as little-endian 32-bit words; the sample carries the low 16 bits.
        /// </summary>
        private static ushort SettingsChecksum(byte[] block)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < block.Length; i++)
            {
                crc ^= (uint)block[i / 4 * 4 + 3 - i % 4] << 24;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x80000000) != 0 ? crc << 1 ^ 0x04C11DB7 : crc << 1;
            }
            return (ushort)crc;
        }

        /// <summary>
        /// A request: code, sequence byte, data. The old steel module, and the grey module's
        /// bootloader, use no sequence byte.
        /// </summary>
        internal void Receive(byte[] request)
        {
            lock (_lock)
            {
                bool hasSequence = ProductId != 0xFF && !(ProductId == 1 && RunMode == FirmwareUpdate);
                byte code = request[0];
                byte[] sequence = hasSequence ? new[] { request[1] } : new byte[0];
                byte[] data = request.Skip(hasSequence ? 2 : 1).ToArray();
                _requests.Add(string.Format("{0:X2}({1})", code, BitConverter.ToString(data.Take(4).ToArray())));
                if (code == 0x92 && Display != null)
                {
                    // Variable data out is one-way: the display reads it, nothing is acknowledged.
                    Display.Read(data);
                    return;
                }
                byte error;
                if (ErrorCodes.TryGetValue(code, out error))
                {
                    Send(new[] { (byte)(code + 1) }, sequence, new[] { error });
                    return;
                }
                byte[] answer = Answer(code, data, out error);
                Send(new[] { (byte)(code + 1) }, sequence, new[] { error }, answer);
                if (code == 0x22)
                    SendStatus();
                else if (code == 0x24)
                {
                    // Restart: the module announces itself again and waits to be accepted, with its
                    // settings back to none.
                    RunMode = Association;
                    _settings.Clear();
                    SendStatus();
                }
            }
        }

        private byte[] Answer(byte code, byte[] data, out byte error)
        {
            error = 0;
            switch (code)
            {
                case 0x20: return data; // ping echo
                case 0x10: // gain of each channel given: channel, gain code (the factor is 2^code)
                    for (int i = 0; i + 1 < data.Length; i += 2)
                        Settings(data[i])[1] = (byte)(1 << data[i + 1]);
                    break;
                case 0x26: // burnout of each channel given: channel, enabled, voltage (Int16 mV)
                    for (int i = 0; i + 3 < data.Length; i += 4)
                    {
                        Settings(data[i])[3] = data[i + 1];
                        Settings(data[i])[4] = data[i + 2];
                        Settings(data[i])[5] = data[i + 3];
                    }
                    break;
                case 0x14: // DDL: enabled, then the thresholds of channels 0 and 1
                    for (int channel = 0; channel < 2; channel++)
                        Settings(channel)[6] = data[0];
                    break;
                case 0x22: RunMode = data[0]; break;
                case 0x2A: _output = BitConverter.ToUInt16(data, 0); break;
                case 0x2C: return BitConverter.GetBytes(_output);
                case 0x30:
                    _imageStart = BitConverter.ToUInt32(data, 0);
                    _imageEnd = BitConverter.ToUInt32(data, 4);
                    _imageChecksum = BitConverter.ToUInt32(data, 8);
                    _image = new List<byte>();
                    _nextBlock = 0;
                    _lastBlock = -1;
                    break;
                case 0x32:
                    if (data[0] == _lastBlock)
                        _image.RemoveRange(_image.Count - 64, 64);
                    else if (data[0] != _nextBlock)
                    {
                        error = 2;
                        break;
                    }
                    _image.AddRange(data.Skip(1));
                    _lastBlock = data[0];
                    _nextBlock = (data[0] + 1) % 32;
                    return new[] { (byte)_nextBlock };
                case 0x34:
                    uint sum = 0;
                    foreach (byte b in _image)
                        sum += b;
                    if (_image.Count == _imageEnd - _imageStart && sum == _imageChecksum)
                    {
                        ProgrammedImage = _image.ToArray();
                        _box?.Trace?.Invoke(string.Format("{0:X6} programmed: {1} bytes from 0x{2:X}", Mac, ProgrammedImage.Length, _imageStart));
                    }
                    else
                        error = 1;
                    break;
                case 0x44:
                    Tuple<int, double> calibration;
                    if (!Calibration.TryGetValue(Tuple.Create(data[0], data[1]), out calibration))
                    {
                        error = 4;
                        break;
                    }
                    return BitConverter.GetBytes(calibration.Item1).Concat(BitConverter.GetBytes(calibration.Item2)).ToArray();
                case 0x68: // offset adjust of each requested channel: channel, voltage offset (Int32), temperature offset (Int16); none is set
                    return data.SelectMany(channel => new[] { channel }.Concat(new byte[6])).ToArray();
                case 0x6A: return BitConverter.GetBytes(BatteryInformation[data[0]]);
                case 0x70: return data.Take(8).Concat(BitConverter.GetBytes(Now)).ToArray(); // To echoed, module time
            }
            return new byte[0];
        }

        public void Dispose()
        {
            _timer.Dispose();
            Display?.Dispose();
        }
    }
}
