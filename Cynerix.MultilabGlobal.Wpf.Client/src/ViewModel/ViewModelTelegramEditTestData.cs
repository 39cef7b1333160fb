/*
 * Backs the window for editing a test-data telegram. It holds a ModelTelegramEditTestData built
 * from the given telegram place and settings, and its commands open modal sub-windows for the
 * status, evaluation, error and EMF status bytes and for a result's timestamp. The
 * evaluated-results list is kept in Application.Current.Properties, so it outlives any one
 * instance. Changing a selection recalculates at once. The Calculate command waits for a 500 ms
 * timer and then calculates on a BackgroundWorker, raising the loading event before the work and
 * the loaded event after it.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Timers;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{/// <summary>
   /// View model to edit the test data telegram
   /// </summary>
[CLSCompliant(false)]
    public class ViewModelTelegramEditTestData : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Upper limits for text input, exposed unchanged through the read-only MaxTextBoxLength...
        /// properties below so the view can bind to them.
        /// </summary>
        private const Int32 MAXTEXTBOXLENGTHPLACEID = 2;
        private const Int32 MAXTEXTBOXLENGTHHEATNUMBER = 8;
        private const Int32 MAXPLACENAMELENGTH = 8;
        private const Int32 MAXTEXTBOXLENGTHWIRELESSRSSI = 3;
        private const Int32 MAXTEXTBOXLENGTHQUBEBATTERYPERCENTAGE = 3;

        #endregion

        #region Local Variables

        private ICommand _closeCommand;
        private ICommand _setCurrentDateTimeCommand;
        private ICommand _editStatusByteCommand;
        private ICommand _editEvaluationByteCommand;
        private ICommand _loadDefaultDataCommand;
        private ICommand _editTimeStampCommand;
        private ICommand _selectedEvaluatedResultCommand;
        private ICommand _calculateCommand;
        private ICommand _editErrorByteCommand;
        private ICommand _editBathLevelEmfStatusByteCommand;


        #endregion

        #region Events

        /// <summary>
        /// Both events come from the debounced calculation in _delay_Elapsed. Loading is raised
        /// inside DoWork on the worker thread, and Loaded from RunWorkerCompleted. The worker is
        /// started from the timer's thread-pool callback, so handlers should not assume they run on
        /// the UI thread.
        /// </summary>
        public delegate void LoadedCalculatedResultsEventDelegate();
        [CLSCompliant(false)]
        public event LoadedCalculatedResultsEventDelegate CalculatedResultsLoaded_Event;
        public delegate void LoadingCalculatedResultsEventDelegate();
        [CLSCompliant(false)]
        public event LoadingCalculatedResultsEventDelegate CalculatedResultsLoading_Event;

        #endregion

        #region Properties

        /// <summary>
        /// Debounce timer for Calculate. It is created only by the two-argument constructor and
        /// stays disabled until Calculate first runs.
        /// </summary>
        private Timer _delay;

        private ModelTelegramEditTestData _model { get; set; }

        /// <summary>
        /// Re-raises the model's EvaluatedResults change as this view model's own notification, so
        /// bindings to EvaluatedResults reread the shared collection. The name match ignores case,
        /// so "EvaluatedResults" and "evaluatedresults" both match.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToUpperInvariant() == "EVALUATEDRESULTS")
            {
                OnPropertyChanged("EvaluatedResults");
            }
        }

        public ObservableCollection<EvaluatedResultWrapper> EvaluatedResults
        {
            get
            {
                // The collection lives under an application-wide key rather than in a field, so
                // every instance of this view model sees the same list. The "as" cast yields null
                // if the key is absent or holds another type.
                return Application.Current.Properties["EvaluatedResultsInMemory"] as ObservableCollection<EvaluatedResultWrapper>;

            }
            private set
            {
                // Replacing the stored collection affects all instances. The notification below
                // tells this instance's bindings to reread it.
                Application.Current.Properties["EvaluatedResultsInMemory"] = value;
                OnPropertyChanged(() => EvaluatedResults);
            }
        }

        /// <summary>
        /// Command to handle selection of evaluated result to calculate results
        /// </summary>
        public ICommand SelectedEvaluatedResultCommand
        {
            get
            {
                // Each command is created on first access and cached in its field, so repeated
                // bindings share one instance. This one can always execute.
                if (_selectedEvaluatedResultCommand == null)
                    _selectedEvaluatedResultCommand = new RelayCommand<object>((object o) => { AddOrRemoveEvaluatedResult(o); },
                                                                               (object o) => { return true; });

                return _selectedEvaluatedResultCommand;
            }
        }

        public ICommand CalculateCommand
        {
            get
            {
                // Runs the debounced Calculate rather than calculating directly.
                if (_calculateCommand == null)
                    _calculateCommand = new RelayCommand<object>((object o) => { Calculate(o); },
                                                                (object o) => { return true; });

                return _calculateCommand;
            }
        }

        public Int32 MaxTextBoxLengthPlaceId { get { return MAXTEXTBOXLENGTHPLACEID; } }
        public Int32 MaxTextBoxLengthHeatNumber { get { return MAXTEXTBOXLENGTHHEATNUMBER; } }
        public Int32 MaxPlaceNameLength { get { return MAXPLACENAMELENGTH; } }
        public Int32 MaxWirelessRssiLength { get { return MAXTEXTBOXLENGTHWIRELESSRSSI; } }
        public Int32 MaxWirelessQubeBatteryPercentage { get { return MAXTEXTBOXLENGTHQUBEBATTERYPERCENTAGE; } }

        /// <summary>
        /// Filled in InitializeViewModel with every value of StateEnum, in declaration order.
        /// </summary>
        [CLSCompliant(false)]
        public List<StateEnum> States { get; set; }

        public ModelTelegramEditTestData Model
        {
            get { return _model; }
            set
            {
                // Raises a change only when a different instance is assigned; reassigning the same
                // model is silent.
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged(() => Model);
                }
            }
        }

        /// <summary>
        /// Command to handle Load Default Data button
        /// </summary>
        public ICommand LoadDefaultDataCommand
        {
            get
            {
                if (_loadDefaultDataCommand == null)
                    _loadDefaultDataCommand = new RelayCommand<object>((object o) => { LoadDefaultData(o); },
                                                                      (object o) => { return true; });
                return _loadDefaultDataCommand;
            }
        }

        /// <summary>
        /// Command to handle Edit TimeStamp button
        /// </summary>
        public ICommand EditTimeStampCommand
        {
            get
            {
                if (_editTimeStampCommand == null)
                    _editTimeStampCommand = new RelayCommand<object>((object o) => { EditTimeStamp(o); },
                                                                    (object o) => { return true; });
                return _editTimeStampCommand;
            }
        }

        /// <summary>
        /// Command to handle Edit Evaluation Byte button
        /// </summary>
        public ICommand EditEvaluationByteCommand
        {
            get
            {
                if (_editEvaluationByteCommand == null)
                    _editEvaluationByteCommand = new RelayCommand<object>((object o) => { EditEvaluationByte(o); },
                                                                         (object o) => { return true; });
                return _editEvaluationByteCommand;
            }
        }

        /// <summary>
        /// Command to handle Edit Error Byte button
        /// </summary>
        public ICommand EditErrorByteCommand
        {
            get
            {
                if (_editErrorByteCommand == null)
                    _editErrorByteCommand = new RelayCommand<object>((object o) => { EditErrorByte(o); },
                                                                     (object o) => { return true; });
                return _editErrorByteCommand;
            }
        }

        /// <summary>
        /// Command to handle Edit Status Byte  button
        /// </summary>
        public ICommand EditStatusByteCommand
        {
            get
            {
                if (_editStatusByteCommand == null)
                    _editStatusByteCommand = new RelayCommand<object>((object o) => { EditStatusByte(o); },
                                                                     (object o) => { return true; });
                return _editStatusByteCommand;
            }
        }

        /// <summary>
        /// Command to handle Edit EMF Status Byte  button
        /// </summary>
        public ICommand EditBathLevelEmfStatusByteCommand
        {
            get
            {
                if (_editBathLevelEmfStatusByteCommand == null)
                    _editBathLevelEmfStatusByteCommand = new RelayCommand<object>((object o) => { EditBathLevelEmfStatusByte(o); },
                                                                     (object o) => { return true; });
                return _editBathLevelEmfStatusByteCommand;
            }
        }

        /// <summary>
        /// Command to handle SetCurrentDateTime button
        /// </summary>
        public ICommand SetCurrentDateTimeCommand
        {
            get
            {
                if (_setCurrentDateTimeCommand == null)
                    _setCurrentDateTimeCommand = new RelayCommand<object>((object o) => { SetCurrentDateTime(o); },
                                                  (object o) => { return true; });
                return _setCurrentDateTimeCommand;
            }
        }

        /// <summary>
        /// Command to handle Close button
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // Closing here reports a false dialog result and is blocked while the view has
                // validation errors.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>((object o) => { OnClosed(o, false); },
                                                               (object o) => { return !HasValidationErrors; });
                return _closeCommand;
            }
        }

        #endregion

        #region Methods

        protected override void InitializeViewModel()
        {
            // Creates a default model only when none has been assigned yet, so a model set earlier
            // is kept.
            if (Model == null)
                Model = new ModelTelegramEditTestData();

            /// Get a list of possible states
            States = (Enum.GetValues(typeof(StateEnum)).Cast<StateEnum>()).ToList();
        }

        private void AddOrRemoveEvaluatedResult(object o)
        {
            // Recalculates synchronously on the calling thread, using only the wrappers whose
            // IsSelected is true. Unlike Calculate, it neither waits for the timer nor raises the
            // loading and loaded events.
            Model.CalculateResults(EvaluatedResultWrapper.Cast<List<EvaluatedResult>>
                (EvaluatedResults.Where(x => x.IsSelected == true)));
        }

        /// <summary>
        /// To close the window
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void OnClosed(object o, bool dialogResult)
        {
            // Closed is raised only when something is attached. Without a listener the call does
            // nothing.
            if (Closed != null)
                Closed(dialogResult);
        }

        /// <summary>
        /// To set the timestamp
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void SetCurrentDateTime(object a)
        {
            // Uses local time, not UTC.
            Model.TelegramData.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// To Load the Default Data
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void LoadDefaultData(object a)
        {
            // The model reloads first, so the wrappers built next reflect its fresh
            // EvaluatedResults. Assigning the property replaces the shared collection and raises
            // the change.
            Model.LoadDefaultData();
            EvaluatedResults = EvaluatedResultWrapper.Cast<ObservableCollection<EvaluatedResultWrapper>>(Model.EvaluatedResults);
        }

        /// <summary>
        /// To Edit the status byte
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void EditStatusByte(object o)
        {
            // The command parameter is cast straight to String, so the binding must supply a
            // string or null; any other type throws InvalidCastException.
            WindowTelegramEditStatusByte _win = new WindowTelegramEditStatusByte((String)o, this.Model);
            _win.WindowStyle = System.Windows.WindowStyle.None;
            _win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _win.Owner = App.Current.MainWindow;
            _win.ShowDialog();
        }

        /// <summary>
        /// To Edit the evaluation byte
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void EditEvaluationByte(object o)
        {
            // The parameter is a string holding the byte value. Null or unparsable text leaves 0,
            // because TryParse writes 0 on failure. For example, "12" opens the editor with 12,
            // while "abc" or null opens it with 0.
            int evaluationByte = 0;
            if (o != null)
                int.TryParse((String)o, out evaluationByte);
            // Each editor window gets the shared model, so its edits apply directly to this view
            // model's telegram data. ShowDialog blocks until the window closes.
            var _win = new WindowTelegramEditEvaluationByte(evaluationByte, this.Model);
            _win.WindowStyle = System.Windows.WindowStyle.None;
            _win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _win.Owner = App.Current.MainWindow;
            _win.ShowDialog();
        }

        /// <summary>
        /// To Edit the error byte
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void EditErrorByte(object a)
        {
            WindowTelegramEditErrorByte _win = new WindowTelegramEditErrorByte(this.Model);
            _win.WindowStyle = System.Windows.WindowStyle.None;
            _win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _win.Owner = App.Current.MainWindow;
            _win.ShowDialog();
        }

        /// <summary>
        /// To Edit the EMF status byte
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void EditBathLevelEmfStatusByte(object o)
        {
            WindowTelegramEditBathLevelEmfStatusByte _win = new WindowTelegramEditBathLevelEmfStatusByte(this.Model);
            _win.WindowStyle = System.Windows.WindowStyle.None;
            _win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _win.Owner = App.Current.MainWindow;
            _win.ShowDialog();
        }

        /// <summary>
        /// To Edit the time stamp
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void EditTimeStamp(object o)
        {
            // Only an EvaluatedResultWrapper parameter opens the editor. Any other value,
            // including null, does nothing.
            if (o != null && o is EvaluatedResultWrapper)
            {
                EvaluatedResult evalRes = ((EvaluatedResultWrapper)o).EvaluatedResult;
                WindowTelegramEditTimeStamp timeStampEditWindow = new WindowTelegramEditTimeStamp(evalRes, this.Model);
                timeStampEditWindow.WindowStyle = System.Windows.WindowStyle.None;
                timeStampEditWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                timeStampEditWindow.Owner = App.Current.MainWindow;
                timeStampEditWindow.ShowDialog();
            }
        }

        ///<summary>To handle delay</summary>
        private void _delay_Elapsed(object sender, ElapsedEventArgs _e)
        {
            // The timer resets itself after each interval by default, so it is stopped first to
            // make one burst of Calculate calls produce one calculation instead of one every 500
            // ms.
            _delay.Stop();
            // While the view reports validation errors, the pending calculation is dropped
            // entirely rather than postponed.
            if (!HasValidationErrors)
            {
                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += (object o, DoWorkEventArgs e) =>
                {
                    CalculatedResultsLoading_Event();
                    // Runs on the worker thread and reads the shared EvaluatedResults collection,
                    // taking only the selected wrappers.
                    Model.CalculateResults(EvaluatedResultWrapper.Cast<List<EvaluatedResult>>(EvaluatedResults.Where(x => x.IsSelected == true)));
                };
                // Raised when DoWork finishes, whether or not CalculateResults threw.
                _worker.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs e) => { CalculatedResultsLoaded_Event(); };
                _worker.RunWorkerAsync();
            }
        }

        ///<summary>To Calculate the results</summary>
        private void Calculate(object a)
        {
            // Setting Enabled starts the timer on its first use. Stop followed by Start then
            // restarts the 500 ms interval, so calls at 0, 200 and 400 ms lead to one elapse at
            // about 900 ms.
            if (!_delay.Enabled)
                _delay.Enabled = true;
            _delay.Stop();
            _delay.Start();

        }

        #endregion

        #region Constructors and Destructors

        public ViewModelTelegramEditTestData()
            : base()
        {
        }

        [CLSCompliant(false)]
        public ViewModelTelegramEditTestData(TelegramDataPlace telegramDataPlace, SettingsDetails details)
            : base()
        {
            // The model is built from the settings before the telegram place is assigned.
            // Subscribing afterwards means the model's EvaluatedResults changes are forwarded from
            // then on.
            Model = new ModelTelegramEditTestData(details);
            Model.TelegramData = telegramDataPlace;
            Model.PropertyChanged += Model_PropertyChanged;

            // The collection is filled only when the application-wide slot is still empty. A later
            // instance therefore keeps the list and selections left by an earlier one instead of
            // rebuilding from its own model.
            if (EvaluatedResults == null)
                EvaluatedResults = EvaluatedResultWrapper.Cast<ObservableCollection<EvaluatedResultWrapper>>(Model.EvaluatedResults);

            // Interval in milliseconds for the Calculate debounce. The timer is left disabled
            // until Calculate enables it.
            _delay = new Timer(500);
            _delay.Enabled = false;
            _delay.Elapsed += _delay_Elapsed;
        }

        /// <summary>
        /// Detaches the elapsed handler and drops the timer reference when this object is
        /// finalized.
        /// </summary>
        ~ViewModelTelegramEditTestData()
        {
            if (_delay != null)
                _delay.Elapsed -= _delay_Elapsed;
            _delay = null;
        }
        #endregion
    }
}
