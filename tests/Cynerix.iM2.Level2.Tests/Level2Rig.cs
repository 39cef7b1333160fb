using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.Tests
{
    /// <summary>The instrument side of a Level2Manager: raises the instrument events the manager listens to.</summary>
    internal sealed class Instrument : IInstrumentEvents
    {
        /// <summary>
        /// Only NewSample, NewResult and TwinCatRestarted are ever raised here; the other events
        /// exist because IInstrumentEvents requires them.
        /// </summary>
        public event EventHandler<InstrumentEventArgs> NewApplication;
        public event EventHandler<InstrumentEventArgs> MeasurementStarted;
        public event EventHandler<InstrumentEventArgs> MeasurementStopped;
        public event EventHandler<InstrumentSampleEventArgs> NewSample;
        public event EventHandler<InstrumentResultEventArgs> NewResult;
        public event EventHandler<InstrumentPropertyEventArgs> PropertyChanged;
        public event EventHandler<DateTimeEventArgs> TwinCatRestarted;

        /// <summary>
        /// Each call raises one NewSample that carries only a timestamp. With no subscriber it does
        /// nothing.
        /// </summary>
        public void Sample(long timestamp) => NewSample?.Invoke(this, new InstrumentSampleEventArgs(new TimedSample(timestamp)));

        public void Result(string name, double value)
            => NewResult?.Invoke(this, new InstrumentResultEventArgs(new Result(name, value), 0));

        public void Restart() => TwinCatRestarted?.Invoke(this, new DateTimeEventArgs(DateTime.UtcNow));

        /// <summary>A manager configured with one channel: telegram over physical, sent on the given event.</summary>
        public Level2Manager Configure(PhysicalConfiguration physical, Telegram telegram, InstrumentOperation sendOn)
        {
            // The manager is given this object as its event source, so the helper methods above
            // drive it.
            var manager = new Level2Manager(this);
            var channel = new ChannelConfiguration { Name = "C1", PhysicalConfiguration = physical, Telegram = telegram, WhenToSendOutTelegram = sendOn };
            // One physical line, one telegram and one channel "C1" that links them.
            manager.Configure(new List<PhysicalConfiguration> { physical }, new List<Telegram> { telegram }, new List<ChannelConfiguration> { channel });
            return manager;
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// Polls every 20 ms. On timeout it returns the last value rather than throwing, so the
        /// caller's assertion shows what was seen.
        /// </summary>
        public static T For<T>(Func<T> value, Func<T, bool> done, int milliseconds = 5000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            T current = value();
            while (!done(current) && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
                current = value();
            }
            return current;
        }

        /// <summary>Reads from the stream until count bytes came or the time is up.</summary>
        public static byte[] Read(NetworkStream stream, int count)
        {
            // A read that stalls throws IOException after 5 s, so the test does not hang.
            stream.ReadTimeout = 5000;
            var data = new List<byte>();
            var buffer = new byte[256];
            while (data.Count < count)
            {
                // One read can return more than is still needed, so the result may be longer than
                // count. A closed peer (0) ends the loop early.
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n <= 0) break;
                data.AddRange(buffer.Take(n));
            }
            return data.ToArray();
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose a free port. It is released again before the caller binds
            // it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
