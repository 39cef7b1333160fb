using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using Cynerix.iM2.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     The Windows service "MLGService" (see <see cref="ProjectInstaller" />): on start it points the
	///     data engine at the database (creating it from the data engine's scripts when it is missing),
	///     loads the configuration, opens the WCF hosts configured in the app.config and starts the
	///     instrument; on stop it stops the instrument and closes the hosts.
	/// </summary>
	public class MlgService : ServiceBase
	{
		public const string MlgServiceName = "MLGService";

		private static readonly string[] CreateScripts = { "CreateDatabaseAndUser.sql", "CreateTable.sql", "InitialData.sql", "InitialDataTelegrams.sql" };

		private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

		public MlgService()
		{
			ServiceName = MlgServiceName;
		}

		protected override void OnStart(string[] args)
		{
			// Relative paths of the app.config (SimulationDirectory) are taken from the program's folder,
			// whoever starts it.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			DataManager.InitializeFromArguments(args);
			EnsureDatabase();

			// The first get caches the whole configuration from the database.
			List<DataSourceConfiguration> placeChannelConfig = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig();

			// Mono's net.tcp listener leaves a transaction scope open on the thread that opens it, in which
			// later SqlClient connections would enlist: the hosts are opened on a thread of their own.
			Exception openFailure = null;
			var opener = new Thread(() =>
			{
				try
				{
					foreach (Type service in new[] { typeof(MeasurementService), typeof(MlgMultiThreadedService), typeof(GeneralService), typeof(RevisionService) })
					{
						// Endpoints and base addresses come from system.serviceModel/services in the app.config.
						var host = new ServiceHost(service);
						ErrorHandlerBehaviourAttribute.AddTo(host);
						host.Open();
						_hosts.Add(host);
					}
				}
				catch (Exception ex)
				{
					openFailure = ex;
				}
			});
			opener.Start();
			opener.Join();
			if (openFailure != null)
			{
				throw new InvalidOperationException("failure opening the service hosts: " + openFailure.Message, openFailure);
			}

			MlgInstrument.Instance.InitializeInstrument(new Collection<DataSourceConfiguration>(placeChannelConfig),
				ConfigurationFile.readBool("ConnectDAQ"),
				ConfigurationFile.readBool("SimulateMeasurements", false));

			MlgLogger.Instance.WriteLogEntryAssync("service started", CategorySource.Service, TraceEventType.Information, PriorityFilter.Medium);
		}

		protected override void OnStop()
		{
			try
			{
				MlgInstrument.Instance.StopInstrument();
				MlgInstrument.Instance.DestroyInstrument();
			}
			finally
			{
				foreach (ServiceHost host in _hosts)
				{
					host.Close();
				}
				_hosts.Clear();
				MlgLogger.Instance.WriteLogEntryAssync("service stopped", CategorySource.Service, TraceEventType.Information, PriorityFilter.Medium);
			}
		}

		/// <summary>Runs the service's start outside the service control manager (console mode).</summary>
		public void Start(string[] args)
		{
			OnStart(args);
		}

		/// <summary>Runs the service's stop outside the service control manager (console mode).</summary>
		public new void Stop()
		{
			OnStop();
		}

		/// <summary>
		///     Creates the database from the data engine's scripts when the server does not hold it (as the
		///     installer does) and, with DBAutoUpdate, brings an older database up to the engine's version.
		/// </summary>
		private static void EnsureDatabase()
		{
			string host = DataManager.DataSourceLocation;
			string master = new SqlConnectionStringBuilder(DataManager.GetConnectionString()) { InitialCatalog = "master" }.ConnectionString;
			Action<string> log = message => MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Database, TraceEventType.Information, PriorityFilter.Medium);

			if (!EngineHelper.DatabaseExists(DataManager.DatabaseCatalog, master))
			{
				log(DataManager.DatabaseCatalog + " is not available. Creating database ..");
				foreach (string script in CreateScripts)
				{
					string file = EngineHelper.CreateTempScript(script, DataManager.DatabaseCatalog);
					try
					{
						EngineHelper.RunScriptsExt(host, log, File.ReadAllText(file));
					}
					finally
					{
						File.Delete(file);
					}
				}
			}
			else if (ConfigurationFile.readBool("DBAutoUpdate", false) && EngineHelper.GetDbVersion(DataManager.GetConnectionString()) < EngineHelper.GetEngineVersion())
			{
				EngineHelper.UpdateDatabaseExt(DataManager.GetConnectionString(), host, Assembly.GetAssembly(typeof(EngineHelper)), log);
			}
		}
	}
}
