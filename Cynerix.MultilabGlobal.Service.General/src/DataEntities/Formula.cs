using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A formula of a settings version (table Formula, linked to the version's formula set through
    /// ApplicationFormula). FormulaString is the expression the post calculator evaluates; its result
    /// is an EvaluationType shown with Unit and NumberOfDecimals.
    /// </summary>
    public class Formula : DataEntityBase
    {
        public int FormulaId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string FormulaString { get; set; }

        public int EvaluationTypeId { get; set; }

        public EvaluationTypeEntity EvaluationType { get; set; }

        public int UnitId { get; set; }

        public Unit Unit { get; set; }

        public int NumberOfDecimals { get; set; }

        public int ApplicationFormulaTypeId { get; set; }

        public static List<Formula> GetFormulasByVersionId(int versionSetId)
        {
            return Select("@versionSetId", versionSetId);
        }

        /// <summary>
        /// The formulas of the active settings version by ApplicationFormulaTypeId.
        /// </summary>
        public static SerializableDictionary<int, List<Formula>> GetCurrentActiveFormulas()
        {
            SerializableDictionary<int, List<Formula>> result = new SerializableDictionary<int, List<Formula>>();
            // Here the version is a subquery on the active Config row. The 0 is bound to
            // @versionSetId but the query never refers to it.
            foreach (IGrouping<int, Formula> group in Select("(SELECT CurrentParamVersionId FROM Config WHERE IsCurrentlyActive = 1)", 0)
                .GroupBy(f => f.ApplicationFormulaTypeId))
            {
                // GroupBy gives unique keys, so Add never meets a duplicate. A formula type with
                // no formulas gets no key.
                result.Add(group.Key, group.ToList());
            }
            return result;
        }

        private static List<Formula> Select(string version, int versionSetId)
        {
            string query =
                "SELECT f.FormulaId, f.Name, f.DisplayName, f.FormulaString, f.EvaluationTypeId, f.UnitId, f.NumberOfDecimals, af.ApplicationFormulaTypeId " +
                "FROM ApplicationFormula af JOIN Formula f ON f.FormulaId = af.FormulaId " +
                "WHERE af.FormulaSetId = (SELECT CurrentFormulaSetId FROM InstrumentParamNamedSetVerion WHERE VersionSetId = " + version + ")";

            using (DataManager dm = new DataManager())
            {
                List<Formula> formulas = dm.ExecuteSelect<Formula>(query, new SerializableDictionary<string, object> { { "@versionSetId", versionSetId } });
                foreach (Formula formula in formulas)
                {
                    // Both lookups reuse the open data manager. Unit names are always read in
                    // English here.
                    formula.EvaluationType = EvaluationTypeEntity.SelectById(formula.EvaluationTypeId, dm);
                    formula.Unit = Unit.GetUnitById(formula.UnitId, LanguageEnum.ENG, dm);
                }
                return formulas;
            }
        }
    }
}
