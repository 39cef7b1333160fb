using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using OnOffState = Cynerix.MultilabGlobal.Service.General.State.OnOffState;
using RvpViewer;
using WirelessReceiver;
using Xunit;
using EvaluationTypeEntity = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationTypeEntity;

/// <summary>
/// A scoreboard (the RVP viewer stand-in on loopback, or a scoreboard module behind the receiver box stand-in)
/// follows a measurement of its place.
/// </summary>
[Collection("Level2")]
public class ScoreboardTests
{
    [Fact]
    public void MeasurementAndResultAreShownOnTheScoreboard()
    {
        var sender = new MlgClientRemoteViewerSender();
        MlgClientManager.Instance.RegisterClient(sender, sender.UniqueClientGuid, sender.ClientInterests);
        using (var viewer = new Viewer())
        {
            var connection = new RvpConnection<TcpPhysical>(new TcpPhysical(viewer.EndPoint), new[] { Places.Place1 });
            try
            {
                sender.Add(connection, true);
                // The scoreboard is configured and pinged (the second ping follows the first reply) before the measurement.
                Assert.True(Level2Fixture.WaitFor(() => viewer.ShownOf<PingCommand>().Length >= 2, 10000));
                Measure();

                Assert.True(Level2Fixture.WaitFor(() => viewer.ShownOf<ResultCommand>().Any(), 10000), string.Join(", ", viewer.Shown.Select(c => c.GetType().Name)));
                var start = viewer.ShownOf<StartMeasurementCommand>().Single();
                Assert.Equal("H42", start.HeatNumber);
                var result = viewer.ShownOf<ResultCommand>().Single();
                Assert.Equal(new object[] { "Temp", "C", 1234.5f, ResultState.Valid, ResultColor.Green }, new object[] { result.Name, result.Unit, result.Value, result.Status, result.Color });
            }
            finally
            {
                MlgClientManager.Instance.UnregisterClient(sender.UniqueClientGuid);
                sender.Dispose();
                connection.Dispose();
            }
        }
    }

    [Fact]
    public void MeasurementResultIsShownOnAWirelessScoreboardModule()
    {
        var sender = new MlgClientRemoteViewerSender();
        MlgClientManager.Instance.RegisterClient(sender, sender.UniqueClientGuid, sender.ClientInterests);
        using (var box = new ReceiverBox(7))
        {
            IWirelessDriver driver = WirelessDriverFactory.Instance.GetDriver(new SerialSettings(box.PortName));
            // As the data acquisition joins a receiver box: its scoreboard C shows place 1.
            var scoreboards = new MlgClientWirelessScoreboard(driver, sender, 7, CommunicationPlace.CommunicationPlaceA, CommunicationPlace.UnknownCommunicationPlace);
            try
            {
                // It first asks to join while the hardware is under external control, and is left unanswered; when it
                // joins after that, it still gets the full answer of a first connection (its text areas cleared).
                int tries = 0;
                driver.NewScoreboardModule += module => tries++;
                AdsCommandWriter.HardwareInExternalControl = true;
                ProbeModule scoreboard = box.AddModule(new ProbeModule(0x5C0001, ProbeModule.Scoreboard, 2));
                Assert.True(Level2Fixture.WaitFor(() => tries >= 3, 15000));
                AdsCommandWriter.HardwareInExternalControl = false;
                Assert.True(Level2Fixture.WaitFor(() => scoreboard.Display.ShownOf<PingCommand>().Length >= 2, 15000));
                Assert.NotEmpty(scoreboard.Display.ShownOf<RemoveDisplayConfigurationsCommand>());
                // A lamp to blink without an end state the display knows (an error's) is left out; the others show.
                MlgClientManager.Instance.Execute(new MlgOperationArgumentAutomationDataPulsating
                {
                    Place = Places.Place1, Interval = TimeSpan.FromSeconds(1),
                    Green = new MlgOperationArgumentAutomationDataPulsating.PulsatingInfo(OnOffState.Off, 2),
                    Red = new MlgOperationArgumentAutomationDataPulsating.PulsatingInfo(OnOffState.Blinking, 3)
                });
                Measure();

                Assert.True(Level2Fixture.WaitFor(() => scoreboard.Display.ShownOf<ResultCommand>().Any(), 15000));
                Assert.Equal(1234.5f, scoreboard.Display.ShownOf<ResultCommand>().Single().Value);
                Assert.Equal(SignalizationType.Green, scoreboard.Display.ShownOf<SignalizationAdvancedCommand>().Single().SignalizationElements.Single().Type);
            }
            finally
            {
                AdsCommandWriter.HardwareInExternalControl = false;
                MlgClientManager.Instance.UnregisterClient(sender.UniqueClientGuid);
                scoreboards.Dispose();
                sender.Dispose();
                driver.Dispose();
            }
        }
    }

    /// <summary>Place 1's application shows its temperature (evaluation 1) on the scoreboards, and measures 1234.5.</summary>
    private static void Measure()
    {
        Level2Fixture.Measure(Places.Place1, 1234.5, new ApplicationInfo
        {
            HeatNumber = "H42",
            ScoreboardResults = new List<ScoreboardResultInfo>
            {
                new ScoreboardResultInfo
                {
                    EvaluationId = 1, Color = ScoreboardResultColor.Green, NumberOfDecimals = 1,
                    Result = new EvaluatedResult { DisplayName = "Temp", Unit = new Unit { Abbreviation = "C" } }
                }
            }
        });
    }
}
