/*
 * Lets the user find connected wireless modules and then update or recover their firmware through
 * service calls. Scanning first asks the user to wake the modules, then replaces Model.Modules
 * with the modules the service reports, and the selected module can then be updated. Update and
 * recover each run their service call on a BackgroundWorker and set App.Current.ClientsLocked for
 * the duration of that call. Once the worker completes, the translated outcome is shown in a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using System.ComponentModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Fault;
using System.ServiceModel;
using System.Windows.Forms;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelWirelessFirmwareUpdate : ViewModelBase
    {
        #region Private fields

        private ICommand _scanCommand;
        private ICommand _updateCommand;
        /// <summary>
        /// The module the update command acts on. It is removed from Model.Modules after each
        /// update attempt.
        /// </summary>
        private WirelessModule _selectedModule;
        private ICommand _recoverCommand;

        #endregion
        #region Constructors

        public ViewModelWirelessFirmwareUpdate()
        {
            Model = new ModelWirelessFirmwareUpdate();
        }
        #endregion

        #region Public properties
        /// <summary>
        //  The ModelWirelessFirmwareUpdate object providing the data that needs to be
        //  presented in the View.
        /// </summary>
        public ModelWirelessFirmwareUpdate Model { get; set; }

        public WirelessModule SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                if (value != _selectedModule)
                {
                    _selectedModule = value;
                    this.OnPropertyChanged(() => SelectedModule);
                }
            }
        }
        #endregion

        #region Commands

        public ICommand UpdateCommand
        {
            get
            {
                // Enabled only when a module is selected and its firmware version is below either
                // the required or the latest version. For example, version 3 with required 3 and
                // latest 4 is enabled, while version 4 with both at 4 is not.
                if (_updateCommand == null)
                    _updateCommand = new RelayCommand<object>(o => { Update(o); },
                        o => SelectedModule != null && (SelectedModule.FirmwareVersion < SelectedModule.RequiredFirmwareVersion || SelectedModule.FirmwareVersion < SelectedModule.LatestFirmwareVersion));
                return _updateCommand;
            }
        }

        private void Update(object o)
        {
            // Captured by both worker handlers: it is written on the worker thread and read in the
            // completion handler, where it is used as a translation key.
            string updateReturnMessage = string.Empty;
            var bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                // ClientsLocked is set on the worker thread and reset in finally, so it is cleared
                // even when the service call throws.
                App.Current.ClientsLocked = true;

                Context.Post(_ =>
                {
                    LightBoxUtils.ShowLoading(LocalizationManager.GetTranslatedText("PerformWirelessUpdate"));
                }, null);

                // A service fault is turned into its FaultType name, which is then translated like
                // a normal return message. Any other exception reaches RunWorkerCompleted as
                // e.Error, and its raw message is shown.
                try { updateReturnMessage = Utils.UpdateWirelessModule(SelectedModule); }
                catch (FaultException<ServiceFault> fe) { updateReturnMessage = fe.Detail.FaultType.ToString(); }
                finally { App.Current.ClientsLocked = false; }
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                LightBoxUtils.HideLoading();

                if (e.Error != null)
                    WindowGeneralConfirmation.Show(e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.None);
                else
                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(updateReturnMessage), "", MessageBoxButtons.OK, MessageBoxIcon.None);
                // Runs after the dialog whether the update succeeded or failed, so the module is
                // dropped from the list either way.
                Model.Modules.Remove(SelectedModule);
            };
            bw.RunWorkerAsync();
        }

        public ICommand ScanCommand
        {
            get
            {
                if (_scanCommand == null)
                    _scanCommand = new RelayCommand<object>(o => { Scan(o); });
                return _scanCommand;
            }
        }

        private void Scan(object o)
        {
            // The module list is replaced only when the wake-up dialog returns OK.
            if ((WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("WakeUpModulesOK"), "", MessageBoxButtons.OK, MessageBoxIcon.None) == DialogResult.OK))
                Model.Modules = new ObservableCollection<WirelessModule>(Utils.GetConnectedWirelessModules());
        }

        public ICommand RecoverCommand
        {
            get
            {
                if (_recoverCommand == null)
                {
                    _recoverCommand = new RelayCommand<object>(
                    o =>
                    {
                        RecoverCommandLogic(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _recoverCommand;
            }
        }
        private void RecoverCommandLogic(object o)
        {
            string updateReturnMessage = string.Empty;
            var bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                App.Current.ClientsLocked = true;

                Context.Post(_ =>
                    {
                        LightBoxUtils.ShowLoading(LocalizationManager.GetTranslatedText("PerformWirelessRecover"));
                    }, null);

                // Unlike Update, no service fault is caught here, so every failure, including a
                // service fault, arrives in the completion handler as e.Error.
                try { updateReturnMessage = Utils.RecoverWirelessModule(); }
                finally { App.Current.ClientsLocked = false; }
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                LightBoxUtils.HideLoading();
                if (e.Error != null)
                {
                    // An error whose message contains the name of ServiceFaultType.Occupied,
                    // compared in lower case, is replaced by a fixed English text. Any other error
                    // message is shown as is.
                    string errorMessage = e.Error.Message.ToLower().Contains(ServiceFaultType.Occupied.ToString().ToLower()) ? "Unable to recover wireless modules when a probe is connected" : e.Error.Message; 
                    WindowGeneralConfirmation.Show(errorMessage, "", MessageBoxButtons.OK, MessageBoxIcon.None);
                }
                else
                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(updateReturnMessage), "", MessageBoxButtons.OK, MessageBoxIcon.None);
            };

            bw.RunWorkerAsync();
        }

        #endregion

    }
}
