/*
 * Holds serial-port settings (port name, baud rate, data bits, parity, stop bits) as a
 * change-tracked, serializable entity that concrete protocol configurations derive from. Each
 * property setter passes the old value to the change tracker. It clears errors before the
 * assignment and validates after it, unless the entity is deserializing or validation is
 * suspended, and then raises PropertyChanged. Validation runs rule actions kept in a dictionary
 * keyed by property name, where the empty key holds whole-object rules. Parity and stop bits are
 * stored as ints but exposed as System.IO.Ports enums, which GetSerialPort uses to build a
 * SerialPort. BeginEdit snapshots the five values into a cache, which CancelEdit restores and
 * EndEdit discards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.Entities
{
    
    /// <summary>
    /// 串口配置基类
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(SerialNoProtocolConfiguration))]
    [KnownType(typeof(SerialStxEtxProtocolConfiguration))]
    [KnownType(typeof(SerialStxBccEtxProtocolConfiguration))]
    [KnownType(typeof(SerialStxEtxBccProtocolConfiguration))]
    public abstract class SerialConfiguration : PhysicalConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        private int _baudRate = 0;
        private int _dataBits = 0;
        /// <summary>
        /// Parity and stop bits are stored as raw ints so they serialize as plain data members;
        /// ParityEnum and StopBitsEnum cast them to and from the System.IO.Ports enums.
        /// </summary>
        private int _parity = 0;
        private string _portName = null;
        private int _stopBits = 0;
        #region Primitive Properties

        [DataMember]
        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                // Because of the equality check, assigning the current value records nothing, runs
                // no validation and raises no event.
                if (_baudRate != value)
                {
                    // The old value goes to the change tracker before the field is overwritten,
                    // because afterwards it would be lost.
                    ChangeTracker.RecordOriginalValue("BaudRate", _baudRate);

                    // Errors are cleared before the assignment and rules run after it, so the new
                    // value is validated without stale errors from the previous one.
                    PropertySetterEntry("BaudRate");
                    _baudRate = value;
                    PropertySetterExit("BaudRate", value);
                    OnPropertyChanged("BaudRate");
                }
            }
        }

        [DataMember]
        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                if (_dataBits != value)
                {
                    ChangeTracker.RecordOriginalValue("DataBits", _dataBits);

                    PropertySetterEntry("DataBits");
                    _dataBits = value;
                    PropertySetterExit("DataBits", value);
                    OnPropertyChanged("DataBits");
                }
            }
        }

        [DataMember]
        public int Parity
        {
            get { return _parity; }
            set
            {
                if (_parity != value)
                {
                    ChangeTracker.RecordOriginalValue("Parity", _parity);

                    PropertySetterEntry("Parity");
                    _parity = value;
                    PropertySetterExit("Parity", value);
                    OnPropertyChanged("Parity");
                }
            }
        }

        [DataMember]
        public string PortName
        {
            get { return _portName; }
            set
            {
                // String inequality compares contents, so assigning an equal string or null over
                // null is a no-op.
                if (_portName != value)
                {
                    ChangeTracker.RecordOriginalValue("PortName", _portName);

                    PropertySetterEntry("PortName");
                    _portName = value;
                    PropertySetterExit("PortName", value);
                    OnPropertyChanged("PortName");
                }
            }
        }

        [DataMember]
        public int StopBits
        {
            get { return _stopBits; }
            set
            {
                if (_stopBits != value)
                {
                    ChangeTracker.RecordOriginalValue("StopBits", _stopBits);

                    PropertySetterEntry("StopBits");
                    _stopBits = value;
                    PropertySetterExit("StopBits", value);
                    OnPropertyChanged("StopBits");
                }
            }
        }

        #endregion Primitive Properties



        /// <summary>
        /// Clears out the navigation properties that serialize the object graph
        /// </summary>
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }

        /// <summary>
        /// Clears the validation error collection and validates the property being changed against its related validation rules.
        /// Afterwards it triggers validation of the rules related to the property name passed in (if needed).
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);


            //Need to validate
            System.Diagnostics.Debug.WriteLineIf(ValidationActions.Count > 0, "Validation Database Saving.");
            // With no property name, every rule list runs. Rules under the empty key receive the
            // entity itself, and rules under a property name receive that property's current
            // value, read by reflection.
            if (String.IsNullOrEmpty(propertyName))
            {
                // Enumerating a copy of the keys lets the dictionary change during the loop
                // without breaking the enumeration.
                foreach (string action in ValidationActions.Keys.ToList())
                {
                    List<Action<object>> actions = ValidationActions[action];
                    if (String.IsNullOrEmpty(action))
                    {
                        actions.ForEach(a => a(this));
                    }
                    else
                    {
                        // GetProperty returns null when the key names no public property of the
                        // runtime type, and the GetValue call then throws.
                        var memberValue = this.GetType().GetProperty(action).GetValue(this, null);
                        actions.ForEach(a => a(memberValue));
                    }
                }
            }
            else
            {
                // Single-property path: only the rules registered under that exact name run, and
                // they receive the new value. A name with no rules does nothing.
                if (ValidationActions.ContainsKey(propertyName)) ValidationActions[propertyName].ForEach(a => a(value));
            }
        }
        /// <summary>
        /// Runs the base validation and then every registered rule. It returns true only if
        /// ValidationErrors is empty afterwards; this method itself clears no errors.
        /// </summary>
        public override Boolean TryValidate()
        {
            base.TryValidate();
            System.Diagnostics.Debug.WriteLineIf(ValidationActions.Count > 0, "Validation Database Saving.");
            foreach (var action in ValidationActions.Keys.ToList())
            {
                List<Action<object>> actions = ValidationActions[action];
                if (String.IsNullOrEmpty(action))
                {
                    actions.ForEach(a => a(this));
                }
                else
                {
                    var value = this.GetType().GetProperty(action).GetValue(this, null);
                    actions.ForEach(a => a(value));
                }
            }
            return ValidationErrors.Count == 0;
        }

        internal override void TryValidateObjectGraph(ref bool validated, ref List<Object> visitedGraph)
        {
            // The visited list stops cycles in the object graph. The entity is added only after
            // its own validation, and then its navigation properties are walked.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            if (!TryValidate()) validated = false;

            visitedGraph.Add(this);

            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        private void PropertySetterEntry(string propertyName)
        {
            // Validation bookkeeping is skipped while deserializing or while validation is
            // suspended, so loading a saved entity does not trigger rules.
            if (IsDeserializing
                || SuspendValidation)
            {
                return;
            }
            // In whole-entity mode all errors are cleared, because the exit step revalidates
            // everything; otherwise only this property's errors are cleared.
            if (ValidateEntityOnPropertyChanged)
            {
                ClearErrors();
            }
            else
            {
                ClearErrors(propertyName);
            }
        }
        private void PropertySetterExit(string propertyName, Object propertyValue)
        {
            if (IsDeserializing
                || SuspendValidation)
            {
                return;
            }

            if (ValidateEntityOnPropertyChanged)
            {
                // An empty name makes Validate take its branch that runs every rule, including the
                // object-level ones.
                Validate(String.Empty, this);
            }
            else
            {
                Validate(propertyName, propertyValue);
            }
        }

        private Dictionary<String, List<Action<Object>>> _validationActions;
        /// <summary>
        /// The dictionary is created on first access, so an entity with no rules never allocates
        /// it.
        /// </summary>
        private Dictionary<String, List<Action<Object>>> ValidationActions
        {
            get
            {
                if (_validationActions == null)
                {
                    _validationActions = new Dictionary<String, List<Action<Object>>>();
                }
                return _validationActions;
            }
        }
        /// <summary>
        /// Adds a new entry to the validation rule list. The validationAction Action should check the error condition and if error true it should add it to the ValidationErrors.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="validationAction"></param>
        private void AddPropertyValidationAction(String propertyName, Action<Object> validationAction)
        {
            // Rules accumulate: several actions under one name all run, in the order they were
            // added. An empty name registers a rule that receives the whole entity.
            List<Action<Object>> l;
            if (ValidationActions.ContainsKey(propertyName) == false)
            {
                l = new List<Action<Object>>();
                ValidationActions.Add(propertyName, l);
            }
            else
            {
                l = ValidationActions[propertyName];
            }
            l.Add(validationAction);

        }
        /// <summary>
        /// Snapshot taken by BeginEdit, keyed by property name, and read back by CancelEdit.
        /// </summary>
        private Dictionary<string, object> _cache;

        /// <summary>
        /// Defaults are COM1, 9600 baud, 8 data bits, one stop bit and no parity. They are assigned
        /// through the setters, so each goes through the same tracking, validation and notification
        /// as any other assignment; BaudRate, for example, changes from 0 to 9600.
        /// </summary>
        public SerialConfiguration()
        {
            PortName = "COM1";
            BaudRate = 9600;
            DataBits = 8;
            StopBitsEnum = System.IO.Ports.StopBits.One;
            ParityEnum = System.IO.Ports.Parity.None;
        }



        [IgnoreDataMember]
        public Parity ParityEnum
        { 
            get
            {
                // The cast does not check the range: any stored int becomes an enum value, even
                // one that System.IO.Ports does not define.
                return (Parity)Parity;
            }
            set
            {
                    Parity = (int)value;
            }
        }

        [IgnoreDataMember]
        public StopBits StopBitsEnum
        {
            get
            {
                return (StopBits)StopBits;
            }
            set
            {
                StopBits = (int)value;
            }
        }

        /// <summary>
        /// Copies the five settings through the setters only when the argument is a
        /// SerialConfiguration; for other types only the base part is applied.
        /// </summary>
        public override void Accept(object entity)
        {
            base.Accept(entity);
            if (entity is SerialConfiguration)
            {
                BaudRate = ((SerialConfiguration)entity).BaudRate;
                DataBits = ((SerialConfiguration)entity).DataBits;
                Parity = ((SerialConfiguration)entity).Parity;
                PortName = ((SerialConfiguration)entity).PortName;
                StopBits = ((SerialConfiguration)entity).StopBits;
            }
        }

        public SerialPort GetSerialPort()
        {
            // Arguments follow the SerialPort constructor order (name, baud rate, parity, data
            // bits, stop bits). The returned port is not opened.
            return new SerialPort(this.PortName, this.BaudRate, this.ParityEnum, this.DataBits, this.StopBitsEnum);
        }

        void IClientChangeTracking.AcceptChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
        }

        public override void AcceptObjectGraphChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
            base.AcceptObjectGraphChanges();
        }

        public override void RejectObjectGraphChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
            base.RejectObjectGraphChanges();
        }

        internal override void EstimateObjectGraphSize(ref long size, ref List<Object> visitedGraph)
        {
            // The visited list keeps a cycle from counting the same entity twice. Its own size is
            // added after the base part, and it is marked as visited if the base did not already
            // do so.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += EstimateSize;
            if (visitedGraph.All(i => i != this)) visitedGraph.Add(this);
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += EstimateSize;
        }

        /// <summary>
        /// Counts four bytes for each of the four int settings plus two bytes per character of the
        /// port name; "COM1" gives 4 × 4 + 4 × 2 = 24.
        /// </summary>
        internal override long EstimateSize
        {
            get
            {
                long s = 0;

                s += 4;

                s += 4;

                s += 4;

                if (PortName != null) s += PortName.Length * sizeof(char);

                s += 4;

                return s;
            }
        }

        #region IChangeTracking implementation
        void IChangeTracking.AcceptChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
        }
        bool IChangeTracking.IsChanged
        {
            get
            {
                // IsChanged reports the same HasChanges flag that the change tracker maintains.
                return HasChanges;
            }
        }
        #endregion IChangeTracking implementation

        #region IRevertibleChangeTracking implementation
        void IRevertibleChangeTracking.RejectChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
        }

        #endregion IRevertibleChangeTracking implementation

        #region IDataErrorInfo implementation
        string IDataErrorInfo.Error
        {
            get
            {
                // An error stored under the empty key is the entity-level error; without one,
                // Error is null.
                if (ValidationErrors.ContainsKey(String.Empty))
                {
                    return ValidationErrors[String.Empty].ErrorMessage;
                }
                return null;
            }
        }
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name is mapped to the empty key, so asking for null returns the
                // entity-level error.
                if (propertyName == null) propertyName = String.Empty;
                if (ValidationErrors.ContainsKey(propertyName))
                {
                    return ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }

        #endregion IDataErrorInfo implementation

        #region IEditableObject implementation
        public override void BeginEdit()
        {
            base.BeginEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // Each call overwrites the snapshot, so a repeated BeginEdit keeps the latest values,
            // not the first ones.
            _cache["BaudRate"] = BaudRate;
            _cache["DataBits"] = DataBits;
            _cache["Parity"] = Parity;
            _cache["PortName"] = PortName;
            _cache["StopBits"] = StopBits;
        }

        public override void CancelEdit()
        {
            base.CancelEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // Without a prior BeginEdit, or after EndEdit or CancelEdit has cleared the cache,
            // there is nothing to restore.
            if (_cache.Count == 0)
            {
                return;
            }

            // The tracking flag is saved and tracking stopped, so restoring old values is not
            // recorded as a change. The saved flag is put back afterwards.
            var changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            // A restored property notifies through its setter. An unchanged one still raises
            // PropertyChanged so that bound views refresh.
            if (BaudRate != (int)_cache["BaudRate"])
            {
                BaudRate = (int)_cache["BaudRate"];
            }
            else
            {
                OnPropertyChanged("BaudRate");
            }
            if (DataBits != (int)_cache["DataBits"])
            {
                DataBits = (int)_cache["DataBits"];
            }
            else
            {
                OnPropertyChanged("DataBits");
            }
            if (Parity != (int)_cache["Parity"])
            {
                Parity = (int)_cache["Parity"];
            }
            else
            {
                OnPropertyChanged("Parity");
            }
            if (PortName != (string)_cache["PortName"])
            {
                PortName = (string)_cache["PortName"];
            }
            else
            {
                OnPropertyChanged("PortName");
            }
            if (StopBits != (int)_cache["StopBits"])
            {
                StopBits = (int)_cache["StopBits"];
            }
            else
            {
                OnPropertyChanged("StopBits");
            }
            ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            // Clearing the snapshot makes a second CancelEdit a no-op.
            _cache.Clear();
        }

        public override void EndEdit()
        {
            base.EndEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // EndEdit keeps the current values and only discards the snapshot.
            _cache.Clear();
        }
        #endregion IEditableObject implementation

        /// <summary>
        /// Each concrete protocol configuration reports which protocol it configures.
        /// </summary>
        public abstract ProtocolId GetProtocolId();    
    }
}
