/*
 * Entity for the SerialBaudRate lookup table, holding each row's id and baud rate, plus a static
 * loader that returns every row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SerialBaudRate : DataEntityBase
    {
        public SerialBaudRate()
        { }

        public int SerialBaudRateId
        {
            get;
            set;
        }

        public int BaudRate
        {
            get;
            set;
        }

        public static List<SerialBaudRate> SelectAll()
        {
            List<SerialBaudRate> entity = null;

            StringBuilder sb = new StringBuilder();

            // Each column is aliased to its own name, which matches the property names. ORDER BY
            // BaudRate returns rates in ascending numeric order, and null is passed for both
            // parameters and transaction.
            sb.Append("SELECT SerialBaudRateId SerialBaudRateId, BaudRate BaudRate ");
            sb.Append("FROM SerialBaudRate ");
            sb.Append("ORDER BY BaudRate ");

            using (var dataManager = new DataManager())
            {
                entity = dataManager.ExecuteSelect<SerialBaudRate>(sb.ToString(), parameters: null, transaction: null);
            }

            return entity;
        }
    }
}
