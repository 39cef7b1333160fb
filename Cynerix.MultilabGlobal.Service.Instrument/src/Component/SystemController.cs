/*
 * Shrinks the SQL Server data file and log file of the configured database catalog. The wrapping
 * method first switches the instrument to manual control. Whatever the outcome, it then returns
 * the instrument to normal, clears the maintenance-required warnings on both places and resets the
 * measurement counter.
 */
using System;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Logging;

using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;


namespace Cynerix.MultilabGlobal.Service.Instrument.Component {
    public static class SystemController {
        /// <summary>
        /// {0} is the logical file name inside an N'' string literal, and {1} is the database
        /// inside square brackets. The log variant below appends _log to the same name.
        /// </summary>
        private const string _shrinkDbFileFormat = "USE [{1}] DBCC SHRINKFILE (N'{0}' , 0, TRUNCATEONLY)";
        private const string _shrinkDbLogFormat = "USE [{1}] DBCC SHRINKFILE (N'{0}_log' , 0, TRUNCATEONLY)";

        public static void PerformDatabaseMaintenanceWithLock() {
            try {
                // If this state change or the maintenance throws, the finally block still restores
                // Normal state, clears the warnings and resets the counter before the exception
                // propagates.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionDatabaseMaintenance");

                PerformDatabaseMaintenance();
            }
            finally {
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal, "");
                UserWarningManager.Instance.RemoveWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place1);
                UserWarningManager.Instance.RemoveWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place2);

                Measurement.ResetMeasurementCounter();
            }
        }

        public static void PerformDatabaseMaintenance() {
            // The catalog name is passed twice, once escaped as a literal for the file name and
            // once as an identifier for USE. The empty callback discards script messages.
            EngineHelper.RunScriptsExt(DataManager.DataSourceLocation, (msg) => { }, string.Format(_shrinkDbFileFormat, EscapeLiteral(DataManager.DatabaseCatalog), EscapeIdentifier(DataManager.DatabaseCatalog)));
            EngineHelper.RunScriptsExt(DataManager.DataSourceLocation, (msg) => { }, string.Format(_shrinkDbLogFormat, EscapeLiteral(DataManager.DatabaseCatalog), EscapeIdentifier(DataManager.DatabaseCatalog)));
        }

        private static string EscapeLiteral(string value) {
            // Doubling quotes keeps the name inside the literal, e.g. a'b becomes a''b. A null
            // value stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string EscapeIdentifier(string value) {
            return value == null ? null : value.Replace("]", "]]");
        }
    }
}
