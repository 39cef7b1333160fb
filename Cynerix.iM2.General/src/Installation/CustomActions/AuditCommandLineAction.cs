/*
 * After installation, logs the current process's command-line arguments, one tab-indented line
 * each between a count header and an end marker, and always reports success.
 */
using System.Collections;

namespace Cynerix.iM2.General.Installation.CustomActions
{
    /// <summary>
    /// Adds the commandline actions and parameters to the message log
    /// </summary>
    [CustomActionAttribute(Severity = CustomActionSeverity.Verbose)]
    public class AuditCommandlineAction : CustomAction
    {
        #region Operations

        public override bool OnAfterInstall(IDictionary session)
        {
            // The first element is the program being run, so a process started with two switches
            // logs 3 items.
            string[] args = System.Environment.GetCommandLineArgs();
            Logger.Log("Commandline: {0} items", args.Length);
            foreach (string arg in args)
            {
                Logger.Log("\t\t\t{0}", arg);
            }
            Logger.Log("End Commandline.");
            return true;
        }

        #endregion
    }
}
