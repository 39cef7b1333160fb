// Stand-in for the TwinCAT PLC / I/O server behind an ADS port: an in-process device per AMS net id and port.
// Its memory is a set of byte areas, one per symbol name and one per index group; everything reads as zero until
// written (the PLC program and its symbol table are not here). Clients read and write it through TcAdsClient;
// a test or a run plays the PLC side (a probe, an input) through Get/Local and SetSymbol/Write, and reads what the
// code wrote with GetSymbol/Read. OnChange notifications fire when a write changes the watched bytes, Cyclic ones
// on their cycle; both are delivered in order on the device's own thread, as the ADS router does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace TwinCAT.Ads
{
    public sealed class AdsPlc
    {
        public const string LocalNetId = "127.0.0.1.1.1";

        private static readonly ConcurrentDictionary<string, AdsPlc> Devices = new ConcurrentDictionary<string, AdsPlc>();

        private readonly Dictionary<object, byte[]> _areas = new Dictionary<object, byte[]>();
        private readonly Dictionary<int, string> _handles = new Dictionary<int, string>();
        private readonly Dictionary<int, Notification> _notifications = new Dictionary<int, Notification>();
        private readonly BlockingCollection<Action> _deliveries = new BlockingCollection<Action>();
        private int _lastHandle;

        private AdsPlc(string name)
        {
            State = new StateInfo(AdsState.Run, 0);
            new Thread(() => { foreach (Action deliver in _deliveries.GetConsumingEnumerable()) deliver(); })
            { IsBackground = true, Name = "ADS " + name }.Start();
        }

        /// <summary>The device at netId:port, created on first use.</summary>
        public static AdsPlc Get(string netId, int port)
        {
            string name = netId + ":" + port;
            return Devices.GetOrAdd(name, n => new AdsPlc(n));
        }

        /// <summary>The device at port on the local router.</summary>
        public static AdsPlc Local(int port) => Get(LocalNetId, port);

        public StateInfo State { get; set; }

        /// <summary>The runtime's name and version (ReadDeviceInfo); version 0.0.0 until set.</summary>
        public DeviceInfo DeviceInfo { get; set; }

        public void SetSymbol(string name, byte[] value) => Store(SymbolKey(name), 0, value, true);

        public byte[] GetSymbol(string name)
        {
            lock (this) return _areas.TryGetValue(SymbolKey(name), out byte[] value) ? (byte[])value.Clone() : new byte[0];
        }

        public void Write(long indexGroup, long indexOffset, byte[] data) => Store(indexGroup, indexOffset, data, false);

        public byte[] Read(long indexGroup, long indexOffset, int length) => Fetch(indexGroup, indexOffset, length);

        internal int CreateHandle(string symbol)
        {
            lock (this)
            {
                _handles.Add(++_lastHandle, symbol);
                return _lastHandle;
            }
        }

        // A release of a handle the device does not know is answered without error.
        internal void DeleteHandle(int handle)
        {
            lock (this) _handles.Remove(handle);
        }

        internal object HandleKey(int handle)
        {
            lock (this)
            {
                if (!_handles.TryGetValue(handle, out string symbol))
                    throw new AdsErrorException("Unknown variable handle " + handle, AdsErrorCode.DeviceSymbolNotFound);
                return SymbolKey(symbol);
            }
        }

        internal static object SymbolKey(string name) => name.ToUpperInvariant();

        // An index offset with a high word (a CoE object, index << 16 | subindex) is an object of its own, not a
        // place in its index group's area: a terminal's command (0x2100:01) and its answer (0x2100:02) don't overlap.
        private static void Locate(ref object area, ref long offset)
        {
            if (area is long && offset >> 16 != 0)
            {
                area = Tuple.Create((long)area, offset);
                offset = 0;
            }
        }

        internal byte[] Fetch(object area, long offset, int length)
        {
            Locate(ref area, ref offset);
            var result = new byte[length];
            lock (this)
            {
                if (_areas.TryGetValue(area, out byte[] bytes) && offset < bytes.Length)
                    Array.Copy(bytes, offset, result, 0, Math.Min(length, bytes.Length - offset));
            }
            return result;
        }

        /// <summary>Writes data at offset (replace: the area becomes data), then sends the OnChange notifications
        /// whose bytes changed.</summary>
        internal void Store(object area, long offset, byte[] data, bool replace)
        {
            Locate(ref area, ref offset);
            lock (this)
            {
                _areas.TryGetValue(area, out byte[] bytes);
                long length = replace ? data.Length : Math.Max(bytes?.Length ?? 0, offset + data.Length);
                if (bytes == null || bytes.Length != length)
                {
                    var grown = new byte[length];
                    if (bytes != null && !replace) Array.Copy(bytes, grown, bytes.Length);
                    _areas[area] = bytes = grown;
                }
                Array.Copy(data, 0, bytes, offset, data.Length);

                foreach (Notification n in _notifications.Values.Where(n => n.Mode == AdsTransMode.OnChange && Equals(n.Area, area)))
                {
                    byte[] now = Fetch(n.Area, n.Offset, n.Length);
                    if (!now.SequenceEqual(n.Last))
                    {
                        n.Last = now;
                        Deliver(n, now);
                    }
                }
            }
        }

        internal int AddNotification(TcAdsClient client, object area, long offset, AdsStream stream, AdsTransMode mode,
            int cycleTime, object userData)
        {
            Locate(ref area, ref offset);
            lock (this)
            {
                var n = new Notification
                {
                    Handle = ++_lastHandle, Client = client, Area = area, Offset = offset, Length = (int)stream.Length,
                    Stream = stream, Mode = mode, UserData = userData
                };
                n.Last = Fetch(area, offset, n.Length);
                if (mode == AdsTransMode.Cyclic)
                    n.Timer = new Timer(_ => { if (!n.Pending) { n.Pending = true; Deliver(n, Fetch(n.Area, n.Offset, n.Length)); } },
                        null, cycleTime, Math.Max(cycleTime, 1));
                _notifications.Add(n.Handle, n);
                return n.Handle;
            }
        }

        // Deleting a notification the device does not know is answered without error.
        internal void DeleteNotification(int handle)
        {
            lock (this)
            {
                if (_notifications.TryGetValue(handle, out Notification n))
                {
                    n.Timer?.Dispose();
                    _notifications.Remove(handle);
                }
            }
        }

        internal void DeleteNotifications(TcAdsClient client)
        {
            lock (this)
                foreach (int handle in _notifications.Values.Where(n => n.Client == client).Select(n => n.Handle).ToList())
                    DeleteNotification(handle);
        }

        private void Deliver(Notification n, byte[] data)
        {
            long timeStamp = DateTime.UtcNow.ToFileTimeUtc();
            _deliveries.Add(() =>
            {
                n.Pending = false;
                lock (this)
                    if (!_notifications.ContainsKey(n.Handle)) return;
                n.Stream.Position = 0;
                n.Stream.Write(data, 0, data.Length);
                n.Stream.Position = 0;
                try
                {
                    n.Client.Raise(new AdsNotificationEventArgs(timeStamp, n.UserData, n.Handle, n.Length, n.Stream));
                }
                catch (Exception e)
                {
                    Trace.TraceError("ADS notification handler failed: " + e);
                }
            });
        }

        private class Notification
        {
            public int Handle;
            public TcAdsClient Client;
            public object Area;
            public long Offset;
            public int Length;
            public AdsStream Stream;
            public AdsTransMode Mode;
            public object UserData;
            public byte[] Last;
            public Timer Timer;
            public volatile bool Pending;
        }
    }
}
