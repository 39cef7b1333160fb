/*
 * Represents one row of the StopBit table, derives a numeric bit count from its Name, and turns
 * that count into a System.IO.Ports.StopBits value. SelectAll returns every row ordered by that
 * count, while GetStopBitsFromSerialStopBitId maps a numeric id to StopBits without reading Name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SerialStopBit : DataEntityBase
    {
        #region properties
        public int StopBitId { get; set; }
        public string Name { get; set; }
        #endregion
        #region methods
        /// <summary>
        /// Derived from Name, so it is left out of XML serialization.
        /// </summary>
        [XmlIgnore()]
        public double BitCount
        {
            get
            {
                Double returnValue = StopBitId;
                // Name is parsed with the en-US culture, so "1.5" reads as 1.5 on any machine; if
                // parsing fails, TryParse sets the result to 0.
                Double.TryParse(Name.Trim(), NumberStyles.Any, new CultureInfo(@"en-US", false), out returnValue);
                return returnValue;
            }
        }

        [XmlIgnore()]
        public StopBits StopBits
        {
            get
            {
                double bits = BitCount;
                // Exact comparisons: only 0, 1, 1.5 and 2 have their own cases, and any other
                // count, such as 3, falls through to None.
                if (bits == 0)
                {
                    return StopBits.None;
                }
                else if (bits == 1)
                {
                    return StopBits.One;
                }
                else if (bits == 1.5)
                {
                    return StopBits.OnePointFive;
                }
                else if (bits == 2)
                {
                    return StopBits.Two;
                }

                return StopBits.None;
            }
        }
        public static List<SerialStopBit> SelectAll()
        {
            List<SerialStopBit> returnValue = null;
            StringBuilder stb = new StringBuilder();
            stb.Append("SELECT StopBitId, Name ");
            stb.Append("FROM StopBit ");

            using (DataManager dataManager = new DataManager())
            {
                returnValue = dataManager.ExecuteSelect<SerialStopBit>(stb.ToString(), null);
            }
            // Rows are sorted ascending by parsed count, so names "2", "1" and "1.5" come back in
            // the order 1, 1.5, 2.
            returnValue.Sort((x, y) => x.BitCount.CompareTo(y.BitCount));
            return returnValue;
        }
        /// <summary>
        /// Maps by id alone: 0 gives OnePointFive, 1 gives One, 2 gives Two, and any other id gives
        /// None.
        /// </summary>
        public static StopBits GetStopBitsFromSerialStopBitId(int id)
        {
            switch (id)
            {
                case 0:
                    return StopBits.OnePointFive;
                case 1:
                    return StopBits.One;
                case 2:
                    return StopBits.Two;

                default:
                    return StopBits.None;
            }
        }
        #endregion
    }
}
