using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A row of table EvaluationType: what a result is (e.g. temperature, bath level, a formula).
    /// </summary>
    public class EvaluationTypeEntity : DataEntityBase
    {
        /// <summary>
        /// FamilyId is aliased to Family so the mapper fills the enum property. The trailing space
        /// is needed because callers append WHERE or ORDER BY directly.
        /// </summary>
        private const string SelectColumns = "SELECT EvaluationTypeId, Name, Description, FamilyId Family FROM EvaluationType ";

        public int EvaluationTypeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public EvaluationFamily Family { get; set; }

        public static List<EvaluationTypeEntity> SelectAll()
        {
            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelect<EvaluationTypeEntity>(SelectColumns + "ORDER BY EvaluationTypeId");
            }
        }

        /// <summary>
        /// Null when no type has the name. Uses the given data manager or opens its own.
        /// </summary>
        public static EvaluationTypeEntity SelectByName(string name, DataManager dataManager = null)
        {
            return Select(SelectColumns + "WHERE Name = @name", new SerializableDictionary<string, object> { { "@name", name } }, dataManager);
        }

        /// <summary>
        /// Returns null when no type has the id. Uses the given data manager or opens its own.
        /// </summary>
        public static EvaluationTypeEntity SelectById(int evaluationTypeId, DataManager dataManager = null)
        {
            return Select(SelectColumns + "WHERE EvaluationTypeId = @id", new SerializableDictionary<string, object> { { "@id", evaluationTypeId } }, dataManager);
        }

        /// <summary>
        /// A caller's data manager is used and left open. Without one, a manager is opened and
        /// disposed here. Returns null when no row matches.
        /// </summary>
        private static EvaluationTypeEntity Select(string query, SerializableDictionary<string, object> parameters, DataManager dataManager)
        {
            if (dataManager != null)
                return dataManager.ExecuteSelectToObject<EvaluationTypeEntity>(query, parameters);

            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelectToObject<EvaluationTypeEntity>(query, parameters);
            }
        }
    }
}
