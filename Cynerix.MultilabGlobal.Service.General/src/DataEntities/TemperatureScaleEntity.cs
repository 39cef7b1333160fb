using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities {
    /// <summary>
    /// A temperature scale the user can choose (table TemperatureScale).
    /// </summary>
    public class TemperatureScaleEntity {
        public int TemperatureScaleId { set; get; }
        public string Name { set; get; }

        #region static methods

        /// <summary>
        /// Ordered by id, so the list keeps a stable order.
        /// </summary>
        public static List<TemperatureScaleEntity> SelectAll() {
            using (DataManager dm = new DataManager()) {
                return dm.ExecuteSelect<TemperatureScaleEntity>("SELECT TemperatureScaleId, Name FROM TemperatureScale ORDER BY TemperatureScaleId", null, null);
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
