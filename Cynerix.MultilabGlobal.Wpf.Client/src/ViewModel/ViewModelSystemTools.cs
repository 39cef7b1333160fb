/*
 * Backs the system tools page. Each tool is exposed as a command that is created on first use. A
 * command either forwards to the ModelSystemTools instance built in InitializeViewModel, opens a
 * window, navigates the page's NavigationService, or runs a long file operation on a
 * BackgroundWorker. Saving log files and saving the database share ExecuteSaveOption, which asks
 * for a zip path, runs the download off the UI thread and reports the outcome. Restoring the
 * database follows a similar flow but inspects a typed import result and reboots through the model
 * after a successful import. Model and NavigationService are shared state that must be assigned
 * before the commands that use them execute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Winforms.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Wpf.Client.View.Pages;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.ImportExportDatabase;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;

using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using System.Windows.Forms;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Screen = System.Windows.Forms.Screen;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.iM2.Level2.Dal;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelSystemTools : ViewModelBase
    {
        #region PrivateAttributes

        /// <summary>
        /// Each command field starts null and is filled the first time its property is read, so
        /// every binding to a property receives the same command instance.
        /// </summary>
        private ICommand _internalTouchScreenCalibrationCommand;
        private ICommand _exitToOperatingSystemCommand;
        private ICommand _adcCalibrationMenuCommand;
        private ICommand _rebootCommand;
        private ICommand _databaseAdminToolCommand;

        private ICommand _changePinCommand;
        private ICommand _updateSoftwareCommand;
        private ICommand _remoteClientConnections;
        private ICommand _updateFirmwareCommand;
        private ICommand _advancedLanceCheck;
        private ICommand _hardwareCheck;
        private ICommand _connectionManagerCommand;
        private ICommand _saveLogCommand;
        private ICommand _saveDatabaseCommand;
        private ICommand _databaseMaintenanceCommand;
        private ICommand _adjustOffsets;
        /// <summary>
        /// Fixed at construction from configuration; the property has no setter and raises no
        /// change notification, so the value stays the same for the life of this instance.
        /// </summary>
        private bool _canNavigateToConnectionManager;
        private RelayCommand<object> _licensingCommand;
        private ICommand _restoreDatabaseCommand;
        private ICommand _previewFeaturesCommand;
        #endregion

        #region Constructors

        /// <summary>
        /// ownerModel is only stored in OwnerModel; the tools model itself is created separately in
        /// InitializeViewModel.
        /// </summary>
        public ViewModelSystemTools(object ownerModel)
            : base()
        {
            OwnerModel = ownerModel;

            var clientType = Utils.GetMlgClientTypeFromConfiguration();

            // The connection manager is reachable only for client types other than Local and
            // Viewer. For example, a Local client gets false here.
            _canNavigateToConnectionManager = clientType != MlgClientType.Local
                                              && clientType != MlgClientType.Viewer;
        }

        #endregion

        #region PublicProperties

        /// <summary>
        /// Assigned by InitializeViewModel. The forwarding methods dereference it without a null
        /// check, so executing those commands before it is set throws NullReferenceException.
        /// </summary>
        public ModelSystemTools Model { get; set; }


        public Boolean CanNavigateToConnectionManager
        {
            get { return _canNavigateToConnectionManager; }
        }

        #region UpdateSoftware
        /// <summary>
        /// Follows the same lazy pattern as the other commands: it is created on first get,
        /// can-execute always returns true, and the parameter is passed along but ignored by
        /// UpdateSoftware.
        /// </summary>
        public ICommand UpdateSoftwareCommand
        { 
            get  
            {
                if (_updateSoftwareCommand == null)
                    _updateSoftwareCommand = new RelayCommand<object>(o =>
                    {
                        UpdateSoftware(o);
                    }, o=>
                    {
                        return true;
                    });

                return _updateSoftwareCommand;
            } 
        }
        #endregion

        #region Update Firmware
        public ICommand UpdateFirmwareCommand
        { 
              get 
            {
                if (_updateFirmwareCommand == null)
                    _updateFirmwareCommand = new RelayCommand<object>(o =>
                    {
                        UpdateFirmware(o);
                    }, o =>
                    {
                        return true;
                    });

                return _updateFirmwareCommand;
            } 
          
        }
        #endregion

        public ICommand SaveLogCommand
        {
            get
            {
                if (_saveLogCommand == null)
                {
                    // Log saving and database saving differ only in the save delegate and the two
                    // resource keys passed to ExecuteSaveOption. That method handles the dialog,
                    // the worker thread and the result messages.
                    _saveLogCommand = new RelayCommand<object>(o =>
                                                                   {
                                                                       ExecuteSaveOption(
                                                                           path =>
                                                                           Utils.DownloadAndSaveLogfiles(path),
                                                                           "DownloadingLogFiles",
                                                                           "Failureoccureddownloadinglogfiles");
                                                                   }, o => true);
                }

                return _saveLogCommand;
            }
        }

        public ICommand SaveDatabaseCommand
        {
            get
            {
                if (_saveDatabaseCommand == null)
                {
                    _saveDatabaseCommand = new RelayCommand<object>(o =>
                    {
                        ExecuteSaveOption(
                            path =>
                            Utils.DownloadAndSaveDatabase(path),
                            "DownloadingDatabase",
                            "Failureoccureddownloadingdatabase");
                    }, o => true);
                }

                return _saveDatabaseCommand;
            }
        }

        public ICommand DatabaseMaintenanceCommand
        {
            get
            {
                if (_databaseMaintenanceCommand == null)
                {
                    // Created without a can-execute delegate, unlike most commands here.
                    _databaseMaintenanceCommand = new RelayCommand<object>(o =>
                    {
                        var result = WindowGeneralConfirmation.Show(Resources.ConfirmDatabaseMaintenance,
                            string.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                        // Only Yes runs maintenance; No and Cancel both dismiss the dialog without
                        // action.
                        if (result == DialogResult.Yes)
                        {
                            try
                            {
                                Utils.PerformDatabaseMainenance();
                            }
                            catch (FaultException<ServiceFault> fe)
                            {
                                // The fault's FaultType enum name serves as the translation key,
                                // so each fault type needs a matching localized text. Exceptions
                                // other than this typed service fault are not caught here.
                                WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(fe.Detail.FaultType.ToString()),"", MessageBoxButtons.OK, MessageBoxIcon.None);
                            }
                        }
                    });
                }

                return _databaseMaintenanceCommand;
            }
        }

        public ICommand LicensingCommand {
            get {
                if (_licensingCommand == null) {
                    _licensingCommand = new RelayCommand<object>(o => {
                        // Requires NavigationService to have been assigned by the hosting page;
                        // otherwise executing this command throws NullReferenceException.
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageLicensing.xaml"));
                    });
                }

                return _licensingCommand;
            }
        }

        public ICommand AdjustOffsets
        {
            get
            {
                if (_adjustOffsets == null)
                {
                    _adjustOffsets = new RelayCommand<object>(o =>
                                                                  {
                                                                      // Any parameter that is not a Page, including null,
                                                                      // makes the command do nothing, because the offset
                                                                      // window is shown relative to that page.
                                                                      if (o != null && o is Page)
                                                                      {
                                                                          LightBoxUtils.ShowWindowRelative(
                                                                              new WindowOffsetAdjust(),
                                                                              o as Page, 2, 3);
                                                                      }
                                                                  }, o => true);
                }

                return _adjustOffsets;
            }
        }

        #region ChangePin

        public ICommand ChangePinCommand 
        { 
            get
            {
                if (_changePinCommand == null)
                    _changePinCommand = new RelayCommand<object>(o =>
                    {
                        ChangePin(o);
                    }, o =>
                    {
                        return true;
                    });

                return _changePinCommand;
            }  
        }
        
        #endregion
        

        public ICommand DatabaseAdminToolCommand
        {
            get
            {
                if (_databaseAdminToolCommand == null)
                    _databaseAdminToolCommand = new RelayCommand<object>(o =>
                    {
                        DatabaseAdminTool(o);
                    }, o =>
                    {
                        return true;
                    });

                return _databaseAdminToolCommand;
            }
        }
        

        #region Reboot

        public ICommand RebootCommand 
        {  
             get
            {
                if (_rebootCommand == null)
                    _rebootCommand = new RelayCommand<object>(o =>
                    {
                        Reboot(o);
                    }, o =>
                    {
                        return true;
                    });

                return _rebootCommand;
            }
        }

        #endregion

        #region ADCCalibrationMenu

        public ICommand AdcCalibrationMenuCommand
        {
            get
            {
                if (_adcCalibrationMenuCommand == null)
                    _adcCalibrationMenuCommand = new RelayCommand<object>(o =>
                        {
                            AdcCalibrationMenu(o);
                        }, o =>
                        {
                            return true;
                        });

                return _adcCalibrationMenuCommand;
            }
        }

        #endregion

        #region ExitToOperatingSystem


        public ICommand ExitToOperatingSystemCommand
        {
            get
            {
                if (_exitToOperatingSystemCommand == null)
                    _exitToOperatingSystemCommand = new RelayCommand<object>(o =>
                        {
                            ExitToOperatingSystem(o);
                        }, o =>
                        {
                            return true;
                        });

                return _exitToOperatingSystemCommand;
            }
        }
        
        #endregion

        #region InternalTouchScreenCalibration
        
        public ICommand InternalTouchScreenCalibrationCommand
        {
            get
            {
                if (_internalTouchScreenCalibrationCommand == null)
                    _internalTouchScreenCalibrationCommand = new RelayCommand<object>(o =>
                        {
                            InternalTouchScreenCalibration(o);
                        }, o =>
                        {
                            return true;
                        });

                return _internalTouchScreenCalibrationCommand;
            }
        }

        #endregion

        #region GetRemoteClientConnections

        public ICommand GetRemoteClientConnectionsCommand
        {
            get
            {
                if (_remoteClientConnections == null)
                    _remoteClientConnections = new RelayCommand<object>(o =>
                        {
                            GetRemoteClientConnections(o);
                        }, o =>
                        {
                            return true;
                        });

                return _remoteClientConnections;
            }
        }

        #endregion

        public ICommand AdvancedLanceCheckCommand
        {
            get
            {
                if (_advancedLanceCheck == null)
                {
                    _advancedLanceCheck = new RelayCommand<object>(o =>
                                                                       {
                                                                           var wacl = new WindowAdvancedLanceCheck();

                                                                           // Passes null as the anchor, unlike AdjustOffsets,
                                                                           // so no page is supplied for positioning.
                                                                           LightBoxUtils.ShowWindowRelative(wacl, null, 1.5, 1.5);
                                                                       }, o => true);
                }

                return _advancedLanceCheck;
            }
        }

        public ICommand HardwareCheckCommand
        {
            get
            {
                if (_hardwareCheck == null)
                {
                    _hardwareCheck = new RelayCommand<object>(o =>
                        {
                            var whw = new WindowHardwareCheck();
                        
                            // The window is owned by the main window and shown modally, so the
                            // command does not return until the hardware check window closes.
                            whw.Owner = App.Current.MainWindow;
                            whw.ShowDialog();
                        }, o => true);
                }

                return _hardwareCheck;
            }
        }

        public ICommand ConnectionManagerCommand
        {
            get
            {
                if(_connectionManagerCommand == null)
                {
                    _connectionManagerCommand = new RelayCommand<object>(o =>
                    {
                        // The connection manager is reached by restarting the application rather
                        // than by navigation. The can-execute delegate does not consult
                        // CanNavigateToConnectionManager.
                        Utils.RestartApplication(150);
                    }, o => true );
                }

                return _connectionManagerCommand;
            }
        }

        public ICommand RestoreDatabaseCommand {
            get {
                if (_restoreDatabaseCommand == null) {
                    // The parameter is cast directly to Page, so binding any other non-null type
                    // throws InvalidCastException on execute. A null parameter passes the cast and
                    // reaches ShowLoading as the anchor.
                    _restoreDatabaseCommand = new RelayCommand<object>(o => RestoreDatabase((Page) o), o => true);
                }

                return _restoreDatabaseCommand;
            }
        }

        private void RestoreDatabase(Page page) {
            // Show warning
            DialogResult dialogResult = WindowGeneralConfirmation.Show(
                LocalizationManager.GetTranslatedText("ImportDatabaseWarning"),
                LocalizationManager.GetTranslatedText("Warning"), MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            // Only No aborts; with YesNo buttons, every other result continues to the file dialog.
            if (dialogResult == DialogResult.No) {
                return;
            }

            // Show file open dialog
            WindowGeneralOpenSaveFileFolder openFile = WPFUtils.GetOpenFileDialog(
                new Dictionary<string, string>() {{"zip", "Zipped database backup"}});
            // The file dialog is modal and owned by the main window; SelectedPath is read only
            // after it returns with DialogResult true.
            openFile.Owner = App.Current.MainWindow;
            openFile.ShowDialog();

            // Try importing
            if (openFile.DialogResult == true) {
                // A new worker is created on every execution, so each import gets its own handlers
                // and its own captured file path.
                var bw = new BackgroundWorker();
                // Runs on a worker thread. Exceptions are logged and stored as the result instead
                // of escaping, so the completed handler decides by the type of Result rather than
                // by args.Error.
                bw.DoWork += (sender, args) => {
                    try {
                        args.Result = Utils.RestoreDatabase(openFile.SelectedPath);
                    }
                    catch (Exception exception) {
                        MlgLogger.Instance.WriteLogEntryAssync(exception, exception.Message,
                            CategorySource.MasterLogger,
                            TraceEventType.Error,
                            PriorityFilter.High);
                        args.Result = exception;
                    }
                };
                bw.RunWorkerCompleted += (sender, args) => {
                    // The loading overlay is hidden before any message box appears.
                    // RunWorkerCompleted is raised on the UI context that started the worker, so
                    // showing dialogs here is on the UI thread.
                    LightBoxUtils.HideLoading();

                    if (args.Result is Exception) {
                        // Generic error occurred; show the error message
                        WindowGeneralConfirmation.Show(
                            LocalizationManager.GetTranslatedText("ImportDatabase_Error"),
                            LocalizationManager.GetTranslatedText("Error"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    // Any result that is not an exception is treated as an ImportDatabaseResult,
                    // since DoWork stores only one of these two kinds.
                    ImportDatabaseResult importResult = (ImportDatabaseResult) args.Result;
                    Boolean mustReboot = false;
                    // Only the two success cases set mustReboot; every other listed case just
                    // informs the user. An enum value not listed here throws
                    // ArgumentOutOfRangeException from inside the completed handler.
                    switch (importResult.Result) {
                        case ImportDatabaseResultTypes.Success:
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText(
                                    "ImportDatabase_SuccesSystemWillReboot"),
                                LocalizationManager.GetTranslatedText("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                            mustReboot = true;
                            break;
                        case ImportDatabaseResultTypes.SuccessWithSettingSetChanges:
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText(
                                    "ImportDatabase_SuccesButWithSettingSetChangesSystemWillReboot"),
                                LocalizationManager.GetTranslatedText("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                            mustReboot = true;
                            break;
                        case ImportDatabaseResultTypes.InvalidBackupFile:
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText("ImportDatabase_InvalidFile"),
                                LocalizationManager.GetTranslatedText("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        case ImportDatabaseResultTypes.DatabaseVersionTooHigh:
                            // The current and backup database versions are passed as format
                            // arguments to the localized message.
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText(
                                    "ImportDatabase_VersionMoreRecent",
                                    importResult.CurrentDatabaseVersion, importResult.BackupDatabaseVersion),
                                LocalizationManager.GetTranslatedText("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        case ImportDatabaseResultTypes.InsufficientHardDiskSpace:
                            // Both space figures are cast to Int32 before they are used as format
                            // arguments.
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText(
                                    "ImportDatabase_InsufficientDiskSpace",
                                    (Int32) importResult.MinimumRequiredFreeSpace,
                                    (Int32) importResult.AvailableFreeSpace),
                                LocalizationManager.GetTranslatedText("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        case ImportDatabaseResultTypes.Error:
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText("ImportDatabase_Error"),
                                LocalizationManager.GetTranslatedText("Error"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // If the database has been imported and no debugger is attached, reboot the machine
                    if (mustReboot && !Debugger.IsAttached) {
                        // Skipped while a debugger is attached, so a debugging session is not
                        // ended by the reboot after a successful import.
                        this.Model.Reboot();
                    }
                };

                // Show a loading message until the database is probably imported
                LightBoxUtils.ShowLoading(LocalizationManager.GetTranslatedText("ImportingDatabase"), page);

                // Execute the import
                bw.RunWorkerAsync();
            }
        }

        public ICommand PreviewFeaturesCommand {
            get {
                if (_previewFeaturesCommand == null) {
                    _previewFeaturesCommand = new RelayCommand<object>(
                        o => NavigationService.Navigate(
                            new Uri("pack://application:,,,/View/Mockup/PagePreviewFeatures.xaml")),
                        o => true
                        );
                }

                return _previewFeaturesCommand;
            }
        }
        #endregion

        #region NotifyProperties

        /// <summary>
        /// Assigned from outside this class. Only the licensing and preview features commands use
        /// it, and both throw if it is still null when they execute.
        /// </summary>
        public NavigationService NavigationService
        {
            get; set;
        }

        #endregion

        #region PrivateMethods

        private void GetRemoteClientConnections(object o)
        {
            // Does nothing unless the parameter is a Page, which is then passed on to the model.
            if(o != null && o is Page)
                Model.GetRemoteClientConnections((Page)o);
        }
        private void UpdateSoftware(object o)
        {
            Model.UpdateSoftware();
        }

        private void UpdateFirmware(object o)
        {
            Model.UpdateFirmware();
        }
        private void ExecuteSaveOption(Action<string> saveAction, string loadingMsg, string failureMsg)
        {
            // Proposes a default file name with a zip extension in the save dialog.
            FileNameBuilder filenameBuilder = new FileNameBuilder(FileNameBuilder.Default, "zip");
            var sd = WPFUtils.GetSaveDialog(new Dictionary<string, string>()
                                                {
                                                    {
                                                        "zip", LocalizationManager.GetTranslatedText(
                                                                   "zipFiles")
                                                        }
                                                },filenameBuilder);

            sd.Owner = App.Current.MainWindow;
            sd.ShowDialog();
            // Returns without starting any work if the dialog is cancelled or
            // RequestSaveConfirmation returns false for the chosen path.
            if(sd.DialogResult == true && WPFUtils.RequestSaveConfirmation(sd.SelectedPath))
            {
                // A new worker is created per save, so the handlers below capture this call's
                // dialog, loading window and resource keys.
                var fileSaveWorker = new BackgroundWorker();
                // The loading window is created here, on the calling thread; the worker thread
                // only posts calls to show it or close it.
                WindowLoading wl = new WindowLoading(LocalizationManager.GetTranslatedText(loadingMsg));
                fileSaveWorker.DoWork +=
                    (o, _e) =>
                    {
                        // Post does not wait, so the save action starts without waiting for the
                        // loading window to appear.
                        App.Current.Context.Post(_ => {
                                                        LightBoxUtils.ShowWindowRelative(wl, null, 2.5, 1.8); }, null);
                        // Exceptions from the save action are caught and prompted on the UI
                        // context, then rethrown so that _e.Error below is set for them.
                        try
                        {
                            saveAction(sd.SelectedPath);
                        }
                        catch (Exception)
                        {
                            // Send blocks the worker until the prompt is handled on the UI
                            // context. As a result, the failure message from the completed handler
                            // always follows it.
                            App.Current.Context.Send(_ => PromptHelper.PromptFileSaveException(), null);
                            throw;
                        }
                    };

                fileSaveWorker.RunWorkerCompleted +=
                    (o, _e) =>
                    {
                        // Closing is queued on the UI context through Post rather than called
                        // directly.
                        App.Current.Context.Post(_ => { wl.Close(); }, null);
                        // _e.Error is set only when the rethrow in DoWork lets the exception
                        // escape, so a failed save shows two messages: the prompt from DoWork and
                        // then this failure text.
                        if (_e.Error != null)
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText(failureMsg), "", MessageBoxButtons.OK,
                                MessageBoxIcon.None);
                        else
                        {
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText("Filesavedsuccessfully"), "", MessageBoxButtons.OK,
                                MessageBoxIcon.None);

                        }
                    };

                fileSaveWorker.RunWorkerAsync();
            }
        }




        private void ChangePin(object o)
        {
            // Silently ignores any parameter that is not a Page; the page itself is handed to the
            // model.
            if (o != null && o is Page)
                Model.ChangePin((Page)o);
        }

        private void DatabaseAdminTool(object o)
        {
            Model.DatabaseAdminTool();
        }

        private void Reboot(object o)
        {
            var result = WindowGeneralConfirmation.Show(Cynerix.MultilabGlobal.Wpf.Client.Properties.Resources.Rebootingthemachinewillabruptanymeasurementsinprogressareyousureyouwanttoreboot, Cynerix.MultilabGlobal.Wpf.Client.Properties.Resources.Rebootprompt, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

            // Yes is the only answer that reboots; No and Cancel both leave the machine running.
            if (result == DialogResult.Yes)
            {
                Model.Reboot(); 
            }
        }

       
        private void AdcCalibrationMenu(object o)
        {
        }

        private void InternalTouchScreenCalibration(object o)
        {
            Model.InternalTouchScreenCalibration();
        }
        
        private void ExitToOperatingSystem(object o)
        {
            Model.ExitToOperatingSystem();
        }
        #endregion

        protected override void InitializeViewModel()
        {
            // Model is created here rather than in the constructor, and every forwarding method
            // assumes this has already run.
            Model = new ModelSystemTools();
        }
    }
}
