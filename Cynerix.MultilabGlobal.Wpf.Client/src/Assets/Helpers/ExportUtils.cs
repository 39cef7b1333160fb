/*
 * Exports measurements to PDF, CSV and XML files. The PDF path fills four DataTables, adds a chart
 * snapshot taken with a print-friendly style, and renders them through a local report. The CSV
 * path fetches each measurement in full by id and turns its evaluated and calculated results into
 * sortable Result entries. It pivots those entries into one column per result header, then writes
 * one summary row per measurement followed by one row per sample timestamp. The XML paths map
 * measurements into MeasurementExport objects for XmlSerializer, and the dialog overloads call the
 * path-based overloads only after the user picks and confirms a file.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Winforms.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers.CsvUtils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Export;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>
    /// Holds no fields. Every method works only on its arguments and on application-wide settings
    /// and services, so the exports can be called in any order.
    /// </summary>
    public static class ExportUtils
    {
        #region Private Methods

        /// <summary>
        /// Formats the message with string.Format before passing it on, so args must match the
        /// placeholders in format or a FormatException is thrown.
        /// </summary>
        private static void LogExportWarning(string format, params object[] args)
        {
            LogExportWarning(string.Format(format, args));
        }

        private static void LogExportWarning(string warning)
        {
            // Prefixes the text with "Export warning: " and substitutes "<unspecified>" for null.
            // The entry goes to the logger as a high-priority warning, and export carries on
            // afterwards.
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Export warning: {0}", warning ?? "<unspecified>"), CategorySource.Service, TraceEventType.Warning, PriorityFilter.High);
        }

        #endregion

        #region PDF



        /// <summary>
        /// Export a Measurement to PDF Format
        /// </summary>
        /// <param name="filePath">The filepath where the PDF must be exported. (Important : No Extension)</param>
        /// <param name="sourceChart">The Chart that contains the graph.</param>
        /// <param name="measurement">The Measurement to export.</param>
        /// <param name="fileMode">The File mode used to write the FILE</param>
        public static void ExportMeasurementToPdf(string filePath, Chart sourceChart, Measurement measurement, FileMode fileMode)
        {
            #region Report setup

            // The report definition is the history report. The four data source names registered
            // further down must match the datasets this definition declares.
            LocalReport localReport = new LocalReport()
                {
                    ReportPath = FileUtils.GetReportLocation(MLGReport.HistoryReport)
                };

            #endregion

            #region Measurement Result Table

            // One row per calculated result, with NumberOfDecimals passed to the report next to
            // the raw Value.
            DataTable resultsDataTable = new DataTable();
            resultsDataTable.Columns.Add("Value", typeof(double));
            resultsDataTable.Columns.Add("Unit", typeof(string));
            resultsDataTable.Columns.Add("Name", typeof(string));
            resultsDataTable.Columns.Add("NumberOfDecimals", typeof(int));

            foreach (CalculatedResult rs in measurement.CalulatedResults)
            {
                DataRow dataRow = resultsDataTable.NewRow();

                dataRow["Value"] = rs.Value;
                // A missing unit or missing abbreviation becomes an empty string, so the Unit
                // column never receives null.
                dataRow["Unit"] = null == rs.Unit || null == rs.Unit.Abbreviation ? "" : rs.Unit.Abbreviation;
                dataRow["Name"] = rs.Name;
                dataRow["NumberOfDecimals"] = rs.NumberOfDecimals;

                resultsDataTable.Rows.Add(dataRow);
            }
            #endregion

            #region Measurement Datatable

            // A single-row table with the measurement's header fields. Probe type and error code
            // are stored as their ToString text.
            DataTable measurementDataTable = new DataTable();
            measurementDataTable.Columns.Add("HeatNumber", typeof(string));
            measurementDataTable.Columns.Add("ProbeType", typeof(string));
            measurementDataTable.Columns.Add("CjcTemp", typeof(decimal));
            measurementDataTable.Columns.Add("Timestamp", typeof(DateTime));
            measurementDataTable.Columns.Add("MeasurementErrorCode", typeof(string));

            DataRow measRow = measurementDataTable.NewRow();
            measRow["HeatNumber"] = measurement.HeatNumber;
            measRow["ProbeType"] = measurement.ProbeType.ToString();
            measRow["CjcTemp"] = measurement.CjcTemp;
            measRow["Timestamp"] = measurement.Timestamp;
            measRow["MeasurementErrorCode"] = measurement.MeasurementErrorCode.ToString();
            measurementDataTable.Rows.Add(measRow);

            #endregion

            #region Measurement images

            // imageTable receives exactly one row holding the chart snapshot. evaluatedResults
            // gets its columns but no rows, so dsEvaluatedResult is bound as an empty set.
            DataTable imageTable = new DataTable();
            imageTable.Columns.Add("image1", typeof(byte[]));

            DataTable evaluatedResults = new DataTable();
            evaluatedResults.Columns.Add("Value", typeof(double));
            evaluatedResults.Columns.Add("Unit", typeof(string));
            evaluatedResults.Columns.Add("Name", typeof(string));

            DataRow row2 = imageTable.NewRow();

            using (MemoryStream ms = new MemoryStream())
            {
                // The current colours and the DrawUnits flag are saved first, so the on-screen
                // styling can be put back once the snapshot is taken.
                Color backColor = sourceChart.BackColor;
                bool drawUnits = sourceChart.DrawUnits;
                Color xAxisColor = sourceChart.XAxisColor;
                Color axisForeColor = sourceChart.AxisForeColor;
                Color verticalGridColor = sourceChart.VerticalGridColor;
                Color horizontalGridColor = sourceChart.HorizontalGridColor;

                // Inside one BatchUpdater scope, this switches the chart to a white background,
                // black axis text, light grey grid lines, a transparent X axis and visible units.
                using (new Chart.BatchUpdater(sourceChart))
                {
                    sourceChart.BackColor = Color.White;
                    sourceChart.DrawUnits = true;
                    sourceChart.XAxisColor = Color.Transparent;
                    sourceChart.AxisForeColor = Color.Black;
                    sourceChart.VerticalGridColor = Color.LightGray;
                    sourceChart.HorizontalGridColor = Color.LightGray;
                }

                // The bitmap is read after the first scope has been disposed, so it is taken with
                // the print styling applied.
                var bitmap = sourceChart.Bitmap;

                // Encodes the bitmap as JPEG through the memory stream and stores the result in
                // the single image column.
                row2["image1"] = ImageUtils.CaptureBitmapToStream(bitmap, ms, ImageFormat.Jpeg);

                // Restores the saved values in a second batched scope, so the chart on screen
                // returns to its previous look.
                using (new Chart.BatchUpdater(sourceChart))
                {
                    sourceChart.BackColor = backColor;
                    sourceChart.DrawUnits = drawUnits;
                    sourceChart.XAxisColor = xAxisColor;
                    sourceChart.AxisForeColor = axisForeColor;
                    sourceChart.VerticalGridColor = verticalGridColor;
                    sourceChart.HorizontalGridColor = horizontalGridColor;
                }
            }

            imageTable.Rows.Add(row2);

            #endregion

            #region Setup

            // All four sources are registered before rendering. The PDF is then written to
            // filePath with the caller's FileMode.
            localReport.DataSources.Add(ReportUtils.GetReportDataSource("dsImages", imageTable));
            localReport.DataSources.Add(ReportUtils.GetReportDataSource("dsMeasurement", measurementDataTable));
            localReport.DataSources.Add(ReportUtils.GetReportDataSource("dsCalculatedResult", resultsDataTable));
            localReport.DataSources.Add(ReportUtils.GetReportDataSource("dsEvaluatedResult", evaluatedResults));

            #endregion

            ReportUtils.RenderPdfReport(localReport, filePath, fileMode);
        }

        #endregion

        #region CSV

        /// <summary>
        /// One exported value of one measurement. Row is the measurement's row number in the CSV.
        /// Priority is 1 for evaluated, 2 for calculated and 3 for overwritten calculated results.
        /// Measurement carries the fully fetched measurement, so the writer can later read its
        /// header fields.
        /// </summary>
        private sealed class Result : IComparable<Result>
        {
            public string Name;
            public string Unit;
            public object Value;
            public int Row;
            public int Priority;
            public Measurement Measurement;

            internal Result(int row, string name, string unit, object value, int priority, Measurement measurement)
            {
                Name = name;
                Unit = unit;
                Value = value;
                Row = row;
                Priority = priority;
                Measurement = measurement;
            }

            /// <summary>
            /// Builds the CSV column title. If Name already contains a parenthesis, Unit is ignored
            /// and the text is only re-spaced: "Value(mV)" gives "Value (mV)". Otherwise the unit
            /// is appended in parentheses: Name "Value" with Unit "mV" gives "Value (mV)", and an
            /// empty unit gives "Value ()".
            /// </summary>
            public string GetHeader()
            {
                if (Name.Contains("("))
                {
                    int index = Name.IndexOf('(');
                    return string.Format("{0} {1}", Name.Substring(0, index).Trim(), Name.Substring(index).Trim());
                }
                else
                    return string.Format("{0} ({1})", Name, Unit);
            }

            /// <summary>
            /// Orders by Priority, then Name, then Unit, with culture-sensitive string comparison.
            /// Name and Unit are never null here, because the CSV export replaces null with an
            /// empty string before building a Result. Headers first met on evaluated results
            /// therefore come before those first met on calculated ones.
            /// </summary>
            public int CompareTo(Result other)
            {
                int c = Priority.CompareTo(other.Priority);
                if (0 == c)
                {
                    c = Name.CompareTo(other.Name);
                }
                if (0 == c)
                {
                    c = Unit.CompareTo(other.Unit);
                }
                return c;
            }
        }

        /// <summary>
        /// Works in two passes: the first loop collects Result entries for every measurement, and
        /// the second part writes the file. Row numbers count only measurements that were fetched,
        /// so for input [A, null, B] A gets row 1 and B row 2. A fetched measurement without
        /// results yields no Result and so no CSV row, leaving a gap in the Row column.
        /// </summary>
        public static void ExportMeasurementToCsv(string filePath, List<Measurement> measurementsToExport, BackgroundWorker bw, DoWorkEventArgs e)
        {
            try
            {
                // A null argument raises ArgumentNullException with the given text as parameter
                // name. An empty list produces a file holding only the header row.
                if (null == filePath) throw new ArgumentNullException("CSV Export: 'filePath'");
                if (null == measurementsToExport) throw new ArgumentNullException("CSV Export: 'measurementsToExport'");

                int counter = 0;
                int progressCounter = 0;
                List<Result> results = new List<Result>();

                // Select results into the row
                foreach (Measurement measurement in measurementsToExport)
                {
                    // progressCounter counts every input entry, null ones included, so the warning
                    // names the entry's 1-based position.
                    progressCounter++;
                    if (null == measurement)
                    {
                        LogExportWarning("the {0}th measurement was NULL", progressCounter);
                        continue;
                    }

                    // Cancellation is checked once per input entry. It returns before the file is
                    // opened, so a cancelled export writes nothing.
                    if (null != bw)
                    {
                        if (bw.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        try
                        {
                            // Progress runs from just above 50 to 100 percent over this loop. With
                            // 4 measurements, the first reports (1+4)/(4*2)*100 = 62 and the last
                            // (4+4)/8*100 = 100. A failing ReportProgress call, for example on a
                            // worker that does not report progress, is only logged.
                            bw.ReportProgress((int)((1.0 * (progressCounter + measurementsToExport.Count) / (1.0 * measurementsToExport.Count * 2)) * 100));
                        }
                        catch (Exception ex)
                        {
                            LogExportWarning("failure reporting progress: {0}", ex.Message);
                        }
                    }

                    // Each entry is re-fetched by id, and only the fetched copy supplies results.
                    // An id that returns null is logged and skipped without using up a row number.
                    Measurement toBeExported = Utils.GetFullMeasurementById(measurement.MeasurementId);
                    if (null == toBeExported)
                    {
                        LogExportWarning("unable to get details of measurement with id {0}", measurement.MeasurementId);
                        continue;
                    }

                    counter++;
                    // Evaluated results from every non-null channel get priority 1.
                    if (null != toBeExported.Channels)
                    {
                        foreach (Channel channel in toBeExported.Channels)
                        {
                            if (null == channel)
                                continue;
                            foreach (EvaluatedResult evaluatedResult in channel.EvaluatedResults)
                            {
                                if (null == evaluatedResult)
                                    continue;
                                // The evaluation type id only identifies the result in warnings,
                                // with "<unspecified>" used when there is no evaluation type.
                                string id = null == evaluatedResult.EvaluationType ? "<unspecified>" : evaluatedResult.EvaluationType.EvaluationTypeId.ToString();
                                if (null == evaluatedResult.DisplayName)
                                    LogExportWarning("name of evaluated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);
                                if (null == evaluatedResult.Unit)
                                    LogExportWarning("unit of evaluated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);
                                if (null != evaluatedResult.Unit && null == evaluatedResult.Unit.Abbreviation)
                                    LogExportWarning("unit abbreviation of evaluated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);

                                string evaluatedResultName = evaluatedResult.DisplayName ?? "";
                                // Missing names and units are logged above and then stored as
                                // empty strings, which keeps Name and Unit non-null for CompareTo.
                                string evaluatedResultUnitStr = null == evaluatedResult.Unit || null == evaluatedResult.Unit.Abbreviation ? "" : evaluatedResult.Unit.Abbreviation;
                                results.Add(new Result(counter, evaluatedResultName, evaluatedResultUnitStr, evaluatedResult.Value, 1, toBeExported));
                            }
                        }
                    }
                    if (null != toBeExported.CalulatedResults)
                    {
                        foreach (CalculatedResult calulatedResult in toBeExported.CalulatedResults)
                        {
                            if (null == calulatedResult)
                                continue;
                            string id = null == calulatedResult.EvaluationType ? "<unspecified>" : calulatedResult.EvaluationType.EvaluationTypeId.ToString();
                            if (null == calulatedResult.DisplayName)
                                LogExportWarning("name of calculated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);
                            if (null == calulatedResult.Unit)
                                LogExportWarning("unit of calculated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);
                            if (null != calulatedResult.Unit && null == calulatedResult.Unit.Abbreviation)
                                LogExportWarning("unit abbreviation of calculated result with id {0} of measurement with id {1} is NULL", id, measurement.MeasurementId);

                            string calulatedResultName = calulatedResult.DisplayName ?? "";
                            string calulatedResultUnitStr = null == calulatedResult.Unit || null == calulatedResult.Unit.Abbreviation ? "" : calulatedResult.Unit.Abbreviation;

                            // Calculated results get priority 2, or 3 when their ResultType is
                            // OVERWRITTEN, which sorts them after the plain ones.
                            if (calulatedResult.ResultType == CalculatedResultType.OVERWRITTEN)
                            {
                                results.Add(new Result(counter, calulatedResultName, calulatedResultUnitStr, calulatedResult.Value, 3, toBeExported));
                            }
                            else
                                results.Add(new Result(counter, calulatedResultName, calulatedResultUnitStr, calulatedResult.Value, 2, toBeExported));

                        }
                    }
                }
                // Sorting before the pivot decides both the order of the header columns and which
                // value wins when two results of one row map to the same header.
                results.Sort();

                // Create header
                List<string> header = new List<string>();
                // data maps a row number to a header-to-value dictionary. A later result for the
                // same row and header replaces the earlier one. An OVERWRITTEN result with the
                // same header as a plain calculated one sorts after it, so its value ends up in
                // the cell.
                SerializableDictionary<int, SerializableDictionary<string, object>> data = new SerializableDictionary<int, SerializableDictionary<string, object>>();

                foreach (Result result in results)
                {
                    if (!data.ContainsKey(result.Row))
                        data.Add(result.Row, new SerializableDictionary<string, object>());
                    SerializableDictionary<string, object> row = data[result.Row];
                    string name = result.GetHeader();
                    if (!header.Contains(name))
                        header.Add(name);
                    if (!row.ContainsKey(name))
                        row.Add(name, result.Value);
                    else
                        row[name] = result.Value;
                }
                // The file is written as UTF-8, and numbers below use the writer's FormatProvider
                // culture.
                using (CsvFileWriter writer = new CsvFileWriter(filePath, Encoding.UTF8))
                {
                    CultureInfo formatProvider = writer.FormatProvider;
                    // Without a display setting, timestamps use "dd/MM/yyyy HH:mm:ss". Otherwise
                    // the user's date format is joined with "hh:mm:ss tt" for AM_PM or "HH:mm:ss",
                    // for example "dd/MM/yyyy hh:mm:ss tt".
                    string date = null == ServiceCache.CurrentDisplaySetting ? "dd/MM/yyyy" : (App.Current.Properties["UserSettings"] as ViewModelUserSettings).DateFormat;
                    string time = null == ServiceCache.CurrentDisplaySetting ? "HH:mm:ss" : ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.TimeFormatting == TimeFormat.AM_PM ? "hh:mm:ss tt" : "HH:mm:ss");
                    string dateTimeFormat = string.Format("{0} {1}", date, time);

                    // Header of result table
                    CsvRow row = new CsvRow();
                    // Seven fixed columns come first, then one per result header. After those come
                    // Comment, SampleCounter, SampleIndex and twelve sample columns: Tmp, Emf and
                    // Ddl for channels 0 to 3. The padding of the sample rows depends on this
                    // exact layout.
                    row.Add("Row");
                    row.Add("Timestamp");
                    row.Add("Place");
                    row.Add("HeatNumber");
                    row.Add("MeasurementErrorCode");
                    row.Add("ProbeType");
                    row.Add("CjcTemp");
                    foreach (string name in header)
                    {
                        row.Add(name);
                    }
                    row.Add("Comment");
                    row.Add("SampleCounter");
                    row.Add("SampleIndex");
                    for (int i = 0; i < 4; i++)
                    {
                        row.Add("Tmp " + i);
                        row.Add("Emf " + i);
                        row.Add("Ddl " + i);
                    }
                    writer.WriteRow(row);

                    #region Export results with their samples

                    // Rows are written in ascending row number, which is the input order of the
                    // fetched measurements.
                    List<int> orderedKeys = new List<int>(data.Keys);
                    orderedKeys.Sort();

                    // Each row contains data of one measurement
                    foreach (int rowIndexResults in orderedKeys)
                    {
                        // Get the Measurement
                        Measurement measurement = null;
                        // Takes the Measurement from the first Result of this row. All Results of
                        // one row were created with the same fetched measurement.
                        foreach (Result result in results)
                        {
                            if (result.Row == rowIndexResults)
                            {
                                measurement = result.Measurement;
                                break;
                            }
                        }

                        // Results
                        row = new CsvRow();
                        // The row number written here is the same number used as the key in data.
                        row.Add(rowIndexResults + string.Empty);
                        // The timestamp is formatted with InvariantCulture, so a "/" in the
                        // pattern comes out as a slash whatever the machine culture is.
                        row.Add(null == measurement ? "" : measurement.Timestamp.ToString(dateTimeFormat, CultureInfo.InvariantCulture));
                        row.Add(null == measurement ? "" : measurement.MeasurementPlace.ToString());
                        row.Add(null != measurement && null != measurement.HeatNumber ? measurement.HeatNumber.ToString() : "");
                        row.Add(null == measurement ? "" : measurement.MeasurementErrorCode.ToString());
                        row.Add(null == measurement ? "" : measurement.ProbeType.ToString());
                        // CjcTemp uses the writer culture and is empty when it has no value.
                        row.Add(null == measurement || null == measurement.CjcTemp ? "" : measurement.CjcTemp.Value.ToString(formatProvider));

                        foreach (string header_ in header)
                        {
                            // Cells follow header order, so every summary row lines up with the
                            // header; a header this measurement lacks becomes an empty cell.
                            SerializableDictionary<string, object> rowData = data[rowIndexResults];
                            if (rowData.ContainsKey(header_))
                            {
                                object value = rowData[header_];
                                // IFormattable values such as doubles are re-formatted with the
                                // writer culture, so their decimal separator follows
                                // FormatProvider.
                                string strVal = value.ToString();
                                if (value is IFormattable)
                                {
                                    strVal = (value as IFormattable).ToString(null, formatProvider);
                                }
                                row.Add(strVal);
                            }
                            else
                                row.Add("");
                        }

                        // Samples, grouped by sample counter
                        SerializableDictionary<string, SerializableDictionary<string, object>> samples = new SerializableDictionary<string, SerializableDictionary<string, object>>();
                        // samples groups this measurement's samples by their timestamp text in the
                        // writer culture. Each group becomes one CSV row holding at most one value
                        // per column.
                        if (null != measurement.Channels)
                        foreach (Channel channel in measurement.Channels)
                        {
                            if (null == channel)
                                continue;
                            int channelNumber = channel.ChannelNumber;
                            foreach (ChannelSample sample in channel.Samples)
                            {
                                if (null == sample)
                                    continue;
                                // Samples of different channels with the same timestamp share a
                                // group. SampleIndex is taken from the first sample seen for that
                                // timestamp.
                                string sampleCounter = sample.Timestamp.ToString(formatProvider);
                                if (!samples.ContainsKey(sampleCounter))
                                    samples.Add(sampleCounter, new SerializableDictionary<string, object>());
                                SerializableDictionary<string, object> sampleData = samples[sampleCounter];
                                if (!sampleData.ContainsKey("SampleIndex"))
                                    sampleData.Add("SampleIndex", sample.SampleIndex.ToString(formatProvider));
                                // Samples of any other channel type are skipped. A channel number
                                // outside 0 to 3 still builds a column name, but only the twelve
                                // columns for channels 0 to 3 are written below.
                                string column = sample.ChannelType == ChannelType.Tmp ? "Tmp " + channelNumber
                                    : sample.ChannelType == ChannelType.Emf ? "Emf " + channelNumber
                                    : sample.ChannelType == ChannelType.Ddl ? "Ddl " + channelNumber
                                    : null;
                                if (null == column)
                                    continue;
                                // The first value for a column at a given timestamp is kept; a
                                // second value or a null value is only logged.
                                if (sampleData.ContainsKey(column))
                                    LogExportWarning("another sample has already been recorded on {0} on timestamp {1} for measurement with id {2}", column, sampleCounter, measurement.MeasurementId);
                                else if (null == sample.Value)
                                    LogExportWarning("sample is NULL on {0} on timestamp {1} for measurement with id {2}", column, sampleCounter, measurement.MeasurementId);
                                else
                                    sampleData.Add(column, sample.Value.Value.ToString(formatProvider));
                            }
                        }

                        // The Comment column tells whether sample rows follow this summary row.
                        if (0 == samples.Count)
                            row.Add("No samples available");
                        else
                            row.Add("Samples included");
                        writer.WriteRow(row);

                        if (samples.Count > 0)
                        {
                            foreach (string sampleKey in samples.Keys)
                            {
                                row = new CsvRow();
                                // Pads the row with 8 + header.Count empty cells: the seven fixed
                                // columns, the result headers and Comment. With 5 result headers,
                                // 13 blanks put the timestamp in column 14, under SampleCounter.
                                for (int i = 0; i < 8 + header.Count; i++)
                                {
                                    row.Add("");
                                }
                                SerializableDictionary<string, object> sampleRow = samples[sampleKey];
                                row.Add(sampleKey);
                                row.Add(sampleRow.ContainsKey("SampleIndex") ? sampleRow["SampleIndex"].ToString() : "");
                                for (int i = 0; i < 4; i++)
                                {
                                    row.Add(sampleRow.ContainsKey("Tmp " + i) ? sampleRow["Tmp " + i].ToString() : "");
                                    row.Add(sampleRow.ContainsKey("Emf " + i) ? sampleRow["Emf " + i].ToString() : "");
                                    row.Add(sampleRow.ContainsKey("Ddl " + i) ? sampleRow["Ddl " + i].ToString() : "");
                                }
                                writer.WriteRow(row);
                            }
                        }
                    }

                    #endregion
                }
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks for a .csv path and runs the export with the given worker. When bw is null, no
        /// progress is reported and cancellation is not checked. Any exception from the export,
        /// including the argument checks, is shown as a save-error prompt and yields false.
        /// </summary>
        public static bool ExportMeasurementToCsv(List<Measurement> measurementsToExport, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool result = false;
            // FileNameBuilder proposes a default name with the csv extension, and the dialog
            // filter offers CSV files under a translated label.
            FileNameBuilder fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "csv");
            WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "csv", LocalizationManager.GetTranslatedText("csvFiles") } }, fileNameBuilder);
            saveDialog.Owner = App.Current.MainWindow;
            // ShowDialog returns when the dialog closes. The export then runs only if DialogResult
            // is true and the user also confirms the selected path.
            saveDialog.ShowDialog();
            if (saveDialog.DialogResult == true
                && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
            {
                try
                {
                    ExportMeasurementToCsv(saveDialog.SelectedPath, measurementsToExport, bw, e);
                    result = true;
                }
                catch (System.Exception)
                {
                    PromptHelper.PromptFileSaveException();
                }
            }
            return result;
        }

        public static void ExportMeasurementToCsv(string filePath, Measurement measurementToExport)
        {

        }

        /// <summary>
        /// Uses the same dialog flow as the list overload and passes the confirmed path and the
        /// single measurement to the path-based overload. An exception there becomes a save-error
        /// prompt and a false result.
        /// </summary>
        public static bool ExportMeasurementToCsv(Measurement measurementToExport)
        {
            bool result = false;
            FileNameBuilder fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "csv");
            WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "csv", LocalizationManager.GetTranslatedText("csvFiles") } }, fileNameBuilder);
            saveDialog.Owner = App.Current.MainWindow;
            saveDialog.ShowDialog();
            if (saveDialog.DialogResult == true
                && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
            {
                try
                {
                    ExportMeasurementToCsv(saveDialog.SelectedPath, measurementToExport);
                    result = true;
                }
                catch (System.Exception)
                {
                    PromptHelper.PromptFileSaveException();
                }
            }
            return result;
        }

        #endregion

        #region XML

        /// <summary>
        /// Builds one MeasurementExport from the measurement as passed in, without fetching it
        /// again, and serializes it. Null arguments throw, but a failure while opening or writing
        /// the file is shown through PromptHelper and not rethrown.
        /// </summary>
        public static void ExportMeasurementToXml(string filePath, Measurement measurementToExport)
        {
            if (null == filePath) throw new ArgumentNullException("XML Export: 'filePath'");
            if (null == measurementToExport) throw new ArgumentNullException("XML Export: 'measurementToExport'");

            MeasurementExport measurementExportInfo = new MeasurementExport();

            CultureInfo ci = null;

            // The culture here only affects CjTemp. A Comma separator setting selects nl-BE, whose
            // decimal separator is a comma. A missing display setting, or a Separator value not
            // defined in DecimalSeparator, falls back to en-US. The false argument ignores user
            // overrides of the culture.
            if (ServiceCache.CurrentDisplaySetting != null && Enum.IsDefined(typeof(DecimalSeparator), (App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator))
            {
                if ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator == DecimalSeparator.Comma)
                {
                    ci = new CultureInfo("nl-BE", false);
                }

                else
                {
                    ci = new CultureInfo("en-US", false);
                }
            }
            else
                ci = new CultureInfo("en-US", false);

            // Uses the same timestamp rules as the CSV export: the user's date format plus a 12-
            // or 24-hour time, or "dd/MM/yyyy HH:mm:ss" without a display setting, formatted with
            // InvariantCulture.
            string date = null == ServiceCache.CurrentDisplaySetting ? "dd/MM/yyyy" : (App.Current.Properties["UserSettings"] as ViewModelUserSettings).DateFormat;
            string time = null == ServiceCache.CurrentDisplaySetting ? "HH:mm:ss" : ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.TimeFormatting == TimeFormat.AM_PM ? "hh:mm:ss tt" : "HH:mm:ss");
            string dateTimeFormat = string.Format("{0} {1}", date, time);

            measurementExportInfo.Measurement = new ExportMeasurement();
            measurementExportInfo.Measurement.HeatNumber = measurementToExport.HeatNumber;
            measurementExportInfo.Measurement.DateTime = measurementToExport.Timestamp.ToString(dateTimeFormat, CultureInfo.InvariantCulture);
            measurementExportInfo.Measurement.Error = measurementToExport.MeasurementErrorCode.ToString();
            measurementExportInfo.Measurement.ApplicationType = measurementToExport.ProbeType.ToString();
            measurementExportInfo.Measurement.CjTemp = (!measurementToExport.CjcTemp.HasValue ? "" : (!measurementToExport.CjcTemp.HasValue ? "" : measurementToExport.CjcTemp.Value.ToString(ci)));

            // Evaluated results of all channels are flattened into one list in channel order.
            foreach (Channel channel in measurementToExport.Channels)
            {
                foreach (EvaluatedResult evalResult in channel.EvaluatedResults)
                {
                    measurementExportInfo.EvaluatedResults.Add(evalResult);
                }
            }
            measurementExportInfo.CalculatedResults = measurementToExport.CalulatedResults;

            // Every sample with a value becomes an ExportChannelSample, whose SampleCounter is the
            // sample timestamp and whose ChannelType is the enum name. Samples with a null value
            // are logged and left out.
            foreach (Channel channel in measurementToExport.Channels)
            {
                foreach (ChannelSample chanSample in channel.Samples)
                {
                    if (null == chanSample.Value)
                    {
                        LogExportWarning("sample is NULL on channel {0} on timestamp {1} for measurement with id {2}", chanSample.ChannelNumber, chanSample.Timestamp, measurementToExport.MeasurementId);
                        continue;
                    }
                    measurementExportInfo.ChannelSamples.Add(new ExportChannelSample()
                    {
                        ChannelNumber = chanSample.ChannelNumber,
                        SampleCounter = chanSample.Timestamp,
                        SampleIndex = chanSample.SampleIndex,
                        ChannelType = chanSample.ChannelType.ToString(),
                        SampleValue = chanSample.Value.Value
                    });
                }
            }

            try
            {
                // FileMode.Create truncates an existing file at filePath before the serializer
                // writes the document.
                using (FileStream saveFile = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer writer = new XmlSerializer(typeof(MeasurementExport));
                    writer.Serialize(saveFile, measurementExportInfo);
                }
            }
            catch (Exception)
            {
                PromptHelper.PromptFileSaveException();
            }
        }

        /// <summary>
        /// Returns true whenever the user accepts the dialog and confirms the path. Write failures
        /// are handled inside the path-based overload, so they do not change the result.
        /// </summary>
        public static bool ExportMeasurementToXml(Measurement measurementToExport)
        {
            bool result = false;
            FileNameBuilder fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "xml");
            WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "xml", LocalizationManager.GetTranslatedText("xmlFiles") } }, fileNameBuilder);
            saveDialog.Owner = App.Current.MainWindow;
            saveDialog.ShowDialog();
            if (saveDialog.DialogResult == true
                && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
            {
                ExportMeasurementToXml(saveDialog.SelectedPath, measurementToExport);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Writes a list of measurements as one XmlSerializer document of
        /// List&lt;MeasurementExport&gt;. Header fields come from the passed-in entry, while
        /// evaluated and calculated results come from the fetched copy. Samples are not included.
        /// </summary>
        public static void ExportMeasurementToXml(string filePath, List<Measurement> measurementsToExport)
        {
            if (null == filePath) throw new ArgumentNullException("XML Export: 'filePath'");
            if (null == measurementsToExport) throw new ArgumentNullException("XML Export: 'measurementsToExport'");

            List<MeasurementExport> listMeasurementsExport = new List<MeasurementExport>();

            foreach (Measurement measurementToExport in measurementsToExport)
            {
                // An entry whose fetch returns null is left out without a warning, so the document
                // can hold fewer items than the input.
                Measurement toBeExported = Utils.GetFullMeasurementById(measurementToExport.MeasurementId);
                if (null != toBeExported)
                {
                    MeasurementExport measurementExportInfo = new MeasurementExport();
                    measurementExportInfo.Measurement = new ExportMeasurement();
                    measurementExportInfo.Measurement.HeatNumber = measurementToExport.HeatNumber;
                    // Timestamp and CjcTemp use plain ToString in the current culture here. A
                    // CjcTemp without a value becomes an empty string.
                    measurementExportInfo.Measurement.DateTime = measurementToExport.Timestamp.ToString();
                    measurementExportInfo.Measurement.Error = measurementToExport.MeasurementErrorCode.ToString();
                    measurementExportInfo.Measurement.ApplicationType = measurementToExport.ProbeType.ToString();
                    measurementExportInfo.Measurement.CjTemp = measurementToExport.CjcTemp.ToString();

                    foreach (Channel channel in toBeExported.Channels)
                    {
                        foreach (EvaluatedResult evalResult in channel.EvaluatedResults)
                        {
                            measurementExportInfo.EvaluatedResults.Add(evalResult);
                        }
                    }
                    measurementExportInfo.CalculatedResults = toBeExported.CalulatedResults;

                    listMeasurementsExport.Add(measurementExportInfo);
                }
            }

            try
            {
                using (FileStream saveFile = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer writer = new XmlSerializer(typeof(List<MeasurementExport>));
                    writer.Serialize(saveFile, listMeasurementsExport);
                }
            }
            catch (Exception)
            {
                PromptHelper.PromptFileSaveException();
            }
        }

        /// <summary>
        /// Same dialog flow as the single-measurement XML overload, but the whole list is written
        /// into one document.
        /// </summary>
        public static bool ExportMeasurementToXml(List<Measurement> measurementsToExport)
        {
            bool result = false;
            FileNameBuilder fileNameBuilder = new FileNameBuilder(FileNameBuilder.Default, "xml");
            WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(new Dictionary<string, string> { { "xml", LocalizationManager.GetTranslatedText("xmlFiles") } }, fileNameBuilder);
            saveDialog.Owner = App.Current.MainWindow;
            saveDialog.ShowDialog();
            if (saveDialog.DialogResult == true
                && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
            {
                ExportMeasurementToXml(saveDialog.SelectedPath, measurementsToExport);
                result = true;
            }
            return result;
        }

        #endregion
    }
}
