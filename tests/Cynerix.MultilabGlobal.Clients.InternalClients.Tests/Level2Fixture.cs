using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams;
using Xunit;
using EvaluationTypeEntity = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationTypeEntity;

/// <summary>
/// The service's settings database (stubs/SqlServer on a free loopback port, MLGDB made by the installer scripts) behind
/// the configuration cache, and the Level2 client as the instrument registers it (all links of App.config enabled) on the
/// process-wide client manager.
/// </summary>
public sealed class Level2Fixture : IDisposable
{
    private readonly Process _sqlServer;
    private readonly string _data = Path.Combine(Path.GetTempPath(), "mlgdb-" + Guid.NewGuid().ToString("N"));

    public MlgClientLevel2 Level2 { get; }

    public Level2Fixture()
    {
        string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/SqlServer/sqlserver.py"));
        _sqlServer = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0 --data \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        string host = "127.0.0.1," + _sqlServer.StandardOutput.ReadLine().Split(' ')[1];
        DataManager.InitializeFromArguments(new string[0]);
        DataManager.DataSourceLocation = host;
        foreach (string name in new[] { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql", "InitialDataTelegrams.sql" })
        {
            string file = EngineHelper.CreateTempScript(name);
            EngineHelper.RunScriptsExt(host, message => { }, File.ReadAllText(file));
            File.Delete(file);
        }
        SystemConfigurator.Instance = new SystemConfigurator(true);
        Level2 = new MlgClientLevel2();
        MlgClientManager.Instance.RegisterClient(Level2, Level2.UniqueClientGuid, Level2.ClientInterests);
    }

    /// <summary>The configured ASCII telegram of place 1: "Temp: &lt;evaluation 1&gt; Send time:&lt;now&gt;" CR LF.</summary>
    public static readonly Dictionary<Places, Dictionary<TelegramApplicationType, string>> DefaultTelegram =
        new Dictionary<Places, Dictionary<TelegramApplicationType, string>>
        {
            { Places.Place1, new Dictionary<TelegramApplicationType, string> { { TelegramApplicationType.UnknownApplicationType, Telegrams.Default.SerializeToString() } } }
        };

    /// <summary>
    /// A measurement on the place whose temperature (evaluation 1) is found, sent as the applications send it through
    /// their propagator: ready, application info (heat number), measuring, result, probe removal, post-calculation
    /// finished, transmission complete (status word), saved.
    /// </summary>
    public static void Measure(Places place, double temperature, ApplicationInfo info = null, System.DateTime? time = null)
    {
        var propagator = new MeasurementPropagator { Place = place, ChannelNumbers = new List<int> { 0 } };
        propagator.SendStatus(MeasurementState.ReadyToMeasure, System.DateTime.Now);
        propagator.SendApplicationInfo(info ?? new ApplicationInfo());
        propagator.SendStatus(MeasurementState.StartMeasuring, System.DateTime.Now);
        propagator.SendEvaluatedResult(new EvaluatedResult
        {
            Value = temperature, NumberOfDecimals = 1, DisplayName = "Temp", State = ResultState.Valid, Quality = EvaluatedResultQuality.QualityOne,
            EvaluationType = new EvaluationTypeEntity { EvaluationTypeId = 1 }
        });
        propagator.SendStatus(MeasurementState.WaitingProbeRemoval, System.DateTime.Now);
        propagator.SendStatus(MeasurementState.PostCalculationFinished, time ?? System.DateTime.Now);
        propagator.SendTransmissionComplete();
        propagator.SendStatus(MeasurementState.MeasurementSaved, System.DateTime.Now);
    }

    public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        return SpinWait.SpinUntil(condition, milliseconds);
    }

    public void Dispose()
    {
        MlgClientManager.Instance.UnregisterClient(Level2.UniqueClientGuid);
        Level2.Dispose();
        _sqlServer.Kill();
        _sqlServer.WaitForExit();
        Directory.Delete(_data, true);
    }
}

[CollectionDefinition("Level2")]
public class Level2Collection : ICollectionFixture<Level2Fixture>
{
}
