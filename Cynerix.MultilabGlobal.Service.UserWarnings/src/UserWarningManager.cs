/*
 * Keeps one shared list of user warnings, with at most one warning for each pair of place and
 * warning type, and sends the whole list to clients whenever it changes. Callers use the single
 * instance from Instance: LogWarning adds, RemoveWarning drops, RefreshWarnings re-sends the list
 * unchanged, and GetWarnings returns a new list sorted by log date. Every method locks the manager
 * itself, so reads, changes and client notifications happen one at a time.
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.UserWarnings
{
    public class UserWarningManager
    {
        #region fields

        private List<UserWarning> _warnings = new List<UserWarning>();

        #endregion fields

        #region initizializer

        /// <summary>
        /// The runtime initializes this static field once, so every caller of Instance gets the
        /// same manager.
        /// </summary>
        private class Nested
        {
            internal static readonly UserWarningManager factory = new UserWarningManager();
        }

        #endregion initizializer

        #region properties

        public static UserWarningManager Instance
        {
            get
            {
                return Nested.factory;
            }
        }

        #endregion properties

        #region methods

        public List<UserWarning> GetWarnings()
        {
            lock (this)
            {
                return _warnings.OrderBy(w => w.LogDate).ToList();
            }
        }

        public void LogWarning(UserWarningType warningType, Places place, params string[] parameters)
        {
            UserWarning warning = new UserWarning(warningType, place, parameters);
            lock (this)
            {
                // A repeat call for the same place and type is ignored: the first warning keeps
                // its parameters, and nothing is logged or sent.
                if (!_warnings.Any(w => w.Place == place && w.WarningType == warningType))
                {
                    _warnings.Add(warning);
                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Add userwarning '{0}' for '{1}'", warningType, place), CategorySource.Operation,
                        System.Diagnostics.TraceEventType.Warning, PriorityFilter.Error);
                    // The live list, not a copy, is handed to clients while the lock is held.
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentUserWarningsChanged() { UserWarnings = _warnings });
                }
            }
        }

        public void RefreshWarnings()
        {
            lock (this)
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentUserWarningsChanged() { UserWarnings = _warnings });
            }
        }

        public void RemoveWarning(UserWarningType warningType, Places place)
        {
            lock (this)
            {
                // The matches are copied out first, because removing from _warnings while
                // enumerating it would throw.
                List<UserWarning> warnings = _warnings.Where(w => w.Place == place && w.WarningType == warningType).ToList();
                foreach (UserWarning warning in warnings)
                {
                    _warnings.Remove(warning);
                }
                // The log entry and client update happen only if something was removed.
                if (warnings.Count > 0)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("Remove userwarning '{0}' for '{1}'", warningType, place), CategorySource.Operation,
                        System.Diagnostics.TraceEventType.Warning, PriorityFilter.Error);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentUserWarningsChanged() { UserWarnings = _warnings });
                }
            }
        }

        #endregion methods
    }
}
