/*
 * Drives a chart control and a set of bound readout properties from the measurement callbacks of
 * one place. PlaceInitialization subscribes the handlers to that place's callback handler and
 * starts a shared one-second interval timer. Application info rebuilds the channels and axes and
 * blocks drawing. A start callback allows drawing, and sample batches then go through DrawOnChart,
 * which fills NaN gaps by interpolation and widens the X axis. Evaluated results add marked
 * segments, raw samples update the voltage and lance readouts, and a stop callback blocks drawing
 * again. PlaceUninitialization removes one place's subscriptions, while Dispose removes those of
 * both places and releases the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Winforms.Controls;
using WinformsColor = System.Drawing.Color;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Size = System.Drawing.Size;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// Place, read by UpdateCurrentTimeInterval and the saved-on-server handler, comes from
    /// ModelBaseMeasurement, and this class overrides its PlaceInitialization and
    /// PlaceUninitialization hooks.
    /// </summary>
    public class ModelChart : ModelBaseMeasurement
    {
        #region Events, Delegates

        #endregion

        #region Private Vars
        /// <summary>
        /// Upper level of the left axis, copied from the channel info in AddChartYAxis. It stays at
        /// double.MaxValue until a left axis has been added.
        /// </summary>
        private double _maxTmp = double.MaxValue;
        /// <summary>
        /// Upper level of the last axis added with right alignment, which covers both Right and
        /// OuterRight channels.
        /// </summary>
        private double _maxEmf = double.MaxValue;
        /// <summary>
        /// Stays NaN until a raw sample arrives, and goes back to NaN when the wireless module
        /// reports Offline.
        /// </summary>
        double _channel1Voltage = double.NaN;
        double _channel2Voltage = double.NaN;
        /// <summary>
        /// Gate for DrawOnChart. ModelChart_StartedEventHandler sets it, while the stop handler and
        /// SendApplicationInfo clear it. While it is false, sample batches are dropped and the
        /// value readouts become null.
        /// </summary>
        bool _canDraw;
        /// <summary>
        /// Sample interval copied from the last ApplicationInfo. It keeps its default of 1 until
        /// the first info arrives.
        /// </summary>
        double _sampleInterval = 1;
        bool _realTimeValuesVisible = true;
        /// <summary>
        /// Holds only the most recent interpolated gap value and is overwritten at each step of the
        /// fill loop in DrawOnChart.
        /// </summary>
        double _missingSampleValue = 0;
        string _errorMessage = string.Empty;
        /// <summary>
        /// Post-incremented for each drawn evaluation and not reset by ClearChart, so the ids keep
        /// growing across measurements.
        /// </summary>
        int evIndex = 0; // event index for channel display, as they don't have other way to distinguish

        /// <summary>
        /// Holds Color.Name of the axis colors chosen in AddChartYAxis, so bindings receive a
        /// string rather than a color object.
        /// </summary>
        string _channel1Color;
        string _channel2Color;
        /// <summary>
        /// Samples whose value was NaN, kept until the next real value of the same channel arrives.
        /// It can hold pending samples of several channels at once, and ClearChart empties it.
        /// </summary>
        readonly List<ChannelSample> _missingSamples = new List<ChannelSample>();
        /// <summary>
        /// Last real value appended per channel number, used as the start point of gap
        /// interpolation. SendApplicationInfo seeds each channel with NaN through Add, which throws
        /// on an existing key, so the ClearChart call that runs first must empty this dictionary.
        /// </summary>
        private SerializableDictionary<int, double> _lastAppendValues = new SerializableDictionary<int, double>();
        #endregion

        #region Public Properties

        /// <summary>
        /// Nullable reading of the first sample in each batch. It is null while drawing is blocked,
        /// and ClearValues sets it to 0.
        /// </summary>
        private double? _currentTmpValueString;
        private double? _currentEmfValueString;
        /// <summary>
        /// Both precisions start at 1. Nothing here changes them, so they are set only through the
        /// properties.
        /// </summary>
        int _currentTmpPrecision = 1;
        int _currentEmfPrecision = 1;
        private string _displayNameLeft;
        private string _displayNameRight;
        private string _unitLeft;
        private string _unitRight;
        private double? _bathLevelTemp;
        private string _bathLevelAbbr;
        private bool _showLeftAxisLabel;
        private bool _showRightAxisLabel;
        private bool _showMeasurementValueChannel1;
        private bool _showMeasurementValueChannel2;
        /// <summary>
        /// Interval of whichever place this model shows. It is picked from the two per-place fields
        /// below.
        /// </summary>
        private TimeSpan _currentTimeInterval;
        /// <summary>
        /// Per-place intervals that the timer advances by one second per tick and reloads through
        /// Utils every tenth tick.
        /// </summary>
        private TimeSpan _place1Interval = TimeSpan.FromSeconds(0);
        private TimeSpan _place2Interval = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Tick counter for the interval timer. It wraps to 0 at int.MaxValue, so the modulo-10
        /// check keeps working.
        /// </summary>
        private int _syncIndex;
        /// <summary>
        /// Created once, by the first PlaceInitialization, and shared by both places. Dispose stops
        /// it and sets it back to null.
        /// </summary>
        private System.Timers.Timer _measurementIntervalTimer;
        private bool _showLancePosition = false;
        private double _lancePosition;

        /// <summary>
        /// Setting this also raises ShowBathlevel, because that property is computed from this
        /// field and has no setter to raise it.
        /// </summary>
        public double? BathLevelTemp
        {
            get { return _bathLevelTemp; }
            set
            {
                _bathLevelTemp = value;
                OnPropertyChanged(() => this.BathLevelTemp);
                OnPropertyChanged(() => this.ShowBathlevel);
            }
        }

        public string BathLevelAbbr
        {
            get { return _bathLevelAbbr; }
            set
            {
                _bathLevelAbbr = value;
                OnPropertyChanged(() => this.BathLevelAbbr);
            }
        }

        /// <summary>
        /// True whenever a bath level temperature is present, including 0. It is false only when
        /// the value is null.
        /// </summary>
        public bool ShowBathlevel
        {
            get { return this._bathLevelTemp != null; }
        }

        /// <summary>
        /// The channel color and display name setters raise PropertyChanged only when the value
        /// really changes, so setting the same name again causes no rebind.
        /// </summary>
        public string Channel1Color
        {
            get { return _channel1Color; }
            set
            {
                if (_channel1Color != value)
                {
                    _channel1Color = value;
                    OnPropertyChanged(() => this.Channel1Color);
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(() => this.ErrorMessage);
            }
        }

        public string Channel2Color
        {
            get { return _channel2Color; }
            set
            {
                if (_channel2Color != value)
                {
                    _channel2Color = value;
                    OnPropertyChanged(() => this.Channel2Color);
                }
            }
        }

        public string DisplayNameLeft
        {
            get { return _displayNameLeft; }
            set
            {
                if (_displayNameLeft != value)
                {
                    _displayNameLeft = value;
                    OnPropertyChanged(() => this.DisplayNameLeft);
                }
            }
        }

        public string DisplayNameRight
        {
            get { return _displayNameRight; }
            set
            {
                if (_displayNameRight != value)
                {
                    _displayNameRight = value;
                    OnPropertyChanged(() => this.DisplayNameRight);
                }
            }
        }

        public bool ShowLeftAxisLabel
        {
            get { return _showLeftAxisLabel; }
            set
            {
                _showLeftAxisLabel = value;
                OnPropertyChanged(() => this.ShowLeftAxisLabel);
            }
        }

        public bool ShowRightAxisLabel
        {
            get { return _showRightAxisLabel; }
            set
            {
                _showRightAxisLabel = value;
                OnPropertyChanged(() => this.ShowRightAxisLabel);
            }
        }

        public bool ShowMeasurementValueChannel1
        {
            get { return _showMeasurementValueChannel1; }
            set
            {
                _showMeasurementValueChannel1 = value;
                OnPropertyChanged(() => this.ShowMeasurementValueChannel1);
            }
        }

        public bool ShowMeasurementValueChannel2
        {
            get { return _showMeasurementValueChannel2; }
            set
            {
                _showMeasurementValueChannel2 = value;
                OnPropertyChanged(() => this.ShowMeasurementValueChannel2);
            }
        }

        public string UnitLeft
        {
            get { return _unitLeft; }
            set
            {
                if (_unitLeft != value)
                {
                    _unitLeft = value;
                    OnPropertyChanged(() => this.UnitLeft);
                }
            }
        }

        /// <summary>
        /// Unlike the display-name setters, the precision and visibility setters raise
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public int CurrentTmpPrecision
        {
            get { return _currentTmpPrecision; }
            set
            {
                _currentTmpPrecision = value;
                OnPropertyChanged(() => this.CurrentTmpPrecision);
            }
        }

        public int CurrentEmfPrecision
        {
            get { return _currentEmfPrecision; }
            set
            {
                _currentEmfPrecision = value;
                OnPropertyChanged(() => this.CurrentEmfPrecision);
            }
        }

        public string UnitRight
        {
            get { return _unitRight; }
            set
            {
                if (_unitRight != value)
                {
                    _unitRight = value;
                    OnPropertyChanged(() => this.UnitRight);
                }
            }
        }

        /// <summary>
        /// AddChartYAxis, UpdateCurrentTimeInterval and the saved-on-server handler all write here.
        /// Because of the equality check, the once-per-second timer updates raise a change only
        /// when the picked interval differs.
        /// </summary>
        public TimeSpan CurrentTimeInterval
        {
            get { return _currentTimeInterval; }
            set
            {
                if (_currentTimeInterval != value)
                {
                    _currentTimeInterval = value;
                    OnPropertyChanged(() => this.CurrentTimeInterval);
                }
            }
        }
        
        /// <summary>
        /// The wrapped WinForms chart control. It is assigned once in the constructor, and every
        /// drawing method works on it.
        /// </summary>
        public Chart Chart { get; private set; }

        /// <summary>
        /// Set by ChartModel_SendSamplesEventHandler from the first element of each batch, not by
        /// channel number.
        /// </summary>
        public double? CurrentTmpValue
        {
            get
            {
                return _currentTmpValueString;
            }
            set
            {
                if (_currentTmpValueString != value)
                {
                    _currentTmpValueString = value;
                    OnPropertyChanged(() => this.CurrentTmpValue);
                }
            }
        }

        /// <summary>
        /// Set from the second element of each batch, and null while drawing is blocked.
        /// </summary>
        public double? CurrentEmfValue
        {
            get
            {
                return _currentEmfValueString;
            }
            set
            {
                if (_currentEmfValueString != value)
                {
                    _currentEmfValueString = value;
                    OnPropertyChanged(() => this.CurrentEmfValue);
                }
            }
        }

        /// <summary>
        /// Voltage signal from channel1
        /// </summary>
        public double Channel1Voltage
        {
            get
            {
                return _channel1Voltage;
            }
            set
            {
                if (_channel1Voltage != value)
                {
                    _channel1Voltage = value;
                    OnPropertyChanged(() => this.Channel1Voltage);
                }
            }
        }

        /// <summary>
        /// Voltage signal from channel2
        /// </summary>
        public double Channel2Voltage
        {
            get
            {
                return _channel2Voltage;
            }
            set
            {
                if (_channel2Voltage != value)
                {
                    _channel2Voltage = value;
                    OnPropertyChanged(() => this.Channel2Voltage);
                }
            }
        }

        public bool RealTimeValuesVisible
        {
            get { return _realTimeValuesVisible; }
            set
            {
                if (_realTimeValuesVisible != value)
                {
                    _realTimeValuesVisible = value;
                    OnPropertyChanged(() => this.RealTimeValuesVisible);
                }
            }
        }

        /// <summary>
        /// Read once from Utils in the constructor and not refreshed afterwards here.
        /// </summary>
        public TemperatureMode CurrentTemperatureMode { get; set; }

        /// <summary>
        /// show lance position on graphic
        /// </summary>
        public bool ShowLancePosition { 
            // Raises PropertyChanged on every set, even when the flag is unchanged.
            get => _showLancePosition; 
            set
            {
                _showLancePosition = value;
                OnPropertyChanged(() => this.ShowLancePosition);
            }
        }

        /// <summary>
        /// lance position
        /// </summary>
        public double LancePosition { 
            // Overwritten by every raw sample batch, whatever the sample count.
            get => _lancePosition; 
            set
            {
                _lancePosition = value;
                OnPropertyChanged(() => this.LancePosition);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates its own Chart, because passing null makes the main constructor build one.
        /// </summary>
        public ModelChart() : this(null)
        { }

        public ModelChart(Chart chart)
        {
            // Any exception thrown during setup is logged and swallowed, so the instance can exist
            // with a partly configured chart and a default CurrentTemperatureMode.
            try
            {
                this.Chart = chart ?? new Chart();
                // Axes 0 and 1 are removed before InitializeChart, which clears all axes again and
                // applies the default styling.
                Chart.RemoveAxis(0);
                Chart.RemoveAxis(1);

                this.InitializeChart();
                CurrentTemperatureMode = Utils.GetCurrentTemperatureMode();
            }
            catch (global::System.Exception Ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(Ex, " ModelChart() ", TraceEventType.Error);
            }
        }

        /// <summary>
        /// Initialize the chart controls and settings
        /// </summary>
        void InitializeChart()
        {
            // Runs the full reset of ClearChart, which includes colors, fonts, the X range and the
            // interpolation state.
            this.ClearChart(true);
        }

        /// <summary>
        /// resets the captions wich shows current values
        /// </summary>
        void ClearValues()
        {
            // Readouts are reset to 0 rather than null, and the axis labels and value captions
            // stay hidden until SendApplicationInfo turns them on again for left and right
            // channels.
            CurrentEmfValue = 0;
            CurrentTmpValue = 0;
            this.ShowLeftAxisLabel = false;
            this.ShowRightAxisLabel = false;
            this.ShowMeasurementValueChannel1 = false;
            this.ShowMeasurementValueChannel2 = false;
        }


        IFormatProvider GetFormatProvider()
        {
            // Defaults to en-US, which uses a dot as decimal separator. It switches to nl-BE,
            // which uses a comma, only when a display setting exists and the user's Separator is a
            // defined DecimalSeparator equal to Comma. For example, 12.5 is then shown as "12,5".
            CultureInfo provider = new CultureInfo("en-US", false);
            if (ServiceCache.CurrentDisplaySetting != null && Enum.IsDefined(typeof(DecimalSeparator), ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator)))
                if ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator == DecimalSeparator.Comma)
                    provider = new CultureInfo("nl-BE", false);
            return provider;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Create / Add / Initialize the channel YAxis
        /// </summary>
        void AddChartYAxis(ChannelInfo channelInfo, Chart.Alignment axisType, WinformsColor channelColor, string format = "0")
        {
            // The axis is keyed by the channel number. The alignment then decides which side's
            // maximum and color name are recorded. OuterRight channels are also passed in as
            // Right, so they overwrite _maxEmf and Channel2Color set by a Right channel added
            // before them.
            Chart.AddAxis(channelInfo.ChannelNumber, axisType, channelInfo.DisplayName, channelInfo.UnitName, format, channelInfo.MinLevel, channelInfo.MaxLevel, channelColor);
            if (axisType == Chart.Alignment.Left) // first axis - temperature
            {
                _maxTmp = channelInfo.MaxLevel;
                this.Channel1Color = channelColor.Name;
            }
            else if (axisType == Chart.Alignment.Right)
            {
                _maxEmf = channelInfo.MaxLevel;
                this.Channel2Color = channelColor.Name;
            }
        }
        #endregion

        #region Overriden Functions
        /// <summary>
        /// Removes all nine subscriptions made by PlaceInitialization from this place's callback
        /// handler. It must use the same handler methods, or the subscriptions stay and keep
        /// calling into this instance.
        /// </summary>
        protected override void PlaceUninitialization(Places place)
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .ApplicationInfoEventHandler -= ChartModel_ApplicationInfoEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .SendSamplesEventHandler -= ChartModel_SendSamplesEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .EvaluatedResultEventHandler -= ChartModel_EvaluatedResultEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .StartedEventHandler -= ModelChart_StartedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .StoppedEventHandler -= ModelChart_StoppedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .ApplicationErrorEventHandler -= ModelChart_ApplicationErrorEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .MeasurementSavedOnServerEventHandler -= ModelChart_MeasurementSavedOnServerEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .SendRawSampleEventHandler -= ModelChart_SendRawSampleEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .WirelessModuleStateEventHandler -= ModelMeasurement_WirelessModuleStateEventHandler;

            // on place uninitialize, we should reset the Chart colors so that when main/place location is changed, chart is drawn with new colors
            if (Chart.Channels.Count() == 0)
                InitializeChart();
        }

        /// <summary>
        /// Each call adds the nine handlers to the place's callback handler, so the calls must be
        /// paired with PlaceUninitialization for the same place to avoid handlers running twice per
        /// callback.
        /// </summary>
        protected override void PlaceInitialization(Places place)
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                       .SendSamplesEventHandler += ChartModel_SendSamplesEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .SendRawSampleEventHandler += ModelChart_SendRawSampleEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .ApplicationInfoEventHandler += ChartModel_ApplicationInfoEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .EvaluatedResultEventHandler += ChartModel_EvaluatedResultEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .StartedEventHandler += ModelChart_StartedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .StoppedEventHandler += ModelChart_StoppedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .ApplicationErrorEventHandler += ModelChart_ApplicationErrorEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                      .MeasurementSavedOnServerEventHandler += ModelChart_MeasurementSavedOnServerEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                          .WirelessModuleStateEventHandler += ModelMeasurement_WirelessModuleStateEventHandler;

            // lets start get measurement interval for both place every one second.
            if (_measurementIntervalTimer == null)
            {
                // The timer exists once for both places. Both intervals are read here only on
                // first creation, and later calls rely on the timer to keep them current.
                _measurementIntervalTimer = new System.Timers.Timer(1000);
                _measurementIntervalTimer.Elapsed += _measurementIntervalTimer_Elapsed;
                _measurementIntervalTimer.Start();

                _place1Interval = Utils.GetCurrentMeasurementInterval(Places.Place1);
                _place2Interval = Utils.GetCurrentMeasurementInterval(Places.Place2);
            }

            // Picks the interval for the place now shown, so a place switch updates the readout at
            // once rather than on the next tick.
            this.UpdateCurrentTimeInterval();

        }

        public void UpdateCurrentTimeInterval()
        {
            // Any place other than Place1 gets the Place2 interval.
            CurrentTimeInterval = this.Place == Places.Place1 ? _place1Interval : _place2Interval;
        }
        #endregion

        #region Public Functions
        public void ClearChart(bool setText = false)
        {
            // All resets run inside one BatchUpdater scope on the chart.
            using (new Chart.BatchUpdater(Chart))
            {
                Chart chart = Chart;
                // Colors are refreshed first because ScaleColor and XAxisColor below copy
                // BackColor and AxisForeColor, which this call sets from the app resources.
                RefreshChartColors();
                chart.EnableClipping = true;
                chart.ClearAxes();
                chart.ClearChannels();
                chart.DrawChannelsMark = false;
                chart.DrawShade = false;
                chart.DrawChartBox = false;
                chart.DrawSubGrid = false;
                chart.DrawCursor = false;
                chart.DrawScaleIndicators = false;
                chart.DrawSubscaleIndicators = false;
                chart.DrawChannelsMark = false;
                chart.DrawUnits = false;
                chart.Orientation = Cynerix.MultilabGlobal.Winforms.Controls.Chart.GridOrientation.Left;
                chart.SmartRenderingEnabled = true;
                // The Verdana and DroidSans fonts are only fallbacks. When the Oswald resource
                // lists at least one family name, the first one replaces all three at size 9, and
                // AxesFont is set only in that branch.
                chart.Font = new System.Drawing.Font("Verdana", 20, FontStyle.Bold, GraphicsUnit.Point, 0);
                chart.MessageFont = new System.Drawing.Font("DroidSans", 9, FontStyle.Bold, GraphicsUnit.Point, 0);
                chart.TextFont = new System.Drawing.Font("DroidSans", 9, FontStyle.Bold, GraphicsUnit.Point, 0);
                var fontFamily = (System.Windows.Media.FontFamily)App.Current.Resources["Oswald"];
                if (fontFamily.FamilyNames.Count > 0)
                {
                    chart.Font = new System.Drawing.Font(fontFamily.FamilyNames.Values.First(), 9, FontStyle.Regular, GraphicsUnit.Point, 0);
                    chart.MessageFont = chart.Font;
                    chart.TextFont = chart.Font;
                    chart.AxesFont = chart.Font;
                }
                // The X axis is reset to a fixed 0–10 s range with whole-number labels, and
                // DrawOnChart widens it as samples arrive.
                chart.XAxisFormat = "0";
                chart.ScaleColor = chart.BackColor;
                chart.XAxisColor = chart.AxisForeColor;
                chart.XAxis.Unit = "s";
                chart.XAxis.MinLevel = 0;
                chart.XAxis.MaxLevel = 10;
                chart.XAxis.DefaultMinLevel = 0;
                chart.XAxis.DefaultMaxLevel = 10;
                chart.Text = string.Empty;
                chart.Message = string.Empty;

                // Rebuilt on every clear so that a change to the user's decimal separator applies
                // to the next chart.
                chart.FormatProvider = GetFormatProvider();
                this.DrawErrorOnChart(ErrorCode.NO_ERROR);
                // Interpolation state is dropped together with the channels, so gaps are never
                // filled across a reset.
                _lastAppendValues.Clear();

                _missingSamples.Clear();
            }
        }

        public  void RefreshChartColors()
        {
            // Converts each WPF resource color to System.Drawing and keeps alpha. The X axis color
            // then follows the refreshed axis fore color.
            using (new Chart.BatchUpdater(Chart))
            {
                Chart chart = Chart;
                var backColor = (System.Windows.Media.Color)App.Current.Resources["ColorBackground"];
                chart.BackColor = WinformsColor.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B);
                var foreColor = (System.Windows.Media.Color)App.Current.Resources["ColorAreaLines"];
                chart.AxisForeColor = WinformsColor.FromArgb(foreColor.A, foreColor.R, foreColor.G, foreColor.B);
                var HorizontalColor = (System.Windows.Media.Color)App.Current.Resources["ColorHorizontalGridLines"];
                var VerticalColor = (System.Windows.Media.Color)App.Current.Resources["ColorVerticalGridLines"];
                chart.VerticalGridColor = WinformsColor.FromArgb(VerticalColor.A, VerticalColor.R, VerticalColor.G, VerticalColor.B);
                chart.HorizontalGridColor = WinformsColor.FromArgb(HorizontalColor.A, HorizontalColor.R, HorizontalColor.G, HorizontalColor.B);
                chart.XAxisColor = chart.AxisForeColor;
            }
        }

        public void Dispose()
        {
            // Both places are unsubscribed whichever one was initialized, so Dispose also covers a
            // model that switched places.
            foreach (var place in new[] { Places.Place1, Places.Place2 })
            {
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .ApplicationInfoEventHandler -= ChartModel_ApplicationInfoEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .SendSamplesEventHandler -= ChartModel_SendSamplesEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .EvaluatedResultEventHandler -= ChartModel_EvaluatedResultEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .StartedEventHandler -= ModelChart_StartedEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .StoppedEventHandler -= ModelChart_StoppedEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .ApplicationErrorEventHandler -= ModelChart_ApplicationErrorEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .WirelessModuleStateEventHandler -= ModelMeasurement_WirelessModuleStateEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .SendRawSampleEventHandler -= ModelChart_SendRawSampleEventHandler;
                MeasurementCallbackHandlerFactory.Instance.GetHandler(place)
                                                          .MeasurementSavedOnServerEventHandler -= ModelChart_MeasurementSavedOnServerEventHandler;
            }

            // The timer is stopped, detached and set to null, so a later PlaceInitialization would
            // create a new one.
            if (_measurementIntervalTimer != null)
            {
                _measurementIntervalTimer.Stop();
                _measurementIntervalTimer.Elapsed -= _measurementIntervalTimer_Elapsed;
                _measurementIntervalTimer.Dispose();
                _measurementIntervalTimer = null;
            }
        }
        #endregion

        #region Public Chart Functions
        public void DrawOnChart(List<ChannelSample> channelSamplelist, bool startImmediately = false)
        {
            // startImmediately lets a caller draw before the Started callback has set _canDraw.
            if (_canDraw || startImmediately)
            {
                using (new Chart.BatchUpdater(Chart))
                {
                    // add new points to channels
                    foreach (var sample in channelSamplelist)
                    {
                        // Samples for channel numbers the chart does not contain are skipped
                        // entirely and are neither queued nor remembered.
                        if (Chart.ContainsChannel(sample.ChannelNumber))
                        {
                            // Fill out missing data, if not specified value of channel sample
                            if (double.IsNaN(sample.Value.Value))
                            {
                                // A NaN value is not drawn. It waits for the channel's next real
                                // value and is then drawn as an interpolated milestone at its own
                                // sample index.
                                _missingSamples.Add(sample);// add to miss interpolate list
                            }
                            else
                            {
                                // check interpolate missing values
                                if (_missingSamples.Count > 0)
                                {
                                    // Pending samples of the current channel are filled linearly
                                    // from the last appended value to the new value. For example,
                                    // with a last value of 100, a new value of 130 and two pending
                                    // samples at indices 5 and 6, the step is (130 − 100) / 2 =
                                    // 15, which puts milestones 115 at 5 and 130 at 6. If no real
                                    // value was appended since seeding, the start is NaN and so is
                                    // every milestone.
                                    int seqNumber = 1;
                                    foreach (var item in _missingSamples.FindAll(m => m.ChannelNumber == sample.ChannelNumber))
                                    {
                                        _missingSampleValue = _lastAppendValues[sample.ChannelNumber]
                                                              + ((sample.Value.Value - _lastAppendValues[sample.ChannelNumber])
                                                              / _missingSamples.FindAll(m => m.ChannelNumber == sample.ChannelNumber).Count) * seqNumber;
                                        Chart.GetChannel(sample.ChannelNumber).AddMilestone(item.SampleIndex, _missingSampleValue);
                                        seqNumber++;
                                    }

                                    // Only this channel's pending samples are removed, so gaps of
                                    // other channels wait for their own next real value.
                                    _missingSamples.RemoveAll(m => m.ChannelNumber == sample.ChannelNumber);
                                }

                                // straight forward
                                if (!Chart.GetChannel(sample.ChannelNumber).ContainsPoint(sample.SampleIndex))
                                {
                                    // A point is added only when the channel has no point at that
                                    // sample index yet, and only then does the interpolation start
                                    // value move.
                                    Chart.GetChannel(sample.ChannelNumber).AddPoint(sample.SampleIndex, sample.Value.Value);
                                    _lastAppendValues[sample.ChannelNumber] = sample.Value.Value;
                                }
                            }
                        }
                    }

                    // expand XAxis
                    double xMax = Chart.XAxis.MaxLevel;
                    // Starts at double.MinValue, so with no points or milestones the candidate
                    // maximum comes out hugely negative and the axis is left unchanged.
                    double xVal = double.MinValue;
                    // Only channels on the left or right axis ids count. This leaves out the
                    // AxisRight2 channels and the vertical zero-marker channel, which was added
                    // without an axis call.
                    Chart.Channels.Where(c => c.AxisId != -1
                        && (c.AxisId == Chart.AxisLeft || c.AxisId == Chart.AxisRight)).ToList().ForEach(c =>
                        {
                            if (c.Points.Count() > 0)
                                xVal = Math.Max(xVal, c.Points.Max(p => p.XValue)); // try get max x from channel lines
                            if (c.Milestones.Count() > 0)
                                xVal = Math.Max(xVal, c.Milestones.Max(p => p.XValue)); // try get max x from channel lines
                        });
                    // The axis gets at least one unit of room past the furthest x value and never
                    // shrinks. For example, with a maximum of 10 and a latest x of 12.3,
                    // Floor(13.8) = 13 becomes the new maximum. With a latest x of 9, Floor(10.5)
                    // = 10 leaves it unchanged.
                    double newXMax = Math.Max(xMax, Math.Floor(xVal + 1 + 0.5)); // calc needed XMax

                    if (newXMax > xMax)
                        Chart.XAxis.MaxLevel = newXMax;
                }
            }
        }

        public void DrawEvaluatedResult(EvaluatedResult evaluatedResult)
        {
            // Callbacks use this overload, so evaluations are drawn with onTop set to true.
            DrawEvaluatedResult(evaluatedResult, true);
        }

        public void DrawEvaluatedResult(EvaluatedResult evaluatedResult, bool onTop)
        {
            // Only valid results on channels the chart contains are drawn. Both indices must also
            // differ from Int32.MinValue, and DrawOnGraph must be set.
            if (Chart.ContainsChannel(evaluatedResult.ChannelNumber) && evaluatedResult.State == ResultState.Valid)
            {
                if (evaluatedResult.BeginIndex > Int32.MinValue && evaluatedResult.EndIndex > Int32.MinValue && evaluatedResult.DrawOnGraph)
                {
                    var channel = Chart.GetChannel(evaluatedResult.ChannelNumber);
                    WinformsColor channelColor = channel.Color;
                    if (App.Current != null)
                    {
                        // When an application is running, the foreground resource color replaces
                        // the channel color. FromArgb with three components makes it fully opaque.
                        var color = (System.Windows.Media.Color)App.Current.FindResource("ColorForeground");
                        channelColor = WinformsColor.FromArgb(color.R, color.G, color.B);
                    }
                    // The indices are cut to one decimal toward zero, so 12.37 becomes 12.3 and
                    // −1.25 becomes −1.2. The line width is half the channel's, with a minimum of
                    // 1. onTop is passed inverted.
                    channel.AddEvaluation(
                        evIndex++,
                        GetEvaluatedResultDisplayString(evaluatedResult),
                        (int)(evaluatedResult.BeginIndex * 10) / 10d,
                        (int)(evaluatedResult.EndIndex * 10) / 10d,
                        channelColor,
                        Math.Max(1, channel.LineWidth / 2),
                        7, !onTop);
                };
            }
        }

        private string GetEvaluatedResultDisplayString(EvaluatedResult evaluatedResult)
        {
            // 031 grades results QualityOne (best) to QualityFour; results without a grade are
            // Undefined. Only a lower grade (or Error) is shown beside the name.
            if (evaluatedResult.Quality != MultilabGlobal.Service.General.Result.EvaluatedResultQuality.QualityOne
                && evaluatedResult.Quality != MultilabGlobal.Service.General.Result.EvaluatedResultQuality.Undefined)
                return string.Format("{0} ({1})", evaluatedResult.Name, ((int)evaluatedResult.Quality).ToString());
            else
                return evaluatedResult.Name;
        }

        public void SendApplicationInfo(ApplicationInfo info)
        {
            using (new Chart.BatchUpdater(Chart))
            {
                // ClearChart also empties _lastAppendValues, and it must run before the Add calls
                // below to avoid duplicate-key exceptions.
                this.ClearChart(false);
                // fill up chart with channels (axes)
                this.ClearValues();
                Chart.Text = string.Empty;
                foreach (ChannelInfo channel in info.Channels)
                {
                    // Every channel in the info is seeded with NaN, including a Lance channel that
                    // gets no chart channel. A channel number repeated within one info makes Add
                    // throw.
                    _lastAppendValues.Add(channel.ChannelNumber, double.NaN);
                    if (!this.Chart.ContainsChannel(channel.ChannelNumber))
                    {
                        // Only the first entry in the channel list gets the primary color and
                        // thickness, whatever its axis type. All later entries get the secondary
                        // ones.
                        WinformsColor color = info.Channels.IndexOf(channel) == 0 ?
                            ServiceCache.UserSettings.Model.Configuration.PrimaryAxisColorObject :
                            ServiceCache.UserSettings.Model.Configuration.SecondaryAxisColorObject;

                        bool addAxis = true;
                        // The match is exact and case-sensitive. A Lance channel is drawn in the
                        // opaque foreground color when the info asks for the lance curve, and is
                        // otherwise skipped with no chart channel and no axis.
                        if (channel.DisplayName == "Lance")
                        {
                            if (info.VisualizeLancePositionCurve)
                            {
                                var lanceColor = (System.Windows.Media.Color)App.Current.FindResource("ColorForeground");
                                color = WinformsColor.FromArgb(lanceColor.R, lanceColor.G, lanceColor.B);
                            }
                            else
                            {
                                addAxis = false;
                            }
                        }

                        if (addAxis)
                        {
                            // The gray resource color is passed as the channel's second color
                            // argument.
                            var backColor = (System.Windows.Media.Color)App.Current.Resources["ColorGray"];
                            WinformsColor lineLowColor = WinformsColor.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B);
                            this.Chart.AddChannel(channel.ChannelNumber, channel.ChannelNumber, color, lineLowColor, info.Channels.IndexOf(channel) == 0 ? ServiceCache.UserSettings.Model.Configuration.PrimaryAxisThickness : ServiceCache.UserSettings.Model.Configuration.SecondaryAxisThickness);
                            switch (channel.AxisType)
                            {
                                case ChannelAxisType.Left:
                                    AddChartYAxis(channel, Chart.Alignment.Left, color, "0");
                                    this.UnitLeft = channel.UnitName;
                                    this.DisplayNameLeft = channel.DisplayName;
                                    this.ShowLeftAxisLabel = true;
                                    this.ShowMeasurementValueChannel1 = true;
                                    break;
                                case ChannelAxisType.Right:
                                    // Compared in lowercase, so any casing of "slag level" gets
                                    // one-decimal axis labels, while all other right channels get
                                    // whole numbers.
                                    if (channel.DisplayName.ToLower() == "slag level")
                                    {
                                        AddChartYAxis(channel, Chart.Alignment.Right, color, "0.0");
                                    }   
                                    else
                                    {
                                        AddChartYAxis(channel, Chart.Alignment.Right, color, "0");
                                    }   

                                    this.UnitRight = channel.UnitName;
                                    this.DisplayNameRight = channel.DisplayName;
                                    this.ShowRightAxisLabel = true;
                                    this.ShowMeasurementValueChannel2 = true;
                                    break;
                                case ChannelAxisType.OuterRight:
                                    // Uses right alignment, so this axis also updates the
                                    // right-side max and color name. It does not set the right
                                    // label, unit or value caption.
                                    AddChartYAxis(channel, Chart.Alignment.Right, color, "0");
                                    break;
                            }
                        }
                    }
                }

                // These fixed ids are the ones DrawOnChart compares against when it decides which
                // channels widen the X axis.
                Chart.AxisLeft = 0;
                Chart.AxisRight = 1;
                Chart.AxisRight2 = 2;
                this.Chart.XAxis.Format = info.XAxisFormat;
                this.Chart.XAxis.MinLevel = info.XAxisMinLevel;
                this.Chart.XAxis.MaxLevel = info.XAxisMaxLevel;
                // The zero marker is added only when the range strictly spans zero. For example,
                // −5 to 60 gets a vertical line at x = 0, while 0 to 60 does not.
                if (info.XAxisMinLevel < 0 && info.XAxisMaxLevel > 0)
                {
                    // magic X === 2147483647
                    Chart.Channel channel = this.Chart.AddChannel(int.MaxValue, int.MaxValue, WinformsColor.FromArgb(238, 113, 0));
                    channel.AddLine(0, string.Empty, 0, Chart.Dimension.Vertical, 1, false);
                }
            }
            
            _sampleInterval = info.SampleInterval;
            // Samples that arrive after new application info are dropped until a Started callback
            // allows drawing again.
            _canDraw = false;
            
            // Setting BathLevelTemp also updates ShowBathlevel, so a null value hides the bath
            // level display.
            this.BathLevelTemp = info.BathLevelTemp;
            this.BathLevelAbbr = info.BathLevelAbbr;
        }

        public void DrawErrorOnChart(ErrorCode code)
        {
            // NO_ERROR clears the message. Any other code is looked up in
            // ServiceCache.ErrorDescriptions for its text.
            if (code == ErrorCode.NO_ERROR)
                ErrorMessage = String.Empty;
            else
                ErrorMessage = ServiceCache.ErrorDescriptions[code].Description;
        }

        #endregion

        #region Private Event Handler
        void ModelChart_StoppedEventHandler(DateTime measurementEndTime)
        {
            // Redraws once more before blocking further drawing, so the last batch stays visible.
            Chart.Redraw(); // just to make sure
            _canDraw = false;
        }

        /// <summary>
        /// intercal timer eleapsed event handler
        /// </summary>
        void _measurementIntervalTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // Runs on the timer's callback thread, and only the counter is changed here, before
            // any marshaling.
            _syncIndex++;
            if (_syncIndex == int.MaxValue) _syncIndex = 0;

            if (App.Current != null)
            {
                // The interval work is posted through App.Current.Context, so the fields and the
                // bound CurrentTimeInterval change there rather than on the timer thread. If no
                // application is running, the tick does nothing beyond the counter.
                App.Current.Context.Post(new System.Threading.SendOrPostCallback(_ =>
                {
                    // Every tenth tick reloads both intervals through Utils, and the other nine
                    // add one second each. The displayed interval therefore counts up locally and
                    // is corrected against the stored value every 10 s.
                    if (_syncIndex % 10 == 0) // lets get measurement interval for both places every 10 seconds
                    {
                        Utils.TryAction(() => _place1Interval = Utils.GetCurrentMeasurementInterval(Places.Place1));
                        Utils.TryAction(() => _place2Interval = Utils.GetCurrentMeasurementInterval(Places.Place2));
                    }
                    else // try to updating interval
                    {
                        _place1Interval = _place1Interval.Add(TimeSpan.FromSeconds(1));
                        _place2Interval = _place2Interval.Add(TimeSpan.FromSeconds(1));
                    }

                    this.UpdateCurrentTimeInterval();
                }), null);
            }
        }

        void ModelChart_MeasurementSavedOnServerEventHandler(MeasurementInfoView data)
        {
            // Only the place named in the saved data is reloaded, and the other place's interval
            // keeps its local count.
            if (data.Place == Places.Place1)
                _place1Interval = Utils.GetCurrentMeasurementInterval(data.Place);
            else if (data.Place == Places.Place2)
                _place2Interval = Utils.GetCurrentMeasurementInterval(data.Place);
            
            // Uses the same selection as UpdateCurrentTimeInterval, so any place other than Place1
            // shows the Place2 interval.
            CurrentTimeInterval = this.Place == Places.Place1 ? _place1Interval : _place2Interval;
        }

        void ModelChart_StartedEventHandler()
        {
            // From here on, DrawOnChart adds samples and the value readouts show numbers instead
            // of null.
            _canDraw = true;
        }

        void ChartModel_SendSamplesEventHandler(List<ChannelSample> channelSamplelist)
        {
            // Drawing happens first, and DrawOnChart itself applies the _canDraw gate.
            this.DrawOnChart(channelSamplelist);

            // The readouts use the batch position rather than the channel number: element 0 goes
            // to the temperature value and element 1 to the EMF value. An empty batch leaves both
            // unchanged.
            if (channelSamplelist.Count >= 1)
                CurrentTmpValue = !_canDraw ? default(double?) : channelSamplelist[0].Value.Value;
            if (channelSamplelist.Count >= 2)
                CurrentEmfValue = !_canDraw ? default(double?) : channelSamplelist[1].Value.Value;
        }

        void ModelChart_SendRawSampleEventHandler(List<InstrumentSampleValue> rawSampleList, double lancePosition)
        {
            // The voltages also follow list position, so a one-element list updates only channel
            // 1.
            if (rawSampleList.Count >= 1)
            {
                Channel1Voltage = rawSampleList[0].Voltage;
            }
            if (rawSampleList.Count >= 2)
            {
                Channel2Voltage = rawSampleList[1].Voltage;
            }

            LancePosition = lancePosition;
        }

        void ChartModel_ApplicationInfoEventHandler(ApplicationInfo info)
        {
            this.SendApplicationInfo(info);
        }

        void ChartModel_EvaluatedResultEventHandler(EvaluatedResult evaluatedResult)
        {
            this.DrawEvaluatedResult(evaluatedResult);
        }
       
        void ModelChart_ApplicationErrorEventHandler(ErrorCode errCode)
        {
            this.DrawErrorOnChart(errCode);
        }

        void ModelMeasurement_WirelessModuleStateEventHandler(WirelessPlaceState wirelessPlaceState)
        {
            // Only the Offline state blanks the voltages, and any other state leaves the last
            // readings in place.
            if (wirelessPlaceState == WirelessPlaceState.Offline)
            {
                Channel1Voltage = double.NaN;
                Channel2Voltage = double.NaN;
            }   
        }
        #endregion

    }
}
