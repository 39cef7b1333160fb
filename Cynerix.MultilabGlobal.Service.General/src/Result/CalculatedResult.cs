/*
 * Stores and loads the calculated results that belong to one measurement. Save turns the
 * instance's fields, plus a measurement id supplied by the caller, into a parameterised INSERT and
 * passes it to a TransactionalExecuter. SelectByMeasurementId reads one measurement's rows joined
 * with their formula and lets DataManager.ExecuteSelect build the instances. It then fills in the
 * measurement id and the matching EvaluationTypeEntity from the array given. Copy overlays the
 * status fields of another instance onto this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.State;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Constants;

namespace Cynerix.MultilabGlobal.Service.General.Result
{
    /// <summary>
    /// Calculated result of a measurement. New instances start Valid with one decimal.
    /// </summary>
    [KnownType(typeof(ResultState))]
    [KnownType(typeof(CalculatedResultType))]
    public class CalculatedResult : ResultBase
    {
        #region Constructors
        public CalculatedResult()
        {
            base.NumberOfDecimals = 1;
            base.State = ResultState.Valid;
        }


        #endregion

        #region Properties

        private string _errorString;
        private CalculatedResultType _resultType;

        public string ErrorString
        {
            get { return _errorString; }
            set { _errorString = value; }
        }

        public CalculatedResultType ResultType
        {
            get { return _resultType; }
            set { _resultType = value; }
        }

        public int UsedFormulaId { get; set; }

        #endregion

        #region Methods

        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.Append("INSERT INTO CalculatedResult (MeasurementId, Name, DisplayName, UnitId, StateId, Value, NumberOfDecimals, "); 
            sqlQuery.Append("UsedFormulaId, EvaluationTypeId)");
            // The UsedFormulaId column is filled from the @FormulaId placeholder, so the
            // dictionary keys below must match these placeholder names, not the column names.
            sqlQuery.Append("VALUES (@MeasurementId, @Name, @DisplayName, @UnitId, @StateId, @Value, @NumberOfDecimals,@FormulaId, @EvaluationTypeId)");

            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();

            dict.Add("@MeasurementId", parameters["@MeasurementId"]);
            dict.Add("@Name", this.Name);
            dict.Add("@DisplayName", this.DisplayName);
            // Unit must be set; a null Unit throws here.
            dict.Add("@UnitId", this.Unit.Id);
            dict.Add("@StateId", (int)this.State);
            dict.Add("@Value", this.Value);
            dict.Add("@NumberOfDecimals", this.NumberOfDecimals);
            dict.Add("@FormulaId", this.UsedFormulaId);
            // EvaluationType must be set too. SelectByMeasurementId leaves it null when no entity
            // matches, so such a loaded result cannot be saved again until it is assigned.
            dict.Add("@EvaluationTypeId", this.EvaluationType.EvaluationTypeId);
            executer.ExecuteSave(sqlQuery.ToString(), dict);
        }

        /// <summary>
        /// evaluationTypeEntities is only used once per returned row, so a null array fails only
        /// when the measurement has at least one row.
        /// </summary>
        [CLSCompliant(false)]
        public static List<CalculatedResult> SelectByMeasurementId(int measurementId, EvaluationTypeEntity[] evaluationTypeEntities, DataManager dm = null)
        {
            // Create CalculatedResults
            StringBuilder sqlString = new StringBuilder();
            // DisplayName comes from the joined Formula row, not the stored one. Because of the
            // inner join, rows without a matching formula are not returned.
            sqlString.Append(@"SELECT CalculatedResult.CalculatedResultId, CalculatedResult.Name, Formula.DisplayName, CalculatedResult.UnitId, CalculatedResult.StateId AS State, 
                                    CalculatedResult.Value, CalculatedResult.NumberOfDecimals, CalculatedResult.UsedFormulaId, CalculatedResult.EvaluationTypeId
                             FROM            CalculatedResult INNER JOIN
                             Formula ON CalculatedResult.UsedFormulaId = Formula.FormulaId ");
            sqlString.Append("WHERE     (MeasurementId = @mId) ");

            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("@mId", measurementId);

            // Only a DataManager created here is disposed here; a passed-in one stays open for the
            // caller.
            Boolean createDataManager = false;
            if (dm == null)
            {
                dm = new DataManager();
                createDataManager = true;
            }


            // StateId is aliased to State in the query so the select can fill the State property
            // by name.
            List<CalculatedResult> cr = dm.ExecuteSelect<CalculatedResult>(sqlString.ToString(), dict);

            foreach (CalculatedResult calculatedResult in cr)
            {
                // The measurement id is not among the selected columns, so it is copied from the
                // argument.
                calculatedResult.MeasurementID = measurementId;
                // EvaluationType is null when no entity in the array has the row's type id.
                calculatedResult.EvaluationType = evaluationTypeEntities.FirstOrDefault(e => e.EvaluationTypeId == calculatedResult.EvaluationTypeId);
            }

            if (createDataManager == true)
                dm.Dispose();

            return cr;
        }

        /// <summary>
        /// Copies only state, error text, result type and display name; value, name, unit and
        /// formula id are kept.
        /// </summary>
        public void Copy(CalculatedResult sourceCalculatedResult)
        {
           
            base.State = sourceCalculatedResult.State;
            this.ErrorString = sourceCalculatedResult.ErrorString;
            this.ResultType = sourceCalculatedResult.ResultType;
            // DisplayName is copied as is, but a later reload still takes it from the Formula row.
            this.DisplayName = sourceCalculatedResult.DisplayName;
        }

        #endregion
    }
}
