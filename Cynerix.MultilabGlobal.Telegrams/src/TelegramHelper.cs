/*
 * Builds one instance of every concrete TelegramBlockBase type in the executing assembly that is
 * not marked with HiddenBlockAttribute. If constructing a type throws, the failure is logged as a
 * warning and that type is left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Cynerix.iM2.Localization;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Hilfsklasse zur Ermittlung der Telegramme
    /// </summary>
    public static class TelegramHelper
    {
        /// <summary>
        /// Ermittelt alle Telegramme
        /// </summary>
        /// <returns>Gibt je eine Instanz aller nicht versteckten Telegramm Blöcke zurück</returns>
        public static TelegramBlockBase[] ResolveTelegramBlocks()
        {
            List<TelegramBlockBase> ls = new List<TelegramBlockBase>();
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                // With inherit set to false, only a HiddenBlockAttribute declared on the type
                // itself hides it; one on a base class does not.
                if (typeof(TelegramBlockBase).IsAssignableFrom(t) && !t.IsAbstract &&
                    t.GetCustomAttributes(typeof(HiddenBlockAttribute), false).Length == 0)
                {
                    TelegramBlockBase block = null;
                    try
                    {
                        // Passing null arguments selects the public parameterless constructor, so
                        // a type without one throws here and is skipped.
                        block = (TelegramBlockBase)Activator.CreateInstance(t, null);
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "failure loading block " + t.FullName,
                            TraceEventType.Warning, PriorityFilter.PF_16 | PriorityFilter.PF_8 | PriorityFilter.PF_2);
                    }
                    if (block != null)
                    {
                        ls.Add(block);
                    }
                }
            }
            // The order follows Assembly.GetTypes, which promises no particular order.
            return ls.ToArray();
        }
    }
}
