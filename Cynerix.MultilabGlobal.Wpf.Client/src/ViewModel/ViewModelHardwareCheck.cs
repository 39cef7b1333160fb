/*
 * Drives a hardware check screen: on load it fetches the latest stored test results and user
 * warnings, and on command it runs a new hardware test, both through a ModelHardwareCheck on a
 * BackgroundWorker so the UI stays responsive. Each run sets InProgress before starting and clears
 * it in the completion handler, then copies the results into the model and shows any error.
 * Service faults are caught inside the work and turned into a translated message, while any other
 * exception reaches the completion handler as e.Error.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ServiceModel;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelHardwareCheck : ViewModelBase
    {
        #region fields
        private bool _InProgress = false;
        private ModelHardwareCheck _model = null;
        /// <summary>
        /// Created lazily on the first read of StartHardwareCheckCommand and reused afterwards; its
        /// can-execute returns true, so InProgress does not gate it.
        /// </summary>
        private System.Windows.Input.ICommand _startHardwareCheckCommand = null;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ModelHardwareCheck Model
        {
            get
            {
                return _model;
            }
            set
            {
                // Assigning does not raise a change notification, so bindings only see a new model
                // if they re-read it.
                _model = value;
            }
        }

        /// <summary>
        /// Gets the start hardware check command.
        /// </summary>
        /// <value>
        /// The start hardware check command.
        /// </value>
        public System.Windows.Input.ICommand StartHardwareCheckCommand
        {
            get
            {
                if (_startHardwareCheckCommand == null)
                    _startHardwareCheckCommand = new RelayCommand<object>(
                        o => { OnStartHardwareCheck(o); }, //Execute
                        o => true);
                return _startHardwareCheckCommand;
            }
        }

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        public void OnViewLoaded()
        {
            InProgress = true;

            // Cashing the results
            HardwareTestResults results = null;
            // Captured by both lambdas: DoWork fills these on a worker thread and
            // RunWorkerCompleted reads them afterwards, so the completion handler sees whatever
            // was assigned before any exception.
            List<UserWarning> warnings = null;
            string ErrMessage = string.Empty;

            var backgroundWorkerResults = new BackgroundWorker();
            backgroundWorkerResults.DoWork += (s, e) =>
            {
                try
                {
                    // If this call succeeds and the next one throws, results is already set, so
                    // the completion handler still applies the results while warnings stay null.
                    results = this.Model.GetLatestHardwareTestResults();
                    warnings = this.Model.GetLatestUserWarnings();
                }
                catch (FaultException<ServiceFault> fault)
                {
                    // Only the fault type name is kept, and it is later used as a localization
                    // key; other exception types are not caught here and arrive in the completion
                    // handler as e.Error.
                    ErrMessage = fault.Detail.FaultType.ToString();
                }
            };
            // When the worker was started from the UI thread, BackgroundWorker raises this on that
            // thread, so the handler can update model properties and show dialogs directly.
            backgroundWorkerResults.RunWorkerCompleted += (s, e) =>
            {
                if (results != null)
                {
                    this.Model.LastCheck = results.Timestamp;
                    this.Model.SetHardwareComponents(results.Components);
                }
                // A null warnings list, left by a fault or an exception, becomes an empty
                // collection, so the view always gets a non-null list and old warnings are
                // cleared.
                this.Model.UserWarnings = new ObservableCollection<UserWarning>(warnings ?? new List<UserWarning>());
                // Cleared before the dialogs, so the progress indicator is gone while the modal
                // message is shown.
                InProgress = false;
                if (e.Error != null)
                    WindowGeneralConfirmation.Show(e.Error.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
                if (!string.IsNullOrEmpty(ErrMessage))
                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(ErrMessage), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
            };
            backgroundWorkerResults.RunWorkerAsync();
        }

        /// <summary>
        /// Triggers the hardware test.
        /// </summary>
        /// <param name="o">The o.</param>
        private void OnStartHardwareCheck(object o)
        {
            InProgress = true;

            // Cashing the results
            // Showing the spinner until ready is the new use case
            HardwareTestResults results = null;
            string ErrMessage = string.Empty;

            var backgroundWorkerResults = new BackgroundWorker();
            backgroundWorkerResults.DoWork += (s, e) =>
            {
                // ClientsLocked stays true for the duration of the test. It is reset in the finally
                // block, so any failure also clears it.
                App.Current.ClientsLocked = true;
                try
                {
                    // Unlike the load path, this refreshes only the timestamp and the components;
                    // the user warnings are left as they were.
                    results = this.Model.ExecuteHardwareTest();
                }
                catch (FaultException<ServiceFault> fault)
                {
                    ErrMessage = fault.Detail.FaultType.ToString();
                }
                finally
                {
                    App.Current.ClientsLocked = false;
                }
            };
            backgroundWorkerResults.RunWorkerCompleted += (s, e) =>
            {
                if (results != null)
                {
                    this.Model.LastCheck = results.Timestamp;
                    this.Model.SetHardwareComponents(results.Components);
                }
                InProgress = false;
                if (e.Error != null)
                    WindowGeneralConfirmation.Show(e.Error.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
                if (!string.IsNullOrEmpty(ErrMessage))
                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(ErrMessage), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
            };
            backgroundWorkerResults.RunWorkerAsync();
        }

        public bool InProgress
        {
            get
            {
                return this._InProgress;
            }
            set
            {
                // Raises a notification only on an actual change, so setting true twice in a row
                // fires once.
                if (this._InProgress != value)
                {
                    this._InProgress = value;
                    this.OnPropertyChanged(() => InProgress);
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Initializes the model.
        /// </summary>
        protected override void InitializeViewModel()
        {
            // Creates a model only when none is assigned, so a model set from outside beforehand
            // is kept.
            if (_model == null)
                _model = new ModelHardwareCheck();
        }
        #endregion methods
    }
}
