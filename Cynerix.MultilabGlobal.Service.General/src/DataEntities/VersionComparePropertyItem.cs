using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A setting that differs between compared settings versions: its name, its value type letter
    /// (as UsedParameter.ParamValueType) and its value in each version, in the order the versions
    /// were asked for.
    /// </summary>
    public class VersionComparePropertyItem
    {
        public string Name { get; set; }

        public string ParamValueType { get; set; }

        public List<string> Values { get; set; } = new List<string>();
    }
}
