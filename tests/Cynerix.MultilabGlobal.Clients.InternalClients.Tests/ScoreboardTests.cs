using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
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
using RvpViewer;
using Xunit;
using EvaluationTypeEntity = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationTypeEntity;

/// <summary>
/// A scoreboard (the RVP viewer stand-in on loopback) follows a measurement of its place.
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
}
