/*
 * Runs pluggable custom actions around each phase of a System.Configuration.Install installer.
 * CustomAction supplies one overridable hook per phase, while CustomActionAttribute and
 * CustomActionException carry a severity. ExtendedInstaller wraps Install, Rollback, Uninstall and
 * Commit in logging and rethrow, and calls the same-named hook on every action in CustomActions
 * through reflection for each before/after/committing/committed phase. A failing hook's severity
 * decides the outcome: Verbose is only logged, Critical stops the phase at once, and any other
 * severity is collected and shown to the user, who chooses whether to continue.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Configuration.Install;
using System.Collections;
using System.Text;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.iM2.General.Installation
{
    #region CustomAction

    /// <summary>
    /// Generic custom action abstraction
    /// </summary>
    public abstract class CustomAction
    {
        /// <summary>
        /// The installer whose Context actions can read; it is set only by the constructors.
        /// </summary>
        private Installer _installer;

        #region Operations

        /// <summary>
        /// Each hook returns true when it did work and false when it had nothing to do, and the
        /// dispatcher logs false as "skipped". Failures are signalled by throwing. Overrides must
        /// keep these exact names and the single IDictionary parameter, because ExtendedInstaller
        /// finds them by name.
        /// </summary>
        public virtual bool OnAfterInstall(IDictionary session)
        {
            return false;
        }

        public virtual bool OnAfterRollback(IDictionary session)
        {
            return false;
        }

        public virtual bool OnAfterUninstall(IDictionary session)
        {
            return false;
        }

        public virtual bool OnBeforeInstall(IDictionary session)
        {
            return false;
        }

        public virtual bool OnBeforeRollback(IDictionary session)
        {
            return false;
        }

        public virtual bool OnBeforeUninstall(IDictionary session)
        {
            return false;
        }

        public virtual bool OnCommitted(IDictionary session)
        {
            return false;
        }

        public virtual bool OnCommitting(IDictionary session)
        {
            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to the runtime type name, such as "AuditCacheAction", which appears in every
        /// dispatcher log line; Description falls back to it.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return GetType().Name;
            }
        }

        public virtual string Description
        {
            get
            {
                return Name;
            }
        }

        public virtual InstallationLogger Logger
        {
            get { return InstallationLogger.Instance; }
        }

        public virtual Installer Installer
        {
            get { return _installer; }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Binds to ExtendedInstaller.Instance as it is at construction time, so an action built
        /// before any ExtendedInstaller exists gets a null Installer.
        /// </summary>
        public CustomAction()
            : this(ExtendedInstaller.Instance)
        {
        }

        public CustomAction(Installer installer)
        {
            _installer = installer;
        }

        #endregion
    }

    #endregion

    #region CustomActionAttribute

    /// <summary>
    /// Reference to a custom action
    /// </summary>
    [Serializable()]
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class CustomActionAttribute : System.Attribute
    {
        #region Properties

        /// <summary>
        /// Consulted only when a hook throws something other than CustomActionException. The
        /// parameterless constructor defaults it to Verbose, so a bare attribute makes failures
        /// log-only, and Inherited = true lets subclasses pick it up.
        /// </summary>
        public CustomActionSeverity Severity
        {
            get;
            set;
        }

        #endregion

        #region Ctor

        public CustomActionAttribute()
        {
            Severity = CustomActionSeverity.Verbose;
        }

        public CustomActionAttribute(CustomActionSeverity severity)
        {
            Severity = severity;
        }

        #endregion
    }

    #endregion

    #region CustomActionException

    /// <summary>
    /// Exception in custom action
    /// </summary>
    [Serializable]
    public class CustomActionException : ApplicationException
    {
        #region Properties

        /// <summary>
        /// When this exception escapes a hook, its severity takes precedence over any
        /// CustomActionAttribute. Constructors without a severity leave the property at the enum's
        /// default value.
        /// </summary>
        public CustomActionSeverity Severity
        {
            get;
            set;
        }

        #endregion

        #region Ctor

        public CustomActionException()
            : base()
        {
        }

        public CustomActionException(string message)
            : base(message)
        {
        }

        public CustomActionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CustomActionException(string message, CustomActionSeverity severity)
            : base(message)
        {
            Severity = severity;
        }

        public CustomActionException(string message, Exception innerException, CustomActionSeverity severity)
            : base(message, innerException)
        {
            Severity = severity;
        }

        #endregion
    }

    #endregion

    #region ExtendedInstaller

    /// <summary>
    /// Wraps and extends the regular installer object
    /// </summary>
    public class ExtendedInstaller : Installer
    {
        #region Properties

        /// <summary>
        /// Actions run in list order for install and commit phases and in reverse for rollback and
        /// uninstall phases, so the last action added is the first to be undone.
        /// </summary>
        public List<CustomAction> CustomActions
        {
            get;
            private set;
        }

        public InstallationLogger Logger
        {
            get { return InstallationLogger.Instance; }
        }

        /// <summary>
        /// Set by the first ExtendedInstaller constructed and never replaced by later ones.
        /// </summary>
        public static ExtendedInstaller Instance
        {
            get;
            private set;
        }

        #endregion

        #region Ctor

        public ExtendedInstaller()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            CustomActions = new List<CustomAction>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Configures the installation session
        /// </summary>
        /// <param name="session">the session to configure</param>
        protected virtual void ConfigureSession(IDictionary session)
        {
            // Copies the four standard context parameters. A parameter absent from the command
            // line is stored as null, since StringDictionary returns null for a missing key.
            session["action"] = Context.Parameters["action"];
            session["assemblypath"] = Context.Parameters["assemblypath"];
            session["installtype"] = Context.Parameters["installtype"];
            session["logfile"] = Context.Parameters["logfile"];

            // Adds each Windows Installer property that has a value, keyed by its property name.
            // Names whose mapping throws KeyNotFoundException are skipped, and absent properties
            // are not stored.
            foreach (string name in Enum.GetNames(typeof(WindowsInstallerProperties.Properties)))
            {
                try
                {
                    string propertyName = WindowsInstallerProperties.Property((WindowsInstallerProperties.Properties)Enum.Parse(typeof(WindowsInstallerProperties.Properties), name));
                    object propertyValue = Context.Parameters[propertyName];
                    if (propertyValue != null)
                        session[propertyName] = propertyValue.ToString();
                }
                catch (KeyNotFoundException)
                {
                }
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Log options are parsed first so later messages use them. ConfigureSession must precede
        /// base.Install because the base raises the before- and after-install hooks, which read
        /// session keys such as "assemblypath".
        /// </summary>
        public override void Install(IDictionary session)
        {
            try
            {
                Logger.LogOptions = WindowsInstallerOptions.ParseLogOptions(Environment.GetCommandLineArgs());
                Logger.Log("Installing ..");
                ConfigureSession(session);
                OnInstall(session);
                base.Install(session);
                Logger.Log("Installed");
            }
            catch (Exception error)
            {
                // The failure goes to the Windows event log with code 452's neighbour 451 and to
                // the trace output, then is rethrown unchanged with its stack trace.
                Logger.LogCriticalErrorEvent("Installation failure", error, 451);
                Logger.LogError("Installation failure", error);
                throw;
            }
        }

        /// <summary>
        /// Does not re-parse log options or call ConfigureSession, so its hooks see only what the
        /// session already holds. Failures are logged with event code 452.
        /// </summary>
        public override void Rollback(IDictionary session)
        {
            try
            {
                Logger.Log("Rolling back ..");
                OnRollback(session);
                base.Rollback(session);
                Logger.Log("Rolled back");
            }
            catch (Exception error)
            {
                Logger.LogCriticalErrorEvent("Rollback failure", error, 452);
                Logger.LogError("Rollback failure", error);
                throw;
            }
        }

        /// <summary>
        /// Re-parses log options from this process's command line but does not call
        /// ConfigureSession. OnUninstall runs before base.Uninstall raises the uninstall hooks.
        /// </summary>
        public override void Uninstall(IDictionary session)
        {
            try
            {
                Logger.LogOptions = WindowsInstallerOptions.ParseLogOptions(Environment.GetCommandLineArgs());
                Logger.Log("Uninstalling ..");
                OnUninstall(session);
                base.Uninstall(session);
                Logger.Log("Uninstalled");
            }
            catch (Exception error)
            {
                Logger.LogCriticalErrorEvent("Uninstall failure", error, 453);
                Logger.LogError("Uninstall failure", error);
                throw;
            }
        }

        /// <summary>
        /// Same wrapping as Install: OnCommit runs, then base.Commit raises the committing and
        /// committed hooks.
        /// </summary>
        public override void Commit(IDictionary session)
        {
            try
            {
                Logger.Log("Committing ...");
                OnCommit(session);
                base.Commit(session);
                Logger.Log("Committing succeeded.");
            }
            catch (Exception error)
            {
                Logger.LogCriticalErrorEvent("Commit failure", error, 453);
                Logger.LogError("Commit failure", error);
                throw;
            }
        }

        /// <summary>
        /// Invokes the named handler on every registered custom action
        /// </summary>
        /// <param name="method">the handler name</param>
        /// <param name="session">the installation session</param>
        /// <param name="reverse">true to run the actions in reverse order</param>
        private void OnCustomActionDynamicInvocation(string method, IDictionary session, bool reverse)
        {
            try
            {
                // Collects failures of non-Verbose severity across the whole pass and stays null
                // when there are none; that null check decides whether to prompt the user.
                AggregateException warnings = null;
                Logger.Log("{0}: executing custom actions ..", method);
                // Enumerable.Reverse is called statically so it yields a reversed sequence,
                // whereas List<T>.Reverse() would reorder CustomActions itself in place.
                IEnumerable<CustomAction> actions = reverse ? Enumerable.Reverse(CustomActions) : CustomActions;
                foreach (CustomAction action in actions)
                {
                    Type actionType = action.GetType();
                    MethodInfo handler = actionType.GetMethod(method);
                    try
                    {
                        Logger.Log("{0}: executing {1} ..", method, action.Name);
                        // Invoke wraps anything the hook throws in TargetInvocationException. Any
                        // other exception from this block, such as a failed cast of the result,
                        // goes to the final empty catch, and the loop moves on.
                        bool executed = (bool)handler.Invoke(action, new object[] { session });
                        Logger.Log("{0}: {1} {2}", method, action.Name, executed ? "executed" : "skipped");
                    }
                    catch (TargetInvocationException invocationError)
                    {
                        // Severity is resolved from the unwrapped error: a CustomActionException's
                        // own severity wins, then the nearest CustomActionAttribute, and otherwise
                        // Critical.
                        Exception error = invocationError.InnerException;
                        CustomActionSeverity severity = CustomActionSeverity.Critical;
                        if (error is CustomActionException)
                        {
                            severity = ((CustomActionException)error).Severity;
                        }
                        else
                        {
                            // The lookup tries the hook method's own attributes, then the method
                            // including inherited ones, then the action class, then the class
                            // including inherited ones, and the first found wins. For example,
                            // AuditCacheAction carries a Verbose attribute on its class, so a
                            // throw from its OnAfterInstall is only logged.
                            object[] attributes = handler.GetCustomAttributes(typeof(CustomActionAttribute), false);
                            if (attributes == null || attributes.Length == 0)
                            {
                                attributes = handler.GetCustomAttributes(typeof(CustomActionAttribute), true);
                            }
                            if (attributes == null || attributes.Length == 0)
                            {
                                attributes = actionType.GetCustomAttributes(typeof(CustomActionAttribute), false);
                            }
                            if (attributes == null || attributes.Length == 0)
                            {
                                attributes = actionType.GetCustomAttributes(typeof(CustomActionAttribute), true);
                            }
                            if (attributes != null && attributes.Length != 0)
                            {
                                severity = ((CustomActionAttribute)attributes[0]).Severity;
                            }
                        }
                        Logger.LogError("{0}: {1} failure [{2}]", error, method, action.Name, severity.ToString());
                        // Verbose failures are logged only. Critical ones are added to warnings
                        // and thrown at once, which skips the remaining actions and reaches the
                        // outer handler. Any other severity is collected while the loop continues.
                        if (severity != CustomActionSeverity.Verbose)
                        {
                            if (warnings == null)
                            {
                                warnings = new AggregateException();
                            }
                            warnings.AddException(error);
                            if (severity == CustomActionSeverity.Critical)
                            {
                                AggregateException.Throw(warnings);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // After every action has run, the collected warnings are listed in a Yes/No/Cancel
                // dialog titled with the logger's event source.
                if (warnings != null)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine("The installer encountered the following warnings [" + method + "]: \r\n");
                    foreach (Exception warning in warnings.ReadOnlyExceptions)
                    {
                        message.AppendLine(string.Format("[{0}] {1}", warning.GetType().Name, warning.Message));
                    }
                    Logger.Log("{0}: warnings detected. Prompting user for input ..", method);
                    message.AppendLine("\r\nDo you wish to continue the process?");
                    DialogResult answer = MessageBox.Show(message.ToString(), Logger.EventLogSource, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    string decision;
                    switch (answer)
                    {
                        case DialogResult.Yes:
                            decision = "proceed";
                            break;
                        case DialogResult.No:
                            decision = "abort";
                            break;
                        default:
                            decision = "cancel";
                            break;
                    }
                    Logger.Log("{0}: user decided to {1}.", method, decision);
                    // Only Yes lets the phase continue; No, Cancel or closing the dialog throws
                    // the collected warnings.
                    if (answer != DialogResult.Yes)
                    {
                        AggregateException.Throw(warnings);
                    }
                }
            }
            catch (Exception error)
            {
                // Every failure leaving the loop, whether a Critical hook error or the user
                // declining, is shown in an error dialog and rethrown as an InstallationException
                // wrapping the original.
                MessageBox.Show(InstallationHelper.BuildExceptionDetails("The installer encountered the following errors [" + method + "]: \r\n", error), Logger.EventLogSource, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                throw new InstallationException("Exception details: ", error);
            }
            finally
            {
                // Runs on success and failure alike, so the log always marks the end of the pass.
                Logger.Log("{0}: custom actions executed", method);
            }
        }

        /// <summary>
        /// Each phase override first calls the base method, which raises the Installer's matching
        /// event, and then runs the custom actions. Install and commit phases pass reverse false to
        /// keep list order.
        /// </summary>
        protected override void OnAfterInstall(IDictionary session)
        {
            base.OnAfterInstall(session);
            OnCustomActionDynamicInvocation("OnAfterInstall", session, false);
        }

        /// <summary>
        /// Rollback and uninstall phases pass reverse true, so the most recently added action runs
        /// first.
        /// </summary>
        protected override void OnAfterRollback(IDictionary session)
        {
            base.OnAfterRollback(session);
            OnCustomActionDynamicInvocation("OnAfterRollback", session, true);
        }

        protected override void OnAfterUninstall(IDictionary session)
        {
            base.OnAfterUninstall(session);
            OnCustomActionDynamicInvocation("OnAfterUninstall", session, true);
        }

        protected override void OnBeforeInstall(IDictionary session)
        {
            base.OnBeforeInstall(session);
            OnCustomActionDynamicInvocation("OnBeforeInstall", session, false);
        }

        protected override void OnBeforeRollback(IDictionary session)
        {
            base.OnBeforeRollback(session);
            OnCustomActionDynamicInvocation("OnBeforeRollback", session, true);
        }

        protected override void OnBeforeUninstall(IDictionary session)
        {
            base.OnBeforeUninstall(session);
            OnCustomActionDynamicInvocation("OnBeforeUninstall", session, true);
        }

        protected override void OnCommitted(IDictionary session)
        {
            base.OnCommitted(session);
            OnCustomActionDynamicInvocation("OnCommitted", session, false);
        }

        protected override void OnCommitting(IDictionary session)
        {
            base.OnCommitting(session);
            OnCustomActionDynamicInvocation("OnCommitting", session, false);
        }

        /// <summary>
        /// These are empty extension points for subclasses. Each runs inside its wrapper's try
        /// before the base Installer method, so OnInstall already sees the session that
        /// ConfigureSession filled.
        /// </summary>
        protected virtual void OnInstall(IDictionary session)
        {
        }

        protected virtual void OnUninstall(IDictionary session)
        {
        }

        protected virtual void OnRollback(IDictionary session)
        {
        }

        protected virtual void OnCommit(IDictionary session)
        {
        }

        #endregion
    }
    #endregion

}
