/*
 * Lists burnout entries from the Burnout table as id and name pairs, using the name as the text
 * form of each entry.
 */
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities {
    public class BurnoutEntity {
        public int BurnoutId { set; get; }
        public string Name { set; get; }

        #region static methods

        public static List<BurnoutEntity> SelectAll() {
            StringBuilder sb = new StringBuilder();
            // The row with BurnoutId 1 is left out, and the rest come back in ascending id order.
            sb.Append("SELECT BurnoutId, Name FROM Burnout WHERE BurnoutId <> 1 ORDER BY BurnoutId ");
            
            List<BurnoutEntity> result = null;
            using (DataManager dm = new DataManager()) {
                result = dm.ExecuteSelect<BurnoutEntity>(sb.ToString(), null, null);
            }
            return result;
        }

        #endregion

        #region methods

        /// <summary>
        /// Wherever the entity is turned into text, its name appears in place of the type name.
        /// </summary>
        public override string ToString() {
            return Name;
        }

        #endregion
    }
}
