/*
 * Reads TemperatureMode rows and attaches to each one its Unit, looked up in the requested
 * language through the same DataManager that ran the select. SelectAll returns every row, while
 * GetCurrentMode and GetById share the private Select helper, which returns one row. If that
 * helper gets null back, the Unit lookup is skipped and null is returned.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A row of table TemperatureMode (high or low temperature measuring) with the unit its
    /// temperatures are shown in. The active Config row names the mode in use.
    /// </summary>
    public class TemperatureMode : DataEntityBase
    {
        /// <summary>
        /// The trailing space lets callers append a WHERE or ORDER BY clause directly.
        /// </summary>
        private const string SelectColumns = "SELECT TemperatureModeId, UnitId, Description FROM TemperatureMode ";

        public int TemperatureModeId { get; set; }

        public int UnitId { get; set; }

        public string Description { get; set; }

        public Unit Unit { get; set; }

        public static List<TemperatureMode> SelectAll(LanguageEnum language)
        {
            using (DataManager dm = new DataManager())
            {
                List<TemperatureMode> modes = dm.ExecuteSelect<TemperatureMode>(SelectColumns + "ORDER BY TemperatureModeId");
                // Each row gets its own Unit lookup on the still-open dm, so all lookups finish
                // before the using block disposes it.
                modes.ForEach(m => m.Unit = Unit.GetUnitById(m.UnitId, language, dm));
                return modes;
            }
        }

        public static TemperatureMode GetCurrentMode(LanguageEnum language)
        {
            // The query has no placeholders, so no parameters are passed, and the mode comes from
            // the Config row with IsCurrentlyActive = 1.
            return Select(SelectColumns + "WHERE TemperatureModeId = (SELECT TemperatureModeId FROM Config WHERE IsCurrentlyActive = 1)", null, language);
        }

        public static TemperatureMode GetById(int temperatureModeId)
        {
            // The Unit is loaded in ENG here, whatever language other callers use.
            return Select(SelectColumns + "WHERE TemperatureModeId = @id", new SerializableDictionary<string, object> { { "@id", temperatureModeId } }, LanguageEnum.ENG);
        }

        private static TemperatureMode Select(string query, SerializableDictionary<string, object> parameters, LanguageEnum language)
        {
            using (DataManager dm = new DataManager())
            {
                TemperatureMode mode = dm.ExecuteSelectToObject<TemperatureMode>(query, parameters);
                if (mode != null)
                    mode.Unit = Unit.GetUnitById(mode.UnitId, language, dm);
                return mode;
            }
        }
    }
}
