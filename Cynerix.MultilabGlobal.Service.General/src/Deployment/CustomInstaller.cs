namespace Cynerix.MultilabGlobal.Service.General.Deployment
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
	using System.Collections.Specialized;
    using System.ComponentModel;
	using System.Configuration.Install;
    using System.Diagnostics;

    using Cynerix.iM2.Logging;

    /// <remarks />
    [CLSCompliant(false)]
    public class CustomInstaller : Installer
    {
        /// <remarks />
        public CustomInstaller(IContainer container)
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            container.Add(this);

            //
            // Required to initialize Forms.Design variables
            //
            InitializeComponent();
        }

        /// <remarks />
        public CustomInstaller()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
        }

        /// <remarks />
        protected virtual void CacheParameters(StringDictionary parameters, IDictionary cache)
        {
        }


        /// <remarks />
        protected string GetParameterValue(StringDictionary parameters, Cynerix.MultilabGlobal.Service.General.Deployment.Properties propertyName)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
			{
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
			}
            return GetParameterValue(parameters, propertyName.ToString().Replace("_", string.Empty));
        }

        /// <remarks />
        protected virtual string GetParameterValue(StringDictionary parameters, string key)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            if (key == null)
                throw new ArgumentNullException("key");

            // Found?
            if (!parameters.ContainsKey(key))
                throw new KeyNotFoundException(key);

            // Get value
            return parameters[key];
        }

        /// <remarks />
        protected void SaveValue(IDictionary state, Properties propertyName, object value)
        {
            if (state == null)
                throw new ArgumentNullException("state");
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
			{
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
			}

            // Save
            SaveValue(state, propertyName.ToString().Replace("_", string.Empty), value);
        }

        /// <remarks />
        protected virtual void SaveValue(IDictionary state, string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");
            if (state == null)
                throw new ArgumentNullException("state");

            if (state.Contains(key))
            {
                state[key] = value;
            }
            else
            {
                state.Add(key, value);
            }
        }

        /// <remarks />
        protected object GetValue(IDictionary state, Properties propertyName)
        {
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
			{
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
			}

            // Get
            return GetValue(state, propertyName.ToString().Replace("_", string.Empty));
        }

        /// <remarks />
        protected virtual object GetValue(IDictionary state, string key)
        {
            if (state == null)
                throw new ArgumentNullException("state");
            if (key == null)
                throw new ArgumentNullException("key");

            // Found?
            if (!state.Contains(key))
                throw new KeyNotFoundException(key);

            // Get value
            return state[key];
        }

        /// <remarks />
        protected T GetValue<T>(System.Collections.IDictionary state, Properties propertyName)
        {
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
			{
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
			}

            // Get value
            return GetValue<T>(state, propertyName.ToString().Replace("_", string.Empty));
        }

        /// <remarks />
        protected virtual T GetValue<T>(System.Collections.IDictionary state, string key)
        {
            // Get value
            object value = GetValue(state, key);

            // Valid?
            if (!typeof(T).IsInstanceOfType(value))
            {
                throw new InvalidCastException(string.Format("the object cached as \"{0}\" is not an instance of type {1}", key, typeof(T).FullName));
            }

            return (T) value;
        }

        /// <remarks />
        protected virtual void OnInstall(IDictionary stateSaver)
        {
        }

        /// <remarks />
        protected virtual void OnUninstall(IDictionary stateSaver)
        {
        }

        /// <remarks />
        protected virtual void OnRollback(IDictionary stateSaver)
        {
        }

        /// <remarks />
        protected virtual void OnCommit(IDictionary stateSaver)
        {
        }

        /// <remarks />
        public sealed override void Install(IDictionary stateSaver)
        {
            /*
             * Install
             */
            try
            {
                Log("Installing ...");

                /*
                 * Cache parameters
                 */
                CacheParameters(Context.Parameters, stateSaver);

                /*
                 * Install
                 */
                OnInstall(stateSaver);
                // Custom steps run first; base.Install then raises OnBeforeInstall and
                // OnAfterInstall, which run the registered action lists.
                base.Install(stateSaver);
                Log("Install succeeded.");
                // The success event is written only after base.Install returns without throwing.
                LogEvent("Installed", EventLogEntryType.Information, EventId.Install);
            }
            catch (Exception e)
            {
                string message = string.Format("Install failed: {0} [{1}]", e.Message, e.GetType().FullName);
                // The event log entry comes before the install log, so it is still written if Log
                // fails; both swallow their own errors.
                LogEvent(message, EventLogEntryType.Error, EventId.InstallError);
                Log(message);
                // Rethrow so the install engine starts a rollback.
                throw;
            }
        }

        /// <remarks />
        public sealed override void Uninstall(IDictionary savedState)
        {
            /*
             * Uninstall
             */
            try
            {
                Log("Uninstalling ...");

                /*
                 * Uninstall
                 */
                OnUninstall(savedState);
                // Order matches Install: derived steps before the base, which runs the uninstall
                // action lists.
                base.Uninstall(savedState);
                Log("Uninstall succeeded.");
                LogEvent("Uninstalled", EventLogEntryType.Information, EventId.Uninstall);
            }
            catch (Exception e)
            {
                string message = string.Format("Uninstall failed: {0} [{1}]", e.Message, e.GetType().FullName);
                LogEvent(message, EventLogEntryType.Error, EventId.UninstallError);
                Log(message);
                throw;
            }
        }

        /// <remarks />
        public sealed override void Rollback(IDictionary savedState)
        {
            /*
             * Rollback
             */
            try
            {
                Log("Rolling back ...");

                /*
                 * Rollback
                 */
                OnRollback(savedState);
                // Rollback and Commit write only error events; success goes to the install log
                // alone.
                base.Rollback(savedState);
                Log("Rolling back succeeded.");
            }
            catch (Exception e)
            {
                string message = string.Format("Rolling back failed: {0} [{1}]", e.Message, e.GetType().FullName);
                LogEvent(message, EventLogEntryType.Error, EventId.RollbackError);
                Log(message);
                throw;
            }
        }

        /// <remarks />
        public sealed override void Commit(IDictionary savedState)
        {
            /*
             * Commit
             */
            try
            {
                Log("Committing ...");

                /*
                 * Commit
                 */
                OnCommit(savedState);
                base.Commit(savedState);
                Log("Committing succeeded.");
            }
            catch (Exception e)
            {
                string message = string.Format("Committing failed: {0} [{1}]", e.Message, e.GetType().FullName);
                LogEvent(message, EventLogEntryType.Error, EventId.CommitError);
                Log(message);
                throw;
            }
        }

        /// <remarks />
        protected sealed override void OnBeforeInstall(IDictionary savedState)
        {
            // The base event is raised before the custom actions, so handlers attached to
            // BeforeInstall run first.
            base.OnBeforeInstall(savedState);

            // Execute
            foreach (CustomAction action in _actionsBeforeInstall)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    // A non-critical failure is dropped silently here; Execute has already logged
                    // it. A critical failure stops the remaining actions in the list.
                    if (action.Critical)
                    {
                        // The wrapped exception keeps the original as InnerException for the
                        // install log.
                        throw new CustomActionException(string.Format("Custom action failed before installing: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);

            // Execute
            foreach (CustomAction action in _actionsBeforeUninstall)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed before uninstalling: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnBeforeRollback(IDictionary savedState)
        {
            base.OnBeforeRollback(savedState);

            // Execute
            foreach (CustomAction action in _actionsBeforeRollback)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed before rolling back: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);

            // Execute
            foreach (CustomAction action in _actionsAfterInstall)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed after installing: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnAfterUninstall(IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            // Execute
            foreach (CustomAction action in _actionsAfterUninstall)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed after uninstalling: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnAfterRollback(IDictionary savedState)
        {
            base.OnAfterRollback(savedState);

            // Execute
            foreach (CustomAction action in _actionsAfterRollback)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed after rolling back: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnCommitting(IDictionary savedState)
        {
            base.OnCommitting(savedState);

            // Execute
            foreach (CustomAction action in _actionsCommitting)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed during committing: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected sealed override void OnCommitted(IDictionary savedState)
        {
            base.OnCommitted(savedState);

            // Execute
            foreach (CustomAction action in _actionsCommitted)
            {
                try
                {
                    action.Execute(savedState);
                }
                catch (Exception e)
                {
                    if (action.Critical)
                    {
                        throw new CustomActionException(string.Format("Custom action failed after committed: {0}", e.Message), e);
                    }
                }
            }
        }

        /// <remarks />
        protected virtual void OnLog(string message)
        {
            /*
             * First log the message in the installation log
             */
            Context.LogMessage(message);

            /*
             * Then send messages to the trace
             */
            Trace.WriteLine(string.Format("{0}: {1}", Name, message));
        }

        /// <remarks />
        public void Log(string format, object arg0, params object[] args)
        {
            if (format != null)
            {
                try
                {
                    // Format the message
                    List<object> arguments = new List<object>();
                    arguments.Add(arg0 ?? "<NULL>");
                    if (args != null && args.Length > 0)
                    {
                        foreach (object arg in args)
                            arguments.Add(arg ?? "<NULL>");
                    }
                    Log(string.Format(format, arguments.ToArray()));
                }
                catch (FormatException e)
                {
                    Trace.WriteLine(string.Format("{0}: failure formatting message to log! ; format = {1} ; cause = {2} [{3}]", Name, format, e.Message, e.GetType().FullName));
                }
            }
        }

        /// <remarks />
        public void Log(string message)
        {
            if (message != null)
            {
                // Try to log to installation log and Trace
                try
                {
                    OnLog(message);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("{0}: failure logging message! ; message = {1} ; cause = {2} [{3}]", Name, message, e.Message, e.GetType().FullName));
                }
            }
        }

        /// <remarks />
        public void LogEvent(string message, EventLogEntryType eventType, EventId eventId)
        {
            LogEvent(message, eventType, (int) eventId);
        }

        /// <remarks />
        public void LogEvent(string message, EventLogEntryType eventType, int eventId)
        {
            if (message != null)
            {
                // Try to log to Event Viewer   
                try
                {
                    // Creating a source needs administrative rights; failures fall through to the
                    // trace line below.
                    if (!EventLog.SourceExists(Name))
                    {
                        EventLog.CreateEventSource(Name, "Application");
                    }
                    EventLog.WriteEntry(Name, message, eventType, eventId);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("{0}: failure logging message to eventLog! ; message = {1} ; cause = {2} [{3}]", Name, message, e.Message, e.GetType().FullName));
                }
            }
        }

        /// <remarks />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual string Name
        {
            get
            {
                // The full type name also serves as the event source, so each installer type gets
                // its own source in the Application log.
                return GetType().FullName;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new System.ComponentModel.Container();

            // Create required actions
            _actionsBeforeInstall = new List<CustomAction>();
            _actionsBeforeUninstall = new List<CustomAction>();
            _actionsBeforeRollback = new List<CustomAction>();
            _actionsAfterInstall = new List<CustomAction>();
            _actionsAfterUninstall = new List<CustomAction>();
            _actionsAfterRollback = new List<CustomAction>();
            _actionsCommitting = new List<CustomAction>();
            _actionsCommitted = new List<CustomAction>();

            // Manage them
            _actions = new List<CustomAction>[]
                           {
                               _actionsBeforeInstall,
                               _actionsBeforeUninstall,
                               _actionsBeforeRollback,
                               _actionsAfterInstall,
                               _actionsAfterUninstall,
                               _actionsAfterRollback,
                               _actionsCommitting,
                               _actionsCommitted
                           };
        }

        /// <remarks />
        protected virtual void OnRegisterCustomActions()
        {
        }

        /// <remarks />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                /*
                 * Dispose managed resources
                 */
                if (_components != null)
                {
                    _components.Dispose();
                    _components = null;
                }
                // Every registered action is disposed together with the installer, so an action
                // must not be shared between installers.
                if (_actions != null)
                {
                    // Release actions
                    foreach (List<CustomAction> actions in _actions)
                    {
                        foreach (CustomAction action in actions)
                        {
                            action.Dispose();
                        }
                        actions.Clear();
                    }
                    // Nulling the fields makes later phase calls throw instead of running disposed
                    // actions.
                    _actions = null;
                    _actionsBeforeInstall = null;
                    _actionsBeforeUninstall = null;
                    _actionsBeforeRollback = null;
                    _actionsAfterInstall = null;
                    _actionsAfterUninstall = null;
                    _actionsAfterRollback = null;
                    _actionsCommitting = null;
                    _actionsCommitted = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Members

        /// <remarks />
        private List<CustomAction>[] _actions;

        /// <remarks />
        protected List<CustomAction> _actionsBeforeInstall;

        /// <remarks />
        protected List<CustomAction> _actionsBeforeUninstall;

        /// <remarks />
        protected List<CustomAction> _actionsBeforeRollback;

        /// <remarks />
        protected List<CustomAction> _actionsAfterInstall;

        /// <remarks />
        protected List<CustomAction> _actionsAfterUninstall;

        /// <remarks />
        protected List<CustomAction> _actionsAfterRollback;

        /// <remarks />
        protected List<CustomAction> _actionsCommitting;

        /// <remarks />
        protected List<CustomAction> _actionsCommitted;

        /// <remarks />
        private System.ComponentModel.IContainer _components;

        #endregion
    }
}
