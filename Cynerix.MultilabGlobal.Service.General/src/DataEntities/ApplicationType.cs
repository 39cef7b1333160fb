/*
 * Loads application types and application display names from the database. SelectAll and
 * GetApplicationDisplayNames open and dispose their own DataManager, while the measurement lookup
 * and the General lookup take one from the caller and leave its lifetime to the caller.
 * GetApplicationDisplayNames collects the default alphanumeric values of a fixed set of
 * display-name parameters from parameter sets in use. GetApplicationTypeByMeasurementId matches a
 * measurement's recorded display name against such values to find its type.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class ApplicationType : DataEntityBase
    {
        public int ApplicationTypeId { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// All available applicationTypes
        /// </summary>
        /// <returns>a list of all applicationTypes</returns>
        public static List<ApplicationType> SelectAll()
        {
            // This empty list is replaced by whatever ExecuteSelect returns.
            List<ApplicationType> retVal = new List<ApplicationType>();

            StringBuilder qry = new StringBuilder();
            qry.Append("SELECT        ApplicationTypeId, Description ");
            qry.Append("FROM            ApplicationType AS a ");
			// Rows whose ApplicationTypeId is 2 are left out of the result.
			qry.Append("WHERE        (ApplicationTypeId <> 2)");

            using (DataManager dataManager = new DataManager())
            {
                retVal = dataManager.ExecuteSelect<ApplicationType>(qry.ToString());
            }

            return retVal;
        }

		/// <summary>
		/// Gets all available application names.
		/// </summary>
		/// <returns>Array of application name English element strings.</returns>
		public static string[] GetApplicationDisplayNames()
		{
			var instrumentParamNames = new ParameterName[]
			{
				ParameterName.CeloxApplicationDisplayName,
				ParameterName.CeloxTemperatureDisplayName,
				ParameterName.SlacApplicationDisplayName,
				ParameterName.DDLDisplayName,
				ParameterName.TapTipApplicationDisplayName,
				ParameterName.EconoCarbApplicationDisplayName
			};
			// Each enum member becomes its integer value, and these are joined with commas into
			// the IN list; for example, values 5 and 7 would give ParamNameId IN (5,7).
			var instrumentParamNameIds = instrumentParamNames.Select(pn => (int)pn);
			// The subquery takes parameter sets referenced from either Place1UsedSet or
			// Place2UsedSet of a named set version, skipping those marked for removal. UNION
			// merges the two halves without duplicates, and DISTINCT drops names repeated across
			// sets.
			var queryString = "SELECT DISTINCT ParamValueDefaultAlphanumeric \r\n" +
				"FROM InstrumentParamUsedValue \r\n" +
				"WHERE ParamSetId IN \r\n" +
				"(\r\n" +
				"    select ParamSetId from InstrumentParamNamedSetVerion v \r\n" +
				"    inner join InstrumentParamSetInUse s on v.Place1UsedSet = s.ParamSetId\r\n" +
				"    where MarkedForRemoval = 0\r\n" +
				"    union\r\n" +
				"    select ParamSetId from InstrumentParamNamedSetVerion v \r\n" +
				"    inner join InstrumentParamSetInUse s on v.Place2UsedSet = s.ParamSetId\r\n" +
				"    where MarkedForRemoval = 0\r\n" +
				")\r\n" +
				"AND ParamNameId IN (" + string.Join(",", instrumentParamNameIds) + ")";
			using (var dataManager = new DataManager())
			{
				// ToArray runs the projection before the using block disposes the DataManager.
				return dataManager.ExecuteSelect<InstrumentParamDefault>(queryString).
					Select(o => o.ParamValueDefaultAlphanumeric).ToArray();
			}
		}

	    public static ApplicationType GetApplicationTypeByMeasurementId(DataManager dataManager, int measurementId)
	    {
			// Joins a measurement to its used parameter set, then to the parameter values whose
			// default text equals the measurement's ApplicationDisplayName, and from those
			// parameters to their application type. The description join is limited to LanguageId
			// 1.
			string query = @"SELECT appTypes.ApplicationTypeId, appTypes.Description
FROM InstrumentParamSetInUse paramSet
INNER JOIN InstrumentParamUsedValue paramValues ON paramSet.ParamSetId = paramValues.ParamSetId
INNER JOIN InstrumentParamNameSet paramDefaults ON paramDefaults.ParamNameId = paramValues.ParamNameId
INNER JOIN InstrumentParamNameDescription paramNames ON paramValues.ParamNameId = paramNames.ParamNameId AND paramNames.LanguageId = 1
INNER JOIN ApplicationType appTypes ON appTypes.ApplicationTypeId = paramDefaults.ApplicationTypeId
INNER JOIN Measurement m ON m.UsedParamSetId = paramSet.ParamSetId
WHERE m.MeasurementId =  @measurementId
	AND m.ApplicationDisplayName = paramValues.ParamValueDefaultAlphanumeric";

            // The measurement id is bound as a named parameter rather than spliced into the query
            // text.
            SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
		    {
		        { "@measurementId", measurementId }
			};

			return dataManager.ExecuteSelectToObject<ApplicationType>(query, parameters);
        }

		public static ApplicationType GetApplicationTypeGeneral(DataManager dataManager)
		{
			// Finds the type by its Description text General instead of by id. The caller's
			// DataManager is used and is not disposed here.
			string query = @"SELECT ApplicationTypeId, Description
FROM ApplicationType 
WHERE Description = 'General'";

			return dataManager.ExecuteSelectToObject<ApplicationType>(query);
		}
	}
}
