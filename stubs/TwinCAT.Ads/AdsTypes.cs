// Stand-in for the value types of Beckhoff TwinCAT.Ads (AmsNetId, AdsStream, AdsBinaryReader/Writer, StateInfo,
// AdsState, DeviceInfo/AdsVersion, AdsTransMode, the notification delegate and args, AdsErrorException): only the members the code calls.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TwinCAT.Ads
{
    public enum AdsState : short
    {
        Invalid, Idle, Reset, Init, Start, Run, Stop, SaveConfig, LoadConfig, PowerFailure, PowerGood, Error,
        Shutdown, Suspend, Resume, Config, Reconfig
    }

    public enum AdsTransMode
    {
        Cyclic = 3,
        OnChange = 4,
    }

    public enum AdsErrorCode
    {
        DeviceSymbolNotFound = 0x710,
        ClientPortNotOpen = 0x748,
    }

    public struct StateInfo
    {
        public StateInfo(AdsState adsState, short deviceState)
        {
            AdsState = adsState;
            DeviceState = deviceState;
        }

        public AdsState AdsState { get; set; }
        public short DeviceState { get; set; }
    }

    public struct AdsVersion
    {
        public AdsVersion(byte version, byte revision, short build)
        {
            Version = version;
            Revision = revision;
            Build = build;
        }

        public byte Version { get; }
        public byte Revision { get; }
        public short Build { get; }

        public override string ToString() => Version + "." + Revision + "." + Build;
    }

    public struct DeviceInfo
    {
        public DeviceInfo(string name, AdsVersion version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }
        public AdsVersion Version { get; }
    }

    public class AmsNetId
    {
        private readonly byte[] _bytes;

        public AmsNetId(byte[] bytes)
        {
            if (bytes == null || bytes.Length != 6) throw new ArgumentException("An AmsNetId has 6 bytes.", nameof(bytes));
            _bytes = (byte[])bytes.Clone();
        }

        public AmsNetId(string netId) : this(netId.Split('.').Select(byte.Parse).ToArray())
        {
        }

        public override string ToString() => string.Join(".", _bytes);
    }

    public class AdsErrorException : Exception
    {
        public AdsErrorException(string message, AdsErrorCode errorCode) : base(message + " (" + errorCode + ")")
        {
            ErrorCode = errorCode;
        }

        public AdsErrorCode ErrorCode { get; }
    }

    /// <summary>A stream of a fixed starting length (zero-filled) that grows when written past its end.</summary>
    public class AdsStream : MemoryStream
    {
        public AdsStream()
        {
        }

        public AdsStream(int length) : base(length)
        {
            SetLength(length);
        }
    }

    public class AdsBinaryReader : BinaryReader
    {
        // PLC strings hold one byte per character.
        internal static readonly Encoding PlcEncoding = Encoding.GetEncoding("iso-8859-1");

        public AdsBinaryReader(AdsStream stream) : base(stream, PlcEncoding)
        {
        }

        /// <summary>Reads a PLC string of byteLength bytes; the text ends at the first NUL.</summary>
        public string ReadPlcString(int byteLength) => PlcString(ReadBytes(byteLength));

        internal static string PlcString(byte[] bytes)
        {
            string text = PlcEncoding.GetString(bytes);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }
    }

    public class AdsBinaryWriter : BinaryWriter
    {
        public AdsBinaryWriter(AdsStream stream) : base(stream, AdsBinaryReader.PlcEncoding)
        {
        }
    }

    public delegate void AdsNotificationEventHandler(object sender, AdsNotificationEventArgs e);

    public class AdsNotificationEventArgs : EventArgs
    {
        internal AdsNotificationEventArgs(long timeStamp, object userData, int notificationHandle, int length, AdsStream dataStream)
        {
            TimeStamp = timeStamp;
            UserData = userData;
            NotificationHandle = notificationHandle;
            Length = length;
            DataStream = dataStream;
        }

        public long TimeStamp { get; }
        public object UserData { get; }
        public int NotificationHandle { get; }
        public int Length { get; }
        public AdsStream DataStream { get; }
    }
}
