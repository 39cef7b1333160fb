using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
    /// <summary>
    /// The values the %NAME% tokens of an export file name pattern are replaced with.
    /// </summary>
    public class FilenamePlaceholders
    {
        public string Station { get; set; }

        public string Heatnumber { get; set; }

        public string Customer { get; set; }

        public string City { get; set; }

        public string Location { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
