/*
 * After installation, adds a firewall authorization for the installed executable, whose path comes
 * from the session's "assemblypath" entry that ExtendedInstaller.ConfigureSession copies in.
 * Without that entry the action reports itself skipped, and a rejected authorization throws.
 */
using System;
using System.Collections;
using Cynerix.iM2.General.Utils;
using System.IO;

namespace Cynerix.iM2.General.Installation.CustomActions
{
    /// <summary>
    /// Allows the executable to punch through the firewall.
    /// </summary>
    [CustomActionAttribute(Severity = CustomActionSeverity.Verbose)]
    public class FirewallExecutablePermissionsAction : CustomAction
    {
        #region Operations

        public override bool OnAfterInstall(IDictionary session)
        {
            object assemblyPath = session["assemblypath"];
            if (assemblyPath != null)
            {
                string exe = assemblyPath.ToString();
                // The rule title is just the file name, so "dir\app.exe" is registered as
                // "app.exe" together with its full path.
                AuthorizeExe(Path.GetFileName(exe), exe);
                Logger.Log("Application authorized in firewall: {0}", exe);
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Authorizes exe for every scope and IP version. A false result becomes an
        /// InvalidOperationException, which the dispatcher only logs because the class is marked
        /// Verbose.
        /// </summary>
        private static void AuthorizeExe(string title, string exe)
        {
            if (!Cynerix.iM2.General.Utils.Firewall.AuthorizeApplication(title, exe, NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                throw new InvalidOperationException("Failure authorizing " + exe + " in the firewall");
            }
        }
    }
}
