/*
 * Shows the versions contained in an imported settings export as a two-level tree and reports
 * which of them the user picked. The constructor groups each exported version under a parent node
 * named after its settings, and that list becomes the DataContext. When the window loads, every
 * tree node is expanded and its "Exp" checkboxes are cleared. SelectedForImport gathers the
 * selected leaves, and ImportCommand closes the dialog with a true result only when that set is
 * not empty; Cancel closes it with false.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowImportSettings.xaml
    /// </summary>
    public partial class WindowImportSettings : WindowBase
    {
        public WindowImportSettings(SettingsExportFileWrapper imported, string filename)
        {
            ImportedFile = filename;
            CreationDate = imported.ExportDate;
            FileVersion = imported.FileVersionNumber;
            this.InitializeComponent();
            
            // availableVersions is filled by its field initializer before this body runs, so it is
            // already an empty list here.
            foreach (SettingsVersionExportWrapper exportedVersion in imported.exported)
            {
                // Groups by settings name: exports named "A" version 1 and "A" version 2 end up
                // under one parent "A" with two leaves.
                TreeViewItemWrapper parent = availableVersions.Where(x => x.Name == exportedVersion.SettingsVersion.Name).FirstOrDefault();
                if (parent != null)
                    parent.Leafs.Add(new TreeViewItemWrapper { AttachedObject = exportedVersion, Name = LocalizationManager.GetTranslatedText("Version3") + " " + exportedVersion.SettingsVersion.VersionNumber.ToString() });
                else
                {
                    // Parent nodes carry no AttachedObject; only leaves hold an export, which is
                    // what SelectedForImport relies on.
                    parent = new TreeViewItemWrapper { Name = exportedVersion.SettingsVersion.Name };
                    parent.Leafs.Add(new TreeViewItemWrapper { AttachedObject = exportedVersion, Name = LocalizationManager.GetTranslatedText("Version3") + " " + exportedVersion.SettingsVersion.VersionNumber.ToString() });
                    availableVersions.Add(parent);
                }
            }

            DataContext = availableVersions;
            // The tree containers are searched on Loaded, once the visual tree exists, because
            // they cannot be found from the constructor.
            Loaded += (s, e) =>
                {
                    foreach (TreeViewItem x in WPFUtils.FindVisualChildren<TreeViewItem>(TreeViewSettings))
                    {
                        x.IsExpanded = true;
                        foreach (CheckBox cb in WPFUtils.FindVisualChildren<CheckBox>(x))
                        {
                            if (cb.Name == "Exp")
                                cb.IsChecked = false;
                        }
                    }
                };
        }
        private List<TreeViewItemWrapper> availableVersions = new List<TreeViewItemWrapper>();

        public string ImportedFile { get; set; }
        public string CreationDate { get; set; }
        public int FileVersion { get; set; }

        public List<SettingsVersionExportWrapper> SelectedForImport
        {
            get
            {
                List<SettingsVersionExportWrapper> vers = new List<SettingsVersionExportWrapper>();
                // Only leaves are checked for selection, and each one holds a
                // SettingsVersionExportWrapper, so the cast yields the exported version.
                foreach (TreeViewItemWrapper tvi in availableVersions)
                    foreach (TreeViewItemWrapper verItem in tvi.Leafs.Where(x => x.IsSelected == true))
                        vers.Add(verItem.AttachedObject as SettingsVersionExportWrapper);
                return vers;
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private System.Windows.Input.ICommand _ImportCommand;

        public System.Windows.Input.ICommand ImportCommand
        {
            get
            {
                if (_ImportCommand == null)
                {
                    _ImportCommand = new RelayCommand<object>(
                        O =>
                        {
                            // Setting DialogResult to true tells the caller to import
                            // SelectedForImport.
                            DialogResult = true;
                            Close();
                        },
                        O =>
                        {
                            // The selection is rebuilt on every query, so Import stays disabled
                            // until at least one version leaf is selected.
                            return SelectedForImport.Count > 0;
                        });
                }
                return _ImportCommand;
            }
        }

    }
}
