/*
 * Holds the choices made when a settings version is saved or imported: whether it becomes an
 * import set or a new version, the set name, and whether the preset name is carried over. The
 * second constructor compares the server version text with the imported file's application version
 * to set SettingsDifferentVersion. Title and set-name texts are built from localized format
 * strings filled with Model.Name. CurrentSets queries the stored settings on every read, so
 * UpdateCurrentSets only raises a change notification that makes bound views read it again.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelSaveSettingsVersion : ViewModelBase
    {
        public SettingsVersion Model { get; set; }



        public ViewModelSaveSettingsVersion(SettingsVersion model)
        {
            Model = model;
            SettingsDifferentVersion = false;
            CopyPresetNameToNewVersion = true;
        }

        public ViewModelSaveSettingsVersion(SettingsVersion model, string importedFileApplicationVersion)

        {
            Model = model;
            // Compared as strings, so the versions must match exactly; for example a server
            // version of "2.1" against an imported "2.0" sets the flag to true.
            SettingsDifferentVersion = Utils.GetServerVersion().ToString() != importedFileApplicationVersion;
            CopyPresetNameToNewVersion = true;
        }

        private bool _useForImportSet;
        public bool UseForImportSet
        {
            get
            {
                return _useForImportSet;
            }
            set
            {
                _useForImportSet = value;
                // Unlike the other setters here, this one raises the notification on every
                // assignment, even when the value is unchanged.
                OnPropertyChanged(() => UseForImportSet);
            }
        }

        private bool _SaveNewVersionSetMode;
        public bool SaveNewVersionSetMode
        {
            get
            {
                return _SaveNewVersionSetMode;
            }
            set
            {
                if (_SaveNewVersionSetMode != value)
                {
                    _SaveNewVersionSetMode = value;
                    OnPropertyChanged(() => SaveNewVersionSetMode);
                }
            }
        }

        public string FormattedTitle
        {
            get { return string.Format(LocalizationManager.GetTranslatedText("ImportSettingsModeTitle"), Model.Name); }
        }

        public string FormatedSetName
        {
            get
            {
                // The import-set format text is used while UseForImportSet is true, otherwise the
                // new-version text; both insert Model.Name.
                return UseForImportSet ? string.Format(LocalizationManager.GetTranslatedText("ImportSettingsAsSetOf"), Model.Name) : string.Format(LocalizationManager.GetTranslatedText("NewVersionOfSetModeRadioContent"), Model.Name);
            }
        }

        public string NewSetName
        {
            // The getter always returns an empty string, while a write goes straight into
            // Model.Name, so FormattedTitle and FormatedSetName show the entered name the next
            // time they are read.
            get { return ""; }
            set {Model.Name = value;}
        }

        public List<string> CurrentSets
        {
            get
            {
                // Each read calls Utils.GetSettings again and keeps one entry per name, in the
                // order each name first appears.
                return Utils.GetSettings().Select(x => x.Name).Distinct().ToList();
            }
        }

        public void UpdateCurrentSets()
        {
            OnPropertyChanged(() => CurrentSets);
        }

        /// <summary>
        /// Set only by the constructors; the first one always leaves it false.
        /// </summary>
        public bool SettingsDifferentVersion { get; private set; }

        public bool PresetLinkedToSettingsVersion
        {
            // True only when the preset name is neither null nor empty.
            get { return !string.IsNullOrEmpty(Model.PresetName); }
        }

        private bool _copyPresetNameToNewVersion;
        public bool CopyPresetNameToNewVersion
        {
            get
            {
                return _copyPresetNameToNewVersion;
            }
            set
            {
                if (_copyPresetNameToNewVersion != value)
                {
                    _copyPresetNameToNewVersion = value;
                    OnPropertyChanged(() => CopyPresetNameToNewVersion);
                }
            }
        }
    }
}
