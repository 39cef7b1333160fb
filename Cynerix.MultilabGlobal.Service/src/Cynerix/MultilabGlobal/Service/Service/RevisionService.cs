using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Cynerix.iM2.General.Utils;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;
using interopDsoFile;
using VersionNumber = Cynerix.MultilabGlobal.Service.General.Utils.PlaceFirmwareVersions.VersionNumber;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     Implements <see cref="IMlgRevision" />: the versions of the service, its parts, the database,
	///     TwinCAT, the PLC and the places' firmware, and the installers of the clients. The
	///     operations that ask the instrument are in RevisionService.Instrument.cs.
	///     <para> Client->Server Communication </para>
	/// </summary>
	[ServiceBehavior(Namespace = "urn:cynerix:measuring-systems:multilab-global:schemas",
		ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
	[ErrorHandlerBehaviour(ExceptionToFaultConverter = typeof(ServiceFaultConverter),
		ErrorObserver = typeof(ErrorLogger))]
	public partial class RevisionService : WcfServiceBase, IMlgRevision
	{
		/// <summary>The ADS ports of the PLC runtime and of the real-time (second) runtime.</summary>
		private const int PlcPort = 801;
		private const int RealTimePlcPort = 811;

		/// <summary>The client installers, shipped in the service's folder.</summary>
		private static readonly Dictionary<MlgClientType, string> ClientSetups = new Dictionary<MlgClientType, string>
		{
			{ MlgClientType.Local, "Cynerix.MultilabGlobal.Wpf.Client.Setup.msi" },
			{ MlgClientType.Remote, "Cynerix.MultilabGlobal.Wpf.RemoteClient.Setup.msi" },
			{ MlgClientType.RemoteHmi, "Cynerix.MultilabGlobal.Wpf.HmiClient.Setup.msi" }
		};

		/// <summary>A client works with a service of the same major and minor version.</summary>
		public bool IsVersionCompatible(Version clientVersion)
		{
			Version server = GetServerVersion();
			return clientVersion != null && clientVersion.Major == server.Major && clientVersion.Minor == server.Minor;
		}

		public byte[] GetLatestClientVersion(MlgClientType clientType)
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationTimeoutDownloadMsi;
			return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ClientSetups[clientType]));
		}

		public bool IsServerVersionNewer(Version clientVersion) => GetServerVersion() > clientVersion;

		public bool IsServerVersionOlder(Version clientVersion) => GetServerVersion() < clientVersion;

		public Version GetServerVersion() => typeof(RevisionService).Assembly.GetName().Version;

		public string GetServerDisplayVersion() => FileVersionInfo.GetVersionInfo(typeof(RevisionService).Assembly.Location).ProductVersion;

		public List<VersionNumber> GetVersionNumbers() => PlaceFirmwareVersions.VersionNumbers().Values.ToList();

		public SerializableDictionary<Places, ushort> GetWiredVersionNumbers()
		{
			var versions = new SerializableDictionary<Places, ushort>();
			foreach (VersionNumber version in PlaceFirmwareVersions.VersionNumbers().Values.Where(v => v.Source == "Wired"))
			{
				versions.Add(version.Place, version.FirmwareVersion);
			}
			return versions;
		}

		public SerializableDictionary<Places, string> GetPlaceTypes()
		{
			var types = new SerializableDictionary<Places, string>();
			foreach (PlaceInformation place in SystemConfigurator.Instance.GetActivePlaceInformation())
			{
				types.Add(place.Place, place.PlaceType.ToString());
			}
			return types;
		}

		public string GetWirelessDriverVersion() => typeof(WirelessDriverFactory).Assembly.GetName().Version.ToString();

		public string GetWindowsVersion() => Environment.OSVersion.VersionString;

		/// <summary>The version of the installed product "TwinCAT"; empty where it is not installed.</summary>
		public string GetTwinCatVersion()
		{
			return ProductManager.FindProducts().FirstOrDefault(p => string.Equals("TwinCAT", p.DisplayName, StringComparison.OrdinalIgnoreCase))?.DisplayVersion ?? string.Empty;
		}

		public string GetDatabaseVersion() => EngineHelper.GetDbVersion(DataManager.GetConnectionString()).ToString();

		public string GetDataEngineVersion() => EngineHelper.GetEngineVersion().ToString();

		/// <summary>
		/// The revision number in the document properties of the TwinCAT configuration the system
		/// boots (CurrentConfig.tsm in the TwinCATBoot folder).
		/// </summary>
		public string GetTCSystemManagerConfigurationVersion()
		{
			_OleDocumentProperties properties = new OleDocumentProperties();
			properties.Open(Path.Combine(ConfigurationFile.readString("TwinCATBoot", "c:/Twincat/Boot"), "CurrentConfig.tsm"), true, dsoFileOpenOptions.dsoOptionDefault);
			try
			{
				return properties.SummaryProperties.RevisionNumber;
			}
			finally
			{
				properties.Close(false);
			}
		}

		public string GetPLCVersion() => ReadRuntimeVersion(PlcPort);

		public string GetRealTimePLCVersion() => ReadRuntimeVersion(RealTimePlcPort);

		private static string ReadRuntimeVersion(int port)
		{
			return ClientFactory.Instance.RetrieveClient(port).ReadDeviceInfo().Version.ToString();
		}
	}
}
