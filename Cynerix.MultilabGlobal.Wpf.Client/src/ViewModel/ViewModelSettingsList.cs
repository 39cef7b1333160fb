using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The settings versions stored on the service. A version is opened for editing (it becomes
    /// SettingEditor.CurrentEditedSetViewModel), activated, compared with others, exported to a
    /// file or imported from one.
    /// </summary>
    public class ViewModelSettingsList : ViewModelBase
    {
        private ObservableCollection<SettingsVersion> _versions = new ObservableCollection<SettingsVersion>();
        private SettingsVersion _selectedVersion;
        private ICommand _openCommand;
        private ICommand _activateCommand;
        private ICommand _compareCommand;
        private ICommand _exportCommand;
        private ICommand _importCommand;

        public NavigationService NavService { get; set; }

        public ObservableCollection<SettingsVersion> Versions
        {
            get { return _versions; }
            private set { _versions = value; OnPropertyChanged(() => Versions); }
        }

        public SettingsVersion SelectedVersion
        {
            get { return _selectedVersion; }
            set { _selectedVersion = value; OnPropertyChanged(() => SelectedVersion); }
        }

        /// <summary>The versions ticked for compare or export.</summary>
        public List<SettingsVersion> CheckedVersions { get; } = new List<SettingsVersion>();

        public void PopulateData(Page page)
        {
            Versions = new ObservableCollection<SettingsVersion>(Utils.GetSettings().OrderBy(v => v.Name).ThenByDescending(v => v.VersionNumber));
            App.Current.ViewTitle = Assets.Enums.ViewTitle.Settings;
        }

        public ICommand OpenCommand
        {
            get { return _openCommand ?? (_openCommand = new RelayCommand<object>(o => Open(SelectedVersion), o => SelectedVersion != null)); }
        }

        public ICommand ActivateCommand
        {
            get
            {
                return _activateCommand ?? (_activateCommand = new RelayCommand<object>(o =>
                {
                    Utils.ActivateParameterSet(SelectedVersion.VersionSetId);
                    PopulateData(null);
                }, o => SelectedVersion != null && !SelectedVersion.IsActive));
            }
        }

        public ICommand CompareCommand
        {
            get
            {
                return _compareCommand ?? (_compareCommand = new RelayCommand<object>(
                    o => NavService.Navigate(new PageSettingsDifferences(CheckedVersions.Select(v => v.VersionSetId).ToList(), this)),
                    o => CheckedVersions.Count > 1));
            }
        }

        public ICommand ExportCommand
        {
            get { return _exportCommand ?? (_exportCommand = new RelayCommand<object>(o => Export(), o => CheckedVersions.Count > 0)); }
        }

        public ICommand ImportCommand
        {
            get { return _importCommand ?? (_importCommand = new RelayCommand<object>(o => Import(), o => true)); }
        }

        /// <summary>Reads the version's details from the service and opens the settings overview on them.</summary>
        public void Open(SettingsVersion version)
        {
            SettingsDetails details = Utils.GetSettingsDetailsByVersionId(version.VersionSetId);
            SettingEditor.CurrentEditedSetViewModel = new ViewModelSettingsOverview(new ModelSettingsOverview(version, details));
            NavService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        private void Export()
        {
            var file = new SettingsExportFileWrapper
            {
                ExportDate = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture),
                ApplicationVersion = Utils.GetServerVersion().ToString(),
                exported = CheckedVersions.Select(v => new SettingsVersionExportWrapper
                {
                    SettingsVersion = v,
                    SettingsDetails = Utils.GetSettingsDetailsByVersionId(v.VersionSetId)
                }).ToList()
            };

            var dialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "xml", LocalizationManager.GetTranslatedText("xmlFiles") } },
                                                new FileNameBuilder(FileNameBuilder.Default, "xml"));
            dialog.Owner = App.Current.MainWindow;
            dialog.ShowDialog();
            if (dialog.DialogResult != true || !WPFUtils.RequestSaveConfirmation(dialog.SelectedPath))
                return;
            try
            {
                using (var stream = File.Create(dialog.SelectedPath))
                    new XmlSerializer(typeof(SettingsExportFileWrapper)).Serialize(stream, file);
            }
            catch (Exception)
            {
                PromptHelper.PromptFileSaveException();
            }
        }

        /// <summary>
        /// Reads an export file, lets the user pick its versions and name each, and stores each as a
        /// new version on the service.
        /// </summary>
        private void Import()
        {
            var dialog = WPFUtils.GetOpenFileDialog(new Dictionary<string, string> { { "xml", LocalizationManager.GetTranslatedText("xmlFiles") } });
            dialog.Owner = App.Current.MainWindow;
            dialog.ShowDialog();
            if (dialog.DialogResult != true)
                return;

            SettingsExportFileWrapper imported;
            try
            {
                using (var stream = File.OpenRead(dialog.SelectedPath))
                    imported = (SettingsExportFileWrapper)new XmlSerializer(typeof(SettingsExportFileWrapper)).Deserialize(stream);
            }
            catch (Exception ex)
            {
                PromptHelper.PromptException(ex);
                return;
            }

            var choose = new WindowImportSettings(imported, dialog.SelectedPath);
            if (LightBoxUtils.ShowWindow(choose, null) != true)
                return;

            foreach (SettingsVersionExportWrapper version in choose.SelectedForImport)
            {
                var name = new WindowSaveSettingsVersion(version.SettingsVersion, imported.ApplicationVersion, true);
                if (LightBoxUtils.ShowWindow(name, null) == true)
                    Utils.ImportSettings(version.SettingsDetails, name.ViewModel.Model);
            }
            PopulateData(null);
        }
    }
}
