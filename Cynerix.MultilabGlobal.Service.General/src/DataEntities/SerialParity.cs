/*
 * Entity for parity lookup rows, read from the Parity table, with a static loader that returns
 * every row ordered by id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SerialParity : DataEntityBase
    {
        public SerialParity()
        { }

        public int ParityId
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public static List<SerialParity> SelectAll()
        {
            List<SerialParity> entity = null;

            StringBuilder sb = new StringBuilder();

            // The column names match the properties ParityId and Name. The query runs with null
            // parameters and a null transaction on a DataManager that is disposed after the
            // select.
            sb.Append("SELECT ParityId, Name ");
            sb.Append("FROM Parity ");
            sb.Append("ORDER BY ParityId ");

            using (var dataManager = new DataManager())
            {
                entity = dataManager.ExecuteSelect<SerialParity>(sb.ToString(), parameters: null, transaction: null);
            }

            return entity;
        }
    }
}
