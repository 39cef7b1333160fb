/*
 * Provides a measurement row view that can be bound to a UI and serialized to XML, plus static
 * queries that read measurements from SQL Server. A view is built either from an in-memory
 * Measurement or from joined query rows. Either way, every result lands in ValueDictionary and
 * DecimalDictionary under a key made of the result name cut to six characters plus the unit
 * abbreviation in brackets. SelectFiltered returns one page of views, newest first, and marks each
 * measurement whose parameter set version differs from the one before it. The two SelectAllBCP
 * methods run the ExportMeasurements stored procedure and pass the result table to DataTable2Csv,
 * which returns a zipped, semicolon-separated CSV together with the row count.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Property-changed notifications come from DataEntityBase through OnPropertyChanged; setters
    /// below raise them for the base property and, where needed, for derived read-only properties.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class MeasurementInfoView : DataEntityBase
    {
        #region PRIVATE MEMBERS
        /// <summary>
        /// Maps a result key such as "Temper(°C)" to its value; a null value means the key was
        /// expected but no valid result filled it.
        /// </summary>
        private SerializableDictionary<string, double?> _ValueDictionary;
        /// <summary>
        /// Number of decimals per result key, kept in step with _ValueDictionary: every prefilled
        /// key starts at 0 here.
        /// </summary>
        private SerializableDictionary<string, int?> _DecimalDictionary;
        private SerializableDictionary<string, int> _UnitDictionary;
        /// <summary>
        /// Nullable, so the export check state can also be left unset rather than true or false.
        /// </summary>
        private bool? _isCheckedForExport;
        private bool _isSelected;
        private double? _rCh0;
        /// <summary>
        /// Backing field for Insulation; it starts at the fixed default shown until the setter
        /// replaces it.
        /// </summary>
        private  double _insulation = 10000.23;
        private double? _rCh1;
        #endregion PRIVATE MEMBERS

        #region CONSTRUCTOR
        /// <summary>
        /// Leaves the value and decimal dictionaries null, so callers that build a view this way
        /// (as SelectFiltered does) must assign them before adding results.
        /// </summary>
        public MeasurementInfoView()
        {
            IsCheckedForExport = false;
            SettingsChanges = "";
            ParameterChange = false;
            SettingsFrom = string.Empty;
            SettingsTo = string.Empty;
        }
        /// <summary>
        /// Copies header data from the measurement and then fills the dictionaries in three passes:
        /// required keys first, then channel results, then calculated results. Because later writes
        /// overwrite earlier ones, a calculated result whose key matches a channel result wins.
        /// </summary>
        public MeasurementInfoView(Measurement measurementData, List<String> valuesRequired)
        {
            IsCheckedForExport = false;
            IsSelected = false;
            SettingsChanges = "";
            ParameterChange = false;
            this.ApplicationName = measurementData.ApplicationDisplayName;
            this.HeatNumber = measurementData.HeatNumber;
            this.MeasurementErrorCode = measurementData.MeasurementErrorCode;
            this.MeasurementId = measurementData.MeasurementId;
            this.Place = measurementData.MeasurementPlace;
            this.PlaceName = "Simulation";
            this.ProbeName = "TODO";
            this.ProbeTypeId = measurementData.ProbeType;
            this.TimeStamp = measurementData.Timestamp;
            SettingsFrom = string.Empty;
            SettingsTo = string.Empty;
            ValueDictionary = new SerializableDictionary<string, double?>();
            DecimalDictionary = new SerializableDictionary<string, int?>();
            // Prefills each required key with a null value and 0 decimals, so every view shows the
            // same columns; duplicate names in valuesRequired are skipped instead of throwing on
            // Add.
            valuesRequired.ForEach(v =>
            {
                if (!ValueDictionary.ContainsKey(v))
                {
                    ValueDictionary.Add(v, null);
                    DecimalDictionary.Add(v, 0);
                }
            });
            // Walks the evaluated results of every channel; only results in the Valid state are
            // copied, others leave the prefilled null in place.
            foreach (var l in measurementData.Channels.Select(c => c.EvaluatedResults).ToList())
            {
                foreach (var r in l.Where(r => r.State == ResultState.Valid).ToList())
                {
                    // Key example: DisplayName "Temperature" with unit abbreviation "°C" becomes
                    // "Temper(°C)"; a name of six characters or fewer is kept whole. Different
                    // names sharing their first six characters and unit collide on one key.
                    var name = r.DisplayName.Length > 6 ? r.DisplayName.Substring(0, 6) : r.DisplayName;
                    name = name + "(" + r.Unit.Abbreviation + ")";
                    this.ValueDictionary[name] = r.Value;
                    this.DecimalDictionary[name] = r.NumberOfDecimals;
                }
            }
            // Calculated results go through the same key rule after the channel results, so they
            // overwrite any channel value with an identical key.
            foreach (var r in measurementData.CalulatedResults.Where(r => r.State == ResultState.Valid).ToList())
            {
                var name = r.DisplayName.Length > 6 ? r.DisplayName.Substring(0, 6) : r.DisplayName;
                name = name + "(" + r.Unit.Abbreviation + ")";
                this.ValueDictionary[name] = r.Value;
                this.DecimalDictionary[name] = r.NumberOfDecimals;
            }
        }

        #endregion CONSTRUCTOR

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Unlike the scalar setters below, the dictionary setters always raise a notification,
        /// even when the same instance is assigned again.
        /// </summary>
        public SerializableDictionary<string, double?> ValueDictionary
        {
            get { return this._ValueDictionary; }
            set
            {
                this._ValueDictionary = value;
                OnPropertyChanged("ValueDictionary");
            }
        }
        public SerializableDictionary<string, int?> DecimalDictionary
        {
            get { return this._DecimalDictionary; }
            set
            {
                this._DecimalDictionary = value;
                OnPropertyChanged("DecimalDictionary");
            }
        }
        public SerializableDictionary<string, int> UnitDictionary
        {
            get { return this._UnitDictionary; }
            set
            {
                this._UnitDictionary = value;
                OnPropertyChanged("UnitDictionary");
            }
        }
        public int MeasurementId { get; set; }
        public string SettingsFrom { get; set; }
        public string SettingsTo { get; set; }
        public int SettingsFromId { get; set; }
        /// <summary>
        /// Fills the translated "SettingsChanged" template, with SettingsFrom as {0} and SettingsTo
        /// as {1}; SelectFiltered sets both when a version change is detected.
        /// </summary>
        public string SettingsChangedStringFormat
        {
            get
            {
                string s = LocalizationManager.GetTranslatedText("SettingsChanged");
                return string.Format(s, SettingsFrom, SettingsTo);
            }
        }
        public string HeatNumber { get; set; }
        public DateTime TimeStamp { get; set; }
        public Places Place { get; set; }
        public string PlaceName { get; set; }
        /// <summary>
        /// Raises a notification only when the value actually changes, which avoids redundant
        /// refreshes of bound views.
        /// </summary>
        public double Insulation
        {
            get => this._insulation;
            set
            {
                if (this._insulation != value)
                {
                    this._insulation = value;
                    OnPropertyChanged("Insulation");
                }
            }
        }
        /// <summary>
        /// Raises notifications for both RCh0 and RCh0KOhm, because the kilo-ohm property has no
        /// setter and would otherwise never refresh in bound views.
        /// </summary>
        public double? RCh0
        {
            get { return this._rCh0; }
            set
            {
                if (this._rCh0 != value)
                {
                    this._rCh0 = value;
                    OnPropertyChanged("RCh0");
                    OnPropertyChanged("RCh0KOhm");
                }
            }
        }
        [XmlIgnore]
        public double? RCh0KOhm
        {
            // Scales to kilo-ohms while keeping null as null; for example, 2500 becomes 2.5. Being
            // XmlIgnore, it is recomputed from RCh0 after deserialization.
            get => RCh0 == null ? null : RCh0 / 1000;
        }
        public double? RCh1
        {
            get { return this._rCh1; }
            set
            {
                if (this._rCh1 != value)
                {
                    this._rCh1 = value;
                    OnPropertyChanged("RCh1");
                    OnPropertyChanged("RCh1KOhm");
                }
            }
        }
        [XmlIgnore]
        public double? RCh1KOhm
        {
            // Same scaling as RCh0KOhm, applied to channel 1; for example, 1200 becomes 1.2.
            get => RCh1 == null ? null : RCh1 / 1000;
        }
        public string ApplicationName { get; set; }
        [XmlIgnore]
        public string LocalizedApplicationName
        {
            // Translates on every read, using ApplicationName as the lookup key; it is excluded
            // from XML so only the raw name is stored.
            get => LocalizationManager.GetTranslatedText(ApplicationName);
        }
        public ProbeType ProbeTypeId { get; set; }
        public string ProbeName { get; set; }
        public bool? IsCheckedForExport
        {
            get { return this._isCheckedForExport; }
            set
            {
                if (this._isCheckedForExport != value)
                {
                    this._isCheckedForExport = value;
                    OnPropertyChanged("IsCheckedForExport");
                }
            }
        }
        /// <summary>
        /// Selection state is excluded from XML, so a deserialized view always starts unselected.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public string SettingsChanges { get; set; }
        public bool ParameterChange { get; set; }
        public int UsedParamSetId { get; set; }
        public ErrorCode MeasurementErrorCode { get; set; }
        /// <summary>
        /// Formatted with the current culture's short date pattern, so items on the same calendar
        /// day share one group text.
        /// </summary>
        public string GroupDescription { get => this.TimeStamp.ToShortDateString(); }
        public DateTime DateOnly { get => this.TimeStamp.Date; }
        public int VersionSetId { get; set; }
        public DataSourceType DataSourceType { get; set; }
        public string DataSourceModuleIdentifier { get; set; }
        #endregion PUBLIC PROPERTIES

        #region PUBLIC METHODS
        /// <summary>
        /// Exports an explicit list of measurements. If no ids are given, it falls back to the
        /// single most recent measurement, and it throws if even that does not exist. Returns the
        /// zipped CSV bytes together with the number of rows the procedure returned.
        /// </summary>
        public static Tuple<byte[], int> SelectAllBCPSelection(List<string> measurementIds, List<string> evaluationIds, bool includeSamples, string timestampFormat, bool exportInsulation, bool exportCjc, bool exportOnlyErrors, bool includeErrorMessages)
        {
            byte[] retVal = null;
            int records = 0;
            // A null list is replaced with a new empty list, so the fallback below can add to it.
            if (measurementIds == null)
            {
                measurementIds = new List<string>();
            }
            if (measurementIds.Count == 0)
            {
                // Fallback: asks for one latest measurement and exports it. When the caller passed
                // an empty (non-null) list, that list itself gains the id.
                List<Measurement> m = Measurement.GetLatestMeasurements(1);
                if (m.Count > 0)
                {
                    measurementIds.Add(m[0].MeasurementId.ToString());
                }
            }
            if (measurementIds.Count == 0)
            {
                // Reached only when no ids were passed and the database has no measurement at all.
                throw new InvalidOperationException("There are no measurements that meet the criteria.");
            }
            using (DataManager dm = new DataManager())
            {
                ExecutionLogger logger = new ExecutionLogger("SelectAllBCP from DB", CategorySource.DatabaseLayer);

                // The stored procedure runs on the DataManager's open connection with a 300 second
                // timeout, computed from five minutes.
                SqlCommand command = new SqlCommand
                {
                    CommandType = CommandType.StoredProcedure,
                    CommandText = "ExportMeasurements",
                    Connection = dm.CurrentConnection,
                    CommandTimeout = (int)TimeSpan.FromMinutes(5).TotalSeconds
                };
                // Selection by id: the heat number, application, place, type and date filters are
                // all sent as empty strings, and only the id and evaluation lists carry values.
                Dictionary<string, object> parameters = new SerializableDictionary<string, object>();
                parameters.Add("@HeatNumber", "");
                parameters.Add("@ApplicationDisplayNames", "");
                parameters.Add("@Places", "");
                parameters.Add("@IsCheckmateMeasurement", "");
                parameters.Add("@EvaluationIds", String.Join(",", evaluationIds));
                // Ids are joined with ", ", so the procedure receives one string such as "12, 15,
                // 20".
                parameters.Add("@MeasurementIds", string.Join(", ", measurementIds));
                parameters.Add("@dateFrom", "");
                parameters.Add("@dateTo", "");
                // The boolean options are sent as the strings "1" or "0", not as bit parameters.
                parameters.Add("@IncludeSamples", includeSamples ? "1" : "0");
                parameters.Add("@IncludeErrorMeasurements", exportOnlyErrors ? "1" : "0");
                parameters.Add("@IncludeErrorMessages", includeErrorMessages ? "1" : "0");
                parameters.Add("@IncludeInsulationValues", exportInsulation ? "1" : "0");
                foreach (KeyValuePair<string, object> p in parameters)
                    command.Parameters.AddWithValue(p.Key, p.Value);
                // The whole result set is loaded into memory before the CSV is written, so
                // Rows.Count gives the record count returned to the caller.
                SqlDataReader r = command.ExecuteReader();
                DataTable t = new DataTable();
                t.Load(r);
                records = t.Rows.Count;
                retVal = DataTable2Csv(t, timestampFormat);
            }
            return new Tuple<byte[], int>(retVal, records);
        }

        /// <summary>
        /// Exports by filter instead of by id. Filters are turned into procedure parameters, dates
        /// are clamped, and the same DataTable2Csv path builds the result. The measurement id list
        /// stays empty, so the procedure receives "" for it.
        /// </summary>
        public static Tuple<byte[], int> SelectAllBCPFiltered(
            List<string> applicationDisplayNames,
            List<Places> places,
            List<Enums.MeasurementType> measurementTypes,
            bool exportOnlyErrors,
            string heatNumber,
            DateTime dateFrom,
            DateTime dateTill,
            List<string> evaluationIds,
            bool includeSamples,
            bool includeErrorMessages,
            string timestampFormat,
            bool exportInsulation,
            bool exportCjc)
        {
            byte[] retVal = null;
            int records = 0;
            List<string> measurementIds = new List<string>();
            using (DataManager dm = new DataManager())
            {
                ExecutionLogger logger = new ExecutionLogger("SelectAllBCP from DB", CategorySource.DatabaseLayer);

                SqlCommand command = new SqlCommand
                {
                    CommandType = System.Data.CommandType.StoredProcedure,
                    CommandText = "ExportMeasurements",
                    Connection = dm.CurrentConnection,
                    CommandTimeout = (int)TimeSpan.FromMinutes(5).TotalSeconds
                };

                // Type flag: with both CheckMate and Normal, or with an empty list, the result is
                // "2". With only Normal it is "0"; otherwise it is "1". Because & binds tighter
                // than |, and both come before ?:, the test reads as (CheckMate and Normal) or
                // empty. Example: [CheckMate] gives "1".
                string isCheckmateMeasurement = measurementTypes.Exists(e => e == Enums.MeasurementType.CheckMate) & measurementTypes.Exists(e => e == Enums.MeasurementType.Normal) | measurementTypes.Count == 0 ? "2" : (measurementTypes.Exists(e => e == Enums.MeasurementType.Normal) ? "0" : "1");
                // Places are sent as their integer values, for example "1, 2". A null list is sent
                // as "-1", while an empty list produces "".
                string place = places != null ? string.Join(", ", places.Select(e => (int)e)) : "-1";

                //check dates for min and max
                if (dateFrom < DateTime.Parse("1/1/2010")) { dateFrom = DateTime.Parse("1/1/2010"); }
                // Clamps the range: a start before 1 January 2010 is raised to it, and an end more
                // than one day in the future is lowered to now plus one day.
                if (dateTill > DateTime.Now.AddDays(1)) { dateTill = DateTime.Now.AddDays(1); }

                Dictionary<string, object> parameters = new SerializableDictionary<string, object>();
                // An empty or null heat number is sent as "%".
                parameters.Add("@HeatNumber", string.IsNullOrEmpty(heatNumber) ? "%" : heatNumber);
                // Each application name is wrapped in single quotes before joining; for example,
                // ["A", "B"] becomes "'A', 'B'".
                parameters.Add("@applicationDisplayNames", string.Join(", ", applicationDisplayNames.Select(n => "'" + n + "'")));
                parameters.Add("@Places", place);
                parameters.Add("@IsCheckmateMeasurement", isCheckmateMeasurement);
                parameters.Add("@EvaluationIds", string.Join(",", evaluationIds));
                parameters.Add("@MeasurementIds", string.Join(", ", measurementIds));
                // Dates are passed as text in a fixed year-month-day 24-hour format, independent
                // of the current culture.
                parameters.Add("@dateFrom", dateFrom.ToString("yyyy-MM-dd HH:mm:ss"));
                parameters.Add("@dateTo", dateTill.ToString("yyyy-MM-dd HH:mm:ss"));
                parameters.Add("@IncludeSamples", includeSamples ? "1" : "0");
                parameters.Add("@IncludeErrorMeasurements", exportOnlyErrors ? "1" : "0");
                parameters.Add("@IncludeErrorMessages", includeErrorMessages ? "1" : "0");
                parameters.Add("@IncludeInsulationValues", exportInsulation ? "1" : "0");
                foreach (KeyValuePair<string, object> p in parameters)
                    command.Parameters.AddWithValue(p.Key, p.Value);

                SqlDataReader r = command.ExecuteReader();
                DataTable t = new DataTable();
                t.Load(r);
                records = t.Rows.Count;
                retVal = DataTable2Csv(t, timestampFormat);
            }
            return new Tuple<byte[], int>(retVal, records);
        }

        /// <summary>
        /// Writes the table as UTF-8 CSV with ";" separators and a header row of column names, then
        /// packs it as the single entry "output.csv" in a Deflate zip held in memory. Returns the
        /// zip bytes.
        /// </summary>
        private static byte[] DataTable2Csv(DataTable table, string timestampFormat)
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                MemoryStream zipoutputStream = new MemoryStream();
                byte[] result = null;
                // The zip is built inside this using block because disposing the writer also
                // closes the CSV stream, which the zip still has to read during Save.
                using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    string separator = "";
                    StringBuilder sb = new StringBuilder();
                    // Header line: the column names joined by ";" with no quoting.
                    foreach (DataColumn col in table.Columns)
                    {
                        sb.Append(separator).Append(col.ColumnName);
                        separator = ";";
                    }
                    writer.WriteLine(sb.ToString());
                    int recordcounter = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        separator = "";
                        sb = new StringBuilder();
                        foreach (DataColumn col in table.Columns)
                        {
                            object thisValue = row[col.ColumnName];

                            // Only IFormattable values of the listed columns are reformatted.
                            // Database nulls are DBNull, which is not IFormattable, so they are
                            // appended as an empty field. Values of other columns use their own
                            // ToString.
                            if (thisValue != null && thisValue is IFormattable)
                            {
                                switch (col.ColumnName)
                                {
                                    // The timestamp column uses the caller's format string with
                                    // the invariant culture; for example, "yyyy-MM-dd HH:mm:ss"
                                    // gives "2020-03-01 14:05:09".
                                    case "Ts":
                                        {
                                            thisValue = (row[col.ColumnName] as IFormattable).ToString(timestampFormat, CultureInfo.InvariantCulture);
                                            break;
                                        }
                                    // These sample and display columns are written with exactly
                                    // three decimals and a dot separator; for example, 1534.5
                                    // becomes "1534.500".
                                    case "SampleIndex":
                                    case "TMP_0": //display values
                                    case "Emf_0": //display values
                                    case "TMP_1": //display values
                                    case "Emf_1": //display values
                                    case "TMP(°C)":
                                    case "EMF(mV)":
                                    case "LT(°C)":
                                    case "TMP(°F)":
                                    case "LT(°F)":
                                        {
                                            thisValue = (thisValue as IFormattable).ToString("0.000", CultureInfo.InvariantCulture);
                                            break;
                                        }
                                    // Cold junction temperatures get one decimal; for example,
                                    // 24.37 becomes "24.4".
                                    case "CjcTemp(°C)":
                                    case "CjcTemp(°F)":
                                        {
                                            thisValue = (thisValue as IFormattable).ToString("0.0", CultureInfo.InvariantCulture);
                                            break;
                                        }
                                }
                            }
                            sb.Append(separator).Append(thisValue);
                            separator = ";";
                        }
                        writer.WriteLine(sb.ToString());
                        recordcounter++;
                        // Flushes the writer every 500 rows, moving buffered text into the memory
                        // stream in batches.
                        if (recordcounter % 500 == 0)
                        {
                            writer.Flush();
                        }
                    }
                    // The final flush must come before the seek, or the last partial batch would
                    // be missing from the stream.
                    writer.Flush();
                    // Rewinds the stream so the zip entry reads the CSV from its first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (Ionic.Zip.ZipFile thisZip = new Ionic.Zip.ZipFile())
                    {
                        thisZip.CompressionMethod = Ionic.Zip.CompressionMethod.Deflate;
                        // The entry's LastModified is set to the time of export.
                        thisZip.AddEntry("output.csv", stream).LastModified = DateTime.Now;
                        thisZip.Save(zipoutputStream);
                    }
                    // ToArray copies the whole zip buffer regardless of the stream's position
                    // after Save.
                    result = zipoutputStream.ToArray();
                }
                return result;
            }
            catch (OutOfMemoryException oEx)
            {
                // Running out of memory is logged and then replaced by a plain exception carrying
                // the message "TooMuchDataExported", so callers see that text instead of
                // OutOfMemoryException.
                MlgLogger.Instance.WriteLogEntryAssync(oEx, "Export measurements", System.Diagnostics.TraceEventType.Error, PriorityFilter.Analysis);
                throw new System.Exception("TooMuchDataExported");
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged and rethrown unchanged, keeping its stack trace.
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Export measurements", System.Diagnostics.TraceEventType.Error, PriorityFilter.Analysis);
                throw;
            }
        }

        /// <summary>
        /// Returns one page of at most step measurements, newest id first. An inner query picks the
        /// page ids, and an outer query joins their names and values, yielding one row per
        /// measurement and result. Rows are folded into one view per id, and version changes
        /// between consecutive measurements are then flagged. Pass from as 0 for the first page, or
        /// as the lowest id of the previous page to continue.
        /// </summary>
        public static List<MeasurementInfoView> SelectFiltered(int step, int from, bool isCheckmateMeasurement, bool isNormalMeasurement, bool onlyErrors, List<string> applicationTypes, DateTime dateFrom, DateTime dateTill, string heatNumber, List<Places> places)
        {
            // Every view is prefilled with these keys, so all rows in a page expose the same value
            // columns.
            List<string> unitsNames = Measurement.GetAllDisplayValuesMeasurements();
            SerializableDictionary<int, MeasurementInfoView> allMeasInfos = new SerializableDictionary<int, MeasurementInfoView>();
            using (DataManager dm = new DataManager())
            {
                StringBuilder measurementIdsCommand = new StringBuilder();

                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>();
                // Inner query: selects the ids of one page. Its TOP count and the later paging
                // bound are inserted as integers, while text and dates go through parameters.
                measurementIdsCommand.Append(
                        @"SELECT    top(" + step.ToString() + @")    m.MeasurementId
								 FROM            Measurement AS m INNER JOIN
								 ApplicationProbeType AS a ON m.ProbeTypeId = a.ProbeTypeId");
                measurementIdsCommand.Append(" WHERE m.heatnumber LIKE @HeatNumber ");
                // The heat number is wrapped in % on both sides, so it matches anywhere in the
                // stored value; an empty text matches every row.
                parameters.Add("@HeatNumber", "%" + heatNumber + "%");

                //check if any application is selected
                if (applicationTypes.Any())
                {
                    // Builds one placeholder per application, such as "@ApplicationType0,
                    // @ApplicationType1", and binds each name; a null name is bound as an empty
                    // string.
                    string applications = string.Join(", ", applicationTypes.Select((n, i) => "@ApplicationType" + i));
                    for (int appIndex = 0; appIndex < applicationTypes.Count; appIndex++)
                        parameters.Add("@ApplicationType" + appIndex, applicationTypes[appIndex] ?? string.Empty);
                    measurementIdsCommand.Append(" AND   m.ApplicationDisplayName IN (" + applications + ")");
                }
                // Place values are written into the SQL as their integer enum values, for example
                // "IN ( 1, 2 )". An empty list adds no place filter.
                if (places.Count > 0)
                {
                    measurementIdsCommand.Append(" AND m.PlaceSequenceId IN ( ");
                    int placeCounter = 1;
                    places.ForEach(p =>
                    {
                        measurementIdsCommand.Append(((int)p).ToString());
                        if (placeCounter < places.Count)
                        {
                            measurementIdsCommand.Append(", ");
                        }
                        placeCounter++;
                    });
                    measurementIdsCommand.Append(" ) ");
                }
                // Type filter: only CheckMate if just that flag is set, only normal if just that
                // one is set, and no condition if both are set.
                if (isCheckmateMeasurement == true && isNormalMeasurement == false)
                {
                    measurementIdsCommand.Append(" AND m.IsCheckmateMeasurement = 1 ");
                }
                if (isNormalMeasurement == true && isCheckmateMeasurement == false)
                {
                    measurementIdsCommand.Append(" AND m.IsCheckmateMeasurement = 0 ");
                }
                if (isCheckmateMeasurement == false && isNormalMeasurement == false)
                {
                    // With neither flag set, the two contradictory conditions can match no row, so
                    // the page comes back empty.
                    measurementIdsCommand.Append(" AND m.IsCheckmateMeasurement = 1 AND   m.IsCheckmateMeasurement = 0 ");
                }
                if (onlyErrors)
                {
                    // Keeps only measurements whose error code id is not 1.
                    measurementIdsCommand.Append(" AND m.ErrorCodeID <> " + 1.ToString());
                }
                measurementIdsCommand.Append(" AND m.timestamp >= @dtFromSQ ");
                // Raises very early start dates to 1 January 1900, so a value such as
                // DateTime.MinValue is not passed to SQL below the datetime range; the end is
                // capped at now plus one day.
                if (dateFrom < DateTime.Parse("1/1/1900"))
                    dateFrom = DateTime.Parse("1/1/1900");
                parameters.Add("@dtFromSQ", dateFrom);
                measurementIdsCommand.Append(" AND m.timestamp <= @dtTillSQ ");
                if (dateTill > DateTime.Now.AddDays(1))
                    dateTill = DateTime.Now.AddDays(1);
                parameters.Add("@dtTillSQ", dateTill);

                //pagination: only measurements older than the given id
                if (from > 0)
                {
                    // Paging: a from value of 0 or less means the newest page. Otherwise only ids
                    // below from are taken, and the descending order makes the next page continue
                    // where the last one ended.
                    measurementIdsCommand.Append(" AND m.MeasurementId < " + from.ToString() + " ");
                }

                // Measurements marked for removal are left out of every page.
                measurementIdsCommand.Append(" AND m.MarkedForRemoval = 0 ");

                measurementIdsCommand.Append(@"  ORDER BY m.MeasurementId DESC");

                // Outer query: fetches header data and all result rows for the ids chosen by the
                // inner query. It repeats the same filters and shares the same parameter
                // dictionary.
                StringBuilder command = new StringBuilder();
                // The insulation subquery keeps only the second insulation check per measurement,
                // ordered by DateTime. The versions subquery maps both place set columns to a
                // "Name - VersionNumber" label. Results are a union of calculated results,
                // evaluated results and the cold junction temperature (named 'CJ' with 1 decimal),
                // each limited to state 1. The left join keeps measurements that have no result.
                command.Append(@"
									SELECT  m.MeasurementId, HeatNumber, TimeStamp, m.PlaceSequenceId Place, PlaceName, VersionSetId, SetName SettingsTo,  
										    m.ProbeTypeId, pd.Description ProbeName,  m.ApplicationDisplayName ApplicationName, UsedParamSetId,
										    r.Name,  Value, r.NumberOfDecimals, r.UnitId, m.ErrorCodeId MeasurementErrorCode, MeasIns.ResistanceChannel0, MeasIns.ResistanceChannel1,
                                           DataSourceType, DataSourceModuleIdentifier
									FROM Measurement m 
                                         JOIN ApplicationProbeType ap ON ap.ProbeTypeId = m.ProbeTypeId 
                                         JOIN ProbeType pt ON pt.ProbeTypeId = m.ProbeTypeId 
										 JOIN ApplicationType a ON a.ApplicationTypeId=  ap.ApplicationTypeId 
                                         LEFT OUTER JOIN (
                                                        SELECT MeasurementId, ResistanceChannel0, ResistanceChannel1
                                                        FROM
                                                        (
                                                        SELECT i.*, ROW_NUMBER() OVER(PARTITION BY MeasurementID ORDER BY DateTime) Nr
                                                        FROM MeasurementInsulationCheck i 
                                                        ) ins
                                                        WHERE ins.nr = 2
                                                        ) MeasIns ON MeasIns.MeasurementId = m.MeasurementId
										 LEFT OUTER JOIN ( SELECT ds.PlaceConfigSet_Id PlaceConfigSetId, PlaceSequenceId, PlaceName
                                                            FROM PlaceConfig p 
                                                            INNER JOIN DataSource ds ON ds.DataSource_Id = p.DataSource_ID
									) pn ON m.UsedPlaceConfigSetId = pn.PlaceConfigSetId AND m.PlaceSequenceId= pn.PlaceSequenceId 
									LEFT OUTER JOIN 
									( SELECT v.VersionSetId, Place1UsedSet PlaceSetId, (SELECT Name FROM InstrumentParamNamedSet WHERE NamedSetId = v.NamedSetId) + ' - ' + CAST(VersionNumber as nvarchar(max)) SetName
									FROM InstrumentParamNamedSetVerion v UNION SELECT v.VersionSetId, Place2UsedSet PlaceSetId , (SELECT Name FROM InstrumentParamNamedSet WHERE NamedSetId = v.NamedSetId) + ' - ' + CAST(VersionNumber as nvarchar(max)) SetName
									FROM InstrumentParamNamedSetVerion v ) versions  ON versions.PlaceSetId = m.UsedParamSetId
									JOIN ProbeTypeDesc pd ON pd.ProbeTypeId = m.ProbeTypeId AND pd.LanguageId = 1 
										 LEFT OUTER JOIN 
										(SELECT f.DisplayName  Name, cr.Value, cr.MeasurementId, cr.NumberOfDecimals, cr.UnitId 
										FROM CalculatedResult cr JOIN Formula f ON f.FormulaId = cr.UsedFormulaId
										WHERE cr.StateId = 1
										UNION
										SELECT t.Description Name, er.Value, ch.MeasurementId, er.NumberOfDecimals, er.UnitId
										FROM Channel ch JOIN EvaluatedResult er ON ch.ChannelId = er.ChannelId
												JOIN EvaluationType t ON t.EvaluationTypeId = er.EvaluationTypeId
                                        WHERE er.StateId = 1
                                        UNION
                                        SELECT 'CJ' Name, CjcTemp Value, cjMeas.MeasurementId, 1 NumberOfDecimals, tMode.UnitId
                                        FROM Measurement cjMeas JOIN TemperatureMode tMode ON cjMeas.TemperatureModeId = tMode.TemperatureModeId
                                        WHERE cjMeas.CjcTemp is not null
										) r                                 
										 ON r.MeasurementId= m.measurementid ");
                // Reuses @HeatNumber and, below, the application placeholders that were already
                // bound for the inner query, so no parameter is added twice.
                command.Append(@"
								WHERE m.heatnumber LIKE @HeatNumber ");

                //check if any application is selected
                if (applicationTypes.Any())
                {
                    string applications = string.Join(", ", applicationTypes.Select((n, i) => "@ApplicationType" + i));
                    command.Append(" AND   m.ApplicationDisplayName IN (" + applications + ")");
                }

                if (places.Count > 0)
                {
                    command.Append(" AND m.PlaceSequenceId IN ( ");
                    int placeCounter = 1;
                    places.ForEach(p =>
                    {
                        command.Append(((int)p).ToString());
                        if (placeCounter < places.Count)
                        {
                            command.Append(", ");
                        }
                        placeCounter++;
                    });
                    command.Append(" ) ");
                }
                if (isCheckmateMeasurement == true && isNormalMeasurement == false)
                {
                    command.Append(" AND m.IsCheckmateMeasurement = 1 ");
                }
                if (isNormalMeasurement == true && isCheckmateMeasurement == false)
                {
                    command.Append(" AND m.IsCheckmateMeasurement = 0 ");
                }
                if (isCheckmateMeasurement == false && isNormalMeasurement == false)
                {
                    command.Append(" AND m.IsCheckmateMeasurement = 1 AND   m.IsCheckmateMeasurement = 0 ");
                }
                if (onlyErrors)
                {
                    command.Append(" AND m.ErrorCodeID <> " + 1.ToString());
                }
                command.Append(" AND m.timestamp >= @dtFromSQ ");
                command.Append(" AND m.timestamp <= @dtTillSQ ");
                // Embeds the complete inner query text, so the outer result is limited to the ids
                // of the current page.
                command.Append(" AND m.MeasurementId in ( " + measurementIdsCommand?.ToString() + " ) ");

                command.Append(" AND m.MarkedForRemoval = 0 ");

                command.Append(@"
								ORDER BY m.MeasurementId DESC 
								");

                // English unit list used to turn each row's UnitId into the abbreviation used in
                // the key.
                List<Unit> allUnits = Unit.SelectAll(MultiLanguage.LanguageEnum.ENG);
                // A measurement spans several rows, one per result, all sharing the same header
                // columns.
                foreach (DataRow row in dm.ExecuteSelect(command.ToString(), parameters, null).Rows)
                {
                    // The first row for an id builds the view from the header columns; later rows
                    // for that id only add results.
                    if (!allMeasInfos.ContainsKey((int)row["MeasurementId"]))
                    {
                        MeasurementInfoView thisMeasInfo = new MeasurementInfoView();
                        thisMeasInfo.MeasurementId = (int)row["MeasurementId"];
                        thisMeasInfo.HeatNumber = row["HeatNumber"].ToString();
                        thisMeasInfo.TimeStamp = DateTime.Parse(row["TimeStamp"].ToString());
                        // Going through decimal and then int accepts whatever numeric column type
                        // the database returns for these ids.
                        thisMeasInfo.Place = (Places)(int)Convert.ToDecimal(row["Place"].ToString());
                        thisMeasInfo.SettingsTo = row["SettingsTo"].ToString();
                        thisMeasInfo.PlaceName = row["PlaceName"].ToString();
                        // A null VersionSetId arrives as an empty string and becomes 0, which the
                        // version pass below treats as having no predecessor to compare against.
                        thisMeasInfo.VersionSetId = string.IsNullOrEmpty(row["VersionSetId"].ToString()) ? 0 : Convert.ToInt32(row["VersionSetId"].ToString());
                        thisMeasInfo.ProbeTypeId = (ProbeType)(int)Convert.ToDecimal(row["ProbeTypeId"].ToString());
                        thisMeasInfo.ProbeName = row["ProbeName"].ToString();
                        thisMeasInfo.ApplicationName = row["ApplicationName"].ToString();
                        thisMeasInfo.UsedParamSetId = Convert.ToInt32(row["UsedParamSetId"].ToString());
                        // Missing insulation values stay null instead of becoming 0, so RCh0KOhm
                        // and RCh1KOhm also stay null.
                        thisMeasInfo.RCh0 = string.IsNullOrEmpty(row["ResistanceChannel0"].ToString()) ? (double?)null : Convert.ToDouble(row["ResistanceChannel0"].ToString());
                        thisMeasInfo.RCh1 = string.IsNullOrEmpty(row["ResistanceChannel1"].ToString()) ? (double?)null : Convert.ToDouble(row["ResistanceChannel1"].ToString());
                        thisMeasInfo.ValueDictionary = new SerializableDictionary<string, double?>();
                        thisMeasInfo.MeasurementErrorCode = (ErrorCode)Convert.ToInt32(row["MeasurementErrorCode"].ToString());
                        thisMeasInfo.DecimalDictionary = new SerializableDictionary<string, int?>();
                        thisMeasInfo.DataSourceType = (DataSourceType)row["DataSourceType"];
                        thisMeasInfo.DataSourceModuleIdentifier = row["DataSourceModuleIdentifier"].ToString();
                        // Prefills every known key with null and 0, the same way the Measurement
                        // constructor does.
                        unitsNames.ForEach(v =>
                        {
                            if (!thisMeasInfo.ValueDictionary.ContainsKey(v))
                            {
                                thisMeasInfo.ValueDictionary.Add(v, null);
                                thisMeasInfo.DecimalDictionary.Add(v, 0);
                            }
                        });
                        allMeasInfos.Add((int)row["MeasurementId"], thisMeasInfo);
                    }

                    // A measurement without results has a null Name from the left join, which
                    // reads as "" here, so the view is kept with only its prefilled keys.
                    if (row["Name"].ToString() != "")
                    {
                        // Same key rule as the constructor: for example, "Temperature" with unit
                        // "°C" gives "Temper(°C)". A key not in the prefill list is added by the
                        // indexer.
                        string thisName = row["Name"].ToString().Length > 6 ? row["Name"].ToString().Substring(0, 6) : row["Name"].ToString();
                        thisName = thisName + "(" + allUnits.Find(u => u.Id == Convert.ToInt32(row["UnitId"].ToString())).Abbreviation + ")";
                        allMeasInfos[(int)row["MeasurementId"]].ValueDictionary[thisName] = Convert.ToDouble(row["Value"].ToString());
                        allMeasInfos[(int)row["MeasurementId"]].DecimalDictionary[thisName] = Convert.ToInt32(row["NumberOfDecimals"].ToString());
                    }
                }
            }

            // The views are changed in place below, so the list returned already carries the
            // change flags.
            List<MeasurementInfoView> retVal = allMeasInfos.Values.ToList();
            int currentverionSetId = 0;
            string lastSetName = string.Empty;
            // Compares each measurement with the one just before it in ascending id order, inside
            // this page only, so the oldest item of a page is never flagged.
            foreach (MeasurementInfoView thisMeasInfo in retVal.OrderBy(m => m.MeasurementId))
            {
                // Example: ids 10 and 11 with set 5 labelled "A - 1", then id 12 with set 7. Id 12
                // gets SettingsFrom "A - 1", SettingsFromId 5 and ParameterChange true. A
                // measurement that follows one with VersionSetId 0 is not flagged.
                if (currentverionSetId != 0 && currentverionSetId != thisMeasInfo.VersionSetId)
                {
                    thisMeasInfo.SettingsChanges = "Settings have changed";
                    thisMeasInfo.SettingsFrom = lastSetName;
                    thisMeasInfo.SettingsFromId = currentverionSetId;
                    thisMeasInfo.ParameterChange = true;
                }
                currentverionSetId = thisMeasInfo.VersionSetId;
                lastSetName = thisMeasInfo.SettingsTo;
            }
            return retVal;
        }
        #endregion PUBLIC METHODS
    }
}
