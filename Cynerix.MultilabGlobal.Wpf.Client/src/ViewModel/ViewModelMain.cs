/*
 * Main-window view model that holds two measurement view models, the selected place and the
 * commands for search, export, heat-number editing, closing and setting-preset activation. Preset
 * activation starts with a confirmation dialog. Two background workers then run one after the
 * other: the first verifies settings and hardware, and the second activates the set only if the
 * first one's completion handler decides to go on. The two measurement view models share one grid
 * splitter position. Their PropertyChanged handlers keep it in step, and a dispatcher timer
 * started in the constructor saves it every ten seconds. InitializeViewModel creates ModelPlace
 * and hooks the watchdog check, so the place members depend on it having run. Dispose unhooks the
 * handlers and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.WPF.FileFolderDialog;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using PdfSharp.Pdf;
using System.Windows.Forms;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using PaperSize = System.Drawing.Printing.PaperSize;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using System.Windows.Shapes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Form = System.Windows.Forms.Form;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Bitmap = System.Drawing.Bitmap;
using Cynerix.MultilabGlobal.Watchdog;
using HardwareTestResults = Cynerix.MultilabGlobal.Service.General.DataEntities.HardwareTestResults;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelMain : ViewModelBase
    {
        /// <summary>
        /// Raised through IsNavigationBarEnabled with the value assigned to that property.
        /// </summary>
        public delegate void NavBarIsEnabledChanged_EventDelegate(bool value);
        public delegate void SettingsListChanged_EventDelegate();
        public event SettingsListChanged_EventDelegate SettingsList_Changed;
        public event NavBarIsEnabledChanged_EventDelegate NavigationBarIsEnabled_Changed;

        private ICommand closeCommand;
        private MultilabGlobal.Service.General.Place.Places _currentPlace = MultilabGlobal.Service.General.Place.Places.Undefined;

        private ICommand _editHeatNumberCommand;
        private ICommand _searchCommand;
        private ICommand _exportCommand;
        /// <summary>
        /// Set in InitializeViewModel to the current synchronization context, or to a dispatcher
        /// context when there is none; watchdog callbacks are marshalled through it.
        /// </summary>
        private SynchronizationContext _context = null;
        DispatcherTimer _saveUserSettingsTimer;
        double _gridSplitterPosition;
        private string _visualStateNamePlaceButton;
        
        private ViewModelMeasurement _viewModelMeasurementPlace1;
        private ViewModelMeasurement _viewModelMeasurementPlace2;
        
        #region Constructor
        public ViewModelMain()
        {
            // Fires every ten seconds at Background priority on the dispatcher of the thread that
            // constructs this object, so the tick handler runs on that thread; it is started only
            // after both measurement handlers are hooked.
            _saveUserSettingsTimer = new DispatcherTimer(TimeSpan.FromSeconds(10), 
                DispatcherPriority.Background, _saveUserSettingsTimer_Tick, Dispatcher.CurrentDispatcher);
            _viewModelMeasurementPlace1 = new ViewModelMeasurement();
            _viewModelMeasurementPlace2 = new ViewModelMeasurement();

            // Each handler copies the splitter position into the other place, so moving the
            // splitter in either place moves it in both.
            _viewModelMeasurementPlace1.PropertyChanged += ViewModelMeasurementPlace1OnPropertyChanged;
            _viewModelMeasurementPlace2.PropertyChanged += ViewModelMeasurementPlace2OnPropertyChanged;
            _saveUserSettingsTimer.Start();
        }
        #endregion Constructor

        #region Properties
        public string VisualStateNamePlaceButton
        {
            get { return _visualStateNamePlaceButton; }
            set
            {
                _visualStateNamePlaceButton = value;
                OnPropertyChanged(() => VisualStateNamePlaceButton);
            }       
        }

        public ViewModelMeasurement ViewModelMeasurementPlace1
        {
            get { return _viewModelMeasurementPlace1; }
            set
            {
                if (_viewModelMeasurementPlace1 != value)
                {
                    _viewModelMeasurementPlace1 = value;
                    OnPropertyChanged(() => ViewModelMeasurementPlace1);
                }
            }
        }

        public ViewModelMeasurement ViewModelMeasurementPlace2
        {
            get { return _viewModelMeasurementPlace2; }
            set
            {
                if (_viewModelMeasurementPlace2 != value)
                {
                    _viewModelMeasurementPlace2 = value;
                    OnPropertyChanged(() => ViewModelMeasurementPlace2);
                }
            }
        }

        /// <summary>
        /// Write-only: assigning it raises NavigationBarIsEnabled_Changed with the value and stores
        /// nothing.
        /// </summary>
        public bool IsNavigationBarEnabled
        {
            set
            {
                NavigationBarIsEnabled_Changed(value);
            }
        }

        #region Commands

        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new RelayCommand<object>(Export);
                }
                return _exportCommand;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                if (_searchCommand == null)
                {
                    _searchCommand = new RelayCommand<object>(Search);
                }
                return _searchCommand;
            }
        }

        public Places CurrentPlace
        {
            get
            { return _currentPlace; }
            set
            {
                _currentPlace = value;

                // Selects the first entry in the search model's place list whose place equals the
                // new value. If ModelPlace, its search model or the list is null, or no entry
                // matches, only the field changes. Other entries are not touched here.
                if (ModelPlace != null && ModelPlace.ModelSearch != null && ModelPlace.ModelSearch.PlaceInformationViewList != null)
                {
                    var pW = ModelPlace.ModelSearch.PlaceInformationViewList.ToList().FirstOrDefault(x => x.PlaceInformation.Place == value);

                    if (pW != null)
                        pW.Selected = true;
                }

                OnPropertyChanged(() => CurrentPlace);
            }
        }

        /// <summary>
        /// Reads and writes straight through to ModelPlace, which is null until InitializeViewModel
        /// runs.
        /// </summary>
        public List<Places> Places
        {
            get
            { return ModelPlace.Places; }
            set
            {
                ModelPlace.Places = value;
                OnPropertyChanged(() => Places);
            }
        }

        public ModelPlace ModelPlace { get; set; }

        public ICommand SettingPresetCommand
        {
            get
            {
                if (_settingPresetCommand == null)
                    _settingPresetCommand = new RelayCommand<object>(OnSettingPresetCommand);

                return _settingPresetCommand;
            }
        }

        public void OnSettingPresetCommand(object sender)
        {
            // The sender must be a RadioButton whose Tag holds the version set id as a boxed int;
            // any other sender or tag makes this cast throw before anything is shown.
            var versionSetId = (int)((System.Windows.Controls.RadioButton)sender).Tag;
            // Nothing happens unless the user answers Yes to the activation question.
            if (UpdateSettingPreset())
            {
                var bw = new BackgroundWorker();
                var wlVerify = new WindowLoading(LocalizationManager.GetTranslatedText("Verifyset"));
                bool continueActivation = true;
                HardwareTestResults results = null;

                // Runs on a worker thread. The loading window is posted through Context so it
                // appears while the verification call blocks here, and results is captured for the
                // completion handler.
                bw.DoWork += (obj, e) => 
                    {
                        Context.Post(_ => LightBoxUtils.ShowWindowRelative(wlVerify, null, 2.5, 1.8), null);
                        results = Utils.VerifySettingsAndHardware(versionSetId);
                    };
                // Runs on the UI thread once verification ends. A null result and a non-empty
                // component list both ask the user whether to go on; an empty component list
                // continues without asking.
                bw.RunWorkerCompleted += (ob, ev) =>
                    {
                        wlVerify.Close();
                        if (results == null)
                        {
                            continueActivation = WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("NoSetTest") , "",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.None) == System.Windows.Forms.DialogResult.Yes;
                        }
                        else if (results.Components.Count > 0)
                        {
                            StringBuilder str = new StringBuilder();

                            str.AppendLine(LocalizationManager.GetTranslatedText("InvalidSetTest"));
                            str.AppendLine();

                            HardwareComponentTypeConverter converter = new HardwareComponentTypeConverter();
                            // Each failing component is listed on its own line as its type
                            // converted to display text; for example, two failing components give
                            // the heading, a blank line and two lines starting with " -".
                            results.Components.ForEach(c => str.AppendLine(" -" + converter.Convert(c.HardwareComponentType, null, null, null)));

                            continueActivation = WindowGeneralConfirmation.Show(str.ToString(), "",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.None) == System.Windows.Forms.DialogResult.Yes;
                        }

                        if (continueActivation)
                        {
                            var wlActivating = new WindowLoading(LocalizationManager.GetTranslatedText("Activatingset"));
                            wlActivating.Owner = App.Current.MainWindow;

                            // The same captured variable is reused for the second worker, which
                            // starts only after verification has finished and activation was not
                            // declined.
                            bw = new BackgroundWorker();
                            bw.DoWork += (obj, e) =>
                            {
                                Context.Post(_ => LightBoxUtils.ShowWindowRelative(wlActivating, null, 2.5, 1.8), null);
                                // ClientsLocked stays true for the whole activation and is reset
                                // in finally, so a throwing activation call does not leave clients
                                // locked.
                                App.Current.ClientsLocked = true;
                                try
                                {
                                    // The parameter set is activated before the setting preset,
                                    // and currentVersionSetid is stored only when both calls
                                    // returned without throwing.
                                    Utils.ActivateParameterSet(versionSetId);
                                    Utils.ActivateSettingPreset(versionSetId);
                                    Application.Current.Properties["currentVersionSetid"] = versionSetId;
                                }
                                finally
                                {
                                    App.Current.ClientsLocked = false;
                                }
                            };
                            // Refreshes the settings list if it is the page shown in the main
                            // content frame, then closes the loading window and reports any
                            // exception thrown during activation.
                            bw.RunWorkerCompleted += (obj, e) =>
                            {
                                #region Refresh Settings Page
                                Page curPage = (Page)((Main)Application.Current.MainWindow.Content).ContentFrame.NavigationService.Content;
                                if (curPage.GetType() == typeof(PageSettingsList))
                                {
                                    ((ViewModelSettingsList)curPage.DataContext).PopulateData(curPage);
                                }
                                #endregion Refresh Settings Page

                                wlActivating.Close();

                                if (e.Error != null)
                                {
                                    PromptHelper.PromptException(e.Error);
                                }

                            };
                            bw.RunWorkerAsync();
                        }

                    };
                bw.RunWorkerAsync();
            }
        }

        public bool UpdateSettingPreset()
        {
            bool wgcValue = false;
            // Three buttons are offered, but only Yes counts: No, Cancel or closing the window all
            // make the method return false.
            WindowGeneralConfirmation wgc = new WindowGeneralConfirmation(
                                                                LocalizationManager.GetTranslatedText("ActivatePresetQuestion"),
                                                                LocalizationManager.GetTranslatedText("ActivatePreset"),
                                                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)
            {
                WindowStyle = WindowStyle.None,
                Height = 300,
                Width = 400,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // ShowDialog blocks until the window closes, so this handler has already set wgcValue
            // when the method returns.
            wgc.Closed += (sender, e) =>
            {
                if (((WindowGeneralConfirmation)sender).DialogResult == System.Windows.Forms.DialogResult.Yes)
                    wgcValue = true;
            };

            wgc.Owner = Application.Current.MainWindow;
            wgc.ShowDialog();
            return wgcValue;
        }

        private ICommand _settingPresetCommand;
        #endregion Commands

        #region PropertyUpdating - Export
        /// <summary>
        /// Read from the application-wide properties under the key ViewModelExport on every access;
        /// the cast throws if an object of another type is stored there.
        /// </summary>
        public ViewModelExport ExportStatus
        {
            get
            {
                return ((ViewModelExport)App.Current.Properties["ViewModelExport"]);
            }
        }
        #endregion PropertyUpdating - Export
        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    // Shuts down the whole application, not only this window.
                    closeCommand = new RelayCommand<object>(o => System.Windows.Application.Current.Shutdown());
                }
                return closeCommand;
            }
        }

        public ICommand EditHeatNumberCommand
        {
            get
            {
                if (_editHeatNumberCommand == null)
                    _editHeatNumberCommand = new RelayCommand<object>(OnHandleEditHeatNumberCommand);

                return _editHeatNumberCommand;
            }
        }

        #endregion Commands

        #region GridSplitterPosition

        /// <summary>
        /// A new value is pushed into both measurement view models; assigning an equal value raises
        /// nothing.
        /// </summary>
        public double GridSplitterPosition
        {
            get { return _gridSplitterPosition; }
            set
            {
                if (_gridSplitterPosition != value)
                {
                    _gridSplitterPosition = value;
                    ViewModelMeasurementPlace1.GridSplitterPosition = value;
                    ViewModelMeasurementPlace2.GridSplitterPosition = value;
                    OnPropertyChanged(() => GridSplitterPosition);
                }

            }
        }

        #endregion GridSplitterPosition
        #endregion Properties

        #region InitializeViewModel
        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();
            ModelPlace = new ModelPlace();
            // Falls back to a dispatcher synchronization context when the current thread has none,
            // so _context is not null after initialization.
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();
            Watchdog.Watchdog.OnProductValidCheck += OnProductValidCheck;
        }
        #endregion

        /// <summary>
        /// Called by the watchdog; the check is posted to _context so it runs in the context
        /// captured at initialization. When the product is expired or the dongle is missing, the
        /// handler unsubscribes itself before publishing, so later watchdog checks no longer reach
        /// it.
        /// </summary>
        private void OnProductValidCheck(string m)
        {
            _context.Post(x =>
                {
                    if (Watchdog.Watchdog.IsExpired | !Watchdog.Watchdog.IsDonglePresent)
                    {
                        Watchdog.Watchdog.OnProductValidCheck -= OnProductValidCheck;
                        WatchdogFacility.PublishWatchdogValidCheck();
                    }
                }, null
            );
        }

        #region Private Methods
        private void Search(object o)
        {
            // The parameter must be the Page the command was invoked from; its NavigationService
            // is handed to the search window.
            WindowSearch window = new WindowSearch(ModelPlace.ModelSearch, ((Page)o).NavigationService);
            LightBoxUtils.ShowFixedSizeWindow(window, (Page)o);
        }

        private void Export(object param)
        {
            WindowExport window = new WindowExport(null, null, false);
            LightBoxUtils.ShowFixedSizeWindow(window, (Page)param);
        }

        private void OnHandleEditHeatNumberCommand(object param)
        {
            // The parameter must be a ModelMeasurement, and the dialog edits it directly through
            // its DataContext.
            ModelMeasurement model = (ModelMeasurement)param;
            HeatNumberDetail heatNumberDetailWindow = new HeatNumberDetail();
            heatNumberDetailWindow.DataContext = model;

            // The heat number is remembered before the dialog opens so a cancelled edit can be
            // undone.
            var heatNumber = model.HeatNumber;

            heatNumberDetailWindow.Closed += (sender, e) =>
                {
                    heatNumberDetailWindow = (HeatNumberDetail)sender;
                    // A null DialogResult counts as false, so closing the window any way other
                    // than confirming restores the old heat number. For example, editing the
                    // number and then cancelling leaves the model with the value read above.
                    bool result = heatNumberDetailWindow.DialogResult.HasValue ? heatNumberDetailWindow.DialogResult.Value : false;

                    if (result == false)
                        model.HeatNumber = heatNumber;
                };

            heatNumberDetailWindow.Owner = Application.Current.MainWindow;
            heatNumberDetailWindow.ShowDialog();
        }

        /// <summary>
        /// Saves only when the stored splitter position differs from place 1's current one, so an
        /// unchanged position causes no write to isolated storage. Reading place 1 is enough
        /// because the handlers keep both places equal.
        /// </summary>
        private void _saveUserSettingsTimer_Tick(object sender, EventArgs e)
        {
            // Skips the tick while the application, its user settings view model or that view
            // model's model is missing.
            if (App.Current == null || App.Current.ViewModelUserSettings == null ||
                App.Current.ViewModelUserSettings.Model == null)
                return;

            if (App.Current.ViewModelUserSettings.Model.GridSplitterPositionViewMain !=
                _viewModelMeasurementPlace1.GridSplitterPosition)
            {
                App.Current.ViewModelUserSettings.Model.GridSplitterPositionViewMain =
                _viewModelMeasurementPlace1.GridSplitterPosition;
                IsolatedStorage.SerializeObject(
                    App.Current.ViewModelUserSettings.Model, IsolatedStorageLocations.MultilabUserSettings.ToString());
            }
        }

        private void ViewModelMeasurementPlace1OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "GridSplitterPosition")
            {
                _viewModelMeasurementPlace2.GridSplitterPosition = _viewModelMeasurementPlace1.GridSplitterPosition;
            }
        }

        private void ViewModelMeasurementPlace2OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "GridSplitterPosition")
            {
                _viewModelMeasurementPlace1.GridSplitterPosition = _viewModelMeasurementPlace2.GridSplitterPosition;
            }
        }
        #endregion Private Methods
        /// <summary>
        /// Unhooks the measurement handlers and the timer tick and stops the timer, so the timer no
        /// longer calls into this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _viewModelMeasurementPlace1.PropertyChanged -= ViewModelMeasurementPlace1OnPropertyChanged;
            _viewModelMeasurementPlace2.PropertyChanged -= ViewModelMeasurementPlace2OnPropertyChanged;
            _saveUserSettingsTimer.Tick -= _saveUserSettingsTimer_Tick;
            _saveUserSettingsTimer.Stop();
        }
    }
}
