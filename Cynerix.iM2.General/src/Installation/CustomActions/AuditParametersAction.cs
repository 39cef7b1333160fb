/*
 * After installation, logs each key and value of the owning installer's context parameters, with
 * keys upper-cased, between a header and an end marker, and always reports success.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Cynerix.iM2.General.Installation.CustomActions
{
    /// <summary>
    /// Adds the commandline actions and parameters to the message log
    /// </summary>
    [CustomActionAttribute(Severity = CustomActionSeverity.Verbose)]
    public class AuditParametersAction : CustomAction
    {
        #region Operators

        public override bool OnAfterInstall(IDictionary session)
        {
            Logger.Log("Parameters: {0} items", session.Count);
            // Installer is the one handed to the action's constructor, by default
            // ExtendedInstaller.Instance, so that installer must exist before this action is
            // created.
            StringDictionary parameters = Installer.Context.Parameters;
            foreach (string key in parameters.Keys)
            {
                string value = parameters[key];
                Logger.Log("\t\t\t{0} = {1}", key.ToUpper(), value.ToString());
            }
            Logger.Log("End parameters.");
            return true;
        }
        #endregion
    }
}
