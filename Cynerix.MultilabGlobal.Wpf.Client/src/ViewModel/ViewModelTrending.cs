/*
 * Draws a trend chart of values fetched by Utils.GetTrendingValues for one place, plotting each
 * series against its sample index. Setting TrendingMode picks the place, the trended entity
 * (measurement or insulation) and the update mode on ModelTrending, then calls RefreshChart.
 * RefreshChart clears the wrapped WinForms chart inside a batch update and optionally refetches
 * the values. For each series it then adds an axis, a line channel for valid results and a second
 * channel for failure markers. Insulation values are divided by 1000 and drawn on a fixed range
 * with 0 % and 100 % threshold lines. The zoom and pan commands forward to ViewModelChart's axis
 * commands, and the first-axis commands also drive the second axis unless IndependentAxisNavBars
 * is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Winforms.Controls;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.iM2.Localization;
using System.Windows.Media;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTrending : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Multiplies the 100 % insulation threshold, after its integer division by 1000, to give
        /// the top of every insulation axis.
        /// </summary>
        private const int INSULATION_THRESHOLD_FACTOR = 10;
        /// <summary>
        /// Milestone label placed on each point whose result state is not Valid.
        /// </summary>
        private const string ERROR_TEXT = "x";

        /// <summary>
        /// Backing list for AvailableEvaluationTypes; RefreshChart looks up the axis unit
        /// description in it.
        /// </summary>
        private List<EvaluationTypeEntity> _availableEvalTypes;
        private bool _IndependentAxisNavBars = false;
        private Visibility _SecondAxisNavBarVisibility;
        /// <summary>
        /// Written directly here, so no place lookup or redraw happens until the TrendingMode
        /// setter is used.
        /// </summary>
        private TrendingMode _trendingMode = TrendingMode.FullSearch;

        /// <summary>
        /// Colour index for the first series axis drawn by RefreshChart; each further series uses
        /// the next index.
        /// </summary>
        private int _channelNumber;

        #endregion

        /// <summary>
        /// Creates a chart view model only when none is set, then creates the model. Grid, units,
        /// cursor and text drawing are switched on, and '#' is used as the X unit because the X
        /// axis counts samples. Any exception is logged and swallowed, so a failure can leave Model
        /// unset, and later members that use it will throw.
        /// </summary>
        public ViewModelTrending()
        {
            try
            {
                if (ChartView == null)
                {
                    ChartView = new ViewModelChart();
                }
                Model = new ModelTrending();

                ChartHandle.DrawGrid = true;
                ChartHandle.DrawUnits = true;
                ChartHandle.DrawCursor = true;
                ChartHandle.DrawText = true;

                ChartHandle.XAxis.Unit = "#";

                // Reads the mode through its getter only, so unlike the setter this neither
                // resolves the trended place nor redraws the chart.
                switch (TrendingMode)
                {
                    case TrendingMode.History:
                        break;

                    case TrendingMode.Live:
                        Model.TrendingUpdateMode = TrendingUpdateMode.Live;
                        break;

                    case TrendingMode.FullSearch:
                        break;

                    case TrendingMode.Insulation:
                        Model.TrendingEntity = TrendingEntity.Insulation;
                        break;
                }
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, " ViewModelTrending() ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Service);
            }
        }

        #region Properties

        internal ViewModelChart ChartView { get; set; }

        /// <summary>
        /// Resolved through ChartView on every access, so ChartView must be set before any drawing
        /// or command runs.
        /// </summary>
        public Cynerix.MultilabGlobal.Winforms.Controls.Chart ChartHandle
        {
            get
            {
                return (ChartView.ModelChart.Chart);
            }
        }

        public List<EvaluationTypeEntity> AvailableEvaluationTypes
        {
            get { return _availableEvalTypes; }
            // Unlike IndependentAxisNavBars, this raises a change notification even when the same
            // list is assigned again.
            set { _availableEvalTypes = value; OnPropertyChanged(() => AvailableEvaluationTypes); }
        }

        public bool IndependentAxisNavBars
        {
            get { return _IndependentAxisNavBars; }
            set
            {
                if (_IndependentAxisNavBars != value)
                {
                    _IndependentAxisNavBars = value;
                    OnPropertyChanged(() => IndependentAxisNavBars);
                    // Both layout properties below are computed from this flag, so their bindings
                    // are told to re-read them.
                    OnPropertyChanged(() => SecondAxisNavBarVisibility);
                    OnPropertyChanged(() => FirstNavBarHorizontalAlignment);
                }
            }
        }

        public Visibility SecondAxisNavBarVisibility
        {
            // The second navigation bar is shown only while the two axes are navigated
            // independently.
            get { return IndependentAxisNavBars ? Visibility.Visible : Visibility.Collapsed; }
        }

        public System.Windows.HorizontalAlignment FirstNavBarHorizontalAlignment
        {
            // With one shared bar the first bar is centred; with two bars it is aligned to the
            // left.
            get { return IndependentAxisNavBars ? HorizontalAlignment.Left : HorizontalAlignment.Center; }
        }

        public TrendingMode TrendingMode
        {
            get { return _trendingMode; }
            set
            {
                // The place is resolved before the entity switch: the measurement's own place when
                // the sender has a non-zero MeasurementID, otherwise the current place of the main
                // view model stored in the application properties.
                if (SenderDataContext != null && SenderDataContext.MeasurementID != 0)
                    Model.TrendedPlace = Utils.GetMeasurementPlace(SenderDataContext.MeasurementID);
                else
                    Model.TrendedPlace = ((ViewModelMain)App.Current.Properties["ViewModelMain"]).CurrentPlace;

                // Every mode sets the entity. Only History, Live and Insulation set the update
                // mode, so FullSearch keeps whatever update mode the model already had.
                switch (value)
                {
                    case TrendingMode.History:
                        Model.TrendingEntity = TrendingEntity.Measurement;
                        Model.TrendingUpdateMode = TrendingUpdateMode.OnDemand;
                        break;

                    case TrendingMode.Live:
                        Model.TrendingEntity = TrendingEntity.Measurement;
                        // Live mode is forced only on a real change of mode, so setting Live again
                        // keeps any update mode chosen since.
                        if (_trendingMode != value)
                            Model.TrendingUpdateMode = TrendingUpdateMode.Live;
                        break;

                    case TrendingMode.FullSearch:
                        Model.TrendingEntity = TrendingEntity.Measurement;
                        break;

                    case TrendingMode.Insulation:
                        Model.TrendingEntity = TrendingEntity.Insulation;
                        Model.TrendingUpdateMode = TrendingUpdateMode.Live;
                        break;
                }

                // Stored only after the switch, because the Live branch compares against the
                // previous mode.
                _trendingMode = value;

                // Redraws and refetches from the server on every assignment, even when the mode is
                // unchanged.
                RefreshChart();
            }
        }

        /// <summary>
        /// Passes straight through to the model, so Model must be set before this is used.
        /// </summary>
        public MeasurementResult SenderDataContext
        {
            get { return Model.SenderDataContext; }
            set { Model.SenderDataContext = value; }
        }

        public int CurrentInsulationMeasurementId
        {
            get
            {
                return Model.CurrentInsulationMeasurementId;
            }
            set
            {
                Model.CurrentInsulationMeasurementId = value;
            }
        }

        public ModelTrending Model { get; set; }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the whole chart from Model.TrendingValues. Each non-empty series gets its own
        /// axis and two channels, and the X axis is set to the requested sample count. When
        /// refreshListFromServer is false the cached lists are drawn again without fetching and
        /// without scaling insulation values a second time.
        /// </summary>
        public void RefreshChart(bool refreshListFromServer = true)
        {
            // Colour index that advances by one per drawn series, starting at ChannelNumber.
            int channelColorCount = ChannelNumber;

            // Disposing the updater ends the batch, which also happens when the method returns
            // early for missing data.
            using (new Cynerix.MultilabGlobal.Winforms.Controls.Chart.BatchUpdater(ChartHandle))
            {
                // Channel ids are numbered from 0 in the order the channels are added. The
                // insulation reference channel takes id 0, so data channels then start at 1.
                int channelCounter = 0;

                //delete channels and axes
                ChartView.ModelChart.ClearChart(false);
                ChartHandle.Orientation = Cynerix.MultilabGlobal.Winforms.Controls.Chart.GridOrientation.Right;
                ChartHandle.ClearAxes();
                ChartHandle.ClearChannels();

                ChartHandle.Text = null;

                // The same request is used for the fetch and later for the X axis range, so both
                // agree on the number of samples.
                TrendingRequest trendingRequest = Model.TrendingRequest;

                if (refreshListFromServer)
                    Model.TrendingValues = Utils.GetTrendingValues(trendingRequest);


                // The current parameters must contain an entry for the trended place, and both
                // insulation thresholds must have integer values. A missing entry or value throws,
                // even for measurement trends.
                SerializableDictionary<int, UsedParameter> currentParameters =
                    Utils.GetCurrentParameterValues()[Model.TrendedPlace];

                int thresholdZero = currentParameters[(int)ParameterName.InsulationResistorZero].ParamIntegerValue.Value;
                int thresholdHundred = currentParameters[(int)ParameterName.InsulationResistorFullSpan].ParamIntegerValue.Value;

                if (Model.TrendingEntity == TrendingEntity.Insulation)
                {
                    // Only lists just fetched are scaled, so a redraw does not scale them again.
                    if (refreshListFromServer)
                    {
                        foreach (KeyValuePair<int, List<TrendingValue>> kvp in Model.TrendingValues)
                        {
                            // Divides every fetched insulation value by 1000, matching the kΩ unit
                            // used for insulation axes.
                            kvp.Value.ForEach(v => { v.Value = v.Value / 1000; });
                        }
                    }

                    // Reference channel on axis 0 in the foreground colour; it carries only the
                    // two threshold lines.
                    var channel = ChartHandle.AddChannel(channelCounter++, 0, GetChannelColor(-1));
                    // The thresholds use integer division, so a 100 % threshold of 5500 draws its
                    // line at 5, not 5.5.
                    channel.AddLine(1, LocalizationManager.GetTranslatedText("HundredPercent"),
                                thresholdHundred / 1000, Cynerix.MultilabGlobal.Winforms.Controls.Chart.Dimension.Vertical, 3, false);
                    channel.AddLine(0, LocalizationManager.GetTranslatedText("ZeroPercent"),
                                thresholdZero / 1000, Cynerix.MultilabGlobal.Winforms.Controls.Chart.Dimension.Vertical, 3, false);

                }

                bool nothingToDraw = false;

                // Each dictionary key is used both as the axis id and as the axis title.
                foreach (KeyValuePair<int, List<TrendingValue>> trendingValueKVP in Model.TrendingValues)
                {
                    // An empty series is skipped: it gets no axis or channels and does not advance
                    // the colour index.
                    if (trendingValueKVP.Value != null && trendingValueKVP.Value.Count < 1)
                        continue;

                    // Insulation axes span 0 to ten times the 100 % threshold in kΩ, computed in
                    // integer arithmetic: 5000 gives 5 * 10 = 50. Other series use only OK
                    // results; a series without any OK value spans around 0, so its failure
                    // markers are still drawn.
                    double maximum = Model.TrendingEntity == TrendingEntity.Insulation
                                         ? thresholdHundred / 1000 * INSULATION_THRESHOLD_FACTOR
                                         : trendingValueKVP.Value.Where(value => value.ResultState == ResultState.Valid).Select(v => v.Value).DefaultIfEmpty().Max();
                    double minimum = Model.TrendingEntity == TrendingEntity.Insulation
                                         ? 0
                                         : trendingValueKVP.Value.Where(value => value.ResultState == ResultState.Valid).Select(v => v.Value).DefaultIfEmpty().Min();

                    // Measurement axes get a margin of 20 % of the span on each side. For example,
                    // valid values from 2 to 12 give span 10 and offset 2, so the axis runs from 0
                    // to 14.
                    if (Model.TrendingEntity != TrendingEntity.Insulation)
                    {
                        double span = maximum - minimum;

                        // A flat or nearly flat series is widened first. For example, min = max =
                        // 10 gives span 0.5 and offset 0.1, so the axis runs from 9.9 to 10.1.
                        if (span <= 0.5)
                            span += 0.5;

                        double spanOffset = span * 0.2;

                        maximum += spanOffset;
                        minimum -= spanOffset;
                    }

                    // Only the insulation series with key 0 sits on the left; all other series use
                    // right-hand axes.
                    bool axisLeft = Model.TrendingEntity == TrendingEntity.Insulation &&
                                    trendingValueKVP.Key == 0;

                    // Measurement trends with a sender take the description of the evaluation type
                    // matching TrendedEvalID, so AvailableEvaluationTypes must be set and contain
                    // that id. Every other case is labelled KΩ.
                    var unit = Model.SenderDataContext != null && Model.TrendingEntity == TrendingEntity.Measurement
                                   ? AvailableEvaluationTypes.Where(x => x.EvaluationTypeId == Model.TrendedEvalID).FirstOrDefault().Description
                                   : "KΩ";

                    // The number format follows the sender's decimal count; without a sender, or
                    // for insulation, values are shown as whole numbers.
                    var format = Model.SenderDataContext != null && Model.TrendingEntity == TrendingEntity.Measurement
                                     ? GetFormat(Model.SenderDataContext.NumberOfDecimals)
                                     : "0";

                    // Index 0 gives the primary colour, 1 the secondary colour, and anything
                    // higher white.
                    System.Drawing.Color axisColor = GetChannelColor(channelColorCount);

                    ChartHandle.AddAxis(trendingValueKVP.Key, axisLeft
                                                                  ? Cynerix.MultilabGlobal.Winforms.Controls.Chart.Alignment.Left
                                                                  : Cynerix.MultilabGlobal.Winforms.Controls.Chart.Alignment.Right,
                                        trendingValueKVP.Key.ToString(),
                                        unit,
                                        format,
                                        minimum,
                                        maximum,
                                        axisColor);

                    // With several series on one side, the key of the last series drawn there
                    // becomes that side's active axis.
                    if (axisLeft)
                        ChartHandle.AxisLeft = trendingValueKVP.Key;
                    else
                        ChartHandle.AxisRight = trendingValueKVP.Key;

                    // data
                    var channel = ChartHandle.AddChannel(channelCounter++, trendingValueKVP.Key, axisColor, axisColor, 2);
                    // Valid values go to the first channel as a connected line. Failed results go
                    // only to this second channel as markers, so the line is not joined through
                    // them.
                    var errorChannel = ChartHandle.AddChannel(channelCounter++, trendingValueKVP.Key, axisColor, axisColor, 2);

                    // Sample i is placed at x = -i, so the first list entry sits at 0 and later
                    // entries extend to the left.
                    for (int counter = 0; counter < trendingValueKVP.Value.Count; counter++)
                    {
                        double value = trendingValueKVP.Value[counter].ResultState == ResultState.Valid
                                           ? trendingValueKVP.Value[counter].Value
                                           : Double.NegativeInfinity;
                        string milestone = trendingValueKVP.Value[counter].ResultState == ResultState.Valid
                                               ? null
                                               : ERROR_TEXT;

                        // Invalid results carry negative infinity and the 'x' label; valid ones
                        // get a point plus an unlabelled milestone.
                        if (Double.IsInfinity(value))
                        {
                            errorChannel.AddMilestone(-counter, value, milestone);
                        }
                        else
                        {
                            channel.AddPoint(-counter, value);
                            channel.AddMilestone(-counter, value, milestone);
                        }
                    }

                    // Set once any series has been drawn; it stays false only when every list was
                    // empty.
                    nothingToDraw = true;

                    channelColorCount++;
                }

                // With nothing drawn, the chart shows the localized no-data text and returns
                // before the X axis is configured.
                if (!nothingToDraw)
                {
                    ChartHandle.Text = LocalizationManager.GetTranslatedText("NoTrendingDataFound");

                    return;
                }


                ChartHandle.XAxis.Format = "0";
                // For example, NumberOfData = 20 gives an X range from -19 to 0, exactly the 20
                // positions used by the samples.
                ChartHandle.XAxis.MinLevel = 1 - trendingRequest.NumberOfData;
                ChartHandle.XAxis.MaxLevel = 0;
                // The WPF colour resource is converted channel by channel, because the WinForms
                // chart takes System.Drawing colours.
                System.Windows.Media.Color col = (System.Windows.Media.Color) App.Current.Resources["ColorAreaLines"];
                ChartHandle.XAxis.Color = System.Drawing.Color.FromArgb(col.A, col.R, col.G, col.B);
            }
        }

        /// <summary>
        /// Builds a fixed-decimal numeric format string: 3 gives "0.000", while 0 or a negative
        /// count gives "0".
        /// </summary>
        private string GetFormat(int numberOfDecimals)
        {
            if (numberOfDecimals <= 0)
                return "0";

            var stringBuilder = new System.Text.StringBuilder("0.");

            for (int counter = 0; counter < numberOfDecimals; counter++)
            {
                stringBuilder.Append("0");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maps a colour index to a chart colour. 0 and 1 come from the user settings' primary and
        /// secondary axis colours, -1 from the application's Foreground brush, and any other index
        /// gives white.
        /// </summary>
        private System.Drawing.Color GetChannelColor(int channelNumber)
        {
            // User settings are read from the application properties on every call, so colour
            // changes there apply at the next redraw.
            ViewModelUserSettings viewModelUserSettings = App.Current.Properties["UserSettings"] as ViewModelUserSettings;
            if (channelNumber == 0)
            {
                return viewModelUserSettings.Model.Configuration.PrimaryAxisColorObject;
            }
            else if (channelNumber == 1)
            {
                return viewModelUserSettings.Model.Configuration.SecondaryAxisColorObject;
            }
            else if (channelNumber == -1)
            {
                SolidColorBrush s = App.Current.FindResource("Foreground") as SolidColorBrush;
                return System.Drawing.Color.FromArgb(s.Color.A, s.Color.R, s.Color.G, s.Color.B);
            }
            else
                return System.Drawing.Color.White;
        }

        #endregion

        #region Commands

        #region Ax1ZoomInCommand

        /// <summary>
        /// Each command is created on first access and cached; its can-execute callback always
        /// returns true.
        /// </summary>
        ICommand _zoomInCommand1;
        public ICommand ZoomInCommand1
        {
            get
            {
                if (_zoomInCommand1 == null)
                {
                    _zoomInCommand1 = new RelayCommand<object>(
                        (o) =>
                        {
                            ZoomInCommandLogic1(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _zoomInCommand1;
            }
        }

        /// <summary>
        /// The first-axis zoom also zooms the second axis unless the axes are navigated
        /// independently.
        /// </summary>
        private void ZoomInCommandLogic1(object o)
        {
            ChartView.Ax1ZoomInCommand.Execute(o);
            if (!IndependentAxisNavBars)
                ChartView.Ax2ZoomInCommand.Execute(o);
        }

        #endregion

        #region Ax1ZoomOutCommand

        ICommand _zoomOutCommand1;
        public ICommand ZoomOutCommand1
        {
            get
            {
                if (_zoomOutCommand1 == null)
                {
                    _zoomOutCommand1 = new RelayCommand<object>(
                        (o) =>
                        {
                            ZoomOutCommandLogic1(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _zoomOutCommand1;
            }
        }

        /// <summary>
        /// Zooming out follows the same linking rule as zooming in.
        /// </summary>
        private void ZoomOutCommandLogic1(object o)
        {
            ChartView.Ax1ZoomOutCommand.Execute(o);
            if (!IndependentAxisNavBars)
                ChartView.Ax2ZoomOutCommand.Execute(o);
        }

        #endregion

        #region Ax1MoveUpCommand

        ICommand _panLeftCommand1;
        public ICommand PanLeftCommand1
        {
            get
            {
                if (_panLeftCommand1 == null)
                {
                    _panLeftCommand1 = new RelayCommand<object>(
                        (o) =>
                        {
                            PanLeftCommandLogic1(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _panLeftCommand1;
            }
        }

        /// <summary>
        /// Panning left forwards to the chart's axis MoveUp commands, again driving axis 2 as well
        /// only when the nav bars are linked.
        /// </summary>
        private void PanLeftCommandLogic1(object o)
        {
            ChartView.Ax1MoveUpCommand.Execute(o);
            if (!IndependentAxisNavBars)
                ChartView.Ax2MoveUpCommand.Execute(o);
        }

        #endregion

        #region Ax1MoveDownCommand

        ICommand _panRightCommand1;
        public ICommand PanRightCommand1
        {
            get
            {
                if (_panRightCommand1 == null)
                {
                    _panRightCommand1 = new RelayCommand<object>(
                        (o) =>
                        {
                            PanRightCommandLogic1(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _panRightCommand1;
            }
        }

        /// <summary>
        /// Panning right forwards to the MoveDown commands under the same linking rule.
        /// </summary>
        private void PanRightCommandLogic1(object o)
        {
            ChartView.Ax1MoveDownCommand.Execute(o);
            if (!IndependentAxisNavBars)
                ChartView.Ax2MoveDownCommand.Execute(o);
        }

        #endregion

        #region Ax2ZoomInCommand

        ICommand _zoomInCommand2;
        public ICommand ZoomInCommand2
        {
            get
            {
                if (_zoomInCommand2 == null)
                {
                    _zoomInCommand2 = new RelayCommand<object>(
                        (o) =>
                        {
                            ZoomInCommandLogic2(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _zoomInCommand2;
            }
        }

        /// <summary>
        /// Second-axis commands act on axis 2 only, whatever IndependentAxisNavBars is set to.
        /// </summary>
        private void ZoomInCommandLogic2(object o)
        {
            ChartView.Ax2ZoomInCommand.Execute(o);
        }

        #endregion

        #region Ax2ZoomOutCommand

        ICommand _zoomOutCommand2;
        public ICommand ZoomOutCommand2
        {
            get
            {
                if (_zoomOutCommand2 == null)
                {
                    _zoomOutCommand2 = new RelayCommand<object>(
                        (o) =>
                        {
                            ZoomOutCommandLogic2(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _zoomOutCommand2;
            }
        }

        private void ZoomOutCommandLogic2(object o)
        {
            ChartView.Ax2ZoomOutCommand.Execute(o);
        }

        #endregion

         #region Ax2MoveUpCommand

        ICommand _panLeftCommand2;
        public ICommand PanLeftCommand2
        {
            get
            {
                if (_panLeftCommand2 == null)
                {
                    _panLeftCommand2 = new RelayCommand<object>(
                        (o) =>
                        {
                            PanLeftCommandLogic2(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _panLeftCommand2;
            }
        }

        private void PanLeftCommandLogic2(object o)
        {
            // Forwards to the chart's axis-2 MoveUp command.
            ChartView.Ax2MoveUpCommand.Execute(0);
        }

        #endregion

        #region Ax2MoveDownCommand

        ICommand _panRightCommand2;
        public ICommand PanRightCommand2
        {
            get
            {
                if (_panRightCommand2 == null)
                {
                    _panRightCommand2 = new RelayCommand<object>(
                        (o) =>
                        {
                            PanRightCommandLogic2(o);
                        },
                        (o) =>
                        {
                            return true;
                        }
                    );
                }

                return _panRightCommand2;
            }
        }

        private void PanRightCommandLogic2(object o)
        {
            // Forwards to the chart's axis-2 MoveDown command.
            ChartView.Ax2MoveDownCommand.Execute(0);
        }

        #endregion

        #endregion
    }
}
