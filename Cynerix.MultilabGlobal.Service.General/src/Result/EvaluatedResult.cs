/*
 * Stores and loads evaluated results, each tied to one channel and describing a window of samples
 * by begin and end index, length, height and timestamp. Save writes the instance's fields, plus a
 * channel id supplied by the caller, as one parameterised INSERT through a TransactionalExecuter.
 * SelectByMeasurementId reads every result of one channel through DataManager.ExecuteSelect, then
 * stamps the measurement id and the matching EvaluationTypeEntity onto each. ChannelNumber is not
 * stored; it comes back only through the constant column the select adds. Copy overlays window and
 * status fields from another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.State;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.Constants;

namespace Cynerix.MultilabGlobal.Service.General.Result
{
    /// <summary>
    /// Evaluated result over a sample window of one channel. New instances start Valid, with one
    /// decimal and drawn on the graph.
    /// </summary>
    [KnownType(typeof(EvaluatedResultQuality))]
    [KnownType(typeof(ResultState))]
    public class EvaluatedResult : ResultBase
    {
        #region Member
        /// <summary>
        /// Saved to and read from the TimeStamp column as a 64-bit integer.
        /// </summary>
        long _timestamp;
        /// <summary>
        /// The window bounds and sizes are doubles starting at 0, and Save writes them unchanged.
        /// </summary>
        double _beginIndex = 0;
        double _endIndex = 0;
        double _windowLength = 0;
        double _windowHeight = 0;
        /// <summary>
        /// Not a database column: Save skips it, and the select fills it from its channelNumber
        /// argument.
        /// </summary>
        int _channelNumber;
        EvaluatedResultQuality _quality;
        Boolean _drawOnGraph;
        #endregion

        #region Constructors
        public EvaluatedResult()
        {
            base.State = ResultState.Valid;
            base.NumberOfDecimals = 1;
            this.DrawOnGraph = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Place is neither saved, selected nor copied in this class.
        /// </summary>
        public Cynerix.MultilabGlobal.Service.General.Place.Places Place { get; set; }

        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        public double BeginIndex
        {
            get { return _beginIndex; }
            set { _beginIndex = value; }
        }

        public double EndIndex
        {
            get { return _endIndex; }
            set { _endIndex = value; }
        }

        public double WindowLength
        {
            get { return _windowLength; }
            set { _windowLength = value; }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set { _windowHeight = value; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        public EvaluatedResultQuality Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        public Boolean DrawOnGraph
        {
            get { return _drawOnGraph; }
            set { _drawOnGraph = value; }
        }
        #endregion

        #region Methods
        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.Append("INSERT INTO EvaluatedResult (ChannelId, Name, DisplayName, UnitId, Value, BeginIndex, EndIndex, TimeStamp, WindowHeight, WindowLength, QualityId, EvaluationTypeId, StateId,NumberOfDecimals, DrawOnGraph)");
            // EvaluationTypeId is bound through the @EvalTypeId placeholder, matching the
            // dictionary key below.
            sqlQuery.Append("VALUES (@ChannelId, @Name, @DisplayName, @UnitId, @Value, @BeginIndex, @EndIndex, @TimeStamp, @WindowHeight, @WindowLength, @QualityId, @EvalTypeId, @StateId, @NumberOfDecimals, @DrawOnGraph)");

            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();

            dict.Add("@ChannelId", parameters["@ChannelId"]);
            dict.Add("@Name", this.Name);
            dict.Add("@DisplayName", this.DisplayName);
            dict.Add("@UnitId", this.Unit.Id);
            dict.Add("@Value", this.Value);
            dict.Add("@BeginIndex", this.BeginIndex);
            dict.Add("@EndIndex", this.EndIndex);
            dict.Add("@TimeStamp", this.Timestamp);
            dict.Add("@WindowHeight", this.WindowHeight);
            dict.Add("@WindowLength", this.WindowLength);
            // Quality and State are stored as their enum integer values, and the select maps them
            // back through the Quality and State aliases.
            dict.Add("@QualityId", (int)this.Quality);
            dict.Add("@EvalTypeId", this.EvaluationType.EvaluationTypeId);
            dict.Add("@StateId", (int)this.State);
            dict.Add("@NumberOfDecimals", this.NumberOfDecimals);
            dict.Add("@DrawOnGraph", this.DrawOnGraph);

            executer.ExecuteSave(sqlQuery.ToString(), dict);
        }

        /// <summary>
        /// Rows are filtered only by channelId. measurementId plays no part in the query and is
        /// only assigned to each result afterwards.
        /// </summary>
        [System.CLSCompliant(false)]
        public static List<EvaluatedResult> SelectByMeasurementId(int channelId, int channelNumber, int measurementId, EvaluationTypeEntity[] evaluationTypeEntities, DataManager dm = null)
        {
            // Create EvaluatedResults
            StringBuilder sqlString = new StringBuilder();

            // The channel number is selected as a constant column so every row maps it into
            // ChannelNumber. The aliases Quality and State match the property names the select
            // maps by.
            sqlString.Append("SELECT     EvaluatedResultId, Name, DisplayName, UnitId, Value, BeginIndex, EndIndex, TimeStamp, WindowHeight, WindowLength, " + channelNumber.ToString() + " ChannelNumber, QualityId Quality, EvaluationTypeId, StateId State ,NumberOfDecimals, DrawOnGraph ");
            sqlString.Append("FROM         EvaluatedResult ");
            sqlString.Append("WHERE     (ChannelId = @cId) ");
            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            // The channel id goes in as a parameter, unlike the channel number, which is formatted
            // into the SQL text as an integer literal.
            dict.Add("@cId", channelId);

            // Records whether dm was created here, for the dispose check after the loop.
            Boolean createDataManager = false;
            if (dm == null)
            {
                dm = new DataManager();
                createDataManager = true;
            }

            // Only a DataManager created here is disposed below; a passed-in one stays open for
            // the caller.
            List<EvaluatedResult> evaluatedResults = dm.ExecuteSelect<EvaluatedResult>(sqlString.ToString(), dict);

            foreach (EvaluatedResult evaluatedResult in evaluatedResults)
            {
                // MeasurementID is not a column of the select, so it comes from the argument for
                // every row.
                evaluatedResult.MeasurementID = measurementId;

                // EvaluationType is null when no entity in the array has the row's type id.
                evaluatedResult.EvaluationType = evaluationTypeEntities.FirstOrDefault(e => e.EvaluationTypeId == evaluatedResult.EvaluationTypeId);
            }

            if (createDataManager == true)
                dm.Dispose();

            return evaluatedResults;
        }

        /// <summary>
        /// Copies window, timing, quality, display and state fields; value, name and unit are kept.
        /// </summary>
        public void Copy(EvaluatedResult sourceEvaluatedResult)
        {
            this.Timestamp = sourceEvaluatedResult.Timestamp;
            this.BeginIndex = sourceEvaluatedResult.BeginIndex;
            this.EndIndex = sourceEvaluatedResult.EndIndex;
            this.WindowLength = sourceEvaluatedResult.WindowLength;
            this.WindowHeight = sourceEvaluatedResult.WindowHeight;
            this.ChannelNumber = sourceEvaluatedResult.ChannelNumber;
            this.Quality = sourceEvaluatedResult.Quality;
            this.DisplayName = sourceEvaluatedResult.DisplayName;
            this.State = sourceEvaluatedResult.State;
            // EvaluationType, Place and the measurement id are also left unchanged.
            this.DrawOnGraph = sourceEvaluatedResult.DrawOnGraph;

        }
        #endregion
    }
}
