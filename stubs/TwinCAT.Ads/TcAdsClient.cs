// Stand-in for Beckhoff TwinCAT.Ads.TcAdsClient: the calls 021 makes, served by the in-process AdsPlc at the
// connected net id and port (variable handles, raw and typed reads/writes, state, device info, device notifications).
using System;

namespace TwinCAT.Ads
{
    public class TcAdsClient : IDisposable
    {
        private AdsPlc _plc;
        private bool _disposed;

        /// <summary>Kept for the callers; notifications always arrive on the device's delivery thread.</summary>
        public bool Synchronize { get; set; } = true;

        public event AdsNotificationEventHandler AdsNotification;

        public void Connect(int port) => _plc = AdsPlc.Local(port);

        public void Connect(AmsNetId netId, int port) => _plc = AdsPlc.Get(netId.ToString(), port);

        private AdsPlc Plc
        {
            get
            {
                if (_disposed) throw new ObjectDisposedException(nameof(TcAdsClient));
                return _plc ?? throw new AdsErrorException("Port not connected", AdsErrorCode.ClientPortNotOpen);
            }
        }

        public StateInfo ReadState() => Plc.State;

        public DeviceInfo ReadDeviceInfo() => Plc.DeviceInfo;

        public void WriteControl(StateInfo stateInfo)
        {
            // A device state of 0 leaves the device state unchanged.
            Plc.State = new StateInfo(stateInfo.AdsState, stateInfo.DeviceState != 0 ? stateInfo.DeviceState : Plc.State.DeviceState);
        }

        public int CreateVariableHandle(string variableName) => Plc.CreateHandle(variableName);

        public void DeleteVariableHandle(int variableHandle) => Plc.DeleteHandle(variableHandle);

        /// <summary>
        /// maxDelay is ignored in this stub; in TwinCAT.Ads it is the longest time in milliseconds
        /// the server may hold a notification back before sending it.
        /// </summary>
        public int AddDeviceNotification(string variableName, AdsStream dataStream, AdsTransMode transMode, int cycleTime,
            int maxDelay, object userData)
            => Plc.AddNotification(this, AdsPlc.SymbolKey(variableName), 0, dataStream, transMode, cycleTime, userData);

        public int AddDeviceNotification(long indexGroup, long indexOffset, AdsStream dataStream, AdsTransMode transMode,
            int cycleTime, int maxDelay, object userData)
            => Plc.AddNotification(this, indexGroup, indexOffset, dataStream, transMode, cycleTime, userData);

        public void DeleteDeviceNotification(int notificationHandle) => Plc.DeleteNotification(notificationHandle);

        internal void Raise(AdsNotificationEventArgs e) => AdsNotification?.Invoke(this, e);

        /// <summary>Fills the stream from its start with stream.Length bytes; the position is left at the end.</summary>
        public int Read(int variableHandle, AdsStream dataStream) => Read(Plc.HandleKey(variableHandle), 0, dataStream);

        public int Read(long indexGroup, long indexOffset, AdsStream dataStream) => Read((object)indexGroup, indexOffset, dataStream);

        private int Read(object area, long offset, AdsStream dataStream)
        {
            byte[] data = Plc.Fetch(area, offset, (int)dataStream.Length);
            dataStream.Position = 0;
            dataStream.Write(data, 0, data.Length);
            return data.Length;
        }

        public void Write(int variableHandle, AdsStream dataStream) => Plc.Store(Plc.HandleKey(variableHandle), 0, dataStream.ToArray(), false);

        public object ReadAny(long indexGroup, long indexOffset, Type type) => ReadAny(indexGroup, indexOffset, type, null);

        public object ReadAny(long indexGroup, long indexOffset, Type type, int[] args)
            => PlcValue.FromBytes(Plc.Fetch(indexGroup, indexOffset, PlcValue.SizeOf(type, args)), type, args);

        public object ReadAny(int variableHandle, Type type) => ReadAny(variableHandle, type, null);

        public object ReadAny(int variableHandle, Type type, int[] args)
            => PlcValue.FromBytes(Plc.Fetch(Plc.HandleKey(variableHandle), 0, PlcValue.SizeOf(type, args)), type, args);

        public void WriteAny(long indexGroup, long indexOffset, object value) => WriteAny(indexGroup, indexOffset, value, null);

        public void WriteAny(long indexGroup, long indexOffset, object value, int[] args)
            => Plc.Store(indexGroup, indexOffset, PlcValue.ToBytes(value, args), false);

        public void WriteAny(int variableHandle, object value) => WriteAny(variableHandle, value, null);

        public void WriteAny(int variableHandle, object value, int[] args)
            => Plc.Store(Plc.HandleKey(variableHandle), 0, PlcValue.ToBytes(value, args), false);

        public void Dispose()
        {
            if (_disposed) return;
            _plc?.DeleteNotifications(this);
            _disposed = true;
        }
    }

    /// <summary>PLC memory images of the values ReadAny/WriteAny take: primitives and their arrays (args[0] elements)
    /// as little-endian bytes, strings as args[0] characters plus a terminating NUL.</summary>
    internal static class PlcValue
    {
        public static int SizeOf(Type type, int[] args)
        {
            if (type == typeof(string)) return args[0] + 1;
            return type.IsArray ? args[0] * ElementSize(type.GetElementType()) : ElementSize(type);
        }

        private static int ElementSize(Type type) => Buffer.ByteLength(Array.CreateInstance(type, 1));

        public static object FromBytes(byte[] bytes, Type type, int[] args)
        {
            if (type == typeof(string))
                return AdsBinaryReader.PlcString(bytes);
            Array values = Array.CreateInstance(type.IsArray ? type.GetElementType() : type, type.IsArray ? args[0] : 1);
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            return type.IsArray ? values : values.GetValue(0);
        }

        public static byte[] ToBytes(object value, int[] args)
        {
            if (value is string text)
            {
                var bytes = new byte[(args?[0] ?? text.Length) + 1];
                byte[] chars = AdsBinaryReader.PlcEncoding.GetBytes(text);
                Array.Copy(chars, bytes, Math.Min(chars.Length, bytes.Length - 1));
                return bytes;
            }
            Array values = value as Array;
            if (values == null)
            {
                values = Array.CreateInstance(value.GetType(), 1);
                values.SetValue(value, 0);
            }
            var result = new byte[Buffer.ByteLength(values)];
            Buffer.BlockCopy(values, 0, result, 0, result.Length);
            return result;
        }
    }
}
