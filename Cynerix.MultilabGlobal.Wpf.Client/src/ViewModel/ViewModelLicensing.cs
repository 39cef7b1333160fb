/*
 * Shows the machine's hardware ID and the current license report, and lets the user save the ID to
 * a text file or import a license file. Both values are read through Utils at construction. After
 * a successful import the report is read again so bindings see the new state. A failed import is
 * logged and reported in a dialog, and the old report stays in place.
 */
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelLicensing : ViewModelBase
    {
        private string _hardwareId;
        private LicenseReport _report;

        private ICommand _copyHardwareIdCommand;
        private ICommand _updateLicenseCommand;

        public string HardwareId
        {
            get { return _hardwareId; }
            set
            {
                // String equality here is ordinal, so assigning an identical value raises no
                // notification.
                if (value == _hardwareId) return;
                _hardwareId = value;
                OnPropertyChanged(() => HardwareId);
            }
        }

        public LicenseReport Report
        {
            get { return _report; }
            set
            {
                // The static object.Equals handles nulls on either side and uses the report's own
                // equality, so an equal report does not notify again.
                if (Equals(value, _report)) return;
                _report = value;
                OnPropertyChanged(() => Report);
            }
        }

        public ViewModelLicensing()
        {
            HardwareId = Utils.RetrieveHardwareId();
            Report = Utils.RetrieveLicenseReport();
        }

        public ICommand CopyHardwareIdCommand
        {
            get
            { 
                if (_copyHardwareIdCommand == null)
                {
                    _copyHardwareIdCommand = new RelayCommand<object>(o => CopyHardwareId());
                }
                return _copyHardwareIdCommand;
            }
        }

        public ICommand UpdateLicenseCommand
        {
            get
            {
                if (_updateLicenseCommand == null)
                {
                    // The can-execute predicate asks the security manager whenever it is
                    // evaluated, so the command follows the current user's authorization for the
                    // UpdateLicense task.
                    _updateLicenseCommand = new RelayCommand<object>(o => UpdateLicense(), 
                        o=> SecurityManager.Instance.IsAuthorized(Tasks.UpdateLicense));
                }
                return _updateLicenseCommand;
            }
        }

        public void CopyHardwareId()
        {
            // Offers only a .txt filter and a default file name; the dialog is owned by the main
            // window so it stays in front of it.
            var sfd = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "txt", "Text" } }, new FileNameBuilder(FileNameBuilder.Default, "txt"));
            sfd.Owner = App.Current.MainWindow;
            sfd.ShowDialog();
            // DialogResult is a nullable bool, so comparing it to true treats both a cancel and a
            // null result as no save.
            if (sfd.DialogResult == true)
                File.WriteAllText(sfd.SelectedPath, HardwareId);
        }


        public void UpdateLicense()
        {
            var ofd = WPFUtils.GetOpenFileDialog(new Dictionary<string, string> {{"lic", LocalizationManager.GetTranslatedText("License")}});
            ofd.Owner = App.Current.MainWindow;
            ofd.ShowDialog();
            if (ofd.DialogResult == true)
            {
                try
                {
                    // The whole file is passed on as raw bytes; reading, applying and re-reading
                    // the report share one try block, so a failure at any step skips the report
                    // refresh.
                    byte[] lic = File.ReadAllBytes(ofd.SelectedPath);
                    Utils.UpdateLicense(lic);
                    Report = Utils.RetrieveLicenseReport();
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, ex.Message,
                    Cynerix.iM2.Logging.CategorySource.Internal, TraceEventType.Error, PriorityFilter.DebugC);

                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("ErrorWhileUpdatingLicense"),
                        LocalizationManager.GetTranslatedText("Error"), System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error, null);
                }
            }
        }
    }
}
