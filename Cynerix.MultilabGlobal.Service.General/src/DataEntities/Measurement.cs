/*
 * Stores and retrieves measurements: the metadata of one measurement together with its channels,
 * calculated results, insulation checks and raw probe-detection samples. Saving goes through a
 * TransactionalExecuter. Save inserts the Measurement row first and reads its identity, and every
 * child row written after that uses this id, so SaveMeasurement runs all of it in one transaction.
 * The static readers load the Measurement row and then fill the child lists through a single
 * DataManager. Other static helpers build the header labels for display values, delete old or
 * flagged measurements in batches, keep a measurement counter in DatabaseMaintenance, check the
 * database log size and collect the settings that applied to a saved measurement.
 */
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.DataEntitiesReadOnly;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils.Xml;
using Cynerix.iM2.Logging;
using Cynerix.iM2.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Module;
using System.Configuration;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.Application;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Class for holding the evaluated/calculated results and the metadata (i.e timestamp, probetype)
    /// </summary>
    [KnownType(typeof(CalculatedResult))]
    [KnownType(typeof(EvaluatedResult))]
    [KnownType(typeof(Channel))]
    [KnownType(typeof(ProbeType))]
    [KnownType(typeof(MeasurementInsulationCheck))]
    public class Measurement : DataEntityBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the measurement identifier.
        /// </summary>
        /// <value>The measurement identifier.</value>
        public int MeasurementId { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        [LoadDateTimeKind(DateTimeKind.Local)]
        public DateTime Timestamp { get; set; }

        public string ApplicationDisplayName { get; set; }

        /// <summary>
        /// Sorts the measurement into a display group by how many whole calendar days lie between
        /// the local date today and the date of Timestamp. The time of day is ignored because both
        /// sides are reduced to Date.
        /// </summary>
        public string GroupDescription
        {
            get
            {
                // Example: today is the 10th. A timestamp on the 10th gives 0 and "Today …", one
                // on the 9th gives 1 and "Yesterday …", one on the 5th gives 5 and "This week",
                // and one on the 1st gives 9 and "Older".
                Int32 diff = DateTime.Now.Date.Subtract(Timestamp.Date).Days;

                if (diff == 0)
                {
                    return "Today " + Timestamp.ToShortDateString();
                }
                else
                    if (diff < 2 && diff > 0)
                    {
                        return "Yesterday " + Timestamp.ToShortDateString();
                    }
                    else
                        if (diff < 7 && diff >= 2)
                        {
                            // Covers differences of 2 to 6 days. This is a rolling window counted
                            // back from today, not the calendar week.
                            return "This week";
                        }
                        else
                        {
                            // Reached for 7 days or more, and also for a negative difference,
                            // which happens when Timestamp lies after today.
                            return "Older";
                        }
            }
        }

        /// <summary>
        /// Gets or sets the measurement error code.
        /// </summary>
        /// <value>The measurement error code.</value>
        public ErrorCode MeasurementErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the heat number.
        /// </summary>
        /// <value>The heat number.</value>
        public string HeatNumber { get; set; }

        /// <summary>
        /// Gets or sets the probe type.
        /// </summary>
        /// <value>The probe type.</value>
        public ProbeType ProbeType { get; set; }

        /// <summary>
        /// Gets the calulated results.
        /// </summary>
        /// <value>The calulated results.</value>
        public List<CalculatedResult> CalulatedResults
        {
            // Returns the internal list itself rather than a copy, so callers that add to it
            // change what Save later writes.
            get { return this._calculatedResults; }
        }

        /// <summary>
        /// Gets the calulated results.
        /// </summary>
        /// <value>The calulated results.</value>
        public List<ResultBase> DisplayResults
        {
            // Stays empty unless GetFullMeasurementById filled it. There it has six slots indexed
            // by display position, and a slot stays null when no result is configured for it.
            get { return this._displayResults; }
        }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>The channels.</value>
        public List<Channel> Channels
        {
            // Returns the live internal list. The readers replace it as a whole, so a reference
            // taken before a load points to the old list.
            get { return _channels; }
        }

        /// <summary>
        /// Insulation Checks for Measurement
        /// </summary>
        public List<MeasurementInsulationCheck> InsulationChecks { get; set; }

        /// <summary>
        /// Parameter set which was used for the measurement
        /// @deprecated use MeasurementSetting from rpc interface
        /// </summary>
        public int UsedParamSetId { get; set; }

        /// <summary>
        /// Number of used place configuration set
        /// @deprecated use MeasurementSetting from rpc interface
        /// </summary>
        public int UsedPlaceConfigSetId { get; set; }

        /// <summary>
        /// TimeStamp of the Cold Junktion Compensation
        /// @deprecated use CjcSample from rpc interface
        /// </summary>
        public decimal? CjcTimeStamp { get; set; }

        /// <summary>
        /// Temperature Cold Junktion Compensation
        /// @deprecated use CjcSample from rpc interface
        /// </summary>
        public decimal? CjcTemp { get; set; }

        /// <summary>
        /// TimeStamp of the Temperature Module
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public decimal? ModuleTimeStamp { get; set; }

        /// <summary>
        /// Temperature measured by the Module
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public decimal? ModuleTemp { get; set; }

        /// <summary>
        /// Samples
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public List<InstrumentSample> SamplesBufferBeforeProbeDetection { get; set; }

        /// <summary>
        /// Samples
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public List<InstrumentSample> SamplesBufferAfterProbeDetection { get; set; }

        /// <summary>
        /// Used Mode for temperature measurement
        /// @deprecated use MeasurementSetting from rpc interface
        /// </summary>
        public TemperatureMode TempMode { get; set; }

        /// <summary>
        /// Place of the Measurement
        /// @deprecated use MeasurementSetting from rpc interface
        /// </summary>
        public Places MeasurementPlace { get; set; }

        /// <summary>
        /// Setting, if measurement was performed, while the CHECKmate module was connected
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public bool IsCheckmateMeasurement { get; set; }

        /// <summary>
        /// Setting, if measurement was performed, through service or by direct module connection
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public DataSourceType DataSourceType { get; set; }

        /// <summary>
        /// Module identifier, when measurement was done directly through module connection without service
        /// NOT needed, not added to rpc-interface
        /// </summary>
        public string DataSourceModuleIdentifier { get; set; }

        #endregion

        #region Members

        /// <summary>
        /// These three lists start empty so that the Add methods and Save work on a new instance.
        /// The static readers assign fresh lists loaded from the database.
        /// </summary>
        private List<CalculatedResult> _calculatedResults = new List<CalculatedResult>();
        private List<ResultBase> _displayResults = new List<ResultBase>();
        private List<Channel> _channels = new List<Channel>();

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Measurement" /> class.
        /// </summary>
        public Measurement()
        {
            // A new measurement starts without an error and with an empty insulation list, so Save
            // can enumerate InsulationChecks without a null check. MeasurementId stays 0, which is
            // what SaveMeasurement needs before it will save.
            MeasurementErrorCode = ErrorCode.NO_ERROR;
            InsulationChecks = new List<MeasurementInsulationCheck>();
        }

        /// <summary>
        /// Sets the id as well. An instance built this way has a non-zero MeasurementId, so
        /// SaveMeasurement does nothing with it unless the id is 0.
        /// </summary>
        public Measurement(Int32 Id)
        {
            MeasurementErrorCode = ErrorCode.NO_ERROR;
            InsulationChecks = new List<MeasurementInsulationCheck>();
            MeasurementId = Id;
        }



        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a channel to the measurement
        /// </summary>
        /// <param name="channel">The channel to add</param>
        public void AddChannel(Channel channel)
        {
            // Appends without checking for an existing ChannelNumber. AddSampleToChannel later
            // picks the first match, so a duplicate channel number would never receive samples.
            _channels.Add(channel);
        }



        /// <summary>
        /// Stores the given insulation value for a measurement
        /// </summary>
        public static void AddInsulationValue(Int32? measurementId, MeasurementInsulationCheck value)
        {
            // Saves one insulation check for an existing measurement in its own transaction,
            // separate from any measurement save. A failure is logged and rolled back but not
            // rethrown, so the caller gets no sign of it.
            TransactionalExecuter transactionalExecuter = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted);

            try
            {
                transactionalExecuter.BeginTransaction();
                SerializableDictionary<String, Object> parameters = new SerializableDictionary<String, Object>();
                // The key has no @ prefix. The same key is used when Save passes the measurement
                // id to each insulation check, so MeasurementInsulationCheck.Save reads it under
                // this name.
                parameters.Add("MeasurementID", measurementId);
                value.Save(transactionalExecuter, parameters);
                transactionalExecuter.Commit();
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, String.Format("Exception adding insulation value for measurement id = {0}", measurementId), System.Diagnostics.TraceEventType.Error, PriorityFilter.Medium);
                // The rollback comes after logging. The exception is then swallowed, so nothing
                // from this insulation value is kept.
                transactionalExecuter.Rollback();
            }
        }

        /// <summary>
        /// Adds the sample to channel.
        /// </summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="channelSample">The channel sample.</param>
        public void AddSampleToChannel(Int32 channelNumber, ChannelSample channelSample)
        {
            // Finds the channel by its ChannelNumber value, not by its position in the list. When
            // no channel matches, the sample is dropped without notice, so channels must be added
            // before their samples.
            Channel channel = _channels.FirstOrDefault(c => c.ChannelNumber == channelNumber);

            if (channel != null)
            {
                channel.Samples.Add(channelSample);
            }
        }

        /// <summary>
        /// Adds a calculated result to the measuement
        /// </summary>
        /// <param name="calculatedResult">The calculated result to add</param>
        public void AddCalculatedResult(CalculatedResult calculatedResult)
        {
            _calculatedResults.Add(calculatedResult);
        }

        /// <summary>
        /// Adds the evaluated result to the given channel.
        /// </summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="evaluatedResult">The evaluated result.</param>
        public void AddEvaluatedResultToChannel(Int32 channelNumber, EvaluatedResult evaluatedResult)
        {
            // Unlike AddSampleToChannel, channelNumber is used here as a position in the channel
            // list. The channel must therefore sit at that index, and an index past the end throws
            // ArgumentOutOfRangeException.
            _channels[channelNumber].EvaluatedResults.Add(evaluatedResult);
        }

        /// <summary>
        /// Sets the measurement time to current.
        /// </summary>
        public void SetMeasurementTimeToCurrent()
        {
            // SpecifyKind changes only the kind flag on the local clock value; the date and time
            // are not converted. This value is what Save writes as @TimeStamp.
            this.Timestamp = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
        }

        /// <summary>
        /// Sets the channel error.
        /// </summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="errCode">The err code.</param>
        public void SetChannelError(Int32 channelNumber, ErrorCode errCode)
        {
            // channelNumber is a list position, checked against Count. Example: with 2 channels,
            // position 1 passes because 2 >= 2 and is set, while position 2 fails because 2 >= 3
            // is false, so it is skipped without an error.
            if (_channels.Count >= channelNumber + 1)
            {
                _channels[channelNumber].ChannelErrorCode = errCode;
            }
        }

        /// <summary>
        /// Saves the measurement to database
        /// </summary>
        public void SaveMeasurement()
        {
            // Only a measurement that has not been stored yet is saved. Save sets MeasurementId
            // from the identity, so a second call after a successful save does nothing.
            if (this.MeasurementId == 0)
            {
                //Excute all necessary Save-Logic in one Transation
                TransactionalExecuter transActionExecuter = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted);
                try
                {
                    transActionExecuter.BeginTransaction();
                    // Save inserts the Measurement row, then the channels, calculated results,
                    // samples and insulation checks, and then increments the counter, all on this
                    // one executer. Everything commits or rolls back together.
                    Save(transActionExecuter);

                    transActionExecuter.Commit();
                }
                catch (System.Exception ex)
                {
                    // Any failure rolls back the whole measurement with all its children and is
                    // logged; the id is reset, so the caller sees the save failed.
                    transActionExecuter.Rollback();
                    this.MeasurementId = 0;
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "Exception saving measurement");
                }
            }
        }

        /// <summary>
        /// Saves the measurement diagnostic data to an XML file on the disk
        /// </summary>
        public void SaveToXml()
        {
            try
            {
                // Converts this measurement to the XML model and serializes it. Any failure in
                // either step is only logged, so a failed export never interrupts the caller.
                Utils.Xml.Model.XmlMeasurement model = XmlExport.ConvertToXmlModel(this);
                XmlExport.Serialize(model);
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Unable to save diagnostic measurement data", CategorySource.General);
            }
        }



        /// <summary>
        /// Gets all display values measurements.
        /// </summary>
        /// <returns>List of all Units of measurement.</returns>
        public static List<String> GetAllDisplayValuesMeasurements()
        {
            // Builds the column header labels for display values. Labels in the first list, the
            // measurement group, come before those in the second, and CJ labels are appended last.
            // The labels come from three sources in turn: the configured evaluations of both
            // places, the distinct evaluation types that appear in stored evaluated results, and
            // the formulas.
            List<String> familyTypeMeas = new List<String>();
            List<String> familyTypeSlac = new List<String>();


            // Each entry pairs the parameter that holds an evaluation type id with the parameter
            // that holds the unit id for the same evaluation.
            SerializableDictionary<ParameterName, ParameterName> evalNamePairs = new SerializableDictionary<ParameterName, ParameterName>();
            evalNamePairs.Add(ParameterName.EvaluationNameFirstChannel, ParameterName.EvaluationUnitFirstChannel);
            evalNamePairs.Add(ParameterName.EvaluationNameSecondChannel, ParameterName.EvaluationUnitSecondChannel);
            evalNamePairs.Add(ParameterName.SlacEvaluationName, ParameterName.SlacEvaluationUnit);
            evalNamePairs.Add(ParameterName.TapTipPrimaryChannelEvaluationName, ParameterName.TapTipPrimaryChannelEvaluationUnit);
            evalNamePairs.Add(ParameterName.TapTipSecondaryChannelEvaluationName, ParameterName.TapTipSecondaryChannelEvaluationUnit);
            evalNamePairs.Add(ParameterName.DDLEvalTypeFirstChannel, ParameterName.DDLEvalUnitFirstChannel);
            evalNamePairs.Add(ParameterName.DDLEvalTypeSecondChannel, ParameterName.DDLEvalUnitSecondChannel);
            evalNamePairs.Add(ParameterName.EconoCarbChannelEvaluationName, ParameterName.EconoCarbChannelEvaluationUnit);

            // Both lookup lists are loaded once and searched in memory for every parameter pair
            // and place. Units are loaded in English, so the abbreviations in the labels are the
            // English ones.
            List<EvaluationTypeEntity> allEvalTypes = EvaluationTypeEntity.SelectAll();
            List<Unit> allUnits = Unit.SelectAll(LanguageEnum.ENG);


            // Each parameter pair is read for both places, so the two loops give up to 16
            // configured labels before duplicates are removed.
            var _places = new List<Places> { Places.Place1, Places.Place2 };
            foreach (KeyValuePair<ParameterName, ParameterName> namesPair in evalNamePairs)
            {

                foreach (Places place in _places)
                {
                    // SingleOrDefault throws if two entries share the id. The next line reads
                    // Description and Abbreviation from the results, so each configured evaluation
                    // type id and unit id must exist in the loaded lists.
                    EvaluationTypeEntity evalType = allEvalTypes.SingleOrDefault(ete =>
                   ete.EvaluationTypeId == SystemConfigurator.Instance.GetParameterValue<Int32>(place, namesPair.Key));

                    Unit unit = allUnits.SingleOrDefault(u => u.Id == SystemConfigurator.Instance.GetParameterValue<Int32>(place, namesPair.Value));
                    // The label keeps at most the first six characters of the description,
                    // followed by the unit abbreviation in parentheses. Example: "Temperature"
                    // with unit "°C" gives "Temper(°C)", and "EMF" with "mV" gives "EMF(mV)".
                    String evalTypeToAdd = (evalType.Description.Length > 6 ? evalType.Description.Substring(0, 6) : evalType.Description) + "(" + unit.Abbreviation + ")";


                    // A label is added only if neither list holds it yet. Two descriptions that
                    // share their first six characters and the same unit therefore collapse into
                    // one header.
                    if (!familyTypeMeas.Contains(evalTypeToAdd) && !familyTypeSlac.Contains(evalTypeToAdd))
                    {
                        // Evaluation type ids 1 and 2 go to the measurement group and every other
                        // id to the second group. The order within each group is the order in
                        // which labels are first seen.
                        if (evalType.EvaluationTypeId == 1 || evalType.EvaluationTypeId == 2)
                            familyTypeMeas.Add(evalTypeToAdd);
                        else
                            familyTypeSlac.Add(evalTypeToAdd);
                    }


                }


            }

            using (DataManager executer = new DataManager())
            {
                // Adds labels for evaluation types that exist in stored results, including those
                // no longer configured. The columns are read by position: description,
                // abbreviation, id.
                string query = "SELECT DISTINCT  EvaluationType.Description,Unit.Abbreviation, EvaluationType.EvaluationTypeId FROM EvaluatedResult INNER JOIN Unit ON EvaluatedResult.UnitId = Unit.UnitId INNER " +
                 "JOIN EvaluationType ON EvaluatedResult.EvaluationTypeId = EvaluationType.EvaluationTypeId ";
                DataTable tableEv = executer.ExecuteSelect(query, null, null);
                foreach (DataRow dr in tableEv.Rows)
                {

                    String evalTypeToAdd = (dr[0].ToString().Length > 6 ? dr[0].ToString().Substring(0, 6) : dr[0].ToString()) + "(" + dr[1].ToString() + ")";
                    if (!familyTypeMeas.Contains(evalTypeToAdd) && !familyTypeSlac.Contains(evalTypeToAdd))
                    {
                        // The id is compared as text, so "1" and "2" select the measurement group
                        // exactly as the numeric check on the configured types does.
                        if (dr[2].ToString().Equals("1") || dr[2].ToString().Equals("2"))
                            familyTypeMeas.Add(evalTypeToAdd);
                        else
                            familyTypeSlac.Add(evalTypeToAdd);
                    }

                }
            }


            StringBuilder query2 = new StringBuilder();
            // The LEFT OUTER JOIN keeps formulas without a unit. A missing abbreviation reads as
            // DBNull, whose ToString gives an empty string, so such a label has nothing between
            // the parentheses.
            query2.Append("SELECT        Formula.DisplayName, Unit.Abbreviation, Formula.EvaluationTypeId FROM Formula LEFT OUTER JOIN Unit ON Formula.UnitId = Unit.UnitId ");

            using (DataManager executer = new DataManager())
            {
                DataTable table = executer.ExecuteSelect(query2.ToString(), null, null);
                foreach (DataRow dr in table.Rows)
                {
                    String evalTypeToAdd = (dr[0].ToString().Length > 6 ? dr[0].ToString().Substring(0, 6) : dr[0].ToString()) + "(" + dr[1].ToString() + ")";
                    if (!familyTypeMeas.Contains(evalTypeToAdd) && !familyTypeSlac.Contains(evalTypeToAdd))
                    {
                        // For formulas, the evaluation type ids 1001 and 1002 put the label into
                        // the measurement group.
                        if (dr[2].ToString().Equals("1001") || dr[2].ToString().Equals("1002"))
                            familyTypeMeas.Add(evalTypeToAdd);
                        else
                            familyTypeSlac.Add(evalTypeToAdd);
                    }

                }
            }


            // Concat keeps the measurement group in front of the second group. The two CJ labels
            // are appended without a duplicate check, so they are always the last two entries.
            List<String> headerResults = familyTypeMeas.Concat(familyTypeSlac).ToList();
            headerResults.Add("CJ(°C)");
            headerResults.Add("CJ(°F)");

            return headerResults;
        }


        /// <summary>
        /// Same three sources and the same six-character labels as GetAllDisplayValuesMeasurements,
        /// but each label is paired with a family id. Duplicates are judged on the whole pair, so
        /// one label can appear twice when it comes with two different family ids.
        /// </summary>
        public static List<KeyValuePair<string, int>> GetAllDisplayValuesMeasurementsWithType()
        {
            List<KeyValuePair<String, Int32>> familyTypeMeas = new List<KeyValuePair<string, int>>();
            List<KeyValuePair<String, Int32>> familyTypeSlac = new List<KeyValuePair<string, int>>();


            SerializableDictionary<ParameterName, ParameterName> evalNamePairs = new SerializableDictionary<ParameterName, ParameterName>();
            evalNamePairs.Add(ParameterName.EvaluationNameFirstChannel, ParameterName.EvaluationUnitFirstChannel);
            evalNamePairs.Add(ParameterName.EvaluationNameSecondChannel, ParameterName.EvaluationUnitSecondChannel);
            evalNamePairs.Add(ParameterName.SlacEvaluationName, ParameterName.SlacEvaluationUnit);
            evalNamePairs.Add(ParameterName.TapTipPrimaryChannelEvaluationName, ParameterName.TapTipPrimaryChannelEvaluationUnit);
            evalNamePairs.Add(ParameterName.TapTipSecondaryChannelEvaluationName, ParameterName.TapTipSecondaryChannelEvaluationUnit);
            evalNamePairs.Add(ParameterName.DDLEvalTypeFirstChannel, ParameterName.DDLEvalUnitFirstChannel);
            evalNamePairs.Add(ParameterName.DDLEvalTypeSecondChannel, ParameterName.DDLEvalUnitSecondChannel);
            evalNamePairs.Add(ParameterName.EconoCarbChannelEvaluationName, ParameterName.EconoCarbChannelEvaluationUnit);

            List<EvaluationTypeEntity> allEvalTypes = EvaluationTypeEntity.SelectAll();
            List<Unit> allUnits = Unit.SelectAll(LanguageEnum.ENG);


            var _places = new List<Places> { Places.Place1, Places.Place2 };

            foreach (KeyValuePair<ParameterName, ParameterName> namesPair in evalNamePairs)
            {
                foreach (Places place in _places)
                {
                    EvaluationTypeEntity evalType = allEvalTypes.SingleOrDefault(ete =>
                   ete.EvaluationTypeId == SystemConfigurator.Instance.GetParameterValue<Int32>(place, namesPair.Key));

                    Unit unit = allUnits.SingleOrDefault(u => u.Id == SystemConfigurator.Instance.GetParameterValue<Int32>(place, namesPair.Value));
                    String evalTypeToAdd = (evalType.Description.Length > 6 ? evalType.Description.Substring(0, 6) : evalType.Description) + "(" + unit.Abbreviation + ")";
                    // The family comes from the configured evaluation type and is stored as its
                    // integer value.
                    KeyValuePair<string, Int32> evalTypeAndFamilyToAdd = new KeyValuePair<string, int>(evalTypeToAdd, (Int32)evalType.Family);

                    // KeyValuePair compares both key and value, so "Temper(°C)" with family 1 and
                    // "Temper(°C)" with family 2 count as different entries here.
                    if (!familyTypeMeas.Contains(evalTypeAndFamilyToAdd) && !familyTypeSlac.Contains(evalTypeAndFamilyToAdd))
                    {                              
                        if (evalType.EvaluationTypeId == 1 || evalType.EvaluationTypeId == 2)
                            familyTypeMeas.Add(evalTypeAndFamilyToAdd);
                        else if (!familyTypeSlac.Contains(evalTypeAndFamilyToAdd))
                            familyTypeSlac.Add(evalTypeAndFamilyToAdd);
                    }
                }
            }

            using (DataManager executer = new DataManager())
            {
                string query = "SELECT DISTINCT  EvaluationType.Description,Unit.Abbreviation, EvaluationType.EvaluationTypeId,EvaluationType.FamilyId FROM EvaluatedResult INNER JOIN Unit ON EvaluatedResult.UnitId = Unit.UnitId INNER " +
                "JOIN EvaluationType ON EvaluatedResult.EvaluationTypeId = EvaluationType.EvaluationTypeId ";
                DataTable tableEv = executer.ExecuteSelect(query, null, null);
                foreach (DataRow dr in tableEv.Rows)
                {
                    String evalTypeToAdd = (dr[0].ToString().Length > 6 ? dr[0].ToString().Substring(0, 6) : dr[0].ToString()) + "(" + dr[1].ToString() + ")";
                    // The cast unboxes the FamilyId column directly. It works only while the
                    // column is returned as a 32-bit integer and is not null.
                    KeyValuePair<string, Int32> evalTypeAndFamilyToAdd = new KeyValuePair<string, int>(evalTypeToAdd, (Int32)dr[3]);

                    if (!familyTypeMeas.Contains(evalTypeAndFamilyToAdd) && !familyTypeSlac.Contains(evalTypeAndFamilyToAdd))
                    {
                        // In this query, evaluation type ids "2" and "3" select the measurement
                        // group. Every other id goes to the second group.
                        if (dr[2].ToString().Equals("2") || dr[2].ToString().Equals("3"))
                            familyTypeMeas.Add(evalTypeAndFamilyToAdd);
                        else
                            familyTypeSlac.Add(evalTypeAndFamilyToAdd);
                    }
                }
            }


            StringBuilder query2 = new StringBuilder();
            query2.Append("SELECT        Formula.DisplayName, Unit.Abbreviation, Formula.EvaluationTypeId FROM Formula LEFT OUTER JOIN Unit ON Formula.UnitId = Unit.UnitId ");

            using (DataManager executer = new DataManager())
            {
                DataTable table = executer.ExecuteSelect(query2.ToString(), null, null);
                foreach (DataRow dr in table.Rows)
                {
                    String evalTypeToAdd = (dr[0].ToString().Length > 6 ? dr[0].ToString().Substring(0, 6) : dr[0].ToString()) + "(" + dr[1].ToString() + ")";
                    // Every formula label is given the Calculated family, whatever the formula's
                    // own evaluation type is. The evaluation type is used only to choose the
                    // group.
                    KeyValuePair<string, Int32> evalTypeAndFamilyToAdd = new KeyValuePair<string, int>(evalTypeToAdd, (Int32)EvaluationFamily.Calculated);


                    if (!familyTypeMeas.Contains(evalTypeAndFamilyToAdd) && !familyTypeSlac.Contains(evalTypeAndFamilyToAdd))
                    {
                        if (dr[2].ToString().Equals("1001") || dr[2].ToString().Equals("1002"))
                            familyTypeMeas.Add(evalTypeAndFamilyToAdd);
                        else
                            familyTypeSlac.Add(evalTypeAndFamilyToAdd);
                    }



                }
            }
            // Measurement-group pairs come first and the rest follow. Unlike the plain label list,
            // no CJ entries are appended here.
            return familyTypeMeas.Concat(familyTypeSlac).ToList();
        }

        /// <summary>
        /// Stores the given measurement
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "It's okay to validate in ExecuteSave method.")]
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<String, Object> parameters = null)
        {
            // Writes the measurement and all its children through the executer the caller passes
            // in. It neither begins nor commits a transaction, so the caller owns the transaction,
            // as SaveMeasurement does. The parameters argument is not used.
            using (new ExecutionLogger("Save measurement", CategorySource.Database))
            {
                StringBuilder queryBuilder = new StringBuilder();
                // The SQL column PlaceSequenceId is filled from @MeasurementPlace and
                // ApplicationDisplayName from @appName. Every placeholder in VALUES must have a
                // matching key in parmList below.
                queryBuilder.Append("INSERT INTO MEASUREMENT (ProbeTypeId, UsedParamSetId, UsedPlaceConfigSetId, TimeStamp, HeatNumber, ErrorCodeID,CjcTimeStamp, CjcTemp, ModuleTimeStamp, ModuleTemp,TemperatureModeId, PlaceSequenceId,ApplicationDisplayName,IsCheckmateMeasurement,DataSourceType,DataSourceModuleIdentifier,MarkedForRemoval)");
                queryBuilder.Append("VALUES (@ProbeTypeId, @UsedParamSetId, @UsedPlaceConfigSetId, @TimeStamp, @HeatNumber, @ErrorCodeID, @CjcTimeStamp, @CjcTemp, @ModuleTimeStamp, @ModuleTemp, @TemperatureModeId, @MeasurementPlace, @appName, @IsCheckmateMeasurement,@DataSourceType,@DataSourceModuleIdentifier,@MarkedForRemoval)");

                SerializableDictionary<String, Object> parmList = new SerializableDictionary<String, Object>();
                parmList.Add("@ProbeTypeId", (Int32)this.ProbeType);
                parmList.Add("@UsedParamSetId", this.UsedParamSetId);
                parmList.Add("@UsedPlaceConfigSetId", this.UsedPlaceConfigSetId);
                parmList.Add("@TimeStamp", this.Timestamp);
                parmList.Add("@HeatNumber", this.HeatNumber);
                parmList.Add("@ErrorCodeID", (Int32)this.MeasurementErrorCode);
                parmList.Add("@CjcTimeStamp", this.CjcTimeStamp);
                parmList.Add("@CjcTemp", this.CjcTemp);
                parmList.Add("@ModuleTimeStamp", this.ModuleTimeStamp);
                parmList.Add("@ModuleTemp", this.ModuleTemp);
                // TempMode is dereferenced here, so a measurement must have its temperature mode
                // set before it is saved.
                parmList.Add("@TemperatureModeId", this.TempMode.TemperatureModeId);
                parmList.Add("@MeasurementPlace", (Int32)this.MeasurementPlace);
                parmList.Add("@appName", this.ApplicationDisplayName);
                parmList.Add("@IsCheckmateMeasurement", this.IsCheckmateMeasurement);
                parmList.Add("@DataSourceType", (Int32)this.DataSourceType);
                parmList.Add("@DataSourceModuleIdentifier", this.DataSourceModuleIdentifier);
                // A new measurement is never flagged for removal. CleanupFlaggedMeasurements
                // deletes only rows where this is 1, and the readers show only rows where it is 0.
                parmList.Add("@MarkedForRemoval", 0);

                executer.ExecuteSave(queryBuilder.ToString(), parmList);
                // The identity of the row just inserted is read on the same executer, before any
                // child insert can change it. Every child row below uses this id as its foreign
                // key.
                Int32 measurementID = executer.GetScopeIdentity();
                this.MeasurementId = measurementID;
                SerializableDictionary<String, Object> measurementParams = new SerializableDictionary<string, object>();
                measurementParams.Add("@MeasurementId", measurementID);

                // Each channel saves itself together with its own children, using the new
                // measurement id passed under "@MeasurementId".
                this.Channels.ForEach(channel =>
                {
                    channel.Save(executer, measurementParams);
                });

                // Only the calculated results held directly by the measurement are saved here.
                // Evaluated results belong to channels and are written by the channel saves above.
                this._calculatedResults.ForEach(result =>
                {
                    result.Save(executer, measurementParams);
                });

                // One INSERT text is shared by both sample buffers. Only the parameter values
                // change, and the last column records whether a row was captured before or after
                // probe detection.
                StringBuilder insertString = new StringBuilder();
                insertString.Append("INSERT INTO MeasurementProbeDetectionSample ");
                insertString.Append("(MeasurementId\t,TimeStamp, ChannelNumber, IsValid,Voltage,Temperature,Resistance,BeforeAfterProbeDetection) ");
                insertString.Append("VALUES (@MeasurementId\t,@TimeStamp, @ChannelNumber, @IsValid,@Voltage,@Temperature,@Resistance,@BeforeAfterProbeDetection) ");

                if (SamplesBufferBeforeProbeDetection != null)
                {
                    // Samples whose Timestamp is -1 are skipped. ToList copies the filtered
                    // sequence before the loop starts.
                    foreach (InstrumentSample smpl in SamplesBufferBeforeProbeDetection.Where(smpl => smpl.Timestamp != -1).ToList())
                    {
                        // The channel number is the position of the value within the sample's
                        // Values, starting at 0. Example: a sample with three values writes rows
                        // for channels 0, 1 and 2.
                        Int32 channelNumber = 0;
                        foreach (InstrumentSampleValue value in smpl.Values)
                        {
                            SerializableDictionary<String, Object> values = new SerializableDictionary<string, object>();
                            values.Add("@MeasurementId", measurementID);
                            values.Add("@TimeStamp", smpl.Timestamp);
                            values.Add("@ChannelNumber", channelNumber);
                            values.Add("@IsValid", value.IsValid);

                            // NaN readings are replaced by DataAquisitionConstants.NanValue before
                            // saving. Voltage, temperature and resistance are each checked on
                            // their own.
                            if (double.IsNaN(value.Voltage))
                            {
                                values.Add("@Voltage", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Voltage", value.Voltage);
                            }

                            if (double.IsNaN(value.Temperature))
                            {
                                values.Add("@Temperature", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Temperature", value.Temperature);
                            }

                            if (double.IsNaN(value.Resistance))
                            {
                                values.Add("@Resistance", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Resistance", value.Resistance);
                            }

                            // "B" marks samples from the buffer recorded before probe detection.
                            values.Add("@BeforeAfterProbeDetection", "B");


                            executer.ExecuteSave(insertString.ToString(), values);
                            channelNumber++;
                        }
                    }
                }
                // Handled exactly like the buffer above; a null buffer is skipped.
                if (SamplesBufferAfterProbeDetection != null)
                {
                    foreach (InstrumentSample smpl in SamplesBufferAfterProbeDetection.Where(smpl => smpl.Timestamp != -1).ToList())
                    {
                        Int32 channelNumber = 0;
                        foreach (InstrumentSampleValue value in smpl.Values)
                        {
                            SerializableDictionary<String, Object> values = new SerializableDictionary<string, object>();
                            values.Add("@MeasurementId", measurementID);
                            values.Add("@TimeStamp", smpl.Timestamp);
                            values.Add("@ChannelNumber", channelNumber);
                            values.Add("@IsValid", value.IsValid);

                            if (double.IsNaN(value.Voltage))
                            {
                                values.Add("@Voltage", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Voltage", value.Voltage);
                            }

                            if (double.IsNaN(value.Temperature))
                            {
                                values.Add("@Temperature", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Temperature", value.Temperature);
                            }

                            if (double.IsNaN(value.Resistance))
                            {
                                values.Add("@Resistance", DataAquisitionConstants.NanValue);
                            }
                            else
                            {
                                values.Add("@Resistance", value.Resistance);
                            }

                            // "A" marks samples from the buffer recorded after probe detection.
                            values.Add("@BeforeAfterProbeDetection", "A");

                            executer.ExecuteSave(insertString.ToString(), values);
                            channelNumber++;
                        }
                    }
                }

                // The insulation checks get the measurement id under the key "MeasurementID", the
                // same key that AddInsulationValue uses.
                if (InsulationChecks != null)
                {
                    SerializableDictionary<String, Object> parameters2 = new SerializableDictionary<string, object>();
                    parameters2.Add("MeasurementID", measurementID);

                    foreach (MeasurementInsulationCheck insulation in InsulationChecks)
                    {
                        insulation.Save(executer, parameters2);
                    }
                }

                // The counter is raised inside the same transaction. It only goes up when the
                // whole measurement commits.
                UpdateMeasurementCounter(executer);
            }
        }

        /// <summary>
        /// Gets the latest measurements.
        /// </summary>
        /// <param name="numberOfMeasurements">The number of measurements.</param>
        /// <returns>List with the latest measurements</returns>
        public static List<Measurement> GetLatestMeasurements(Int32 numberOfMeasurements)
        {
            StringBuilder queryBuilder = new StringBuilder();
            // The count is written into TOP as text. The aliases give the result columns the names
            // of the Measurement properties, for example ErrorCodeID is read as
            // MeasurementErrorCode. Rows flagged for removal are left out, and the newest come
            // first.
            queryBuilder.Append("SELECT    TOP (" + numberOfMeasurements.ToString() + ")   MeasurementId, TimeStamp, ErrorCodeID AS MeasurementErrorCode, HeatNumber, ProbeTypeId AS ProbeType, UsedParamSetId, UsedPlaceConfigSetId, CjcTimeStamp, CjcTemp, ModuleTimeStamp, ModuleTemp, PlaceSequenceId MeasurementPlace ");
            queryBuilder.Append("FROM         Measurement AS m ");
            queryBuilder.Append("WHERE MarkedForRemoval = 0 ");
            queryBuilder.Append("ORDER BY TimeStamp DESC ");

            using (DataManager mngr = new DataManager())
            {
                // All evaluation types are loaded once and shared by every result lookup below.
                // This avoids one query per measurement.
                EvaluationTypeEntity[] allEvalTypes = EvaluationTypeEntity.SelectAll().ToArray();
                List<Measurement> results = mngr.ExecuteSelect<Measurement>(queryBuilder.ToString(), null);

                foreach (Measurement measurement in results)
                {
                    // Each measurement's lists are replaced with lists loaded over the same
                    // connection. Channels get their samples and evaluated results, but
                    // DisplayResults, TempMode and InsulationChecks are not loaded.
                    measurement._calculatedResults = CalculatedResult.SelectByMeasurementId(measurement.MeasurementId, allEvalTypes, mngr);
                    measurement._channels = Channel.GetByMeasurementId(measurement.MeasurementId, mngr);


                    foreach (Channel channel in measurement.Channels)
                    {
                        channel.Samples = ChannelSample.GetByChannelId(channel.ChannelId, channel.ChannelType, channel.ChannelNumber, mngr);
                        channel.EvaluatedResults = EvaluatedResult.SelectByMeasurementId(channel.ChannelId, channel.ChannelNumber, measurement.MeasurementId, allEvalTypes, mngr);
                    }

                }
                return results;
            }
        }

        /// <summary>
        /// Gets the latest measurements.
        /// </summary>
        /// <param name="numberOfMeasurements">The number of measurements.</param>
        /// <returns>List with the latest measurements withouth Evaluations</returns>
        public static List<Measurement> GetLatestMeasurementsInfo(Int32 numberOfMeasurements)
        {
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT    TOP (" + numberOfMeasurements.ToString() + ")   MeasurementId, TimeStamp, ErrorCodeID AS MeasurementErrorCode, HeatNumber, ProbeTypeId AS ProbeType, UsedParamSetId, UsedPlaceConfigSetId,CjcTimeStamp, CjcTemp, ModuleTimeStamp, ModuleTemp,  PlaceSequenceId MeasurementPlace ");
            queryBuilder.Append("FROM         Measurement AS m ");
            queryBuilder.Append("WHERE MarkedForRemoval = 0 ");
            queryBuilder.Append("ORDER BY TimeStamp DESC ");

            List<Measurement> results = null;

            using (DataManager mngr = new DataManager())
            {
                // Loads only the Measurement rows. Channels and results keep the empty lists from
                // the field initializers.
                results = mngr.ExecuteSelect<Measurement>(queryBuilder.ToString(), null);
            }

            return results;
        }


        /// <summary>
        /// Gets the active measurement place of the measurement with the given ID.
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns>Measurement Place</returns>
        public static Places GetMeasurementPlace(Int32 measurementId)
        {
            // Stays Undefined when the lookup fails.
            Places placeOfMeasurement = Places.Undefined;
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT  PlaceSequenceId MeasurementPlace\t ");
            queryBuilder.Append("FROM         Measurement AS m ");
            queryBuilder.Append("WHERE MeasurementId = @mId ");

            try
            {
                using (DataManager mngr = new DataManager())
                {
                    // Maps the single PlaceSequenceId column, by its alias, onto MeasurementPlace
                    // of a temporary Measurement.
                    placeOfMeasurement = mngr.ExecuteSelectToObject<Measurement>(queryBuilder.ToString(), new SerializableDictionary<String, Object> { { "@mId", measurementId } }).MeasurementPlace;
                }
            }
            catch
            {
                // Any exception, including one raised when no row matches the id, is swallowed and
                // gives Undefined instead.
                placeOfMeasurement = Places.Undefined;
            }

            return placeOfMeasurement;
        }

        /// <summary>
        /// Gets the measurement by id.
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns>Measurement</returns>
        public static Measurement GetFullMeasurementById(Int32 measurementId)
        {
            // Loads one measurement with everything that belongs to it, including display
            // positions based on the current application configuration. On any failure it returns
            // null.
            Measurement measurement = null;
            try
            {
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT MeasurementId, TimeStamp, ErrorCodeID AS MeasurementErrorCode, HeatNumber, ProbeTypeId AS ProbeType, UsedParamSetId, UsedPlaceConfigSetId,CjcTimeStamp, CjcTemp, ModuleTimeStamp, ModuleTemp,  PlaceSequenceId MeasurementPlace, DataSourceType, DataSourceModuleIdentifier, ApplicationDisplayName ");
                queryBuilder.Append("FROM         Measurement AS m ");
                queryBuilder.Append("WHERE MeasurementId = @mId ");

                SerializableDictionary<String, Object> parmList = new SerializableDictionary<string, object>();
                parmList.Add("@mId", measurementId);

                using (DataManager mngr = new DataManager())
                {
                    // Evaluation types are loaded once and shared by the calculated and evaluated
                    // result lookups below.
                    EvaluationTypeEntity[] allEvalTypes = EvaluationTypeEntity.SelectAll().ToArray();
                    measurement = mngr.ExecuteSelectToObject<Measurement>(queryBuilder.ToString(), parmList);
                    measurement._calculatedResults = CalculatedResult.SelectByMeasurementId(measurement.MeasurementId, allEvalTypes, mngr);
                    measurement.TempMode = GetTemperatureMode(mngr, measurementId);
                    // The display layout comes from the application details that are configured
                    // now for the measurement's place, not from the settings that applied when the
                    // measurement was taken. The probe type picks the application through
                    // GetAppType.
                    List<ApplicationDetails> appSetForPlace = SystemConfigurator.Instance.GetCurrentApplicationDetails()[measurement.MeasurementPlace];

                    ApplicationDetails appSettings = appSetForPlace.Find(d => d.ApplicationTypeId == (Int32)GetAppType(measurement.ProbeType));

                    // fill everything with null first, to store the model values in the correct place.
                    for (Int32 i = 0; i < 6; i++)
                    {
                        // DisplayResults gets six slots, so a result can be stored by index. A
                        // configured display value at position six or higher would therefore
                        // throw.
                        measurement._displayResults.Add(null);
                    }

                    // A calculated result whose evaluation type is one of the configured display
                    // values gets that value's index as its DisplayPosition and is placed in that
                    // slot. All other results get -1 and are not displayed.
                    measurement._calculatedResults.ForEach(c =>
                    {
                        var values = new List<DisplayVariableType>(appSettings.ModelAppDisplay.DisplayValues);

                        DisplayVariableType disp = values.Find(d => d.ID == c.EvaluationTypeId);

                        if (disp != null)
                        {
                            // IndexOf finds the first entry equal to disp. That is the entry Find
                            // just returned, so the position is the first configured slot for this
                            // evaluation type.
                            c.DisplayPosition = values.IndexOf(disp);
                            measurement.DisplayResults[c.DisplayPosition] = c;
                        }
                        else
                        {
                            c.DisplayPosition = -1;
                        }

                    });

                    measurement._channels = Channel.GetByMeasurementId(measurement.MeasurementId, mngr);

                    foreach (Channel channel in measurement.Channels)
                    {
                        channel.Samples = ChannelSample.GetByChannelId(channel.ChannelId, channel.ChannelType, channel.ChannelNumber, mngr);
                        channel.EvaluatedResults = EvaluatedResult.SelectByMeasurementId(channel.ChannelId, channel.ChannelNumber, measurementId, allEvalTypes, mngr);
                        // Evaluated results fill the same six slots with the same rule. They are
                        // processed after the calculated results, so an evaluated result
                        // overwrites a calculated one at the same position, and a later channel
                        // overwrites an earlier one.
                        channel.EvaluatedResults.ForEach(c =>
                        {
                            var values = new List<DisplayVariableType>(appSettings.ModelAppDisplay.DisplayValues);

                            DisplayVariableType disp = values.Find(d => d.ID == c.EvaluationTypeId);

                            if (disp != null)
                            {
                                c.DisplayPosition = values.IndexOf(disp);
                                measurement.DisplayResults[c.DisplayPosition] = c;
                            }
                            else
                            {
                                c.DisplayPosition = -1;
                            }
                        });
                    }

                    // Insulation checks are loaded only by this full read. The other readers keep
                    // the list from the constructor.
                    measurement.InsulationChecks = MeasurementInsulationCheck.GetInsulationChecksByMeasurementId(measurementId, mngr);
                }
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Getting full measurement request from client failed", CategorySource.Measurement);
                // The failure is logged and null is returned. Callers must treat null as "not
                // available".
                measurement = null;
            }

            return measurement;
        }

        /// <summary>
        /// Gets the measurement type depending on Probe type.
        /// </summary>
        /// <param name="probe">The probe.</param>
        /// <returns>measurement type.</returns>
        private static AppType GetAppType(ProbeType probe)
        {
            // Maps a probe type to the application whose display settings apply to it. Temperature
            // probes and probe types not listed fall back to TempCelox.
            switch (probe)
            {
                case ProbeType.Celox:
                case ProbeType.Temperature:
                    return AppType.TempCelox;
                case ProbeType.CeloxSlac:
                    return AppType.Slac;
                case ProbeType.Ddl:
                    return AppType.DDL;
                case ProbeType.Taptip:
                    return AppType.TapTip;
                case ProbeType.EconOCarb:
                    return AppType.Carbon;
                default:
                    return AppType.TempCelox;
            }
        }

        /// <summary>
        /// Reads the stored mode id and resolves it through TemperatureMode.GetById, on the
        /// caller's data manager.
        /// </summary>
        private static TemperatureMode GetTemperatureMode(DataManager dataManager, Int32 measurementId)
        {
            String query = "SELECT TemperatureModeId FROM Measurement WHERE MeasurementId = @MeasurementId";
            SerializableDictionary<String, Object> parameters = new SerializableDictionary<String, Object>();
            parameters.Add("@MeasurementId", measurementId);

            return TemperatureMode.GetById(Convert.ToInt32(dataManager.ExecuteScalar(query, parameters)));
        }

        /// <summary>
        /// Gets the measurement by id.
        /// </summary>
        /// <param name="measurementIds">List of measurement Ids</param>
        /// <returns>List of measurements</returns>
        public static List<Measurement> GetFullMeasurementsById(List<Int32> measurementIds)
        {
            // Returns the measurements in the order of the ids given. Ids without a row are left
            // out, so the result can be shorter than the input.
            List<Measurement> measurementList = new List<Measurement>();
            try
            {
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT MeasurementId, TimeStamp, ErrorCodeID AS MeasurementErrorCode, HeatNumber, ProbeTypeId AS ProbeType, UsedParamSetId, UsedPlaceConfigSetId,CjcTimeStamp, CjcTemp, ModuleTimeStamp, ModuleTemp,  PlaceSequenceId MeasurementPlace, ApplicationDisplayName, DataSourceType, DataSourceModuleIdentifier ");
                queryBuilder.Append("FROM         Measurement AS m ");
                queryBuilder.Append(" WHERE MeasurementId = @id ");

                using (DataManager mngr = new DataManager())
                {
                    EvaluationTypeEntity[] allEvalTypes = EvaluationTypeEntity.SelectAll().ToArray();
                    foreach (Int32 id in measurementIds)
                    {

                        // One query is run per id over the shared connection. Duplicate ids in the
                        // input produce duplicate entries.
                        Measurement measurement = mngr.ExecuteSelectToObject<Measurement>(queryBuilder.ToString(), new SerializableDictionary<String, Object> { { "@id", id } });
                        // Unlike GetFullMeasurementById, this loads neither TempMode,
                        // DisplayResults nor insulation checks.
                        if (measurement != null)
                        {
                            measurement._calculatedResults = CalculatedResult.SelectByMeasurementId(measurement.MeasurementId, allEvalTypes, mngr);
                            measurement._channels = Channel.GetByMeasurementId(measurement.MeasurementId, mngr);

                            foreach (Channel channel in measurement.Channels)
                            {
                                channel.Samples = ChannelSample.GetByChannelId(channel.ChannelId, channel.ChannelType, channel.ChannelNumber, mngr);
                                channel.EvaluatedResults = EvaluatedResult.SelectByMeasurementId(channel.ChannelId, channel.ChannelNumber, measurement.MeasurementId, allEvalTypes, mngr);
                            }
                            measurementList.Add(measurement);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Getting full measurements request from client failed", CategorySource.Measurement);
                // Any exception discards the measurements loaded so far, and an empty list is
                // returned.
                measurementList = new List<Measurement>();
            }

            return measurementList;
        }

        /// <summary>
        /// Gets the application information from a given measurement identifier.
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns>an Application Info Object</returns>
        public static ApplicationInfo GetApplicationInfoByMeasurementId(Int32 measurementId)
        {
            // Only delegates to ApplicationInfo, which does the lookup itself.
            return ApplicationInfo.GetApplicationInfoByMeasurementId(measurementId);
        }

        /// <summary>
        /// Removed measurements that have previously been flagged for removal
        /// </summary>
        /// <param name="batchSize">The maximum number of measurements to be removed in a single transaction</param>
        public static int CleanupFlaggedMeasurements(Int32 batchSize)
        {
            // Deletes at most one batch of flagged measurements per call and returns the number of
            // rows deleted. A caller that wants all of them removed calls again until 0 comes
            // back.
            MlgLogger.Instance.WriteLogEntryAssync("Cleanup flagged measurements", CategorySource.General);

            using (new ExecutionLogger("Cleaunup flagged measurements", CategorySource.General))
            {
                using (DataManager dataManager = new DataManager())
                {
                    using (new ExecutionLogger(string.Format("Deleted {0} measurements", batchSize), CategorySource.General))
                    {
                        // The batch size is written into the DELETE text as a number. The
                        // execution-log label states the batch size, not the number of rows
                        // actually deleted.
                        string query = string.Format("DELETE TOP({0}) FROM Measurement WHERE MarkedForRemoval = 1", batchSize);
                        return dataManager.ExecuteNonQuery(query, null);
                    }
                }
            }
        }

        /// <summary>
        /// Only removes old measurement, that are not marked for removal and only up to the point, where the instrument settings number of measurement will be kept.
        /// </summary>
        /// <param name="doCleanup">if set to <c>true</c> [do cleanup].</param>
        public static void CleanUpOldMeasurement(Boolean doCleanup)
        {
            // Keeps the newest measurements up to the configured limit and deletes the older ones
            // in batches, whether or not they are flagged.
            MlgLogger.Instance.WriteLogEntryAssync("Cleanup measurements", CategorySource.General);
            // Each DELETE removes at most 20 measurements. Small batches with a pause between them
            // keep each single statement short.
            Int32 batchSize = 20;

            using (new ExecutionLogger("Cleanup measurements", CategorySource.General))
            {
                using (DataManager executer = new DataManager())
                {
                    // Null means the table is empty, and then there is nothing to delete.
                    Int32? minMeasurementId = GetOldestMeasurementId(executer);

                    if (!minMeasurementId.HasValue)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync("Nothing to remove", CategorySource.General);
                        return;
                    }

                    Int32 rowsDeleted;
                    // The loop always runs at least once. It repeats only while the last batch
                    // deleted rows and doCleanup is true, so with doCleanup false a single batch
                    // is deleted. The single & evaluates both sides, which for two booleans gives
                    // the same result as &&.
                    do
                    {
                        using (new ExecutionLogger(string.Format("Deleted {0} measurements", batchSize), CategorySource.General))
                        {
                            // Everything below the boundary id goes. Example: with a limit of 500
                            // and ids 1 to 600, the boundary is 101. Five batches of 20 delete ids
                            // 1 to 100, and the sixth deletes nothing and ends the loop.
                            var query = string.Format("DELETE TOP({0}) FROM Measurement WHERE MeasurementId < @id", batchSize);
                            var param = new SerializableDictionary<string, object> { { "id", minMeasurementId.Value } };
                            rowsDeleted = executer.ExecuteNonQuery(query, param);
                            // The one-second pause happens after every batch, including the last
                            // one that deleted nothing.
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    while (rowsDeleted > 0 & doCleanup);
                }
            }
        }

        /// <summary>
        /// Gets the oldest measurement id.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <returns>Oldest Measurement Id</returns>
        private static Int32? GetOldestMeasurementId(DataManager dataManager)
        {
            // Gives the lowest id among the newest N measurements, where N is the number to keep.
            // Every row below that id may be deleted.
            Int32 maximumNumberOfMeasurements;

            // With the preview feature enabled, the limit is fixed at 500 and the instrument's
            // configured maximum is ignored.
            if (PreviewFeatureManager.IsFeatureEnabled(Features.BathLevelEmfRecordHighFrequencySamples))
            {
                maximumNumberOfMeasurements = 500;
                Cynerix.iM2.Logging.MlgLogger.Instance.WriteLogEntryAssync(string.Format("Cleanup measurements: 'Record250hz' enabled -> Limit number of measurements to {0}", maximumNumberOfMeasurements), CategorySource.General);
            }
            else
            {
                maximumNumberOfMeasurements = SystemConfigurator.Instance.GetCurrentInstrument().MaximumNumbersOfMeasurements;
            }

            // The newest ids are counted over all rows, including those flagged for removal.
            // Example: with N = 3 and ids 4, 7, 9, 12, the subquery returns 12, 9 and 7, and MIN
            // gives 7.
            String query = @"  SELECT MIN(q.MeasurementId)
                                FROM  
                                (
                                    SELECT TOP(@maxMeas) subM.MeasurementId 
                                    FROM Measurement subM 
                                    ORDER BY subM.MeasurementId DESC
                                ) q ";

            SerializableDictionary<String, Object> parameters = new SerializableDictionary<string, object>() { { "@maxMeas", maximumNumberOfMeasurements } };
            Object result = dataManager.ExecuteScalar(query, parameters);


            // MIN over no rows returns NULL, which arrives as DBNull when the table is empty.
            if (result == DBNull.Value)
            {
                return null;
            }
            else
            {
                return Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Updates the measurement counter.
        /// </summary>
        /// <param name="executer">The executer.</param>
        public static void UpdateMeasurementCounter(TransactionalExecuter executer)
        {
            // Raises the stored count by one. Save calls this on its transaction, so the increment
            // is rolled back together with a failed save.
            executer.ExecuteNonQuery("UPDATE DatabaseMaintenance SET NrOfMeasurements = NrOfMeasurements + 1", null, 30);
        }

        /// <summary>
        /// Resets the measurement counter.
        /// </summary>
        public static void ResetMeasurementCounter()
        {
            using (DataManager dataManager = new DataManager())
            {
                // Sets the stored count back to zero on its own connection, outside any
                // transaction.
                dataManager.ExecuteNonQuery("UPDATE DatabaseMaintenance SET NrOfMeasurements = 0", null);
            }
        }

        /// <summary>
        /// Gets the measurement counter.
        /// </summary>
        /// <returns>Measurement counter</returns>
        public static Int32 GetMeasurementCounter()
        {
            using (DataManager dataManager = new DataManager())
            {
                // The direct cast needs NrOfMeasurements to come back as a non-null 32-bit
                // integer; any other type throws.
                return (Int32)dataManager.ExecuteScalar("SELECT NrOfMeasurements FROM DatabaseMaintenance", null, dataManager.GetConnection());
            }
        }


        /// <summary>
        /// test the dize of the Database, if it is not to big
        /// </summary>
        /// <returns>Maintenance necessary?</returns>
        public static Boolean DatabaseMaintenanceRequired()
        {
            // Compares the size computed by GetDatabaseLogFileSize with the instrument's
            // configured maximum. Maintenance is required only when the size is strictly greater.
            return GetDatabaseLogFileSize() > InstrumentEntity.GetCurrentInstrument().MaximumDatabaseLogFileSize;
        }


        /// <summary>
        /// Gets the size of Database in megabytes.
        /// </summary>
        /// <returns>size of Database</returns>
        private static Double GetDatabaseLogFileSize()
        {
            using (DataManager dataManager = new DataManager())
            {
                // sys.database_files reports size in 8 KB pages, so size * 8 / 1024 gives
                // megabytes. Example: 12800 pages × 8 / 1024 = 100 MB, summed over the files of
                // the types in the filter.
                String query = @"    SELECT SUM(CAST(size as float)) * 8.0/1024
                                    FROM sys.database_files
                                    WHERE type in (1, 3)
                                    ";
                Object result = dataManager.ExecuteScalar(query, new SerializableDictionary<string, object>());

                // SUM over no matching files returns NULL, which is reported as a size of 0.
                if (result == DBNull.Value)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToDouble(result);
                }
            }
        }

        /// <summary>
        /// Gets the Station Name corresponding to the measurement
        /// </summary>
        /// <param name="dataManager"></param>
        /// <param name="measurementId"></param>
        /// <returns>the station name</returns>
        private static String GetStationName(DataManager dataManager, Int32 measurementId)
        {
            // Finds the place name by joining the measurement's place configuration set and place
            // sequence through the data source. The method expects the join to return a row.
            String query = @"SELECT PlaceName
FROM DataSource ds
INNER JOIN PlaceConfig pc ON ds.DataSource_Id = pc.DataSource_ID
INNER JOIN Measurement m ON m.UsedPlaceConfigSetId = ds.PlaceConfigSet_Id 
	AND m.PlaceSequenceId = pc.PlaceSequenceId
WHERE m.MeasurementId = @MeasurementId";
            SerializableDictionary<String, Object> parameters = new SerializableDictionary<String, Object> { { "@MeasurementId", measurementId } };

            // ToString is called on the scalar directly, so a missing row reaches it as null.
            return dataManager.ExecuteScalar(query, parameters).ToString();

        }


        /// <summary>
        /// retrieve parameter information connected to the history event
        /// </summary>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns>
        /// Informations about parameter settings
        /// </returns>
        public static MeasurementSettings RetrieveSettingInformation(Int32 measurementId)
        {
            // Gathers the settings that applied to one measurement, all read over a single
            // connection: its application type, the general type, the station name, the creation
            // date of the parameter set, and the parameters.
            using (DataManager executer = new DataManager())
            {

                ApplicationType appType = ApplicationType.GetApplicationTypeByMeasurementId(executer, measurementId);
                ApplicationType generalAppType = ApplicationType.GetApplicationTypeGeneral(executer);
                String stationName = GetStationName(executer, measurementId);

                DateTime paramSetCreationDate = ParameterSetInformation.GetCreationDate(executer, measurementId);

                // Parameters are read twice: once for the general application type, which gives
                // the instrument settings, and once for the measurement's own application type.
                ParameterInformation[] drInstrumentSettings = ParameterInformation.GetParameterSetId(executer, measurementId, generalAppType.ApplicationTypeId);
                ParameterInformation[] drAppSettings = ParameterInformation.GetParameterSetId(executer, measurementId, appType.ApplicationTypeId);

                return new MeasurementSettings(paramSetCreationDate, drInstrumentSettings, drAppSettings, appType, stationName);
            }
        }
        #endregion
    }
}
