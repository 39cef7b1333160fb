/*
 * Drives a chart view. It holds a ModelChart, exposes commands that pan or zoom the chart's left
 * and right Y axes, and decides whether live channel values and the lance position may be shown.
 * Both constructors create the model and then subscribe to user-settings changes, security session
 * changes and model property changes. Each of those events posts an assignment to
 * BindingUpdateTrigger, whose setter re-raises PropertyChanged for every visibility property so
 * bindings read them again. Dispose removes the settings and session subscriptions. While
 * HistoricalMeasurement is true, all live values are hidden whatever the login or settings.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Winforms.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.Pages;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System.ComponentModel;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelChart : ViewModelBase
    {
        #region constructor

        /// <summary>
        /// ModelChart must be assigned before MonitorModel runs; otherwise MonitorModel's null
        /// check skips the model subscription.
        /// </summary>
        public ViewModelChart()
        {
            ModelChart = new ModelChart();
            MonitorUserSettings();
            MonitorSecurityManager();
            MonitorModel();
        }

        /// <summary>
        /// Same order as the parameterless constructor, but the model wraps the supplied Chart.
        /// </summary>
        public ViewModelChart(Chart chart)
        {
            ModelChart = new ModelChart(chart);
            MonitorUserSettings();
            MonitorSecurityManager();
            MonitorModel();
        }

        #endregion constructor

        #region member

        private ModelChart _modelChart;
        private ICommand _ax1MoveDownCommand;
        private ICommand _ax1MoveUpCommand;
        private ICommand _ax1ZoomOutCommand;
        private ICommand _ax1ZoomInCommand;
        private ICommand _ax2MoveDownCommand;
        private ICommand _ax2MoveUpCommand;
        private ICommand _ax2ZoomOutCommand;
        private ICommand _ax2ZoomInCommand;
        private ICommand _setDefaultCommand;
        /// <summary>
        /// Starts false, so live values can show until a caller marks the measurement as
        /// historical.
        /// </summary>
        private bool _historicalMeasurement = false;
        /// <summary>
        /// The stored value carries no meaning. Only the act of assigning it matters, because the
        /// setter raises the refresh notifications.
        /// </summary>
        private object _bindingUpdateTrigger = null;

        #endregion

        #region property

        /// <summary>
        /// The setter has no equality check, so assigning null while the field is already null
        /// still raises all five notifications. The event handlers rely on this.
        /// </summary>
        public object BindingUpdateTrigger
        {
            get { return _bindingUpdateTrigger; }
            set 
            {
                _bindingUpdateTrigger = value;
                OnPropertyChanged(() => BindingUpdateTrigger);
                OnPropertyChanged(() => ShowLiveValues);
                OnPropertyChanged(() => MeasurementValueChannel1Visible);
                OnPropertyChanged(() => MeasurementValueChannel2Visible);
                OnPropertyChanged(() => LancePositionValueVisible);
            }
        }

        /// <summary>
        /// Unlike BindingUpdateTrigger, this setter notifies only on a real change, so setting the
        /// same value twice refreshes nothing.
        /// </summary>
        public bool HistoricalMeasurement
        {
            get { return _historicalMeasurement; }
            set
            {
                if (_historicalMeasurement != value)
                { 
                    _historicalMeasurement = value;
                    OnPropertyChanged(() => HistoricalMeasurement);
                    OnPropertyChanged(() => ShowLiveValues);
                    OnPropertyChanged(() => MeasurementValueChannel1Visible);
                    OnPropertyChanged(() => MeasurementValueChannel2Visible);
                    OnPropertyChanged(() => LancePositionValueVisible);
                }
            }
        }

        /// <summary>
        /// Each axis command is created on first read and the same instance is returned afterwards.
        /// The command parameter is passed through but the axis methods ignore it.
        /// </summary>
        public ICommand Ax1MoveDownCommand
        {
            get
            {
                if (_ax1MoveDownCommand == null) _ax1MoveDownCommand = new RelayCommand<object>(o => { Ax1MoveDown(o); });
                return _ax1MoveDownCommand;
            }
        }

        public ICommand Ax1MoveUpCommand
        {
            get
            {
                if (_ax1MoveUpCommand == null) _ax1MoveUpCommand = new RelayCommand<object>(o => { Ax1MoveUp(o); });
                return _ax1MoveUpCommand;
            }
        }

        public ICommand Ax1ZoomOutCommand
        {
            get
            {
                if (_ax1ZoomOutCommand == null) _ax1ZoomOutCommand = new RelayCommand<object>(o => { Ax1ZoomOut(o); });
                return _ax1ZoomOutCommand;
            }
        }

        public ICommand Ax1ZoomInCommand
        {
            get
            {
                if (_ax1ZoomInCommand == null) _ax1ZoomInCommand = new RelayCommand<object>(o => { Ax1ZoomIn(o); });
                return _ax1ZoomInCommand;
            }
        }

        public ICommand Ax2MoveDownCommand
        {
            get
            {
                if (_ax2MoveDownCommand == null) _ax2MoveDownCommand = new RelayCommand<object>(o => { Ax2MoveDown(o); });
                return _ax2MoveDownCommand;
            }
        }

        public ICommand Ax2MoveUpCommand
        {
            get
            {
                if (_ax2MoveUpCommand == null) _ax2MoveUpCommand = new RelayCommand<object>(o => { Ax2MoveUp(o); });
                return _ax2MoveUpCommand;
            }
        }

        public ICommand Ax2ZoomOutCommand
        {
            get
            {
                if (_ax2ZoomOutCommand == null) _ax2ZoomOutCommand = new RelayCommand<object>(o => { Ax2ZoomOut(o); });
                return _ax2ZoomOutCommand;
            }
        }

        public ICommand Ax2ZoomInCommand
        {
            get
            {
                if (_ax2ZoomInCommand == null) _ax2ZoomInCommand = new RelayCommand<object>(o => { Ax2ZoomIn(o); });
                return _ax2ZoomInCommand;
            }
        }

        public ICommand SetDefaultCommand
        {
            get
            {
                if (_setDefaultCommand == null) _setDefaultCommand = new RelayCommand<object>(SetDefault);
                return _setDefaultCommand;
            }
        }

        /// <summary>
        /// Mirrors channel 1 visibility only, so it ignores ShowMeasurementValueChannel2.
        /// </summary>
        public bool ShowLiveValues
        {
            get { return MeasurementValueChannel1Visible; }
        }

        /// <summary>
        /// A LevelCode of 0 counts as not logged in; any other value counts as logged in.
        /// </summary>
        private bool IsLoggedIn
        {
            get { return SecurityInstance.Instance.SecurityManager.Current.LevelCode != 0; }
        }

        public bool MeasurementValueChannel1Visible
        {
            get 
            {
                // Example: not historical, channel 1 enabled, LevelCode 0 and the ShowLiveValues
                // setting false gives false. A nonzero LevelCode makes it true without any change
                // to the settings.
                return !HistoricalMeasurement && ModelChart.ShowMeasurementValueChannel1 &&
                    (IsLoggedIn || 
                    ServiceCache.UserSettings.Model.ShowLiveValues);
            }
        }

        public bool MeasurementValueChannel2Visible
        {
            get 
            {
                return !HistoricalMeasurement && ModelChart.ShowMeasurementValueChannel2 && 
                    (IsLoggedIn ||
                    ServiceCache.UserSettings.Model.ShowLiveValues);
            }
        }

        public bool LancePositionValueVisible
        {
            get 
            {
                // Uses the channel 1 flag, like MeasurementValueChannel1Visible, but its fallback
                // is the separate ShowLiveLancePosition setting.
                return !HistoricalMeasurement && ModelChart.ShowMeasurementValueChannel1 &&
                    (IsLoggedIn ||
                    ServiceCache.UserSettings.Model.ShowLiveLancePosition);
            }
        }

        /// <summary>
        /// Assigning a new model here does not hook its PropertyChanged. Only the instance set in a
        /// constructor is monitored by MonitorModel.
        /// </summary>
        public ModelChart ModelChart
        {
            get { return _modelChart; }
            set
            {
                _modelChart = value;
                OnPropertyChanged(() => ModelChart);
            }
        }

        #endregion property

        #region dispose

        public override void Dispose()
        {
            // Uses the same guard as MonitorUserSettings, so it unsubscribes under the same
            // conditions that led to subscribing.
            if (App.Current != null && ServiceCache.UserSettings != null && ServiceCache.UserSettings.Model != null)
            {
                ServiceCache.UserSettings.Model.PropertyChanged -= Model_PropertyChanged;
            }
            if (SecurityManager.Instance != null)
            {
                SecurityManager.Instance.SessionChanged -= SecurityManager_SessionChanged;
            }
        }

        /// <summary>
        /// Skips the subscription when the application, the cache entry or its model is missing. In
        /// that case settings changes never refresh the visibility properties.
        /// </summary>
        private void MonitorUserSettings()
        {
            if (App.Current != null && ServiceCache.UserSettings != null && ServiceCache.UserSettings.Model != null)
            {
                ServiceCache.UserSettings.Model.PropertyChanged += Model_PropertyChanged;
            }
        }

        private void MonitorSecurityManager()
        {
            if (SecurityManager.Instance != null)
            {
                SecurityManager.Instance.SessionChanged += SecurityManager_SessionChanged;
            }
        }

        private void MonitorModel()
        {
            if (ModelChart != null)
            {
                ModelChart.PropertyChanged += ModelChart_PropertyChanged;
            }
        }

        /// <summary>
        /// Queues the refresh on App.Current.Context instead of setting it directly, so the
        /// notifications run later through that context, not on the thread that raised the event.
        /// If there is no context, the change is silently not reflected.
        /// </summary>
        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (App.Current != null && App.Current.Context != null)
            {
                App.Current.Context.Post(_ =>
                    {
                        BindingUpdateTrigger = null;
                    }, null);
            }
        }

        /// <summary>
        /// A login or logout changes IsLoggedIn, which every visibility property depends on. This
        /// handler re-raises them the same way.
        /// </summary>
        void SecurityManager_SessionChanged(object sender, EventArgs e)
        {
            if (App.Current != null && App.Current.Context != null)
            {
                App.Current.Context.Post(_ =>
                {
                    BindingUpdateTrigger = null;
                }, null);
            }
        }

        /// <summary>
        /// Any model property change, not only the channel flags, triggers a full refresh of the
        /// visibility properties.
        /// </summary>
        void ModelChart_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (App.Current != null && App.Current.Context != null)
            {
                App.Current.Context.Post(_ =>
                {
                    BindingUpdateTrigger = null;
                }, null);
            }
        }
        #endregion

        #region chart commands

        /// <summary>
        /// Ax1 commands act on LeftYAxis. A null axis makes the command a no-op, but ModelChart and
        /// its Chart must be non-null.
        /// </summary>
        private void Ax1MoveDown(object a)
        {
            Chart.Axis axis = ModelChart.Chart.LeftYAxis;

            if (axis != null)
                axis.Down();
        }

        private void Ax1MoveUp(object a)
        {
            Chart.Axis axis = ModelChart.Chart.LeftYAxis;

            if (axis != null)
                axis.Up();
        }

        /// <summary>
        /// Zoom out maps to Grow and zoom in maps to Shrink on the axis.
        /// </summary>
        private void Ax1ZoomOut(object a)
        {
            Chart.Axis axis = ModelChart.Chart.LeftYAxis;

            if (axis != null)
                axis.Grow();
        }

        private void Ax1ZoomIn(object a)
        {
            Chart.Axis axis = ModelChart.Chart.LeftYAxis;

            if (axis != null)
                axis.Shrink();
        }

        /// <summary>
        /// Ax2 commands mirror the Ax1 set but act on RightYAxis.
        /// </summary>
        private void Ax2MoveDown(object a)
        {
            Chart.Axis axis = ModelChart.Chart.RightYAxis;

            if (axis != null)
                axis.Down();
        }

        private void Ax2MoveUp(object a)
        {
            Chart.Axis axis = ModelChart.Chart.RightYAxis;

            if (axis != null)
                axis.Up();
        }

        private void Ax2ZoomOut(object a)
        {
            Chart.Axis axis = ModelChart.Chart.RightYAxis;

            if (axis != null)
                axis.Grow();
        }

        private void Ax2ZoomIn(object a)
        {
            Chart.Axis axis = ModelChart.Chart.RightYAxis;

            if (axis != null)
                axis.Shrink();
        }

        /// <summary>
        /// Requires App.Current.Properties to hold a PageHistory under "PageHistoryInstance". If it
        /// does not, the as-cast yields null and the next call throws.
        /// </summary>
        private void SetDefault(object o)
        {
            PageHistory pageHistory = App.Current.Properties["PageHistoryInstance"] as PageHistory;
            pageHistory.ClearCachedZoomLevels();
            pageHistory.DataGridSelectionChangedLogic();
        }

        #endregion

    }
}
