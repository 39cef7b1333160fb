/*
 * Entity for handshake lookup rows, read from the Handshake table, with a static loader that
 * returns every row ordered by id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SerialHandshake : DataEntityBase
    {
        public SerialHandshake()
        { }

        public int HandshakeId
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public static List<SerialHandshake> SelectAll()
        {
            List<SerialHandshake> entity = null;

            StringBuilder sb = new StringBuilder();

            // The selected column names equal the property names HandshakeId and Name. Each call
            // creates its own DataManager, passes no parameters or transaction, and disposes the
            // manager once the list is read.
            sb.Append("SELECT HandshakeId, Name ");
            sb.Append("FROM Handshake ");
            sb.Append("ORDER BY HandshakeId ");

            using (var dataManager = new DataManager())
            {
                entity = dataManager.ExecuteSelect<SerialHandshake>(sb.ToString(), parameters: null, transaction: null);
            }

            return entity;
        }
    }
}
