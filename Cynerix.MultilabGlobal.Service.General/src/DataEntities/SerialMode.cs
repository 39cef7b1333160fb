/*
 * Entity for the SerialMode lookup table, with a static loader that returns every mode row ordered
 * by its id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SerialMode : DataEntityBase
    {
        public SerialMode()
        { }

        public int SerialModeId
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public static List<SerialMode> SelectAll()
        {
            List<SerialMode> entity = null;

            StringBuilder sb = new StringBuilder();

            // The column names match the properties SerialModeId and Name. The query runs with
            // null parameters and a null transaction on a DataManager that is disposed after the
            // select.
            sb.Append("SELECT SerialModeId, Name ");
            sb.Append("FROM SerialMode ");
            sb.Append("ORDER BY SerialModeId ");

            using (var dataManager = new DataManager())
            {
                entity = dataManager.ExecuteSelect<SerialMode>(sb.ToString(), parameters: null, transaction: null);
            }

            return entity;
        }
    }
}
