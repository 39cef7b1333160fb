/*
 * Shows a place's measurement results in either a collapsed layout (chart, heat number, result
 * list) or an expanded grid, and can swap the standard chart for a trending chart. SetPlace binds
 * the models to a place and subscribes once to the measurement model, so the next-heat-number
 * button's visual state follows HeatNumberWillChange. SetControlsVisibility recomputes every
 * visibility from MeasurementIsExpanded, UserWarningsVisibility and the trending chart's
 * visibility, and most handlers end by calling it. TrendingChart.Tag remembers the sender that
 * opened trending, so a repeat click from that sender toggles the view instead of reopening it.
 * Handler exceptions are logged and swallowed, while the constructor logs and rethrows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class UserControlMeasurement
	{

		#region attributes


		SynchronizationContext _context = new SynchronizationContext();

		/// <summary>
		/// Not stored: each access re-reads DataContext and casts it, so it follows the current
		/// DataContext and throws InvalidCastException if DataContext is another type.
		/// </summary>
		private ViewModelMeasurement _viewModel
		{
			get { return (ViewModelMeasurement)DataContext; }
		}

		/// <summary>
		/// Keeps repeated SetPlace calls with initializeModels true from adding
		/// ModelMeasurement_PropertyChanged more than once.
		/// </summary>
		private bool _attachedToHeatNumberEvent = false;

		/// <summary>
		/// Backing field for TrendingMode; it starts at Live and is handed to the trending chart
		/// when a value box opens it.
		/// </summary>
		private TrendingMode _trendingMode = TrendingMode.Live;

		#endregion


		#region methods

		public UserControlMeasurement()
		{
			try
			{
				InitializeComponent();
			}
			catch (NullReferenceException e)
			{
				MlgLogger.Instance.WriteLogEntryAssync(e, "UserControlMeasurement: handle NullReferenceException", System.Diagnostics.TraceEventType.Error, PriorityFilter.High);
				// Walks the InnerException chain and logs each inner exception in turn; e itself
				// is already logged, so logging starts at e.InnerException and stops at the
				// innermost.
				for (Exception outer = e; outer.InnerException != null; outer = outer.InnerException)
				{
					MlgLogger.Instance.WriteLogEntryAssync(outer.InnerException, "UserControlMeasurement Inner Exceptions", System.Diagnostics.TraceEventType.Error, PriorityFilter.High);
				}

				// A bare throw keeps the original stack trace, so construction still fails after
				// logging.
				throw;
			}
		}

		public Places Place { get; set; }

		/// <summary>
		/// When initializeModels is true, the measurement, result, chart and traffic-light models
		/// are first initialised for CurrentPlace. Either way, Place is read back, the chart
		/// interval and view model are refreshed and the layout is reapplied. An exception is
		/// logged and swallowed, so the control may be left partly updated.
		/// </summary>
		public void SetPlace(Places CurrentPlace, bool initializeModels)
		{
			try
			{
				if (initializeModels)
				{
					_viewModel.ModelMeasurement.InitializePlace(CurrentPlace);
					// Runs right after the measurement model takes the place, so the button state
					// reflects the new place's HeatNumberWillChange.
					AttachToCurrentPlaceheatNumberChangedEvent();
					_viewModel.ModelMeasurementResult.Initialise(CurrentPlace);
					(UserControlChart.DataContext as ViewModelChart).ModelChart.InitializePlace(CurrentPlace);
					(UserControlTrafficLight.DataContext as ViewModelTrafficLight).ModelTrafficLight.InitializePlace(CurrentPlace);
				}
				// Place comes from the model, not the argument; with initializeModels false it is
				// whatever place the model already holds.
				Place = ((ViewModelMeasurement)DataContext).ModelMeasurement.CurrentPlace;
				(UserControlChart.DataContext as ViewModelChart).ModelChart.UpdateCurrentTimeInterval();
				_viewModel.SelectedPlace = CurrentPlace;
				_viewModel.RefreshViewModel();

				// Reapplies the layout so the new place shows in the current expanded or collapsed
				// mode.
				SetControlsVisibility(_viewModel.MeasurementIsExpanded);
			}
			catch (Exception e)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", e.Message, e.GetType().Name, e.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		/// <summary>
		/// Subscribes at most once but always applies the current state, since the model may
		/// already hold a value that raised no event.
		/// </summary>
		private void AttachToCurrentPlaceheatNumberChangedEvent()
		{
			if (!_attachedToHeatNumberEvent)
			{
				_viewModel.ModelMeasurement.PropertyChanged += ModelMeasurement_PropertyChanged;
				_attachedToHeatNumberEvent = true;
			}
			GoToHeatNumberState(_viewModel.ModelMeasurement.HeatNumberWillChange);
		}

		private void ModelMeasurement_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only this property name is handled; other changes on the model are ignored.
			if (e.PropertyName == "HeatNumberWillChange")
				GoToHeatNumberState(_viewModel.ModelMeasurement.HeatNumberWillChange);
		}

		private void GoToHeatNumberState(bool heatNumberWillChange)
		{
			// The converter's enum result is used by name as a visual state of
			// ButtonNextHeatNumber, so renaming either side makes GoToState just return false and
			// the button stop changing.
			var heatNumberState = (NextHeatNumberState)new BoolToNextHeatNumberStateConverter().
				Convert(heatNumberWillChange, typeof(NextHeatNumberState), null, System.Globalization.CultureInfo.CurrentCulture);
			VisualStateManager.GoToState(ButtonNextHeatNumber, heatNumberState.ToString(), true);
		}


		private void ButtonExpand_Click(object sender, RoutedEventArgs e)
		{
			// Expanding also closes any open trending chart, through SetControlsVisibility.
			_viewModel.MeasurementIsExpanded = !_viewModel.MeasurementIsExpanded;
			SetControlsVisibility(_viewModel.MeasurementIsExpanded);
		}


		private void ButtonCallibration_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shows a heat-number entry window for the current place over the parent Page;
				// only a DialogResult of true updates NextHeatNumber, so a cancel or close leaves
				// it unchanged.
				View.Mockup.WindowHeatNumberEntry window = new View.Mockup.WindowHeatNumberEntry(_viewModel.ModelMeasurement.CurrentPlace);
				LightBoxUtils.ShowWindow(window, WPFUtils.FindParent<Page>(this));
				if (window.DialogResult == true)
					((ViewModelMeasurement)DataContext).ModelMeasurement.NextHeatNumber = window.NewHeatNumber;
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		internal void Refresh()
		{
			try
			{
				// UpdateControlsVisibility only queues work, so the view model refresh below runs
				// first and the layout follows about 500 ms later.
				UpdateControlsVisibility();
				_viewModel.RefreshViewModel();
			}
			catch (Exception e)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", e.Message, e.GetType().Name, e.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		private void Insulation_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Tag holds the last sender that opened trending. A repeat click from it swaps the
				// two charts, e.g. chart Visible becomes Collapsed and trending Visible. A new
				// sender claims Tag and shows trending with warnings hidden.
				if (TrendingChart.Tag == sender)
				{
					var visibility = UserControlChart.Visibility;
					UserControlChart.Visibility = visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					TrendingChart.Visibility = visibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
				}
				else
				{
					TrendingChart.Tag = sender;
					UserControlChart.Visibility = Visibility.Hidden;
					_viewModel.ModelMeasurement.UserWarningsVisibility = false;
					TrendingChart.Visibility = Visibility.Visible;
				}

				// Whenever trending ends up visible, it is set to insulation mode for the current
				// measurement on channel 0 with no sender data. The view is then collapsed,
				// because the expanded layout hides trending.
				if (TrendingChart.Visibility == Visibility.Visible)
				{
					TrendingChart.ViewModel.SenderDataContext = null;
					TrendingChart.ViewModel.CurrentInsulationMeasurementId = _viewModel.CurrentMeasurementId;
					TrendingChart.ViewModel.ChannelNumber = 0;
					TrendingChart.TrendingMode = TrendingMode.Insulation;

					_viewModel.MeasurementIsExpanded = false;
					SetControlsVisibility(_viewModel.MeasurementIsExpanded);
				}
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		/// <summary>
		/// Uses the same Tag toggle as Insulation_Click, but trending follows the clicked value's
		/// channel and this control's TrendingMode.
		/// </summary>
		private void ValueBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				Values values = sender as Values;

				if (TrendingChart.Tag == sender)
				{
					var visibility = UserControlChart.Visibility;
					UserControlChart.Visibility = visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					TrendingChart.Visibility = visibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
				}
				else
				{
					// Only a Values sender with a data context claims the trending chart here; any
					// other sender changes nothing in this branch.
					if (values != null && values.DataContext != null)
					{
						var measurementResult = values.DataContext as MeasurementResult;
						TrendingChart.ViewModel.ChannelNumber = measurementResult.ChannelNumber;
						TrendingChart.Tag = sender;
						UserControlChart.Visibility = Visibility.Hidden;
						_viewModel.ModelMeasurement.UserWarningsVisibility = false;
						TrendingChart.Visibility = Visibility.Visible;
					}

					// Whenever trending is visible after the branch above, the sender's result and
					// the current TrendingMode are pushed into it.
					if (TrendingChart.Visibility == Visibility.Visible)
					{
						TrendingChart.ViewModel.SenderDataContext = (sender as Values).DataContext as MeasurementResult;
						TrendingChart.TrendingMode = TrendingMode;
					}
				}
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		/// <summary>
		/// Runs when the trending control closes: it hides that control and restores the chart but
		/// leaves Tag set, unlike HideTrending.
		/// </summary>
		private void TrendingClosed(object sender, EventArgs e)
		{
			try
			{
				((View.UserControls.UserControlTrending)sender).Visibility = Visibility.Hidden;
				UserControlChart.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		public void HideTrending()
		{
			try
			{
				// Clearing Tag makes the next click from any sender open a fresh trending view
				// instead of toggling.
				TrendingChart.Tag = null;
				UserControlChart.Visibility = Visibility.Visible;
				TrendingChart.Visibility = Visibility.Hidden;
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}
		#endregion

		#region properties

		public TrendingMode TrendingMode
		{
			get { return _trendingMode; }
			set
			{
				// Only stores the value and raises no notification; an open trending chart picks
				// up the new mode only on the next value-box click.
				if (_trendingMode == value) return;
				_trendingMode = value;
			}
		}

		public double DesiredValuesHeight { get; set; }

		#endregion

		private void GridWarnings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				// While the warnings grid is visible, both charts are hidden; once it hides, the
				// layout is recomputed from MeasurementIsExpanded rather than restored to the
				// earlier visibilities.
				if ((sender as UIElement).Visibility == Visibility.Visible)
				{
					TrendingChart.Visibility = Visibility.Hidden;
					UserControlChart.Visibility = Visibility.Hidden;
				}
				else
				{
					SetControlsVisibility(_viewModel.MeasurementIsExpanded);
				}
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		/// <summary>
		/// Sleeps 500 ms on a thread-pool thread, then marshals SetControlsVisibility to the UI
		/// thread through the Dispatcher, since only that thread may touch the elements. Calls do
		/// not cancel each other, so each quick call applies the layout once.
		/// </summary>
		public void UpdateControlsVisibility()
		{
			// wait a little before setting control visibility
			ThreadPool.QueueUserWorkItem(unused =>
											 {
												 Thread.Sleep(500);
												 Dispatcher.BeginInvoke(new Action(() => SetControlsVisibility(_viewModel.MeasurementIsExpanded)));
											 }
				);
		}

		/// <summary>
		/// Expanded shows GridExpanded and hides trending. Collapsed shows the heat number,
		/// separator lines and result list, plus the chart only when neither warnings nor trending
		/// is visible; e.g. collapsed, warnings off, trending Visible gives chart Collapsed.
		/// </summary>
		private void SetControlsVisibility(bool expandScreen)
		{
			try
			{
				VisualStateManager.GoToState(ButtonExpand, expandScreen ? "Collapse" : "Expand", true);

				// HideTrending sets the chart Visible, but the chart line below then sets it
				// Collapsed again in expanded mode.
				if (expandScreen)
					HideTrending();

				GridExpanded.Visibility = IsControlVisible(expandScreen);
				UserControlChart.Visibility = IsControlVisible(!_viewModel.ModelMeasurement.UserWarningsVisibility && !expandScreen && TrendingChart.Visibility != Visibility.Visible);
				PathVerticalWhiteLine1.Visibility = IsControlVisible(!expandScreen);
				PathVerticalWhiteLine2.Visibility = IsControlVisible(!expandScreen);
				TextBlockHeatNumberLabel.Visibility = IsControlVisible(!expandScreen);
				TextBlockHeatNumber.Visibility = IsControlVisible(!expandScreen);
				ListViewDisplayResults.Visibility = IsControlVisible(!expandScreen);
			}

			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(string.Format("Message: {0}\r\nType: {1}\r\nStackTrace: {2}", ex.Message, ex.GetType().Name, ex.StackTrace),
					CategorySource.ResultService, TraceEventType.Information, PriorityFilter.VeryHigh);
			}
		}

		/// <summary>
		/// The parameter name aside, maps any condition: true gives Visible and false gives
		/// Collapsed, so the element also gives up its layout space.
		/// </summary>
		private Visibility IsControlVisible(bool expandScreen)
		{
			return expandScreen ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Caps column 0 at the new width minus column 2's MinWidth and column 1's ActualWidth,
		/// clamped at 0, and needs at least three columns. Example: width 1000, MinWidth 300 and
		/// ActualWidth 200 give 500, while width 400 gives -100, clamped to 0.
		/// </summary>
		private void LayoutRoot_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var layoutRoot = (Grid) sender;
			var maximumWidthOfLoupeColumn = e.NewSize.Width - layoutRoot.ColumnDefinitions[2].MinWidth -
				layoutRoot.ColumnDefinitions[1].ActualWidth;

			layoutRoot.ColumnDefinitions[0].MaxWidth = Math.Max(0, maximumWidthOfLoupeColumn);
		}
	}
}
