/*
 * Abstract configuration for an ADS bus that holds a port, index group, offset and output and
 * input variable names, and is serialized as one of four listed subtypes. Each property setter
 * follows the same sequence: it records the original value with the change tracker, clears errors,
 * assigns the field, validates and raises PropertyChanged. Validation runs actions stored by key
 * in ValidationActions, and results are read back through IDataErrorInfo from ValidationErrors.
 * BeginEdit, CancelEdit and EndEdit share the _cache snapshot. EstimateSize feeds the object-graph
 * size walks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Level2.PhysicalLayer.Beckhoff;
using Cynerix.iM2.Level2.Service;



namespace Cynerix.iM2.Level2.Entities {

    /// <summary>
    /// IsReference keeps shared instances as references when serialized, and the KnownType list
    /// lets a member typed as this abstract class be deserialized as any of the four subtypes.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(AdsProfibusConfiguration))]
    [KnownType(typeof(AdsProfinetConfiguration))]
    [KnownType(typeof(AdsEtherNetIpConfiguration))]
    [KnownType(typeof(AdsModbusTcpConfiguration))]
    public abstract class AdsBusConfiguration : BusConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel,
        IEditableObject {

        #region Private data members

        /// <summary>
        /// These backing fields are written only through the property setters, including from
        /// Accept and CancelEdit, so every change in the shown code passes through tracking and
        /// validation.
        /// </summary>
        private int _adsPort;
        private long _indexGroup;
        private string _outputVar;
        private string _inputVar;
        private long _offset;

        #endregion

        #region Public data members

        [DataMember]
        public int AdsPort {
            get {
                return _adsPort;
            }
            set {
                // Assigning the current value does nothing at all: it records no original value,
                // runs no validation and raises no event.
                if (_adsPort != value) {

                    // The old value is recorded before the field is overwritten, so the tracker
                    // can still see what the property held before the edit.
                    ChangeTracker.RecordOriginalValue("AdsPort", _adsPort);
                    // Errors are cleared before assignment and validation runs after it, so stale
                    // errors for the old value never outlive the change.
                    PropertySetterEntry("AdsPort");
                    _adsPort = value;
                    PropertySetterExit("AdsPort", value);
                    OnPropertyChanged("AdsPort");

                }
            }
        }

        [DataMember]
        public long IndexGroup {
            get {
                return _indexGroup;
            }
            set {
                if (_indexGroup != value) {

                    ChangeTracker.RecordOriginalValue("IndexGroup", _indexGroup);
                    PropertySetterEntry("IndexGroup");
                    _indexGroup = value;
                    PropertySetterExit("IndexGroup", value);
                    OnPropertyChanged("IndexGroup");

                }
            }
        }

        [DataMember]
        public string OutputVar {
            get {
                return _outputVar;
            }
            set {
                // String != compares by content, so null and an empty string count as different
                // values and trigger a change.
                if (_outputVar != value) {

                    ChangeTracker.RecordOriginalValue("OutputVar", _outputVar);
                    PropertySetterEntry("OutputVar");
                    _outputVar = value;
                    PropertySetterExit("OutputVar", value);
                    OnPropertyChanged("OutputVar");

                }
            }
        }

        [DataMember]
        public string InputVar {
            get {
                return _inputVar;
            }
            set {
                if (_inputVar != value) {

                    ChangeTracker.RecordOriginalValue("InputVar", _inputVar);
                    PropertySetterEntry("InputVar");
                    _inputVar = value;
                    PropertySetterExit("InputVar", value);
                    OnPropertyChanged("InputVar");

                }
            }
        }

        [DataMember]
        public long Offset {
            get {
                return _offset;
            }
            set {
                if (_offset != value) {

                    ChangeTracker.RecordOriginalValue("Offset", _offset);
                    PropertySetterEntry("Offset");
                    _offset = value;
                    PropertySetterExit("Offset", value);
                    OnPropertyChanged("Offset");

                }
            }
        }

        #endregion

        #region Navigation properties

        #endregion

        #region Validation 

        #region BL validation code

        /// <summary>
        /// The key is empty string if the action has to be called for new property value instance. Otherwise the key is property name
        /// </summary>
        private Dictionary<String, List<Action<Object>>> _validationActions;
        /// <summary>
        /// This is the BeginEdit snapshot, keyed by property name. It is empty outside an edit, and
        /// CancelEdit relies on that to do nothing.
        /// </summary>
        private Dictionary<string, object> _cache;

        #endregion

        /// <summary>
        /// Resets all navigation properties.
        /// </summary>
        protected override void ClearNavigationProperties() {
            base.ClearNavigationProperties();
        }

        /// <summary>
        /// With an empty or null propertyName, every registered action runs: actions under the
        /// empty key receive the entity, and the others receive their property's current value.
        /// With a name, only that name's actions run, and they receive the supplied value.
        /// </summary>
        public override void Validate(String propertyName, Object value) {
            base.Validate(propertyName, value);

            // call all non special validation actions
            if (ValidationActions.Count > 0) {
                if (String.IsNullOrEmpty(propertyName)) {
                    // The loop iterates over a copy of the keys, so an action that registers a
                    // further action does not break the enumeration.
                    foreach (String key in ValidationActions.Keys.ToList()) {
                        List<Action<Object>> validationActions = ValidationActions[key];
                        if (String.IsNullOrEmpty(key)) {
                            validationActions.ForEach(action => action.Invoke(this));
                        } else {
                                // Each non-empty key must name a public instance property of the
                                // runtime type, because GetProperty returns null otherwise and
                                // GetValue would then fail.
                                Object memberValue = this.GetType().GetProperty(key).GetValue(this, null);
                                validationActions.ForEach(action => action.Invoke(memberValue));
                            }
                        
                    }
                } else if (ValidationActions.ContainsKey(propertyName)) {
                    ValidationActions[propertyName].ForEach(action => action.Invoke(value));
                }
            }
        }

        /// <summary>
        /// Runs every action the same way as a whole-entity Validate call. Success means only that
        /// ValidationErrors is empty afterwards, so an action's failure counts only if it is
        /// recorded there.
        /// </summary>
        public override Boolean TryValidate() {
            base.TryValidate();

            // call all non special validation actions
            if (ValidationActions.Count > 0) {
                foreach (String key in ValidationActions.Keys.ToList()) {
                    List<Action<Object>> validationActions = ValidationActions[key];
                    if (String.IsNullOrEmpty(key)) {
                        validationActions.ForEach(action => action.Invoke(this));
                    } else {
                            Object value = this.GetType().GetProperty(key).GetValue(this, null);
                            validationActions.ForEach(action => action.Invoke(value));
                        }
                    }

                }


            return ValidationErrors.Count == 0;

        }

        /// <summary>
        /// The visited list is compared by reference. The instance is added after its own
        /// validation but before its navigation properties are walked, so a cycle that leads back
        /// here stops instead of recursing.
        /// </summary>
        internal override void TryValidateObjectGraph(ref Boolean validated, ref List<Object> visitedGraph) {
            // if this instance has already been visited then exit (we need to break cyclic dependencies)
            if (visitedGraph.Any(n => n == this)) {
                return;
            }

            if (!TryValidate()) {
                validated = false;
            }

            // add this instance to the visited list in order to break cyclic dependencies
            visitedGraph.Add(this);

            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);

        }

        /// <summary>
        /// Nothing happens while deserializing or while validation is suspended. When
        /// ValidateEntityOnPropertyChanged is set, all errors are cleared to match the whole-entity
        /// validation in PropertySetterExit; otherwise only this property's errors are cleared.
        /// </summary>
        private void PropertySetterEntry(String propertyName) {
            if (IsDeserializing || SuspendValidation) {
                return;
            }
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged) {
                ClearErrors();
            } else {
                ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// The whole-entity path passes String.Empty, so Validate runs every registered action
        /// rather than just those for the changed property.
        /// </summary>
        private void PropertySetterExit(String propertyName, Object propertyValue) {
            if (IsDeserializing || SuspendValidation) {
                return;
            }
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged) {
                Validate(String.Empty, this);
            } else {
                Validate(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Created lazily, so an entity with no registered actions never allocates the dictionary.
        /// </summary>
        private Dictionary<String, List<Action<Object>>> ValidationActions {
            get {
                return _validationActions ?? (_validationActions = new Dictionary<String, List<Action<Object>>>());
            }
        }

        /// <summary>
        /// Actions are appended, so one key can hold several, and they run in the order they were
        /// added. Pass an empty string as the key for an action that should receive the whole
        /// entity.
        /// </summary>
        private void AddPropertyValidationAction(String propertyName, Action<Object> validationAction) {
            List<Action<Object>> actions;
            if (!ValidationActions.ContainsKey(propertyName)) {
                actions = new List<Action<Object>>();
                ValidationActions.Add(propertyName, actions);
            } else {
                actions = ValidationActions[propertyName];
            }
            actions.Add(validationAction);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Copies the five ADS values from another AdsBusConfiguration through the setters, so each
        /// differing value is tracked, validated and announced. An argument of any other type,
        /// including null, is ignored.
        /// </summary>
        public override void Accept(object entity) {
            if (entity is AdsBusConfiguration) {
                AdsPort = ((AdsBusConfiguration) entity).AdsPort;
                OutputVar = ((AdsBusConfiguration) entity).OutputVar;
                IndexGroup = ((AdsBusConfiguration) entity).IndexGroup;
                InputVar = ((AdsBusConfiguration) entity).InputVar;
                Offset = ((AdsBusConfiguration) entity).Offset;
            }
        }

        #endregion

        #region Implementation of IClientChangeTracking

        /// <summary>
        /// These explicit interface members only forward to the instance AcceptChanges and
        /// RejectChanges, so every route into change tracking ends at the same place.
        /// </summary>
        void IClientChangeTracking.AcceptChanges() {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges() {
            this.RejectChanges();
        }

        #endregion

        #region AcceptChanges & RejectChanges

        /// <summary>
        /// Accepts all modifications that were made to the object instance since it was loaded, the last time <see cref="M:System.Data.Objects.DataClasses.EntityObject.AcceptChanges" /> was called, or <see cref="M:System.Data.Objects.DataClasses.IEntityWithChangeTracker.SetChangeTracker(System.Data.Objects.DataClasses.IEntityChangeTracker)" /> was called.
        /// </summary>
        public override void AcceptObjectGraphChanges() {
            ((IObjectWithChangeTracker) this).AcceptChanges();
            base.AcceptObjectGraphChanges();
        }

        /// <summary>
        /// Rejects all modifications made to the object instance since it was last loaded, <see cref="M:System.Data.Objects.DataClasses.EntityObject.AcceptChanges" /> was called, or <see cref="M:System.Data.Objects.DataClasses.IEntityWithChangeTracker.SetChangeTracker(System.Data.Objects.DataClasses.IEntityChangeTracker)" /> was called.
        /// </summary>
        public override void RejectObjectGraphChanges() {
            ((IObjectWithChangeTracker) this).RejectChanges();
            base.RejectObjectGraphChanges();
        }

        #endregion

        #region Object graph size estimation

        /// <summary>
        /// Returns immediately if this instance was already counted. The guard after the base call
        /// adds the instance only once, even if the base has already recorded it.
        /// </summary>
        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph) {
            // if this instance has already been visited then exit (we need to break cyclic dependencies)
            if (visitedGraph.Any(n => n == this)) return;

            // estimate entity size
            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += EstimateSize;

            // add this instance to the visited list in order to break cyclic dependencies
            if (visitedGraph.All(i => i != this)) {
                visitedGraph.Add(this);
            }
        }

        /// <summary>
        /// Unlike the full-graph estimate, this method keeps no visited list and always adds this
        /// entity's size to whatever the base computed.
        /// </summary>
        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary) {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += EstimateSize;
        }

        /// <summary>
        /// Counts 4 bytes for the int, 8 for each long and 2 per UTF-16 character of each non-null
        /// string. For example, OutputVar "Out1" with InputVar null gives 4 + 8 + 8 + 8 = 28.
        /// </summary>
        internal override long EstimateSize {
            get {
                long size = 0;
                // estimate properties size
                // AdsPort   
                size += 4; 
                // IndexGroup   
                size += 8;
                // OutputVar  
                if (OutputVar != null) {
                    size += OutputVar.Length * 2;
                }
                // InputVar  
                if (InputVar != null) {
                    size += InputVar.Length * 2;
                }
                // Offset   
                size += 8;
                return size;
            }
        }

        #endregion

        #region IChangeTracking

        /// <summary>
        /// Method called when the instance is sent across the wire to the client
        /// </summary>
        void IChangeTracking.AcceptChanges() {
            ((IObjectWithChangeTracker) this).AcceptChanges();
        }

        /// <summary>
        /// Returns whether or not the instance has been modified
        /// </summary>
        Boolean IChangeTracking.IsChanged {
            get {
                return HasChanges;
            }
        }

        #endregion

        /// <summary>
        /// Revert all changes to the object graph
        /// </summary>
        void IRevertibleChangeTracking.RejectChanges() {
            ((IObjectWithChangeTracker) this).RejectChanges();
        }

        #region IDataErrorInfo

        /// <summary>
        /// Entity-level errors are stored under the empty key. Null means there is none.
        /// </summary>
        String IDataErrorInfo.Error {
            get {
                if (ValidationErrors.ContainsKey(String.Empty)) {
                    return ValidationErrors[String.Empty].ErrorMessage;
                }
                return null;
            }
        }

        String IDataErrorInfo.this[String propertyName] {
            get {
                // A null property name is treated as a request for the entity-level error under
                // the empty key.
                if (propertyName == null) {
                    propertyName = String.Empty;
                }
                if (ValidationErrors.ContainsKey(propertyName)) {
                    return ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }

        #endregion

        #region IEditableObject

        /// <summary>
        /// Saves current state
        /// </summary>
        public override void BeginEdit() {
            // Snapshots the five ADS values after the base has saved its own state. Calling
            // BeginEdit again overwrites the earlier snapshot.
            base.BeginEdit();

            if (_cache == null) _cache = new Dictionary<string, object>();
            _cache["AdsPort"] = AdsPort;
            _cache["IndexGroup"] = IndexGroup;
            _cache["OutputVar"] = OutputVar;
            _cache["InputVar"] = InputVar;
            _cache["Offset"] = Offset;
        }

        /// <summary>
        /// Reverts to saved state
        /// </summary>
        public override void CancelEdit() {
            base.CancelEdit();

            if (_cache == null) _cache = new Dictionary<string, object>();
            // if cache is empty do nothing
            if (_cache.Count == 0) return;

            // The current ChangeTrackingEnabled value is saved here and written back after the
            // restore, so whatever StopTracking changes for the restore is undone afterwards.
            var oldValue = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();

            // The casts must match the boxed types stored by BeginEdit (Int32 for the port, Int64
            // for index group and offset). An unchanged value gets an explicit PropertyChanged,
            // because its setter would raise nothing, and listeners are still told to refresh.
            if (AdsPort != ((Int32) _cache["AdsPort"])) {
                AdsPort = (Int32) _cache["AdsPort"];
            } else {
                OnPropertyChanged("AdsPort");
            }
            if (IndexGroup != ((Int64) _cache["IndexGroup"])) {
                IndexGroup = (Int64) _cache["IndexGroup"];
            } else {
                OnPropertyChanged("IndexGroup");
            }
            if (OutputVar != ((String) _cache["OutputVar"])) {
                OutputVar = (String) _cache["OutputVar"];
            } else {
                OnPropertyChanged("OutputVar");
            }
            if (InputVar != ((String) _cache["InputVar"])) {
                InputVar = (String) _cache["InputVar"];
            } else {
                OnPropertyChanged("InputVar");
            }
            if (Offset != ((Int64) _cache["Offset"])) {
                Offset = (Int64) _cache["Offset"];
            } else {
                OnPropertyChanged("Offset");
            }

            ChangeTracker.ChangeTrackingEnabled = oldValue;
            // Clearing the snapshot makes a second CancelEdit without a new BeginEdit a no-op.
            _cache.Clear();
        }

        /// <summary>
        /// Clears saved state
        /// </summary>
        public override void EndEdit() {
            // Discards the snapshot without restoring anything, so the edited values stay as they
            // are.
            base.EndEdit();

            if (_cache == null) _cache = new Dictionary<string, object>();
            _cache.Clear();
        }

        #endregion
    }
}
