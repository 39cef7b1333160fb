/*
 * Drives the what-if analysis page, which shows historical measurements in one grid and their
 * simulated counterparts in a second grid side by side, and plots the selected pair on a preview
 * chart. The column layout is restored from isolated storage on construction, and a value column
 * is generated for each display name. Later column moves and visibility toggles are mirrored to
 * the other grid and saved back. Selecting a row in either grid selects the same row index in the
 * other, then loads the full historical measurement and the matching simulation and draws both
 * with their evaluated results. Horizontal scrolling is mirrored between the two grids, and
 * unloading the page cancels the simulation and clears the chart.
 */
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageWhatIfAnalysis.xaml
    /// </summary>
    public partial class PageWhatIfAnalysis : Page
    {
        /// <summary>
        /// The view model is fetched from the application's property bag rather than created here,
        /// so every instance of this page binds to whatever object is stored under that key.
        /// </summary>
        private ViewModelWhatIfAnalysis _viewModel;
        /// <summary>
        /// Saved column layout, holding the header and display index of each visible column; it
        /// seeds the grids at startup and is rebuilt and written back by StoreNewColumnSettings.
        /// </summary>
        private List<IsolatedStorageColumn> _columns = null;
        /// <summary>
        /// True when the next SelectionChanged counts as a user action; the handler sets it false
        /// before mirroring the selection to the other grid, so the event raised by that mirroring
        /// takes the drawing branch instead of mirroring again.
        /// </summary>
        private bool userTriggeredSelectionChange = true;

        public PageWhatIfAnalysis()
        {
            // The saved layout is read first, because GetDynamicColumn, reached through
            // AddDynamicColumns below, decides each column's visibility from this list.
            _columns = MultilabGlobal.Service.General.Utils.IsolatedStorage.DeSerializeObject<List<IsolatedStorageColumn>>(IsolatedStorageLocations.WhatIfColumns.ToString());

            // Missing or empty storage falls back to the ten default columns; because
            // StoreNewColumnSettings saves only visible columns, hiding every column also leads
            // here on the next construction.
            if (_columns == null || _columns.Count() == 0)
            {
                _columns = new List<IsolatedStorageColumn>
                {
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 1,
                        Header = "Time"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 2,
                        Header = "Heat number"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 3,
                        Header = "Station"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 4,
                        Header = "App Type"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 5,
                        Header = "TMP(°C)"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 6,
                        Header = "TMP(°F)"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 7,
                        Header = "EMF(mV)"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 8,
                        Header = "aO(ppm)"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 9,
                        Header = "Al(%)"
                    },
                    new IsolatedStorageColumn
                    {
                        DisplayIndex = 10,
                        Header = "C(%)"
                    },
                };
            }

            _viewModel = App.Current.Properties["ViewModelWhatIf"] as ViewModelWhatIfAnalysis;

            if (App.Current != null)
                App.Current.ViewTitle = ViewTitle.History;
            // DataContext and the dynamic columns are set only after InitializeComponent, because
            // AddDynamicColumns adds to the grids that the XAML creates.
            InitializeComponent();
            DataContext = _viewModel;
            AddDynamicColumns();

            // On unload the simulation is cancelled and the chart is cleared, so the next showing
            // of the page starts from an empty chart.
            Unloaded += (su, eu) =>
                {
                    _viewModel.CancelSimulation();
                    _viewModel.ViewModelChart.ModelChart.ClearChart(false);
                };

            // The selection is cleared before the shared handler is attached, so this reset and
            // anything selected while the grids were built do not trigger drawing.
            Loaded += (s, e) =>
            {
                DataGridHistorySelection.SelectedIndex = -1;
                DataGridSimulation.SelectedIndex = -1;
                DataGridHistorySelection.SelectionChanged += DataGridHistory_SelectionChanged;
                DataGridSimulation.SelectionChanged += DataGridHistory_SelectionChanged;
                _viewModel.RefreshSettings();
            };
        }

        /// <summary>
        /// False while column indices are being changed by code; the ColumnDisplayIndexChanged
        /// handlers skip their work while it is false, so programmatic moves are neither mirrored
        /// back nor saved.
        /// </summary>
        private volatile bool columnMovingIdle = true;

        /// <summary>
        /// Builds one template column per display value in both grids, then applies the saved
        /// display index and visibility to every column whose header matches a saved entry.
        /// </summary>
        private void AddDynamicColumns()
        {
            // The display-index handlers are blocked for the whole method, because setting
            // DisplayIndex here raises ColumnDisplayIndexChanged.
            columnMovingIdle = false;
            List<string> columns = MultilabGlobal.Service.General.Utils.Utils.GetAllDisplayValues();

            if (columns.Count > 0)
            {
                // The first four names, taken before sorting, become the view model's default
                // evaluated-result columns.
                _viewModel.DefaultEvalResultColumns = columns.Take(4).ToList();

                // Sorting makes the new columns appear alphabetically; saved columns are
                // repositioned afterwards by their DisplayIndex.
                columns.Sort();

                foreach (string displayName in columns)
                {
                    // A header already present in the grid, such as one declared in XAML, is not
                    // added a second time.
                    if (DataGridHistorySelection.Columns.Where(x => x.Header as string == displayName).FirstOrDefault() == null)
                        DataGridHistorySelection.Columns.Add(GetDynamicColumn(displayName));

                    if (DataGridSimulation.Columns.Where(x => x.Header as string == displayName).FirstOrDefault() == null)
                        DataGridSimulation.Columns.Add(GetDynamicColumn(displayName));
                }

                // This pass also reaches columns that GetDynamicColumn did not create, so any grid
                // column named in the layout is shown and placed at its saved index in both grids.
                foreach (var column in _columns)
                {
                    foreach (var mappingTableColumn in DataGridHistorySelection.Columns)
                    {
                        if (mappingTableColumn.Header.ToString() == column.Header)
                        {
                            mappingTableColumn.DisplayIndex = column.DisplayIndex;
                            mappingTableColumn.Visibility = Visibility.Visible;
                            break;
                        }
                    }

                    foreach (var mappingTableColumn in DataGridSimulation.Columns)
                    {
                        if (mappingTableColumn.Header.ToString() == column.Header)
                        {
                            mappingTableColumn.DisplayIndex = column.DisplayIndex;
                            mappingTableColumn.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }

            columnMovingIdle = true;
        }

        /// <summary>
        /// Creates a right-aligned text column for one display value; it starts collapsed unless
        /// the saved layout contains its header.
        /// </summary>
        private DataGridTemplateColumn GetDynamicColumn(string columnHeader)
        {
            IsolatedStorageColumn column = _columns.Find(c => c.Header == columnHeader);

            // Width is auto-sized with a floor of 75 device-independent units.
            DataGridTemplateColumn dataColumn = new DataGridTemplateColumn { Header = columnHeader, MinWidth = 75 , Width= new DataGridLength(75, DataGridLengthUnitType.Auto), Visibility = column != null ? Visibility.Visible : Visibility.Collapsed };

            if (column != null)
            {
                dataColumn.DisplayIndex = column.DisplayIndex;
            }

            // The cell text comes from two dictionary entries of the row item, both keyed by the
            // header and combined by the DoubleWithTwoDecimalsConverter resource. Example: for
            // header "Al(%)" the paths are ValueDictionary[Al(%)] and DecimalDictionary[Al(%)].
            MultiBinding binding = new MultiBinding();
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = this.Resources["DoubleWithTwoDecimalsConverter"] as IMultiValueConverter; ;
            Binding valueBinding = new Binding("ValueDictionary[" + columnHeader + "]");
            Binding mlgUnitBinding = new Binding("DecimalDictionary[" + columnHeader + "]");
            binding.Bindings.Add(valueBinding);
            binding.Bindings.Add(mlgUnitBinding);

            // The columns are made at runtime, so the cell template is assembled with
            // FrameworkElementFactory instead of XAML.
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, binding);
            factory.SetValue(TextBlock.PaddingProperty, new Thickness(5));
            factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);

            DataTemplate orderTemplate = new DataTemplate();
            orderTemplate.VisualTree = factory;

            dataColumn.CellTemplate = orderTemplate;

            return dataColumn;
        }

        
        /// <summary>
        /// Draws one evaluated result on the preview chart and records it in the view model's
        /// evaluated-result list; the selection handler passes onTop true for the historical
        /// measurement and false for the simulated one.
        /// </summary>
        private void SendEvaluatedResults(EvaluatedResult result, bool onTop)
        {
            ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.DrawEvaluatedResult(result, onTop);
            _viewModel.ModelEvaluatedResult.EvaluatedResults.Add(result);
        }

        /// <summary>
        /// Shared by both grids. The first pass for a user selection records it and mirrors the row
        /// index to the other grid. A second pass, reached through the event raised by that
        /// mirroring or by a direct call, records the selection again and redraws the chart from
        /// scratch.
        /// </summary>
        private void DataGridHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Until the simulation grid has rows, no selection is kept; the sender's selection
                // is reset in the final else.
                if (DataGridSimulation.Items.Count > 0)
                {
                    ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.Chart.ClearData();

                    if (((DataGrid)sender).SelectedItem != null) //Is not deselect the selection
                    {
                        // First pass: store the selection and align the other grid before anything
                        // is drawn.
                        if (userTriggeredSelectionChange == true)
                        {
                            if (sender == DataGridHistorySelection)
                            {
                                _viewModel.Model.SelectedMeasurementInfoView = ((DataGrid)sender).SelectedItem as MeasurementInfoView;
                            }
                            else
                            {
                                _viewModel.SelectedSimulatedMeasurementInfoView = ((DataGrid)sender).SelectedItem as MeasurementInfoView;

                                // A simulation row that is not a MeasurementInfoView clears both
                                // grids and stops.
                                if (_viewModel.SelectedSimulatedMeasurementInfoView == null)
                                {
                                    DataGridHistorySelection.SelectedIndex = -1;
                                    DataGridSimulation.SelectedIndex = -1;
                                    return;
                                }
                            }

                            // The flag is cleared before the other grid is changed, so the
                            // SelectionChanged this raises is handled as the drawing pass.
                            // Example: selecting row 3 in the simulation grid while history shows
                            // row 1 sets history to row 3, and that event draws and sets the flag
                            // back to true.
                            userTriggeredSelectionChange = false;
                            if (DataGridHistorySelection.SelectedIndex != ((DataGrid)sender).SelectedIndex)
                                DataGridHistorySelection.SelectedIndex = ((DataGrid)sender).SelectedIndex;
                            // The simulation grid is synced only when it has a row at that index,
                            // since the two lists may differ in length.
                            if (DataGridSimulation.Items.Count > ((DataGrid)sender).SelectedIndex && DataGridSimulation.SelectedIndex != ((DataGrid)sender).SelectedIndex)
                                DataGridSimulation.SelectedIndex = ((DataGrid)sender).SelectedIndex;
                            // If neither grid changed, no nested event arrived and the flag is
                            // still false, so the drawing pass is entered by calling this handler
                            // directly.
                            if (!userTriggeredSelectionChange)
                                DataGridHistory_SelectionChanged(sender, e);
                        }
                        else
                        {
                            // Drawing pass: the flag is restored so that the next selection counts
                            // as a user action again.
                            userTriggeredSelectionChange = true;
                            if (sender == DataGridHistorySelection)
                            {
                                _viewModel.Model.SelectedMeasurementInfoView = ((DataGrid)sender).SelectedItem as MeasurementInfoView;
                            }
                            else
                            {
                                _viewModel.SelectedSimulatedMeasurementInfoView = ((DataGrid)sender).SelectedItem as MeasurementInfoView;
                                if (_viewModel.SelectedSimulatedMeasurementInfoView == null)
                                {
                                    DataGridHistorySelection.SelectedIndex = -1;
                                    DataGridSimulation.SelectedIndex = -1;
                                    return;
                                }
                            }

                            // The model's stored selection is preferred; the history grid's
                            // selected item is the fallback.
                            MeasurementInfoView _selectedMeasurementInfoView = _viewModel.Model.SelectedMeasurementInfoView == null ? (MeasurementInfoView)DataGridHistorySelection.SelectedItem : _viewModel.Model.SelectedMeasurementInfoView;
                            // A grid row carries only summary data, so the full measurement with
                            // its channels and samples is loaded by id.
                            Measurement measurement = MultilabGlobal.Service.General.Utils.Utils.GetFullMeasurementById(_selectedMeasurementInfoView.MeasurementId);
                            ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.SendApplicationInfo(MultilabGlobal.Service.General.Utils.Utils.GetApplicationInfoByMeasurementId(measurement.MeasurementId));

                            foreach (Channel channel in measurement.Channels)
                            {
                                ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.DrawOnChart(channel.Samples, true);
                                if (channel.ChannelErrorCode != ErrorCode.NO_ERROR)
                                {
                                    ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.DrawErrorOnChart(channel.ChannelErrorCode);
                                }
                            }
                            // History results are drawn on top, after every channel has been
                            // plotted.
                            measurement.Channels.ForEach(c => c.EvaluatedResults.ForEach(r => SendEvaluatedResults(r, true)));

                            // The simulation is matched to the selected simulated row by
                            // measurement id; with no match only the history is drawn.
                            _selectedMeasurementInfoView = _viewModel.SelectedSimulatedMeasurementInfoView;
                            var simulation = _viewModel.SimulatedData.Where(x => x.MeasurementInfoViewData.MeasurementId == _selectedMeasurementInfoView.MeasurementId).FirstOrDefault();
                            measurement = simulation != null ? simulation.MeasurementData : null;

                            if (measurement != null)
                            {
                                // Each simulated channel is registered before its samples are
                                // drawn, with the channel number minus 10 as the second argument;
                                // numbers above 10 get OrangeRed, others LightSkyBlue. Example:
                                // channel 12 becomes AddChannel(12, 2, OrangeRed).
                                foreach (Channel channel in measurement.Channels)
                                {
                                    ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.Chart.AddChannel(channel.ChannelNumber, channel.ChannelNumber - 10, channel.ChannelNumber > 10 ? System.Drawing.Color.OrangeRed : System.Drawing.Color.LightSkyBlue);
                                    ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.DrawOnChart(channel.Samples, true);
                                    if (channel.ChannelErrorCode != ErrorCode.NO_ERROR)
                                    {
                                        ((ViewModelChart)PreviewUserControlChart.DataContext).ModelChart.DrawErrorOnChart(channel.ChannelErrorCode);
                                    }
                                }

                                measurement.Channels.ForEach(c => c.EvaluatedResults.ForEach(r => SendEvaluatedResults(r, false)));
                            }

                            // Both selected rows are scrolled into view, preferring the stored
                            // selections over the grid items.
                            DataGridHistorySelection.ScrollIntoView(_viewModel.Model.SelectedMeasurementInfoView == null ? (MeasurementInfoView)DataGridHistorySelection.SelectedItem : _viewModel.Model.SelectedMeasurementInfoView);
                            if (_viewModel.SelectedSimulatedMeasurementInfoView != null || DataGridSimulation.SelectedItem != null)
                                DataGridSimulation.ScrollIntoView(_viewModel.SelectedSimulatedMeasurementInfoView == null ? (MeasurementInfoView)DataGridSimulation.SelectedItem : _viewModel.SelectedSimulatedMeasurementInfoView);
                        }
                    }
                    else
                        DataGridHistorySelection.SelectedItem = null;
                }
                else
                    (sender as DataGrid).SelectedIndex = -1;

            }
            catch (Exception ex)
            {
                // Any failure while selecting or drawing is logged as critical and swallowed,
                // leaving the grids and the chart as they were when it occurred.
                MlgLogger.Instance.WriteLogEntryAssync(ex, "What if analisys selection exception", TraceEventType.Critical, PriorityFilter.FilterNL4);
            }
        }

        /// <summary>
        /// Selecting the row sends the double-click through the same SelectionChanged handling as a
        /// click.
        /// </summary>
        private void RowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as DataGridRow).IsSelected = true;
        }

        private void ButtonHistory_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to the history page instance stored in the application properties rather
            // than to a new page.
            this.NavigationService.Navigate(App.Current.Properties["PageHistoryInstance"] as Page);
        }

        /// <summary>
        /// Marks the wheel event handled and raises a fresh MouseWheel event on the sender's
        /// parent, so the wheel scrolls the surrounding container instead of being consumed by this
        /// control.
        /// </summary>
        private void PreviewMouseWheel_Columns(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                UIElement parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        private void ExpandGraph_Click(object sender, RoutedEventArgs e)
        {
            // Grows the detail grid by 75 per click and snaps back to 300 once it is 450 or more.
            // Example: 300, 375, 450, then back to 300.
            MeasurementDetailGrid.Height = MeasurementDetailGrid.Height >= 450 ? MeasurementDetailGrid.Height = 300 : MeasurementDetailGrid.Height += 75;
        }

        /// <summary>
        /// Matches the check box's content against column headers in both grids and shows or hides
        /// them from IsChecked, so the same code serves unchecking. The IsLoaded test keeps check
        /// boxes set during page load from changing columns and overwriting the saved layout.
        /// </summary>
        private void ActualValuesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ActualValuesColumns.IsLoaded)
            {
                var chkBox = (sender as CheckBox);

                var column = DataGridSimulation.Columns.Where(x => (string)x.Header == (string)chkBox.Content).FirstOrDefault();
                if (column != null)
                {
                    column.Visibility = chkBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                var historyColumn = DataGridHistorySelection.Columns.Where(x => (string)x.Header == (string)chkBox.Content).FirstOrDefault();
                if (historyColumn != null)
                {
                    historyColumn.Visibility = chkBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                StoreNewColumnSettings();
            }
        }

        /// <summary>
        /// Rebuilds the layout from the history grid alone, relying on both grids being kept in the
        /// same order, and keeps only visible columns, sorted by display index, before saving.
        /// </summary>
        private void StoreNewColumnSettings()
        {
            _columns.Clear();
            foreach (var column in DataGridHistorySelection.Columns.OrderBy(clmn => clmn.DisplayIndex))
            {
                if (column.Visibility == Visibility.Visible)
                {
                    _columns.Add(new IsolatedStorageColumn
                    {
                        DisplayIndex = column.DisplayIndex,
                        Header = column.Header.ToString()
                    });
                }
            }
            // An empty list can be saved here; the constructor then falls back to the default
            // columns.
            MultilabGlobal.Service.General.Utils.IsolatedStorage.SerializeObject<List<IsolatedStorageColumn>>(_columns, IsolatedStorageLocations.WhatIfColumns.ToString());
        }

        private void DataGridHistorySelection_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Reaches the other grid's ScrollViewer through the template's first child Border; if
            // either cast yields null, the method does nothing.
            Border border = VisualTreeHelper.GetChild(DataGridSimulation, 0) as Border;

            if (border != null)
            {
                ScrollViewer scrollViewer = border.Child as ScrollViewer;

                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
        }

        /// <summary>
        /// Mirror of the handler above, copying the simulation grid's horizontal offset to the
        /// history grid.
        /// </summary>
        private void DataGridSimulation_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Border border = VisualTreeHelper.GetChild(DataGridHistorySelection, 0) as Border;

            if (border != null)
            {
                ScrollViewer scrollViewer = border.Child as ScrollViewer;

                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
        }

        /// <summary>
        /// Copies a user's column move to the same header in the simulation grid and saves the
        /// layout. The flag is cleared first because setting DisplayIndex there raises the
        /// simulation grid's handler, which would otherwise copy the move back.
        /// </summary>
        private void DataGridHistorySelection_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            if (columnMovingIdle)
            {
                columnMovingIdle = false;

                foreach (var column in DataGridSimulation.Columns)
                {
                    if (column.Header == e.Column.Header)
                    {
                        column.DisplayIndex = e.Column.DisplayIndex;
                    }
                }
                StoreNewColumnSettings();

                columnMovingIdle = true;
            }
        }

        /// <summary>
        /// Same as the history grid's handler in the other direction, applying the simulation
        /// grid's move to the history grid before saving.
        /// </summary>
        private void DataGridSimulation_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            if (columnMovingIdle)
            {
                columnMovingIdle = false;

                foreach (var column in DataGridHistorySelection.Columns)
                {
                    if (column.Header == e.Column.Header)
                    {
                        column.DisplayIndex = e.Column.DisplayIndex;
                    }
                }
                StoreNewColumnSettings();

                columnMovingIdle = true;
            }
        }
    }
}
