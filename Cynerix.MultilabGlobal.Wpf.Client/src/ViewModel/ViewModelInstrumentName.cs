/*
 * Edits an instrument name in a dialog. The constructor wraps the given name in a
 * ModelInstrumentName and starts an edit session. The commands then raise Closed with the dialog
 * result, with OK committing the edit and Close dropping it first. OK commits only after the user
 * confirms that a rename requires a reboot.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows.Forms;
using System.Windows.Input;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelInstrumentName: ViewModelBase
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
                            // Drops the pending edit before reporting a false result, so the model
                            // returns to the name it had at BeginEdit.
                            this.Model.CancelEdit();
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
                // Enabled only when the model passes its own validation, something has changed and
                // the view reports no validation errors, so an unchanged name cannot be confirmed.
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>(
                        o =>
                        {
                            // Answering No or Cancel to the reboot prompt leaves the dialog open
                            // with the edit still pending, so the user can change the name or try
                            // again.
                            if (!Confirm())
                            {
                                //do nothing
                            }
                            else
                            {
                                // EndEdit commits before Closed(true) fires, so a listener reading
                                // the model on close sees the new name.
                                Model.EndEdit();
                                OnClosed(o, true);
                            }
                        },
                        o =>
                            Model.IsValid() && Model.HasChanges && !HasValidationErrors);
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
            // YesNoCancel prompt: only Yes returns true, and No and Cancel both count as a
            // refusal.
            DialogResult result = WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("ChangingInstrumentNameRequiresReboot"),
                LocalizationManager.GetTranslatedText("Instrumentname"),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, null);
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
            // Unlike CloseCommand, this raises Closed(false) without calling CancelEdit on the
            // model.
            OnClosed(o, false);
        }

        /// <summary>
        /// Called when [closed].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="dialogResult">if set to <c>true</c> [dialog result].</param>
        private void OnClosed(object o, bool dialogResult)
        {
            // The null check keeps the commands from throwing when nothing has subscribed to
            // Closed.
            if (Closed != null)
            {
                Closed(dialogResult);
            }
        }

        private ModelInstrumentName _model;

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ModelInstrumentName Model { get { return _model; } set { _model = value; } }

        #region constructors

        public ViewModelInstrumentName(string instrumentName)
        {
            // Calling BeginEdit right after construction lets CancelEdit restore this name and
            // EndEdit commit a later one.
            this.Model = new ModelInstrumentName() {InstrumentName = instrumentName};
            this.Model.BeginEdit();
        }

        #endregion  
    }
}
