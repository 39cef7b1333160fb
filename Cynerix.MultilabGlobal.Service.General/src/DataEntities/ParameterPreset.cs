/*
 * Loads parameter preset sets, each with its default parameter values for one temperature mode and
 * its evaluation links. SelectAll reads all sets ordered by name. For each set it then runs two
 * more queries on the same DataManager, so N sets cost 1 + 2N queries.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Application;
    using Cynerix.MultilabGlobal.Service.General.Temperature;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// Defines one parameterdataset in the database (parameterpresetset table)
    /// </summary>
    [KnownType(typeof(UsedParameter))]
    public class ParameterPreset : DataEntityBase
    {
        /// <summary>
        /// Gets or sets ParameterPresetSetId
        /// </summary>
        public int ParameterPresetSetId { get; set; }

        /// <summary>
        ///  Gets or sets Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///  Gets or sets ApplicationTypeId
        /// </summary>
        public int ApplicationTypeId { get; set; }

        /// <summary>
        ///  Gets or sets Parameters
        /// </summary>
        public SerializableDictionary<int, UsedParameter> Parameters { get; set; }

        /// <summary>
        /// Gets or sets the evaluationlinks.
        /// </summary>
        /// <value>
        /// The evaluation links.
        /// </value>
        public List<EvaluationLink> EvaluationLinks { get; set; }

        /// <summary>
        /// Selects all.
        /// </summary>
        /// <param name="temperatureMode">The temperature mode.</param>
        /// <returns>A list of all parameterpresets.</returns>
        public static List<ParameterPreset> SelectAll(int temperatureMode)
        {
            List<ParameterPreset> prefsets = new List<ParameterPreset>();

            // One DataManager serves every query and is disposed when the block ends, also when a
            // query throws.
            using (var dataManager = new DataManager())
            {
                StringBuilder query = new StringBuilder();

                query.Append("SELECT ParameterPresetSetId, Name, ApplicationTypeId FROM ParameterPresetSet ORDER BY Name");

                // A set row carries only its ID, name and application type; Parameters and
                // EvaluationLinks are filled in by the two queries below.
                foreach (var set in dataManager.ExecuteSelect<ParameterPreset>(query.ToString(), null))
                {
                    StringBuilder query2 = new StringBuilder();
                    query2.Append("SELECT ");
                    // Only the default value columns are read, aliased to ParamBitValue,
                    // ParamIntegerValue, ParamDecimalValue and ParamAlphanumericValue.
                    query2.Append("ParamNameId,  ParamValueDefaultBit ParamBitValue, ParamValueDefaultInt ParamIntegerValue, ParamValueDefaultDecimal ParamDecimalValue, ParamValueDefaultAlphanumeric ParamAlphanumericValue ");
                    query2.Append("FROM ParameterPresetValue WHERE ParameterPresetSetId = @setId AND TemperatureModeId = @modeId");
                    set.Parameters = new SerializableDictionary<int, UsedParameter>();
                    // Values are keyed by ParamNameId. temperatureMode filters only this query,
                    // not the set list or the links.
                    set.Parameters = dataManager.ExecuteSelect<int, UsedParameter>(query2.ToString(), v => v.ParamNameId, new SerializableDictionary<string, object> { { "@setId", set.ParameterPresetSetId }, { "@modeId", temperatureMode } });

                    StringBuilder query3 = new StringBuilder();
                    // Links come through ParameterPresetEvaluationLink, so a set gets every
                    // ApplicationEvaluationLink row of the link sets it references, whatever their
                    // ApplicationTypeId.
                    query3.Append("SELECT  ael.ApplicationEvaluationLinkSetId, ael.ApplicationTypeId, ael.EvaluationTypeId, ael.DisplaySequenceId, ael.NumberOfDecimals  ");
                    query3.Append("FROM    ApplicationEvaluationLink AS ael JOIN ParameterPresetEvaluationLink ps ");
                    query3.Append(" on ps.ApplicationEvaluationLinkSetId = ael.ApplicationEvaluationLinkSetId ");
                    query3.Append(" where ps.ParameterPresetSetId = @setId ");

                    set.EvaluationLinks = dataManager.ExecuteSelect<EvaluationLink>(query3.ToString(), new SerializableDictionary<string, object> { { "@setId", set.ParameterPresetSetId } });

                    prefsets.Add(set);
                }
            }
                
            // Sets come back in Name order; with no sets the list is empty, not null.
            return prefsets;
        }
    }
}
