using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A date format the user can choose (table DateFormat), e.g. "dd/MM/yyyy".
    /// </summary>
    public class DateFormat : DataEntityBase
    {
        public int DateFormatId { get; set; }

        public string FormatString { get; set; }

        public static List<DateFormat> SelectAll()
        {
            using (DataManager dm = new DataManager())
            {
                return dm.ExecuteSelect<DateFormat>("SELECT DateFormatId, FormatString FROM DateFormat ORDER BY DateFormatId");
            }
        }
    }
}
