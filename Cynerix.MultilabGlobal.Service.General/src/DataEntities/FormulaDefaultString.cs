using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The factory formula text of an evaluation type for a temperature mode (table
    /// FormulaDefaultString), which a formula can be reset to.
    /// </summary>
    public class FormulaDefaultString
    {
        public int EvaluationTypeId { get; set; }

        public TemperatureModeEnum TempMode { get; set; }

        public string FormulaString { get; set; }

        /// <summary>
        /// Keyed by temperature mode. GroupBy gives unique keys, and a mode with no rows gets no
        /// key. TemperatureModeId is aliased to TempMode so the mapper fills the enum.
        /// </summary>
        public static SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> GetDefaults()
        {
            SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>> result = new SerializableDictionary<TemperatureModeEnum, List<FormulaDefaultString>>();
            using (DataManager dm = new DataManager())
            {
                foreach (IGrouping<TemperatureModeEnum, FormulaDefaultString> group in dm
                    .ExecuteSelect<FormulaDefaultString>("SELECT EvaluationTypeId, TemperatureModeId TempMode, FormulaString FROM FormulaDefaultString")
                    .GroupBy(f => f.TempMode))
                {
                    result.Add(group.Key, group.ToList());
                }
            }
            return result;
        }
    }
}
