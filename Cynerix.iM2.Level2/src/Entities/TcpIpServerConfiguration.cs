namespace Cynerix.iM2.Level2.Entities
{
    #region Base Clases

    using System;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    using Cynerix.iM2.Dal;
    using Cynerix.iM2.General.Utils;
    using Cynerix.iM2.Logging;
    using Cynerix.iM2.Level2.PhysicalLayer;

    #endregion Base Classes

    /// <summary>
    /// Represents all user-changeable configuration properties for a TCPIP Server
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class TcpIpServerConfiguration : TcpIpConfiguration, IObjectWithChangeTracker, System.ComponentModel.INotifyPropertyChanged, IClientChangeTracking, System.ComponentModel.IChangeTracking, System.ComponentModel.IRevertibleChangeTracking, System.ComponentModel.IDataErrorInfo, INodeLevel, System.ComponentModel.IEditableObject
    {
        #region Default-Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="TcpIpServerConfiguration"/> class.
        /// </summary>
        public TcpIpServerConfiguration()
        {
            // "*" is accepted by GetIPEndPoint as the wildcard address, so a default-constructed
            // server listens on all local interfaces.
            this.IP = "*";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpIpServerConfiguration"/> class.
        /// </summary>
        /// <param name="port">The port.</param>
        public TcpIpServerConfiguration(int port) : base(port)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpIpServerConfiguration"/> class.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        public TcpIpServerConfiguration(string ipAddress, int port) : base(ipAddress, port)
        {
        }
        #endregion Default-Ctors

        #region Fields

        private Dictionary<string, List<Action<object>>> _validationActions;

        private Dictionary<string, object> _cache;

        #region Scalar Properties
        private int _readBufferSize = 1024000;

        private int _maxConnections = 10;
        #endregion Scalar Properties

        #endregion Fields

        #region Scalar Properties

        [DataMember]
        public int ReadBufferSize
        {
            get
            {
                return _readBufferSize;
            }
            set
            {
                if (_readBufferSize != value)
                {
                    // The old value is recorded before the assignment, so RejectChanges can
                    // restore it. The equality guard above keeps re-assigning the same value from
                    // recording a change or raising PropertyChanged.
                    ChangeTracker.RecordOriginalValue("ReadBufferSize", _readBufferSize);
                    // Errors are cleared before the field changes and validation runs after it.
                    // Validation must see the new value, so this order has to stay.
                    this.PropertySetterEntry("ReadBufferSize");
                    _readBufferSize = value;
                    this.PropertySetterExit("ReadBufferSize", value);
                    OnPropertyChanged("ReadBufferSize");
                }
            }
        }

        [DataMember]
        public int MaxConnections
        {
            get
            {
                return _maxConnections;
            }
            set
            {
                if (_maxConnections != value)
                {
                    // The old value is recorded before the assignment, so RejectChanges can
                    // restore it. Assigning an equal value records nothing and raises no
                    // notification.
                    ChangeTracker.RecordOriginalValue("MaxConnections", _maxConnections);
                    this.PropertySetterEntry("MaxConnections");
                    _maxConnections = value;
                    this.PropertySetterExit("MaxConnections", value);
                    OnPropertyChanged("MaxConnections");
                }
            }
        }

        #endregion Scalar Properties
        #region Complex Properties
        #endregion Complex Properties

        /// <summary>
        /// Copies the configuration values of the given entity into this instance.
        /// </summary>
        /// <param name="entity">The entity to take the values from.</param>
        public override void Accept(object entity)
        {
            // Base values are copied first. The server-only values are copied only when the source
            // is also a server configuration, and each one goes through its setter, so change
            // tracking and validation apply.
            base.Accept(entity);
            if (entity is TcpIpServerConfiguration)
            {
                this.MaxConnections = ((TcpIpServerConfiguration)entity).MaxConnections;
                this.ReadBufferSize = ((TcpIpServerConfiguration)entity).ReadBufferSize;
            }
        }

        /// <summary>
        /// Creates the physical TCPIP server for this configuration.
        /// </summary>
        /// <returns>The physical layer instance.</returns>
        public override PhysicalBase CreatePhysical()
        {
            // The firewall rule is attempted before the server is constructed. EnableFirewall logs
            // failures and does not throw, so the server is still created when the rule cannot be
            // added.
            this.EnableFirewall();
            return new TcpIpServer(this.GetIPEndPoint(), this.ReadBufferSize, this.MaxConnections, 50);
        }

        /// <summary>
        /// Opens the configured port in the firewall.
        /// </summary>
        private void EnableFirewall()
        {
            try
            {
                // The rule name includes the port, for example "Port 5000", which ties each rule
                // to the configured port.
                Firewall.CreateUniqueFirewallRule(string.Format("Port {0}", Port), Port.ToString(), true, "TCP", true);
            }
            catch (Exception ex)
            {
                SyncLogger.LogException(ex, "failure enabling " + Port.ToString() + " in the firewall", false);
            }
        }

        /// <summary>
        /// Gets the IP end point the server listens on.
        /// </summary>
        /// <returns>The IP end point.</returns>
        public override IPEndPoint GetIPEndPoint()
        {
            if (IP.ToLower().Equals("any") || IP.ToLower().Equals("*") || IP.ToLower().Equals("0.0.0.0"))
            {
                return new IPEndPoint(IPAddress.Any, Port);
            }

            if (IP.ToLower().Equals("localhost"))
            {
                // "localhost" is mapped straight to the IPv4 loopback address instead of being
                // resolved, so it never yields an IPv6 endpoint.
                return new IPEndPoint(IPAddress.Parse("127.0.0.1"), Port);
            }

            // Any other text goes to the base class for parsing.
            return base.GetIPEndPoint();
        }

        #region Entity Change Tracking

        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            // avoid endless recursion
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            // This class adds 8 bytes to what the base class counted, as shown in EstimateSize.
            size = size + EstimateSize;

            // This check makes sure the node is added only once, even if the base call has already
            // added it to the list.
            if (visitedGraph.All(i => i != this))
            {
                visitedGraph.Add(this);
            }
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size = size + EstimateSize;
        }

        internal override long EstimateSize
        {
            get
            {
                // Add #ScalarProperties * 4 bytes each (integer = 4byte, bool = 1byte)
                return 0 +
                       // Scalar Properties
                       4 + //ReadBufferSize
                       4; //MaxConnections
            }
        }

        #endregion

        #region IClientChangeTracking

        void IClientChangeTracking.AcceptChanges()
        {
            ObjectWithChangeTrackerExtensions.AcceptChanges(this);
        }

        void IClientChangeTracking.RejectChanges()
        {
            ObjectWithChangeTrackerExtensions.RejectChanges(this);
        }

        /// <summary>
        /// Accepts the changes of this entity and of its object graph.
        /// </summary>
        public override void AcceptObjectGraphChanges()
        {
            ObjectWithChangeTrackerExtensions.AcceptChanges(this);
            base.AcceptObjectGraphChanges();
        }

        /// <summary>
        /// Rejects the changes of this entity and of its object graph.
        /// </summary>
        public override void RejectObjectGraphChanges()
        {
            ObjectWithChangeTrackerExtensions.RejectChanges(this);
            base.RejectObjectGraphChanges();
        }

        #endregion IClientChangeTracking

        #region IChangeTracking Members

        void System.ComponentModel.IChangeTracking.AcceptChanges()
        {
            ObjectWithChangeTrackerExtensions.AcceptChanges(this);
        }

        bool System.ComponentModel.IChangeTracking.IsChanged
        {
            get
            {
                return HasChanges;
            }
        }

        void System.ComponentModel.IRevertibleChangeTracking.RejectChanges()
        {
            ObjectWithChangeTrackerExtensions.RejectChanges(this);
        }

        #endregion IChangeTracking Members

        /// <summary>
        /// Clears all navigation properties.
        /// </summary>
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }

        #region Validation Methods

        /// <summary>
        /// Manually validates an object, setting any validation errors and returning the success of validation as an out parameter.
        /// This must be explicitly called.
        /// </summary>
        /// <param name="propertyName">Name of the property to validate.</param>
        /// <param name="value">The value to validate.</param>
        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);
            int count = ValidationActions.Count;
            if (string.IsNullOrEmpty(propertyName))
            {
                List<string> results = ValidationActions.Keys.ToList();
                foreach (string key in results)
                {
                    List<Action<object>> actions = ValidationActions[key];
                    // Actions registered under the empty-string key are entity-level rules and
                    // receive the whole entity rather than a property value.
                    if (string.IsNullOrEmpty(key))
                    {
                        // this is an entity level property (such as all cross property validations)
                        actions.ForEach(action => action.Invoke(this));
                    }
                    else
                    {
                        // Each key must be the name of a public property on this type. For any
                        // other key GetProperty returns null and this call throws.
                        object memberValue = GetType().GetProperty(key).GetValue(this, null);
                        actions.ForEach(action => action.Invoke(memberValue));
                    }
                }
            }
            else if (ValidationActions.ContainsKey(propertyName))
            {
                // Only the actions registered under this property name run, and they receive the
                // value passed in, not the value read from the property. A name with no actions
                // validates nothing beyond the base class.
                ValidationActions[propertyName].ForEach(action => action.Invoke(value));
            }
        }

        /// <summary>
        /// Manually validates an object, returning whether the object is valid or not.
        /// </summary>
        /// <returns>The result of the validation as a boolean value.</returns>
        public override bool TryValidate()
        {
            base.TryValidate();
            int count = ValidationActions.Count;
            List<string> results = ValidationActions.Keys.ToList();
            foreach (string key in results)
            {
                List<Action<object>> actions = ValidationActions[key];
                if (string.IsNullOrEmpty(key))
                {
                    // this is an entity level property (such as all cross property validations)
                    actions.ForEach(action => action.Invoke(this));
                }
                else
                {
                    object memberValue = GetType().GetProperty(key).GetValue(this, null);
                    actions.ForEach(action => action.Invoke(memberValue));
                }
            }
            // The result reflects errors from the base validation and from every action here,
            // because all of them write into ValidationErrors.
            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Validates the object graph.
        /// </summary>
        /// <param name="validated">if set to <c>true</c> [validated].</param>
        /// <param name="visitedGraph">The visited graph.</param>
        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // avoid endless recursion
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            // A failure only clears the flag and never sets it back to true, so one invalid node
            // anywhere marks the whole graph invalid.
            if (TryValidate() == false) { validated = false; }
            // This node is added before navigation properties are visited, so a cycle that leads
            // back here returns early instead of recursing.
            visitedGraph.Add(this);

            this.TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        #endregion Validation Methods

        /// <summary>
        /// Property that is being set in the constructor is not executing validation.
        /// </summary>
        /// <param name="propertyName">The name of the property that is in progress.</param>
        private void PropertySetterEntry(string propertyName)
        {
            // While deserializing, or while validation is suspended, values are assigned without
            // clearing or producing validation errors.
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            // In whole-entity mode every error is cleared and the entire entity is revalidated,
            // because cross-property rules can change when any single property changes. Otherwise
            // only this property's errors are touched.
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged)
            {
                ClearErrors();
            }
            else
            {
                ClearErrors(propertyName);
            }
         }

        /// <summary>
        /// Property that is being set in the constructor is not executing validation.
        /// </summary>
        /// <param name="propertyName">The name of the property that is in progress.</param>
        /// <param name="propertyValue">The value to validate.</param>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged)
            {
                // An empty property name makes Validate run every registered action. Keyed actions
                // receive the current property value and entity-level actions receive this
                // instance.
                this.Validate(string.Empty, this);
            }
            else
            {
                this.Validate(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Dictionary of all validations, that is being fired when property is changed
        /// Where: Key = Property that is being validated and 
        /// Value = List of validations for the property
        /// </summary>
        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get
            {
                if (_validationActions == null)
                {
                    _validationActions = new Dictionary<string, List<Action<object>>>();
                }
                return _validationActions;
            }
        }

        /// <summary>
        /// Adds the validation action for the specified property
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="validationAction">The validation action.</param>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> validationActions;

            // Actions are appended, never replaced, so every action registered for a property
            // runs, in the order it was added.
            if (!ValidationActions.ContainsKey(propertyName))
            {
                validationActions = new List<Action<object>>();
                ValidationActions.Add(propertyName, validationActions);
            }
            else
            {
                validationActions = ValidationActions[propertyName];
            }
            validationActions.Add(validationAction);
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets an error indication.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.Error
        {
            get
            {
                if (this.ValidationErrors.ContainsKey(string.Empty))
                {
                    return this.ValidationErrors[string.Empty].ErrorMessage;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a validation message for a specific property using a string indexer.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The combination of all validation messages.</returns>
        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null property name is treated like the empty key, so it returns the
                // entity-level error, the same as IDataErrorInfo.Error.
                if (propertyName == null) { propertyName = string.Empty; }
                if (this.ValidationErrors.ContainsKey(propertyName))
                {
                    return this.ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }

        #endregion IDataErrorInfo Members

        #region IEditableObject Members

        /// <summary>
        /// Begins an edit on an object.
        /// </summary>
        public override void BeginEdit()
        {
            base.BeginEdit();

            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            // Only the two properties declared here are snapshotted. Base-class values are cached
            // by base.BeginEdit. Calling BeginEdit again overwrites the earlier snapshot.
            _cache["ReadBufferSize"] = this.ReadBufferSize;
            _cache["MaxConnections"] = this.MaxConnections;

        }

        /// <summary>
        /// Discards changes since the last <see cref="BeginEdit"/> call.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();

            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            // An empty cache means no BeginEdit is pending, or the edit was already ended or
            // cancelled, so there is nothing to restore. A second CancelEdit is therefore a no-op.
            if (_cache.Count == 0) { return; }

            bool originalChangeTrackingState = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            // Tracking is switched off while the cached values are written back, so the restore
            // does not record new original values. When a value already matches the cache, the
            // setter would do nothing, so PropertyChanged is raised directly to make bound
            // controls refresh anyway.
            if (this.ReadBufferSize != (int)_cache["ReadBufferSize"]) { this.ReadBufferSize = (int)_cache["ReadBufferSize"]; } else { this.OnPropertyChanged("ReadBufferSize"); } 
            if (this.MaxConnections != (int)_cache["MaxConnections"]) { this.MaxConnections = (int)_cache["MaxConnections"]; } else { this.OnPropertyChanged("MaxConnections"); } 
            // The previous tracking state is restored rather than forced on, so a CancelEdit on an
            // untracked instance leaves it untracked.
            ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingState;
            _cache.Clear();
        }

        /// <summary>
        /// Commits the changes since the last <see cref="BeginEdit"/> call.
        /// </summary>
        public override void EndEdit()
        {
            base.EndEdit();

            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            // Clearing the cache commits the edit, and it also makes a later CancelEdit return
            // without restoring anything.
            _cache.Clear();
        }

        #endregion IEditableObject Members
    }
}
