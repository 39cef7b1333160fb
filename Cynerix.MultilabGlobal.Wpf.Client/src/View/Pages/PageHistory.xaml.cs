/*
 * Code-behind for a page that shows stored measurements. Selecting a grid row draws that
 * measurement's channels on the chart and fills the calculated and evaluated result panels, which
 * are three embedded user controls reached through their DataContext view models. The PDF button
 * reads back what those panels hold, captures the chart in print colours, feeds four DataTables
 * into a local report, renders it to a temporary file and shows it in a modal viewer; closing the
 * viewer deletes that file. The export buttons hand the history model's selected measurement to
 * CSV or XML helpers.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.Utils;
using MessageBox = System.Windows.MessageBox;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// Interaction logic for PageHistory.xaml
    /// </summary>
    public partial class PageHistory
    {
        /// <summary>
        /// Path of the most recently rendered PDF. Each PDF click overwrites it and showPdf_Closed
        /// reads it to delete the file, so it only ever names the last report.
        /// </summary>
        private String tmpPdfLocation;

        public PageHistory()
        {
            InitializeComponent();
            // The page builds its own ViewModelHistory, so each page instance starts with a fresh
            // history model.
            DataContext = new ViewModelHistory();

            // Setting index 0 after load raises SelectionChanged, so the first measurement is
            // drawn without user input; the history chart shows stored samples, so its real-time
            // value display is switched off.
            Loaded += (s, e) => { DataGridMeasurements.SelectedIndex = 0; };
            ((ViewModelChart)UserControlChart.DataContext).ModelChart.RealTimeValuesVisible = false;
        }

        /// <summary>
        /// Measurement was changed
        /// Display it on Chart and Evaluated results
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridMeasurements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the sender's type as a DataGrid is relied on here; its items are resolved
            // below.
            var dataGrid = (System.Windows.Controls.DataGrid)sender;
            // The grid lists MeasurementInfoViews; the view model builds the full Measurement
            // of the selected row (SelectedMeasurementInfoView setter).
            var selectedItemAsMeasurement = dataGrid.SelectedItem as Measurement ?? ((ViewModelHistory)DataContext).ModelHistory.SelectedMeasurement;
            // With no measurement resolved, the panels and chart keep whatever they showed before.
            // Otherwise both result lists are cleared, and the chart receives the application info
            // looked up by measurement id before any channel is drawn.
            if (selectedItemAsMeasurement == null)
                return;
            
            ((ViewModelCalculatedResult)UserControlCalculatedResult.DataContext).ModelCalculatedResult.CalculatedResults.Clear();
            ((ViewModelEvaluatedResult)UserControlEvaluatedResult.DataContext).ModelEvaluatedResult.EvaluatedResults.Clear();
            ((ViewModelChart)UserControlChart.DataContext).ModelChart.SendApplicationInfo(Utils.GetApplicationInfoByMeasurementId(
                                                            selectedItemAsMeasurement.MeasurementId));

            // Each channel's samples are drawn in turn, and a channel whose error code is not
            // NO_ERROR also gets its error marked on the chart.
            foreach (Channel channel in selectedItemAsMeasurement.Channels)
            {
                ((ViewModelChart)UserControlChart.DataContext).ModelChart.DrawOnChart(channel.Samples, true);

                if (channel.ChannelErrorCode != MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode.NO_ERROR)
                {
                    ((ViewModelChart)UserControlChart.DataContext).ModelChart.DrawErrorOnChart(channel.ChannelErrorCode);
                }
            }

            ((ViewModelCalculatedResult)UserControlCalculatedResult.DataContext).ModelCalculatedResult.CalculatedResults =
                new ObservableCollection<CalculatedResult>(selectedItemAsMeasurement.CalulatedResults);
            // Calculated results were replaced as a whole above, but evaluated results are added
            // one at a time through SendEvaluatedResults so each is also drawn; the clear at the
            // top keeps them from piling up across selections.
            foreach (Channel channel in selectedItemAsMeasurement.Channels)
            {
                foreach (var result in channel.EvaluatedResults)
                {
                    SendEvaluatedResults(result);
                }
            }
        }

        /// <summary>
        /// Update Viewmodel with Evaluated Results
        /// </summary>
        /// <param name="result"></param>
        private void SendEvaluatedResults(EvaluatedResult result)
        {
            ((ViewModelEvaluatedResult)UserControlEvaluatedResult.DataContext).ModelEvaluatedResult.EvaluatedResults.Add(result);
            ((ViewModelChart)UserControlChart.DataContext).ModelChart.DrawEvaluatedResult(result);
        }

        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            // Returns to whichever page navigated here.
            NavigationService.GoBack();
        }

        private void ButtonCreatePdf_Click(object sender, RoutedEventArgs e)
        {
            // The measurement row comes from the history model, while the result rows are read
            // from the panels, so the report reflects what the selection handler last displayed;
            // without a selection nothing is rendered.
            var selectedItemAsMeasurement = ((ViewModelHistory)DataContext).ModelHistory.SelectedMeasurement;

            if (selectedItemAsMeasurement == null) return;

            // A fresh temporary path is taken on each click; the report is written there and
            // removed when the viewer closes.
            tmpPdfLocation = FileUtils.GetTempPdfFileLocation();

            var report = new Microsoft.Reporting.WinForms.LocalReport
            {
                ReportPath = FileUtils.GetReportLocation(MLGReport.HistoryReport)
            };

            // Column names and types in all four tables must match the fields the report
            // definition reads, because each table is registered below under a dataset name the
            // report binds to.
            var dtResult = new DataTable();
            dtResult.Columns.Add("Value", typeof(double));
            dtResult.Columns.Add("Unit", typeof(string));
            dtResult.Columns.Add("Name", typeof(string));
            dtResult.Columns.Add("NumberOfDecimals", typeof(int));

            // Exactly one row is added to this table, describing the selected measurement.
            var dtMeasurement = new DataTable();
            dtMeasurement.Columns.Add("HeatNumber", typeof(string));
            dtMeasurement.Columns.Add("ProbeType", typeof(string));
            dtMeasurement.Columns.Add("CjcTemp", typeof(decimal));
            dtMeasurement.Columns.Add("Timestamp", typeof(DateTime));
            dtMeasurement.Columns.Add("MeasurementErrorCode", typeof(string));

            var dtEval = new DataTable();
            dtEval.Columns.Add("Value", typeof(double));
            dtEval.Columns.Add("Unit", typeof(string));
            dtEval.Columns.Add("Name", typeof(string));

            // Holds a single row whose only cell is the encoded chart image.
            var dtImages = new DataTable();
            dtImages.Columns.Add("image1", typeof(byte[]));

            // Calculate Results
            foreach (var result in ((ViewModelCalculatedResult)UserControlCalculatedResult.DataContext).ModelCalculatedResult.CalculatedResults)
            {
                // The unit goes in as its abbreviation, and NumberOfDecimals is carried with each
                // calculated value; evaluated rows below carry no decimals column.
                var dr = dtResult.NewRow();
                dr["Value"] = result.Value;
                dr["Unit"] = result.Unit.Abbreviation;
                dr["Name"] = result.Name;
                dr["NumberOfDecimals"] = result.NumberOfDecimals;
                dtResult.Rows.Add(dr);
            }

            // Evaluated Results
            foreach (var result in ((ViewModelEvaluatedResult)UserControlEvaluatedResult.DataContext).ModelEvaluatedResult.EvaluatedResults)
            {
                var dr = dtEval.NewRow();
                dr["Value"] = result.Value;
                dr["Unit"] = result.Unit.Abbreviation;
                dr["Name"] = result.Name;
                dtEval.Rows.Add(dr);
            }

            var drMeas = dtMeasurement.NewRow();
            drMeas["HeatNumber"] = selectedItemAsMeasurement.HeatNumber;
            // ProbeType and MeasurementErrorCode are stored as their ToString text because those
            // columns are typed string.
            drMeas["ProbeType"] = selectedItemAsMeasurement.ProbeType.ToString();
            drMeas["CjcTemp"] = selectedItemAsMeasurement.CjcTemp;
            drMeas["Timestamp"] = selectedItemAsMeasurement.Timestamp;
            drMeas["MeasurementErrorCode"] = selectedItemAsMeasurement.MeasurementErrorCode.ToString();
            dtMeasurement.Rows.Add(drMeas);


            DataRow drImages = dtImages.NewRow();

            // The stream only lives for the capture; the image cell receives what
            // CaptureBitmapToStream returns, which has to be a byte array to fit the column type.
            using (MemoryStream ms = new MemoryStream())
            {
                //save temporary the original settings of Chart
                var chart = ((ViewModelChart)UserControlChart.DataContext).ModelChart.Chart;

                // These six styling values are saved so the on-screen look can be put back after
                // capture; a property changed below but not saved here would stay in print style.
                var back = chart.BackColor;
                var drawUnits = chart.DrawUnits;
                var xAxisColor = chart.XAxisColor;
                var axisForeColor = chart.AxisForeColor;
                var verticalGridColor = chart.VerticalGridColor;
                var horizontalGridColor = chart.HorizontalGridColor;

                // Print styling is applied inside a BatchUpdater scope: white background, black
                // axis text, light gray grids, transparent X axis and units shown.
                using (new Cynerix.MultilabGlobal.Winforms.Controls.Chart.BatchUpdater(chart))
                {
                    chart.BackColor = System.Drawing.Color.White;
                    chart.DrawUnits = true;
                    chart.XAxisColor = System.Drawing.Color.Transparent;
                    chart.AxisForeColor = System.Drawing.Color.Black;
                    chart.VerticalGridColor = System.Drawing.Color.LightGray;
                    chart.HorizontalGridColor = System.Drawing.Color.LightGray;
                }
                // Read after the styling scope has been disposed and before the restore below.
                var printBitmap = chart.Bitmap;

                // The chart bitmap is encoded as JPEG through the memory stream.
                drImages["image1"] = ImageUtils.CaptureBitmapToStream(printBitmap, ms,
                    System.Drawing.Imaging.ImageFormat.Jpeg);

                //reset chart to original settings
                using (new Cynerix.MultilabGlobal.Winforms.Controls.Chart.BatchUpdater(chart))
                {
                    // A second BatchUpdater scope writes the saved values back, returning the
                    // on-screen chart to its earlier look.
                    chart.BackColor = back;
                    chart.DrawUnits = drawUnits;
                    chart.XAxisColor = xAxisColor;
                    chart.AxisForeColor = axisForeColor;
                    chart.VerticalGridColor = verticalGridColor;
                    chart.HorizontalGridColor = horizontalGridColor;
                }
            }

            dtImages.Rows.Add(drImages);

            // LocalReport binds data by dataset name, so these four names must match the ones
            // defined in the history report file.
            report.DataSources.Add(ReportUtils.GetReportDataSource("dsImages", dtImages));
            report.DataSources.Add(ReportUtils.GetReportDataSource("dsMeasurement", dtMeasurement));
            report.DataSources.Add(ReportUtils.GetReportDataSource("dsCalculatedResult", dtResult));
            report.DataSources.Add(ReportUtils.GetReportDataSource("dsEvaluatedResult", dtEval));

            ReportUtils.RenderPdfReport(report, tmpPdfLocation, FileMode.Create);

            // Closed is hooked before ShowDialog so cleanup runs when the viewer closes;
            // ShowDialog blocks until then, and the main-window owner keeps the viewer in front of
            // the application.
            var showPdf = new ShowPdf(tmpPdfLocation);
            showPdf.Closed += showPdf_Closed;
            showPdf.Owner = System.Windows.Application.Current.MainWindow;
            showPdf.ShowDialog();
        }

        void showPdf_Closed(object sender, EventArgs e)
        {
            // Deletes the file named by tmpPdfLocation, then ends any process named AcroRd32.
            FileUtils.DeleteTempFile(tmpPdfLocation);
            FileUtils.KillProcess("AcroRd32");
        }

        private void ButtonExportMeasurementToCsv_Click(object sender, RoutedEventArgs e)
        {
            // Exports the history model's selected measurement, the same one the PDF report uses.
            Assets.Helpers.ExportUtils.ExportMeasurementToCsv(((ViewModelHistory)DataContext).ModelHistory.SelectedMeasurement);
        }

        private void ButtonExportMeasurementToXml_Click(object sender, RoutedEventArgs e)
        {
            Assets.Helpers.ExportUtils.ExportMeasurementToXml(((ViewModelHistory)DataContext).ModelHistory.SelectedMeasurement);
        }
    }
}
