using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Transactions;
using System.Xml.Linq;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Driver;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Adapters;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Proxies;
using Ionic.Zip;
using WirelessReceiver;
using Xunit;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Tests
{
    /// <summary>
    /// The general and revision services as a client reaches them: 031's adapters over its proxies,
    /// net.tcp on 127.0.0.1, the database built from the installer scripts.
    /// </summary>
    public class GeneralServiceTests : IClassFixture<ServiceHosts>
    {
        /// <summary>
        /// The fixture's hosts are shared by every test in the class, so a change one test saves is
        /// seen by the tests after it.
        /// </summary>
        private readonly ServiceHosts _hosts;

        public GeneralServiceTests(ServiceHosts hosts)
        {
            _hosts = hosts;
            // The test's own database work goes to the same server the hosted services use.
            DataManager.DataSourceLocation = hosts.Host;
        }

        /// <summary>
        /// Each call opens a new proxy, and the adapter is disposed as soon as the call returns.
        /// </summary>
        private T General<T>(Func<MultiLabGeneralServiceAdapter, T> call)
        {
            MultiLabGeneralServiceProxy proxy = ServiceHosts.Opened(() => new MultiLabGeneralServiceProxy("GeneralServiceEndpoint", new EndpointAddress(_hosts.GeneralAddress)));
            using (var service = new MultiLabGeneralServiceAdapter(proxy))
                return call(service);
        }

        private T Revision<T>(Func<MlgRevisionServiceAdapter, T> call)
        {
            MlgRevisionServiceProxy proxy = ServiceHosts.Opened(() => new MlgRevisionServiceProxy("RevisionServiceEndpoint", new EndpointAddress(_hosts.RevisionAddress)));
            using (var service = new MlgRevisionServiceAdapter(proxy))
                return call(service);
        }

        /// <summary>
        /// The test's own database work. Mono's WCF client leaves a transaction scope open on the
        /// thread that opens a channel, in which SqlClient would enlist (a distributed transaction).
        /// </summary>
        private static T Direct<T>(Func<T> work)
        {
            // Suppress runs the work outside any ambient transaction, so its connection has
            // nothing to enlist in.
            using (new TransactionScope(TransactionScopeOption.Suppress))
                return work();
        }

        [Fact]
        public void ParameterChangedThroughTheServiceIsStoredAndServed()
        {
            // The value from the fresh database is 0.1; the asserts that follow compare against
            // it.
            UsedParameter interval = General(s => s.GetCurrentParameterValues())[Places.Place1][(int)ParameterName.SampleInterval];
            Assert.Equal(0.1, interval.ParamDecimalValue);

            interval.ParamDecimalValue = 0.25;
            General(s => { s.SaveParameter(interval); return 0; });

            // Read straight from the database, this shows the value was stored and not only kept
            // by the service. The next read shows the service then serves it.
            Assert.Equal(0.25, Direct(() => UsedParameter.GetCurrentParameterValues(Places.Place1, LanguageEnum.ENG))[(int)ParameterName.SampleInterval].ParamDecimalValue);
            Assert.Equal(0.25, General(s => s.GetCurrentParameterValues())[Places.Place1][(int)ParameterName.SampleInterval].ParamDecimalValue);
            // Place 2 keeps 0.1, so a saved parameter changes one place only.
            Assert.Equal(0.1, General(s => s.GetCurrentParameterValues())[Places.Place2][(int)ParameterName.SampleInterval].ParamDecimalValue);
        }

        [Fact]
        public void SavedSettingsBecomeANewVersionThatDiffersOnlyInTheChange()
        {
            int current = General(s => s.GetCurrentVersionId());
            SettingsDetails settings = General(s => s.GetSettingsDetailsByVersionId(current));
            SettingsVersion version = General(s => s.GetSettings()).Single(v => v.VersionSetId == current);
            settings.Parameters[Places.Place2][(int)ParameterName.CeloxApplicationDisplayName].ParamAlphanumericValue = "Celox B";
            version.PresetName = "Plant B";

            // The preset name is changed along with the settings. That name is not counted as a
            // settings difference below.
            int saved = General(s => s.SaveSettings(settings, version, true));

            // The settings are listed newest first: the saved version, then the one it was made
            // from.
            Assert.Equal(new[] { saved, current }, General(s => s.GetSettings()).Select(v => v.VersionSetId).Take(2));
            Assert.Equal(saved, General(s => s.GetAllSettingPresets()).Single(p => p.Name == "Plant B").VersionSetId);
            // Only one difference is reported, the display name, with the old value first and the
            // new one second.
            VersionComparePropertyItem difference = General(s => s.GetSettingsVersionDifferencesById(current, saved)).Single();
            Assert.Equal(new List<string> { "Celox", "Celox B" }, difference.Values);
            // Saving a new version leaves the current version as it was.
            Assert.Equal(current, General(s => s.GetCurrentVersionId()));
        }

        [Fact]
        public void DatabaseExportHoldsABackupTheRestoreTakes()
        {
            // Each run gets its own directory, and it is removed in finally even when an assert
            // fails.
            string zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(zip);
            try
            {
                using (Stream export = General(s => s.GetDatabase()))
                using (ZipFile archive = ZipFile.Read(export))
                    archive.ExtractAll(zip);
                // The heat number is changed after the backup is taken. Finding it null after the
                // restore shows the restored data comes from the backup.
                Direct(() => { InstrumentEntity.UpdateHeatNumber("after backup", Places.Place1); return 0; });

                // As the restore does: the metadata's version is checked, the .bak put back.
                Assert.Equal(EngineHelper.GetEngineVersion(), DatabaseExportMetadata.Deserialize(Path.Combine(zip, "Metadata.json")).DatabaseVersion);
                Direct(() =>
                {
                    // This runs inside Direct because proxies have already opened channels on this
                    // thread.
                    BakFileMetadata metadata = EngineHelper.GetBakFileMetadata(DataManager.GetConnectionString(), Path.Combine(zip, "MLGDB.bak"));
                    EngineHelper.RestoreDatabase(DataManager.GetConnectionString(), _hosts.Host, "MLGDB", metadata);
                    return 0;
                });

                Assert.Null(General(s => s.GetCurrentInstrumentEntity()).CurrentHeatNumberPlace1);
            }
            finally
            {
                Directory.Delete(zip, true);
            }
        }

        [Fact]
        public void PinChangesOnlyFromTheStoredPin()
        {
            // ChangePinCode takes the stored hash of the old PIN, not the PIN. With a wrong hash
            // it returns false and leaves the PIN unchanged.
            string stored = General(s => s.GetSecurityLevels()).Single(l => l.LevelCode == LevelCodes.Engineer).PinHash;
            string newPin = SecurityHelper.Hash("4711");

            Assert.False(General(s => s.ChangePinCode(LevelCodes.Engineer, "not the stored hash", newPin)));
            Assert.True(General(s => s.ChangePinCode(LevelCodes.Engineer, stored, newPin)));
            // VerifyPin is given the plain PIN and checks it against the hash passed in as the new
            // PIN.
            Assert.True(General(s => s.GetSecurityLevels()).Single(l => l.LevelCode == LevelCodes.Engineer).VerifyPin("4711"));
        }

        /// <summary>
        /// Runs the work in an application domain of its own, as the client: its own App.config with
        /// the fixture's general service address, and no DataManager set up.
        /// </summary>
        private object InClient(CrossAppDomainDelegate work)
        {
            // The file is a copy of the test's own config with only the general endpoint's address
            // replaced. It is deleted after the domain is unloaded.
            string config = Path.GetTempFileName();
            XDocument document = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            document.Descendants("endpoint").Single(e => (string)e.Attribute("name") == "GeneralServiceEndpoint").SetAttributeValue("address", _hosts.GeneralAddress);
            document.Save(config);
            AppDomain client = AppDomain.CreateDomain("client", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // The delegate runs in the client domain and hands its result back through
                // SetData. The result therefore has to be a value that can cross domains, such as
                // a string array or an enum.
                client.DoCallBack(work);
                return client.GetData("result");
            }
            finally
            {
                AppDomain.Unload(client);
                File.Delete(config);
            }
        }

        [Fact]
        public void ClientLanguagesComeThroughTheGeneralService()
        {
            // The codes are sorted, so the order the service returns them in does not matter.
            Assert.Equal(new[] { "en", "nl" }, InClient(() => AppDomain.CurrentDomain.SetData("result",
                Utils.GetLanguages().Select(l => l.LanguageCode).OrderBy(c => c).ToArray())));
        }

        [Fact]
        public void DefaultPinLogsInAtItsLevel()
        {
            // A failed login yields Guest, so the assert fails unless "2222" logs in at the Expert
            // level.
            Assert.Equal(LevelCodes.Expert, InClient(() => AppDomain.CurrentDomain.SetData("result",
                SecurityManager.Instance.Login("2222") ? SecurityManager.Instance.Current.LevelCode : LevelCodes.Guest)));
        }

        [Fact]
        public void WirelessModuleFirmwareIsProgrammedWhereTheModuleIsConnected()
        {
            // The firmware file the wireless client programs tier modules from, beside its assembly (as loaded).
            string efw = Path.Combine(Path.GetDirectoryName(typeof(MlgClientWirelessSteel).Assembly.Location), "Firmware/Wireless/Tier/LatestVersion.efw");
            Directory.CreateDirectory(Path.GetDirectoryName(efw));
            // The returned image is what the module must hold after it is programmed.
            byte[] image = EfwImage.Write(efw, 0x8000, Enumerable.Range(0, 200).Select(i => (byte)i).ToArray());
            // The box is given the same 7 as the wireless client below.
            using (var box = new ReceiverBox(7))
            {
                // Place 1 of a receiver box, as the instrument's data acquisition joins it; an orange module asks for it.
                IWirelessDriver driver = WirelessDriverFactory.Instance.GetDriver(new SerialSettings(box.PortName));
                var applications = new ConcurrentDictionary<Places, ApplicationBase>();
                InstrumentBase instrument = MlgInstrument.Instance;
                var wireless = new MlgClientWirelessSteel(driver, box.PortName, 7, ref applications, ref instrument);
                // Cleanup in finally runs in reverse order of setup: unregister, dispose the
                // client, then the driver, then remove the firmware file.
                MlgClientManager.Instance.RegisterClient(wireless, wireless.ID, wireless.ClientInterests);
                try
                {
                    wireless.AddPlace(Places.Place1);
                    ProbeModule probe = box.AddModule(new ProbeModule(0x123456, 3, 0));
                    // configured: the offset request is the last step
                    Assert.True(SpinWait.SpinUntil(() => probe.Requests.Any(r => r.StartsWith("68")), 15000));

                    // As GetConnectedModules reports modules of the box: the place as ID, no ADS port.
                    Assert.Equal("WirelessUpdateSucces", General(s => s.UpdateWirelessModule(new WirelessModule { ID = (int)Places.Place1 })));
                    // The module must hold exactly the image written to the firmware file.
                    Assert.Equal(image, probe.ProgrammedImage);
                    // No module is connected at place 2, so the update reports an error rather
                    // than throwing.
                    Assert.Equal("WirelessUpdateError", General(s => s.UpdateWirelessModule(new WirelessModule { ID = (int)Places.Place2 })));
                }
                finally
                {
                    MlgClientManager.Instance.UnregisterClient(wireless.ID);
                    wireless.Dispose();
                    driver.Dispose();
                    File.Delete(efw);
                }
            }
        }

        [Fact]
        public void RevisionServiceReportsVersions()
        {
            Version server = Revision(s => s.GetServerVersion());

            Assert.Equal(EngineHelper.GetEngineVersion().ToString(), Revision(s => s.GetDatabaseVersion()));
            // A server is compatible with a client of the same major and minor version whatever
            // the build. It is not compatible with the next major version, and counts as older
            // than it.
            Assert.True(Revision(s => s.IsVersionCompatible(new Version(server.Major, server.Minor, 99))));
            Assert.False(Revision(s => s.IsVersionCompatible(new Version(server.Major + 1, 0))));
            Assert.True(Revision(s => s.IsServerVersionOlder(new Version(server.Major + 1, 0))));
        }

        [Fact]
        public void FailureReachesTheClientAsServiceFault()
        {
            // Asking for the remote client's latest version fails in the service. The client sees
            // this as a ServiceFault whose description names the setup file.
            var fault = Assert.Throws<FaultException<Cynerix.MultilabGlobal.Service.General.Fault.ServiceFault>>(
                () => Revision(s => s.GetLatestClientVersion(MlgClientType.Remote)));
            Assert.Contains("Cynerix.MultilabGlobal.Wpf.RemoteClient.Setup.msi", fault.Detail.FaultReasonDescription);
        }
    }
}
