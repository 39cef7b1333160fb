namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.iM2.Logging;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// This Class is used to Store the Result of an Insulation Check during a Measurement
    /// </summary>
    public class MeasurementInsulationCheck : DataEntityBase
    {
        /// <summary>
        /// Gets or sets the resistance channel0.
        /// </summary>
        /// <value>
        /// The resistance channel0.
        /// </value>
        public double ResistanceChannel0 { get; set; }

        /// <summary>
        /// Gets or sets the resistance channel1.
        /// </summary>
        /// <value>
        /// The resistance channel1.
        /// </value>
        public double ResistanceChannel1 { get; set; }

        /// <summary>
        /// Gets or sets the measured time.
        /// </summary>
        /// <value>
        /// The measured time.
        /// </value>
        public DateTime MeasuredTime { get; set; }

        /// <summary>
        /// Gets or sets the insulation value.
        /// </summary>
        /// <value>
        /// The insulation value.
        /// </value>
        public double InsulationValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementInsulationCheck"/> class.
        /// </summary>
        public MeasurementInsulationCheck()
        {
            // Both resistances start at -1, so a check that never measured a channel is stored
            // with -1 rather than 0.
            this.ResistanceChannel0 = -1;
            this.ResistanceChannel1 = -1;
        }

        /// <summary>
        /// Saves the specified executer.
        /// </summary>
        /// <param name="executer">The executer.</param>
        /// <param name="parameters">The parameters.</param>
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // A NaN in any of the three values makes the save return after a debug log entry, so
            // no row is written for that check.
            if (double.IsNaN(this.InsulationValue) || double.IsNaN(this.ResistanceChannel0) || double.IsNaN(this.ResistanceChannel1))
            {
                MlgLogger.Instance.WriteLogEntryAssync("MeasurementInsulationCheck save called with value NAN ",
                    CategorySource.RuntimeInfo, TraceEventType.Information, PriorityFilter.Debug);
                return;
            }

            // The row is inserted only when the caller passes "MeasurementID" in parameters; with
            // null parameters or without that key, Save does nothing and logs nothing.
            if (parameters != null && parameters.ContainsKey("MeasurementID"))
            {
                StringBuilder query = new StringBuilder();

                query.Append("INSERT INTO MeasurementInsulationCheck (MeasurementId, DateTime, InsulationValue, ResistanceChannel0, ResistanceChannel1) ");
                query.Append("VALUES (@id, @dt, @value, @resistance0, @resistance1)");

                // The measurement id is taken from the caller's parameters and not from this
                // object, which has no id of its own.
                var parameterDictionary = new SerializableDictionary<string, object>
                                              {
                                                  { "@id", parameters["MeasurementID"] }, 
                                                  { "@dt", this.MeasuredTime }, 
                                                  { "@value", this.InsulationValue }, 
                                                  { "@resistance0", this.ResistanceChannel0 }, 
                                                  { "@resistance1", this.ResistanceChannel1 }
                                              };
                executer.ExecuteSave(query.ToString(), parameterDictionary);
            }
        }

        /// <summary>
        ///  Gets from the measurement.
        /// </summary>
        /// <param name="measurementId">
        ///  The measurement id.
        /// </param>
        /// <param name="dm">
        ///  The data manager.
        /// </param>
        /// <returns>
        ///  The <see cref="MeasurementInsulationCheck"/>
        /// </returns>
        public static  List<MeasurementInsulationCheck> GetInsulationChecksByMeasurementId(int measurementId, DataManager dm)
        {
            StringBuilder query = new StringBuilder();

            // The DateTime column is aliased to MeasuredTime so that ExecuteSelect can match it to
            // the property by name.
            query.Append("SELECT DateTime MeasuredTime, ")
                 .Append("InsulationValue InsulationValue, ")
                 .Append("ResistanceChannel0, ")
                 .Append("ResistanceChannel1 ")
                 .Append("FROM MeasurementInsulationCheck WHERE ")
                 .Append(" MeasurementId = @id");


            // Returns every check stored for the measurement; no ORDER BY is given, so the row
            // order is whatever the database returns.
            return dm.ExecuteSelect<MeasurementInsulationCheck>(query.ToString(), new SerializableDictionary<string, object>
            {
                { "@id", measurementId }
            });
        }
    }
}
