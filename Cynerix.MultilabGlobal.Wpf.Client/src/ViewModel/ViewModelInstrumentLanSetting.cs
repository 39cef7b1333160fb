using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using System.Windows.Forms;
using System.Windows.Input;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// ViewModel for the instrument setting lan
    /// </summary>
    public class ViewModelInstrumentLanSetting : ViewModelBase
    {
        #region ICommand

        private ICommand _closeCommand;

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>(
                        o => {
                            // This is needed to be able to call EndEdit again
                            this.Model.Setup.CancelEdit();
                            OnClosed(o, false); }, //Execute
                        o => true);
                return _closeCommand;
            }
            
        }
        #endregion

        #region ICommand

        private ICommand _okCommand;

        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>
        /// The ok command.
        /// </value>
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>(
                        o =>
                        {
                            // Checked first. Identical LAN and real-time addresses are rejected
                            // with an error, and the dialog stays open with the edits kept.
                            if (Model.Setup.IPAddress == Model.Setup.RealtimeIPAddress)
                            {
                                WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("TheIPofLANsettingsandRealTimeLANsettingscannotbethesame"), LocalizationManager.GetTranslatedText("ConfigureLanSettingsFailure"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                            }
                            else
                            {
                                // A renamed instrument needs an explicit Yes, because the name
                                // change needs a reboot. No or Cancel keeps the dialog open. An
                                // unchanged name closes directly.
                                if (Model.InstrumentNameChanged && !Confirm())
                                {
                                    //do nothing
                                }
                                else
                                {
                                    OnClosed(o, true);
                                }

                            }
                        },
                        o =>
                            Model.IsValid() && Model.Setup.IsValid() && Model.HasChanges && !HasValidationErrors);
                return _okCommand;
            }
        }

        #endregion

        /// <summary>
        /// Confirm this instance.
        /// </summary>
        /// <returns></returns>
        private bool Confirm()
        {
            DialogResult result = WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("ChangingInstrumentNameRequiresReboot"),
                    LocalizationManager.GetTranslatedText("Instrumentname"),
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, null);
            // Only Yes confirms; No and Cancel both count as refusal.
            if (result == DialogResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        #region ICommand

        private ICommand _cancelCommand;

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(
                        o => { Cancel(o); }, //Execute
                        o => true);
                return _cancelCommand;
            }
        }
        #endregion

        /// <summary>
        /// Cancels the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        private void Cancel(object o)
        {
            OnClosed(o, false);
        }

        /// <summary>
        /// Called when [closed].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="dialogResult">if set to <c>true</c> [dialog result].</param>
        private void OnClosed(object o, bool dialogResult)
        {
            // With no subscriber attached, the commands do not close anything.
            if (Closed != null)
            {
                Closed(dialogResult);
            }
        }

        /// <summary>
        /// HMI
        /// </summary>
        /// <value>
        /// The HMI.
        /// </value>
        public bool HMI { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ModelInstrumentLanSetting Model { get; set; }

        #region constructors

        /// <summary>
        /// Wraps the given settings and name in a model and opens an edit session on Setup, which
        /// CloseCommand cancels.
        /// </summary>
        public ViewModelInstrumentLanSetting(LANSettings settings, string instrumentName)
        {
            this.Model = new ModelInstrumentLanSetting(settings, instrumentName);
            // Reset after construction so nothing recorded while the model was filled counts as a
            // change. OK stays disabled until the user edits something.
            this.Model.HasChanges = false;
            this.Model.InstrumentNameChanged = false;
            this.Model.Setup.BeginEdit();
        }

        #endregion  
    }
}
