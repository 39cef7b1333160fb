using System;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntitiesReadOnly
{
    /// <summary>
    /// Holds basic parameter Set Information
    /// </summary>
    public class ParameterSetInformation
    {
        /// <summary>
        /// Gets or sets the parameter set id.
        /// </summary>
        /// <value>The parameter set id.</value>
        public int ParameterSetId
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the created.
        /// </summary>
        /// <value>The created.</value>
        public DateTime Created
        {
            get; set;
        }

        /// <summary>
        /// Gets the creation date.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <returns>The <see cref="DateTime"/> value.</returns>
        internal static DateTime GetCreationDate(DataManager dataManager, int measurementId)
        {
            // The join goes through Measurement, so only the parameter set that the measurement
            // actually used is selected. The column aliases must match the property names of
            // ParameterSetInformation for mapping to work.
            var sqlSelect = @"SELECT s.ParamSetId 'ParameterSetId', s.CreateDt 'Created'
                        FROM  InstrumentParamSetInUse s
                        INNER JOIN Measurement m ON m.UsedParamSetId = s.ParamSetId
						WHERE m.MeasurementId = @MeasurementId";

            var paramSearch = new SerializableDictionary<string, object>
            {
                {"@MeasurementId", measurementId}
            };

            // Dereferencing the result assumes exactly one matching row exists. What happens when
            // the measurement is unknown depends on ExecuteSelectToObject.
            var result = dataManager.ExecuteSelectToObject<ParameterSetInformation>(sqlSelect, paramSearch);
            return result.Created;
        }
    }
}
