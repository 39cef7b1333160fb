using System.Data.SqlClient;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntitiesReadOnly
{
    /// <summary>
    /// Retrieves all the parameterset information based on a given mesaurement context
    /// </summary>
    public class ParameterInformation
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the bool value.
        /// </summary>
        /// <value>
        /// The bool value.
        /// </value>
        public bool? BoolValue { get; set; }

        /// <summary>
        /// Gets or sets the int value.
        /// </summary>
        /// <value>
        /// The int value.
        /// </value>
        public int? IntValue { get; set; }

        /// <summary>
        /// Gets or sets the double value.
        /// </summary>
        /// <value>
        /// The double value.
        /// </value>
        public double? DoubleValue { get; set; }

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        /// <value>
        /// The string value.
        /// </value>
        public string StringValue { get; set; }

        /// <summary>
        /// Gets the parameter set id.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <param name="measurementId">The measurement identifier.</param>
        /// <param name="applicationTypeId">The application type identifier.</param>
        /// <returns>The array of parameter information.</returns>
        internal static ParameterInformation[] GetParameterSetId(DataManager dataManager, int measurementId, int applicationTypeId)
        {
            // Aliases must match the property names for the mapping. The descriptions come from
            // LanguageId = 1 only. Just one of the typed value columns is expected to be filled
            // for each parameter, so the others map to null.
            var sqlSelect = @"
SELECT 	paramValues.ParamNameId 'Id'
	, paramNames.Description 'Description'
	, paramValues.ParamValueDefaultBit 'BoolValue'
	, paramValues.ParamValueDefaultInt 'IntValue'
	, paramValues.ParamValueDefaultDecimal 'DoubleValue'
	, paramValues.ParamValueDefaultAlphaNumeric 'StringValue'
FROM InstrumentParamSetInUse paramSet
INNER JOIN InstrumentParamUsedValue paramValues ON paramSet.ParamSetId = paramValues.ParamSetId
INNER JOIN InstrumentParamNameSet paramDefaults ON paramDefaults.ParamNameId = paramValues.ParamNameId
INNER JOIN InstrumentParamNameDescription paramNames ON paramValues.ParamNameId = paramNames.ParamNameId AND paramNames.LanguageId = 1
INNER JOIN ApplicationType appTypes ON appTypes.ApplicationTypeId = paramDefaults.ApplicationTypeId
INNER JOIN Measurement m ON m.UsedParamSetId = paramSet.ParamSetId
WHERE m.MeasurementId= @MeasurementId AND appTypes.ApplicationTypeId = @ApplicationTypeId";

            // The parameter names must match the @-placeholders in the query text exactly.
            var paramSearch = new SerializableDictionary<string, object>
            {
                {"@MeasurementId", measurementId},
                {"@ApplicationTypeId", applicationTypeId}
            };

            // An unknown measurement or application type yields an empty array rather than null,
            // provided ExecuteSelect returns an empty sequence.
            var result = dataManager.ExecuteSelect<ParameterInformation>(sqlSelect, paramSearch);
            return result.ToArray();
        }
    }
}
