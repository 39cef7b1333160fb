using System;
using Cynerix.iM2.Instrument.Common.Ads;
using Cynerix.iM2.Level2.Utils;
using TwinCAT.Ads;

namespace Cynerix.iM2.Level2.PhysicalLayer.Beckhoff
{
    /// <summary>
    /// A register bus reached through the TwinCAT PLC on an ADS port: the register image is written to the PLC
    /// variable OutputVar (whole image) or, without one, at IndexGroup/Offset; when InputVar is given, its changes
    /// are raised as InputReceived.
    /// </summary>
    public abstract class AdsBusBase : BusBase, IAdsBus
    {
        private readonly object _adsLock = new object();
        private TcAdsClient _client;
        private int _outputHandle;
        private int _inputNotification;

        protected AdsBusBase(int capacity, bool swapLoByteHighByte, int adsPort, long indexGroup, long offset, string outputVar, string inputVar)
            : base(capacity, swapLoByteHighByte)
        {
            AdsPort = adsPort;
            IndexGroup = indexGroup;
            Offset = offset;
            OutputVar = outputVar;
            InputVar = inputVar;
            Connect();
        }

        public event EventHandler<AdsInputBufferEventArgs> InputReceived;

        public int AdsPort { get; private set; }
        public long IndexGroup { get; private set; }
        public long Offset { get; private set; }
        public string OutputVar { get; private set; }
        public string InputVar { get; private set; }

        protected override void OnWrite(byte[] data, int offset)
        {
            lock (_adsLock)
            {
                if (_client == null)
                {
                    Connect();
                }
                if (_outputHandle != 0)
                {
                    // A variable is written whole, so the merged image goes out (already whole when swapped).
                    byte[] image = SwapLoByteHighByte ? data : buffer;
                    _client.WriteAny(_outputHandle, image);
                    RegisterLogger.LogAdsBusOutputWritten(this, image, 0);
                }
                else
                {
                    _client.WriteAny(IndexGroup, Offset + offset, data);
                    RegisterLogger.LogAdsBusOutputWritten(this, data, offset);
                }
            }
        }

        /// <summary>The handles and notifications of the old runtime are gone: they are made anew.</summary>
        public void TwinCatRestarted(DateTime timeStamp)
        {
            lock (_adsLock)
            {
                RaiseLevel2Log(string.Format("{0}: TwinCAT restarted at {1}, reconnecting", GetType().Name, timeStamp));
                Release();
                Connect();
            }
        }

        public override void CloseAndCleanUp()
        {
            lock (_adsLock)
            {
                Release();
            }
            base.CloseAndCleanUp();
        }

        protected override void Dispose(bool disposing)
        {
            lock (_adsLock)
            {
                Release();
            }
            base.Dispose(disposing);
        }

        private void Connect()
        {
            var client = new TcAdsClient();
            client.Connect(AdsPort);
            _client = client;
            if (!string.IsNullOrEmpty(OutputVar))
            {
                _outputHandle = client.CreateVariableHandle(OutputVar);
            }
            if (!string.IsNullOrEmpty(InputVar))
            {
                client.AdsNotification += Client_AdsNotification;
                _inputNotification = client.AddDeviceNotification(InputVar, new AdsStream(Capacity), AdsTransMode.OnChange, 10, 0, null);
            }
        }

        private void Release()
        {
            TcAdsClient client = _client;
            _client = null;
            if (client == null)
            {
                return;
            }
            try
            {
                if (_inputNotification != 0)
                {
                    client.DeleteDeviceNotification(_inputNotification);
                }
                if (_outputHandle != 0)
                {
                    client.DeleteVariableHandle(_outputHandle);
                }
            }
            finally
            {
                _inputNotification = 0;
                _outputHandle = 0;
                client.Dispose();
            }
        }

        private void Client_AdsNotification(object sender, AdsNotificationEventArgs e)
        {
            var data = new byte[e.Length];
            e.DataStream.Position = 0;
            e.DataStream.Read(data, 0, data.Length);
            InputReceived?.Invoke(this, new AdsInputBufferEventArgs(this, data, InputVar));
        }
    }
}
