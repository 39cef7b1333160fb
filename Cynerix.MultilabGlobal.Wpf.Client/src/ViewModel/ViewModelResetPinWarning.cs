using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Utils = Cynerix.MultilabGlobal.Service.General.Utils.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    [CLSCompliant(false)]
    public class ViewModelResetPinWarning : ViewModelBase
    {
        private ICommand _resetCommand;
        private ICommand _cancelCommand;
        private ICommand _closeCommand;

        /// <summary>
        /// Gets the CloseCommand.
        /// </summary>
        /// <value>
        /// The CloseCommand
        /// </value>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ??
                       (_closeCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true));
            }
        }

        /// <summary>
        /// Gets the ResetCommand.
        /// </summary>
        /// <value>
        /// The ResetCommand
        /// </value>
        public ICommand ResetCommand
        {
            get
            {
                // The reset runs before the dialog closes, and its overall outcome becomes the
                // dialog result.
                return _resetCommand ??
                       (_resetCommand = new RelayCommand<object>(o => OnClosed(o, ResetAllPins(o)), o => true));
            }
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        /// <value>
        /// The CancelCommand
        /// </value>
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        /// <summary>
        /// Hashes the entered pin once, then resets every security level whose VerifyPinReset
        /// accepts the raw pin. Returns true only if each reset succeeded. It also returns true
        /// when no level matches.
        /// </summary>
        private bool ResetAllPins(object a)
        {
            var resetPin = Model.Pin;
            var result = true;
            var resetPinHash = SecurityHelper.Hash(resetPin);
            SecurityInstance.Instance.SecurityManager.SecurityLevels.Where(s => s.VerifyPinReset(Model.Pin)).ToList().ForEach(s =>
            {

                try
                {
                    // The &= keeps a single false from any level. Later levels are still
                    // attempted.
                    result &= Utils.ResetPinCode(s.LevelCode, resetPinHash);
                }
                catch (Exception e)
                {
                    // A throwing level is logged and counted as a failure. The loop goes on to the
                    // remaining levels.
                    MlgLogger.Instance.WriteLogEntryAssync(e, String.Format(Resources.Failureresettingpinonlevel, s.LevelCode.ToString()), TraceEventType.Error, PriorityFilter.Faradays);
                    result = false;
                }
            });
            return result;
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ModelLogin Model { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelResetPinWarning"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public ViewModelResetPinWarning(ModelLogin model)
        {
            Model = model;
        }

        public ViewModelResetPinWarning()
        {
        }

        /// <summary>
        /// Called when the <see cref="ViewModelBase.Model" /> is set to allow the ViewModel to setup its internal objects.
        /// </summary>
        protected override void InitializeViewModel()
        {
            // Covers the parameterless constructor, so ResetAllPins always has a model to read Pin
            // from.
            if (Model == null)
            {
                Model = new ModelLogin();
            }
        }

        private void OnClosed(object o, bool dialogResult)
        {
            // Without a subscriber, closing does nothing.
            if (Closed != null) Closed(dialogResult);
        }

    }
}
