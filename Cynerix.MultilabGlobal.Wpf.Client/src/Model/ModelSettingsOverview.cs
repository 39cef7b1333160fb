using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// A settings set opened for editing: its version data, its details (as read from the
    /// service), and what the settings pages are editing right now.
    /// </summary>
    public class ModelSettingsOverview : ModelBase
    {
        private Communication _selectedCommunication;
        private ApplicationDetails _currentEditedApplication;

        public ModelSettingsOverview(SettingsVersion settingsVersion, SettingsDetails settingsDetails)
        {
            SettingsVersion = settingsVersion;
            SettingsDetails = settingsDetails;
            InstrumentInformation = Utils.GetInstrumentInformation();
            ReinitializeApplicationFormulaModel();
            HasChanges = false;
        }

        public SettingsVersion SettingsVersion { get; private set; }

        public SettingsDetails SettingsDetails { get; private set; }

        public InstrumentInformation InstrumentInformation { get; private set; }

        public ModelApplicationFormulas ApplicationFormulasModel { get; private set; }

        /// <summary>The communication whose page is open.</summary>
        public Communication SelectedCommunication
        {
            get { return _selectedCommunication; }
            set
            {
                _selectedCommunication = value;
                OnPropertyChanged("SelectedCommunication");
            }
        }

        /// <summary>The application whose configuration page is open.</summary>
        public ApplicationDetails CurrentEditedApplication
        {
            get { return _currentEditedApplication; }
            set
            {
                _currentEditedApplication = value;
                OnPropertyChanged("CurrentEditedApplication");
            }
        }

        public CeloxOxygenConfiguration CeloxOxgenConfiguration { get; set; }

        public TempCarbonConfiguration TempCarbonConfiguration { get; set; }

        /// <summary>Reads the set's formulas again (after the formula edit was undone).</summary>
        public void ReinitializeApplicationFormulaModel()
        {
            ApplicationFormulasModel = new ModelApplicationFormulas(SettingsDetails);
        }

        /// <summary>The service stored the set as a new version: the editor continues on it.</summary>
        public void AcceptSavedVersion(int versionSetId)
        {
            SettingsVersion.VersionSetId = versionSetId;
            SettingsVersion.HasChanges = false;
            HasChanges = false;
        }
    }
}
