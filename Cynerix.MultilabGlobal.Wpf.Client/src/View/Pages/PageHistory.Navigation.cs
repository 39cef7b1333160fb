using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// The members the main window and ViewModelHistory call on the history page.
    /// </summary>
    public partial class PageHistory
    {
        /// <summary>The page for the place shown in the main view when it was opened.</summary>
        public PageHistory(Places place) : this()
        {
            CurrentPlace = place;
        }

        public Places CurrentPlace { get; private set; }

        private ViewModelHistory ViewModel
        {
            get { return (ViewModelHistory)DataContext; }
        }

        /// <summary>Loads the measurements matching the current search filter again.</summary>
        public void RefreshMeasurements()
        {
            ViewModel.ModelHistory.Reload();
            ViewModel.ShowNoMeasurementsWarning = ViewModel.ModelHistory.MeasurementInfoViews.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Shows (true) or hides the chart and result panels of the selected measurement.</summary>
        public void ToggleMeasurementDetail(bool showDetail)
        {
            Visibility visibility = showDetail ? Visibility.Visible : Visibility.Collapsed;
            UserControlChart.Visibility = visibility;
            UserControlEvaluatedResult.Visibility = visibility;
            UserControlCalculatedResult.Visibility = visibility;
        }

        /// <summary>Puts every chart axis back to its default levels (the zoom steps are dropped).</summary>
        public void ClearCachedZoomLevels()
        {
            var chart = ((ViewModelChart)UserControlChart.DataContext).ModelChart.Chart;
            if (chart == null)
                return;
            foreach (var axis in chart.Axes)
                axis.Default();
        }

        /// <summary>Draws the selected measurement again (as when the grid selection changes).</summary>
        public void DataGridSelectionChangedLogic()
        {
            DataGridMeasurements_SelectionChanged(DataGridMeasurements, null);
        }

        /// <summary>After a column was added, star and auto widths are measured again.</summary>
        public void RecalculateColumnSizesOnColumnAdd()
        {
            foreach (DataGridColumn column in DataGridMeasurements.Columns)
            {
                DataGridLength width = column.Width;
                column.Width = 0;
                column.Width = width;
            }
            DataGridMeasurements.UpdateLayout();
        }
    }
}
