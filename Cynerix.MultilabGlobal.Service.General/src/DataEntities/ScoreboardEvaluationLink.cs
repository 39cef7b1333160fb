using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A result an application shows on the remote display (scoreboard): which evaluation type, in
    /// which area, in which colour and with how many decimals (table ApplicationEvaluationLinkScoreboard).
    /// </summary>
    public class ScoreboardEvaluationLink : DataEntityBase
    {
        public ScoreboardEvaluationLink()
        {
        }

        /// <summary>
        /// Copies the seven column properties only. Nothing held by DataEntityBase is set here.
        /// </summary>
        public ScoreboardEvaluationLink(ScoreboardEvaluationLink other)
        {
            ApplicationTypeId = other.ApplicationTypeId;
            AreaId = other.AreaId;
            Color = other.Color;
            DisplaySequenceId = other.DisplaySequenceId;
            EvaluationTypeId = other.EvaluationTypeId;
            NumberOfDecimals = other.NumberOfDecimals;
            AlternativeResultName = other.AlternativeResultName;
        }

        public int ApplicationTypeId { get; set; }

        public int AreaId { get; set; }

        public ScoreboardResultColor Color { get; set; }

        public int DisplaySequenceId { get; set; }

        public int EvaluationTypeId { get; set; }

        public int NumberOfDecimals { get; set; }

        public string AlternativeResultName { get; set; }

        /// <summary>
        /// The links of the place in the active settings version.
        /// </summary>
        public static List<ScoreboardEvaluationLink> GetActiveEvaluationLinks(Places place)
        {
            // The version is a subquery on the active Config row. The 0 is bound to @id but the
            // query does not use it.
            return GetEvaluationLinks("(SELECT CurrentParamVersionId FROM Config WHERE IsCurrentlyActive = 1)", 0, place);
        }

        public static List<ScoreboardEvaluationLink> GetEvaluationLinks(int versionId, Places place)
        {
            return GetEvaluationLinks("@id", versionId, place);
        }

        private static List<ScoreboardEvaluationLink> GetEvaluationLinks(string version, int versionId, Places place)
        {
            string setColumn = place == Places.Place1 ? "Place1AppEvalLinkScoreboardSetId" : "Place2AppEvalLinkScoreboardSetId";
            string query =
                "SELECT l.ApplicationTypeId, l.AreaId, l.Color, l.DisplaySequenceId, l.EvaluationTypeId, l.NumberOfDecimals, l.AlternativeResultName " +
                "FROM ApplicationEvaluationLinkScoreboard l JOIN InstrumentParamNamedSetVerion v ON v." + setColumn + " = l.ApplicationEvaluationLinkScoreboardSetId " +
                "WHERE v.VersionSetId = " + version + " ORDER BY l.ApplicationTypeId, l.AreaId, l.DisplaySequenceId";

            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelect<ScoreboardEvaluationLink>(query, new SerializableDictionary<string, object> { { "@id", versionId } });
            }
        }
    }
}
