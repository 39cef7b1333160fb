/*
 * After installation, writes every entry of the installer's session dictionary to the installation
 * log. The output is a count header, one tab-indented KEY = value line per entry, and an end
 * marker, and the action always reports success.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Cynerix.iM2.General.Installation.CustomActions
{
    /// <summary>
    /// Adds the commandline actions and parameters to the message log
    /// </summary>
    [CustomActionAttribute(Severity = CustomActionSeverity.Verbose)]
    public class AuditCacheAction : CustomAction
    {
            #region Operations

            public override bool OnAfterInstall(IDictionary session)
            {
                    Logger.Log("Cache: {0} items", session.Count);
                    foreach (object key in session.Keys)
                    {
                            object value = session[key];
                            // Keys are upper-cased, and a null value prints as empty, so a
                            // "logfile" entry stored as null is written as "LOGFILE = ".
                            Logger.Log("\t\t\t{0} = {1}", key.ToString().ToUpper(), (value ?? string.Empty).ToString());
                    }
                    Logger.Log("End cache.");
                    return true;
            }

            #endregion
    }
}
