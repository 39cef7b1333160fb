namespace Cynerix.MultilabGlobal.Service.General.Deployment
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
	using System.Configuration.Install;
    using System.Diagnostics;

    using Cynerix.iM2.Logging;

    /// <remarks />
    public class CustomAction : Component
    {
        /// <remarks />
        public CustomAction(IContainer container) : this(container as Installer, string.Empty, string.Empty, false)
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
        protected CustomAction(Installer installer, string name, string description, bool critical)
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();

            //
            // Perform further instance initialization
            //
            _installer = installer;
            // Name and Description reject null, while Installer may stay unset until assigned;
            // the designer constructor passes string.Empty, so FullName never formats a null name.
            Name = name;
            Description = description;
            Critical = critical;
        }

        /// <remarks />
        protected virtual bool OnShouldExecute(IDictionary state)
        {
            return true;
        }

        private bool ShouldExecute(IDictionary state)
        {
            try
            {
                // A false result is turned into an exception so that one catch handles both a
                // refusal and a failed check; both only log and skip.
                if (!OnShouldExecute(state))
                {
                    throw new InvalidOperationException("unspecified");
                }
                return true;
            }
            catch (Exception e)
            {
                // Skipping is never an error: Execute returns normally, so even a Critical action
                // that is skipped does not stop the installer.
                Log("execution skipped: cause = {0} [{1}]", e.Message, e.GetType().FullName);
                return false;
            }
        }

        /// <remarks />
        protected virtual void OnExecute(IDictionary state)
        {
            // Subclasses must override this; the base throws, and Execute logs and rethrows it
            // like any other failure.
            throw new NotImplementedException("execution must be implemented");
        }

        /// <remarks />
        public void Execute(IDictionary state)
        {
            // Precondition failures are swallowed here, while failures inside OnExecute are
            // rethrown so the owning installer can apply the Critical flag.
            if (ShouldExecute(state))
            {
                try
                {
                    Log("executing (description = {0}) ...", Description);
                    OnExecute(state);
                    Log("execution succeeded");
                }
                catch (Exception e)
                {
                    Log("execution failed: cause = {0} [{1}]", e.Message, e.GetType().FullName);
                    // Rethrow keeps the original stack; CustomInstaller decides whether it aborts
                    // the phase.
                    throw;
                }
            }
        }

        /// <remarks />
        protected void SaveValue(IDictionary state, Properties propertyName, object value)
        {
            // A cast integer outside the enum is rejected before it can become a key, since
            // ToString on it would give digits rather than a name.
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
            {
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
            }
            // Keys drop underscores, so a member named Product_Code is stored as "ProductCode";
            // this must match what CustomInstallerExt caches.
            SaveValue(state, propertyName.ToString().Replace("_", string.Empty), value);
        }

        /// <remarks />
        protected virtual void SaveValue(IDictionary state, string key, object value)
        {
            if (key == null)
                 throw new ArgumentException("key");
            // Null values are refused, so a stored key always maps to a non-null object.
            if (value == null)
                throw new ArgumentException("value");

            // Data?
            if (state.Contains(key))
            {
                // Saving a key twice overwrites instead of throwing, unlike IDictionary.Add.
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
            return GetValue(state, propertyName.ToString().Replace("_", string.Empty));
        }

        /// <remarks />
        protected virtual object GetValue(IDictionary state, string key)
        {
            if (state == null)
                throw new ArgumentNullException("state");
            if (key == null)
                throw new ArgumentNullException("key");

            // Data?
            if (!state.Contains(key))
            {
                // A missing key is an error rather than null, so callers can tell absent from
                // empty.
                throw new KeyNotFoundException(key);
            }
            return state[key];
        }

        /// <remarks />
        protected T GetValue<T>(IDictionary state, Properties propertyName)
        {
            if (!Enum.IsDefined(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties), propertyName))
            {
                throw new ArgumentException(string.Format("{0} is not recognized as {1}", (int) propertyName, typeof (Cynerix.MultilabGlobal.Service.General.Deployment.Properties).FullName));
            }
            return GetValue<T>(state, propertyName.ToString().Replace("_", string.Empty));
        }

        /// <remarks />
        protected virtual T GetValue<T>(IDictionary state, string key)
        {
            object value = GetValue(state, key);
            // IsInstanceOfType on a non-null value also accepts derived types; a null would be
            // refused here even for reference types.
            if (!typeof(T).IsInstanceOfType(value))
            {
                throw new InvalidCastException(string.Format("the object cached as \"{0}\" is not an instance of type {1}", key, typeof(T).FullName));
            }
            return (T) value;
        }

        /// <remarks />
        protected virtual void OnLog(string message)
        {
            /*
             * First, log the message in the installation log
             * 
             * Note: Installer must be set!
             */
            Installer.Context.LogMessage(message);

            /*
             * Then, send messages to the trace
             */
            Trace.WriteLine(string.Format("{0}: {1}", FullName, message));
        }

        /// <remarks />
        public void Log(string format, object arg0, params object[] args)
        {
            if (format != null)
            {
                try
                {
                    /*
                     * Format the message
                     */
                    List<object> arguments = new List<object>();
                    // Nulls become "<NULL>" so the logged text shows that an argument was missing.
                    arguments.Add(arg0 ?? "<NULL>");
                    if (args != null && args.Length > 0)
                    {
                        foreach (object arg in args)
                            arguments.Add(arg ?? "<NULL>");
                    }
                    // Only FormatException is caught here; other failures are handled by
                    // Log(message).
                    Log(string.Format(format, arguments.ToArray()));
                }
                catch (FormatException e)
                {
                    // Trace is used because the installer log may be what failed.
                    Trace.WriteLine(string.Format("{0}: failure formatting message to log! ; format = {1} ; cause = {2} [{3}]", FullName, format, e.Message, e.GetType().FullName));
                }
            }
        }

        /// <remarks />
        public void Log(string message)
        {
            if (message != null)
            {
                try
                {
                    // Any logging failure, such as a null Installer in OnLog, is reduced to a
                    // trace line so that logging never aborts an install step.
                    OnLog(message);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("{0}: failure logging message! ; message = {1} ; cause = {2} [{3}]", FullName, message, e.Message, e.GetType().FullName));
                }
            }
        }

        /// <remarks />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FullName
        {
            get
            {
                // Falls back to the installer's type name when it is not a CustomInstaller; throws
                // if no installer has been set.
                return _installer is CustomInstaller
                           ? string.Format("{0}.{1}", (_installer as CustomInstaller).Name, Name)
                           : string.Format("{0}.{1}", _installer.GetType().FullName, Name);
            }
        }

        /// <remarks />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Installer Installer
        {
            get
            {
                return _installer;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("installer");
                _installer = value;
            }
        }

        /// <remarks />
        [DefaultValue("")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("name");
                _name = value;
            }
        }

        /// <remarks />
        [DefaultValue("")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("description");
                _description = value;
            }
        }

        /// <remarks />
        [DefaultValue(false)]
        public bool Critical
        {
            get
            {
                return _critical;
            }
            set
            {
                _critical = value;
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
        }

        /// <remarks />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    // Releases the container made in InitializeComponent; the installer that owns
                    // this action is left alone.
                    _components.Dispose();
                    _components = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Members

        /// <remarks />
        private string _name;

        /// <remarks />
        private string _description;

        /// <remarks />
        private bool _critical;

        /// <remarks />
        private Installer _installer;

        /// <remarks />
        private System.ComponentModel.IContainer _components;

        #endregion
    }
}
