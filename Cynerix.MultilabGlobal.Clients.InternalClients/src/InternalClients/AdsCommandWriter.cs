using System;
using System.Diagnostics;
using System.Threading;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Sends a command to the mailbox of a terminal over ADS and waits for its reply. The command bytes
    /// are written at indexGroup/indexOffset of the terminal (netId, port); the terminal answers at
    /// indexOffset + 1 with [response, reply length, reply bytes...], the response staying 0 while it is busy.
    /// The returned array is that answer; its first byte is an AdsCommandResponse.
    /// </summary>
    public class AdsCommandWriter : IDisposable
    {
        public enum AdsCommandResponse : byte
        {
            Busy = 0,
            LastCommandCompletedNoErrorsNoReply = 1,
            LastCommandCompletedNoErrorsReplyThere = 2,
            LastCommandFailed = 3,
            NoAnswer = 0xFE,
            NotSentHardwareInExternalControl = 0xFF
        }

        public const int ReplyLength = 64;

        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(1);

        private readonly object _lock = new object();
        private readonly ushort _port;

        /// <summary>While set, the hardware belongs to an external application: commands are not sent.</summary>
        public static volatile bool HardwareInExternalControl;

        /// <summary>Cleared while the instrument is blocked or externally controlled; the status outputs are then left alone.</summary>
        public static volatile bool InstrumentIsInNormalState = true;

        public AdsCommandWriter(ushort port)
        {
            _port = port;
        }

        /// <param name="respectExternalControl">false sends even while the hardware is in external control.</param>
        public byte[] SendCommand(long indexGroup, long indexOffset, byte[] data, ushort port, PlaceType placeType, byte[] amsNetId, bool respectExternalControl = true)
        {
            var answer = new byte[ReplyLength];
            if (respectExternalControl && HardwareInExternalControl)
            {
                answer[0] = (byte)AdsCommandResponse.NotSentHardwareInExternalControl;
                return answer;
            }

            lock (_lock)
            {
                AdsManager.WriteAny(amsNetId, port, indexGroup, indexOffset, data);
                Stopwatch waited = Stopwatch.StartNew();
                do
                {
                    answer = (byte[])AdsManager.ReadAny(amsNetId, port, indexGroup, indexOffset + 1, typeof(byte[]), new[] { ReplyLength });
                    if (answer[0] != (byte)AdsCommandResponse.Busy)
                        return answer;
                    Thread.Sleep(10);
                } while (waited.Elapsed < ReplyTimeout);
            }

            MlgLogger.Instance.WriteLogEntryAssync(string.Format("AdsCommandWriter ({0}, {1}): no answer to command 0x{2:X2} on port {3}", _port, placeType, data.Length > 0 ? data[0] : 0, port),
                CategorySource.Ads, TraceEventType.Warning, PriorityFilter.Hardware);
            answer[0] = (byte)AdsCommandResponse.NoAnswer;
            return answer;
        }

        public void Dispose()
        {
        }
    }
}
