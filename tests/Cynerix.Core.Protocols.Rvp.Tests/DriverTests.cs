using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using RvpViewer;
using Xunit;

namespace Cynerix.Core.Protocols.Rvp.Tests
{
    /// <summary>
    /// The driver against the viewer stand-in over TCP loopback: one place (1, "Upper") with one
    /// channel and one result area, pinged every 500 ms.
    /// </summary>
    public sealed class DriverTests : IDisposable
    {
        private readonly Viewer _viewer = new Viewer();
        private readonly TcpPhysical _physical;
        private readonly RvpDriver _driver;
        private readonly List<ConnectionState> _reported = new List<ConnectionState>();

        public DriverTests()
        {
            var place = new RvpConfiguration.Place
            {
                Information = new PlaceConfiguration(1, "Upper"),
                Channels = new[] { new ChannelConfiguration(1) },
                DisplayConfiguration = new RvpConfiguration.DisplayConfiguration { ResultAreas = new[] { new ResultArea(0, new[] { new ResultArea.AreaItem("C", "%") }) } },
                PingInterval = TimeSpan.FromMilliseconds(500),
            };
            _physical = new TcpPhysical(_viewer.EndPoint);
            _driver = new RvpDriver(_physical, new RvpConfiguration { Places = new[] { place } });
            // Subscribed before Initialize so that no state change is missed. The list is read
            // under the same lock in Reported.
            _driver.ConnectionStatusChanged += (s, e) => { lock (_reported) _reported.Add(_driver.ConnectionState); };
            _driver.Initialize();
        }

        [Fact]
        public void OpensASessionToTheViewer()
        {
            // Waits for at least eight shown commands, since the next assertion compares the first
            // eight in order.
            Eventually(() => _driver.ConnectionState == ConnectionState.ActiveRvpConnection && _viewer.Shown.Length >= 8);

            Assert.Equal(
                new[] { typeof(InitCommand), typeof(PlaceAssignmentCommand), typeof(RequestInteractionLevelCommand), typeof(SamplingConfigurationCommand),
                        typeof(AddDisplayResultAreaConfigurationCommand), typeof(SignalizationConfigurationCommand), typeof(SampleRateCommand), typeof(ExitConfigModeCommand) },
                _viewer.Shown.Take(8).Select(c => c.GetType()));
            Assert.Equal("00.02.01", _viewer.ShownOf<InitCommand>()[0].ProtocolVersion);
            Assert.Equal(new PlaceConfiguration(1, "Upper"), _viewer.ShownOf<PlaceAssignmentCommand>()[0].Places.Single());
        }

        [Fact]
        public void ShowsAMeasurementOnAPlace()
        {
            WaitUntilPlaceIsIdle();
            var measurement = new IRvpSerializableCommand[]
            {
                new StartMeasurementCommand(1, 7, new DateTime(2024, 3, 9, 14, 5, 0), "A12"),
                new SampleCommand(1, 1, 1540.5f),
                new SampleCommand(1, 1, 1538.25f),
                new ResultCommand(1, "C", "%", 0.0421, ResultState.Valid, ResultColor.Green, 4),
                new EndMeasurementCommand(1, ErrorCode.NoError),
            };

            foreach (var command in measurement)
            {
                _driver.Output.Send(command);
            }

            Eventually(() => _viewer.ShownOf<EndMeasurementCommand>().Any());
            // Pings may come between the measurement's commands, and the session commands come
            // before the start. Both are dropped, so only the measurement is compared, in order
            // and by value. Cast<object> gives both sides the same element type.
            Assert.Equal(measurement, _viewer.Shown.Where(c => !(c is PingCommand)).SkipWhile(c => !(c is StartMeasurementCommand)).Cast<object>());
        }

        [Fact]
        public void SetsAHeatNumberDuringAMeasurement()
        {
            WaitUntilPlaceIsIdle();

            _driver.Output.Send(new StartMeasurementCommand(1, 8, DateTime.Today, null));
            _driver.Output.Send(new SetHeatNumberCommand(1, "H-4711", true));
            _driver.Output.Send(new EndMeasurementCommand(1, ErrorCode.AnalysisIncomplete));

            Eventually(() => _viewer.ShownOf<EndMeasurementCommand>().Any());
            Assert.Equal(new SetHeatNumberCommand(1, "H-4711", true), _viewer.ShownOf<SetHeatNumberCommand>().Single());
        }

        [Fact]
        public void LinkStaysUpOnPingsAndIsReportedLostWhenThePeerStopsAnswering()
        {
            WaitUntilPlaceIsIdle();
            // At least two pings have gone out, and about three more fit into 1500 ms at 500 ms
            // each. Only four are required, which leaves room for timing. A single Init shows the
            // session was never reopened.
            Thread.Sleep(1500);
            Assert.Equal(ConnectionState.ActiveRvpConnection, _driver.ConnectionState);
            Assert.True(_viewer.ShownOf<PingCommand>().Length >= 4);
            Assert.Single(_viewer.ShownOf<InitCommand>());
            // Counted so that only the states reported after the viewer falls silent are checked
            // below.
            var reportedWhileAnswered = Reported().Length;

            _viewer.Answering = false;

            Eventually(() => Reported().Skip(reportedWhileAnswered).Any(state => state != ConnectionState.ActiveRvpConnection));
            // A second Init shows that the driver opened a new session after the loss.
            Eventually(() => _viewer.ShownOf<InitCommand>().Length == 2);
        }

        [Fact]
        public void AMalformedFrameDoesNotBlockLaterInput()
        {
            WaitUntilPlaceIsIdle();
            var pings = _viewer.ShownOf<PingCommand>().Length;

            // A ping reply whose length byte says 2 instead of 1.
            _viewer.SendRaw(new byte[] { (byte)RemoteViewerCommand.PingReply, 2, 1, 0 });

            // Pings go out only after replies, so four more show that later replies were still
            // read after the bad frame. A single Init shows the session was not restarted.
            Eventually(() => _viewer.ShownOf<PingCommand>().Length >= pings + 4);
            Assert.Single(_viewer.ShownOf<InitCommand>());
        }

        [Fact]
        public void DisposingTheDriverEndsCleanly()
        {
            WaitUntilPlaceIsIdle();
            var watch = Stopwatch.StartNew();

            _driver.Dispose();

            // Dispose must return within five seconds and must also dispose the physical layer the
            // driver was given.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
            Assert.True(_physical.IsDisposed);
        }

        private void WaitUntilPlaceIsIdle()
        {
            // The second ping goes out only after the first reply moved the place to Idle.
            Eventually(() => _viewer.ShownOf<PingCommand>().Length >= 2);
        }

        private ConnectionState[] Reported()
        {
            lock (_reported) return _reported.ToArray();
        }

        private static void Eventually(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(50);
            }

            // Checked once more after the loop, so a condition still false after 10 seconds of
            // polling every 50 ms fails the test.
            Assert.True(condition());
        }

        public void Dispose()
        {
            // After DisposingTheDriverEndsCleanly this is the driver's second Dispose, so repeated
            // calls must be tolerated.
            _driver.Dispose();
            _viewer.Dispose();
        }
    }
}
