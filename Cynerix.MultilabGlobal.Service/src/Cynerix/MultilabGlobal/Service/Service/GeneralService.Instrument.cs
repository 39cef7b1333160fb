using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Component;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     The general operations that act on the instrument (032): manual take-over, data
	///     acquisition, hardware test, settings activation, LAN, firmware, lance check, database
	///     restore and maintenance.
	/// </summary>
	public partial class GeneralService
	{
		/// <summary>
		/// The place stays taken over until ReleaseManualTakeOverPlace is called.
		/// </summary>
		public bool ManualTakeOverPlace(Places place) => MlgInstrument.Instance.ManualTakeOverPlace(place);

		// Released by a client: the place's ADC is configured again, as for MeasurementService.
		public bool ReleaseManualTakeOverPlace(Places place) => MlgInstrument.Instance.ReleaseManualTakeOverPlace(place, true);

		/// <summary>
		/// Answers from the instrument's set of manually disabled places.
		/// </summary>
		public bool IsPlaceManuallyOvertaken(Places place) => MlgInstrument.Instance.ManualDisabledPlaces.Contains(place);

		/// <summary>
		/// Collection&lt;T&gt; wraps the given list without copying it.
		/// </summary>
		public void ResetDataAquisition(List<DataSourceConfiguration> configuration) => MlgInstrument.Instance.ResetDaq(new Collection<DataSourceConfiguration>(configuration));

		public InstrumentType GetInstrumentType() => MlgInstrument.Instance.InstrumentType;

		public General.SystemManagement.ActualComponents.System GetSystem() => HardwareComponentDetector.GetCurrentHardwareComponents();

		public HardwareTestResults ExecuteHardwareTest()
		{
			// The timeout for this operation is set before the long-running work starts.
			// ActivateSet, the wireless updates and the lance check do the same with their own
			// values.
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationHardwareTest;
			// Tests against the settings of the currently active version.
			return MlgInstrument.Instance.HardwareManagerInstance.ExecuteTest(SettingsDetails.GetSettingsByVersionId(SettingsVersion.GetCurrentVersionId()));
		}

		/// <summary>The components the version's settings would use and that are missing or faulty.</summary>
		public HardwareTestResults VerifySettingsAndHardware(int versionSetId)
		{
			// Checks the given version's settings without activating them.
			return MlgInstrument.Instance.HardwareManagerInstance.GetErrorComponents(SettingsDetails.GetSettingsByVersionId(versionSetId));
		}

		public void ActivateSet(int versionId)
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationActivateSet;
			VersionSetActivator.Activate(versionId);
		}

		public void ActivateSettingPreset(int versionId) => VersionSetActivator.ActivateSettingPreset(versionId);

		public bool SetInstrumentName(string instrumentName) => MachineController.ChangeBiosAndDnsName(instrumentName);

		public LANSettings GetLANSettings() => LanNetworkAdapterManager.GetLANSettings();

		public bool SetLANSettings(LANSettings settings) => LanNetworkAdapterManager.SetLANSettings(settings);

		public string UpdateWirelessModule(WirelessModule module)
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationWirelessFirmwareUpdate;
			// A new updater is made for each request.
			return new WirelessFirmwareUpdater().UpdateModule(module);
		}

		public string RecoverModule()
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationWirelessFirmwareUpdate;
			return new WirelessFirmwareUpdater().RecoverModules();
		}

		public List<LanceCheck> PerformLanceCheck(List<Places> places)
		{
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationAdvancedLanceCheck;
			return new AdvancedLanceCheck().PerformLanceCheck(places);
		}

		public ImportDatabaseResult RestoreDatabase(string filename) => new RestoreDatabaseHelper().RestoreDatabase(filename);

		public void PerformDatabaseMaintenance() => SystemController.PerformDatabaseMaintenanceWithLock();
	}
}
