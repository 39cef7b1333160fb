// Stand-in for FirmwareUpdateLib.FirmwareUpdater: sends an .efw firmware image to a wireless module through the ADS
// device at the given port (the module's index group; 0 for a module waiting in its boot loader), in 64-byte steps,
// reporting progress and the end through the Status event from its own thread, as the library does.
using System;
using System.IO;
using System.Threading;
using TwinCAT.Ads;

namespace FirmwareUpdateLib
{
    public class FirmwareUpdater : IDisposable
    {
        public enum StatusCode
        {
            BUZY, SETUP_CHANNEL_SUCCESS, END_OK, END_NOK_TIMEOUT, END_NOK_NON_UNIQUE, END_NOK_ERROR, END_NOK_CANCELED,
            END_NOK_INVALID_DEVICE, END_NOK_INVALID_STATE
        }

        public struct StatusInfo
        {
            public StatusCode result;
            public string message;
        }

        public delegate void status(StatusInfo statusInfo);

        private const int BlockSize = 64;
        private readonly TcAdsClient _client = new TcAdsClient();

        public FirmwareUpdater(int adsPort, bool synchronize)
        {
            _client.Connect(adsPort);
            _client.Synchronize = synchronize;
        }

        public event status Status;

        public int MinBatteryLevel { get; set; }
        public int MinRSSI { get; set; }
        public int NrOfRetriesOnNacks { get; set; }
        public int ProgressStepPct { get; set; } = 10;

        public void updateModule(string file, int indexGroup) => new Thread(() => Send(file, indexGroup)) { IsBackground = true }.Start();

        public void recoverModule(string file) => updateModule(file, 0);

        private void Send(string file, int indexGroup)
        {
            byte[] image;
            try
            {
                image = File.ReadAllBytes(file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Report(StatusCode.END_NOK_ERROR, "Cannot read firmware file " + file + ": " + e.Message);
                return;
            }

            Report(StatusCode.BUZY, "Sending " + image.Length + " bytes to module " + indexGroup);
            int nextReport = ProgressStepPct;
            try
            {
                for (int offset = 0; offset < image.Length; offset += BlockSize)
                {
                    var block = new byte[Math.Min(BlockSize, image.Length - offset)];
                    Array.Copy(image, offset, block, 0, block.Length);
                    _client.WriteAny(indexGroup, offset, block);
                    int percent = (offset + block.Length) * 100 / image.Length;
                    if (percent >= nextReport && percent < 100)
                    {
                        Report(StatusCode.BUZY, percent + "%");
                        nextReport = percent + Math.Max(ProgressStepPct, 1);
                    }
                }
            }
            catch (AdsErrorException e)
            {
                Report(StatusCode.END_NOK_ERROR, e.Message);
                return;
            }
            Report(StatusCode.END_OK, "Firmware update done");
        }

        private void Report(StatusCode code, string message) => Status?.Invoke(new StatusInfo { result = code, message = message });

        public void Dispose() => _client.Dispose();
    }
}
