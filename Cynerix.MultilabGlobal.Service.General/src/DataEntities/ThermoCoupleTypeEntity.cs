using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities {
    /// <summary>
    /// A thermocouple type the user can choose (table ThermoCoupleType).
    /// </summary>
    public class ThermoCoupleTypeEntity {
        public int ThermoCoupleTypeId { set; get; }
        public string Name { set; get; }

        #region static methods

        /// <summary>
        /// Ordered by id, so the list keeps a stable order.
        /// </summary>
        public static List<ThermoCoupleTypeEntity> SelectAll() {
            using (DataManager dm = new DataManager()) {
                return dm.ExecuteSelect<ThermoCoupleTypeEntity>("SELECT ThermoCoupleTypeId, Name FROM ThermoCoupleType ORDER BY ThermoCoupleTypeId", null, null);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns Name so lists and combo boxes show the name.
        /// </summary>
        public override string ToString() {
            return Name;
        }

        #endregion
    }
}
