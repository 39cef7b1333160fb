/*
 * Holds the port name shared by the Profibus and EtherNet/IP configurations and layers change
 * tracking, validation, edit buffering and size estimation over PhysicalConfiguration. Every
 * setter takes one path: record the old value in ChangeTracker, clear errors in
 * PropertySetterEntry, store, validate in PropertySetterExit, then raise PropertyChanged.
 * Validators sit in a private per-class dictionary keyed by property name, which Validate and
 * TryValidate walk after their base calls. BeginEdit snapshots PortName into _cache, CancelEdit
 * restores it with tracking paused, and EndEdit drops the snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.PhysicalLayer.Hms;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Cynerix.iM2.Level2.Entities
{
    /// <summary>
    /// IsReference makes the serializer write a shared instance once and refer to it by id, so
    /// cycles survive serialization; the KnownType entries let it recreate either subclass wherever
    /// this abstract type is declared.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(HmsProfibusConfiguration))]
    [KnownType(typeof(HmsEtherNetIpConfiguration))]
    public abstract class HmsAnybusConfiguration : PhysicalConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
    
        [DataMember]
        public string PortName
        {
            get
            {
                
                return _portName;
            }
            set
            {
                // String inequality compares content, so reassigning an equal string records
                // nothing, validates nothing and raises no event.
                if (_portName != value)
                {
                    // Recorded before the store, otherwise the tracker would capture the new value
                    // as the original.
                    ChangeTracker.RecordOriginalValue("PortName", _portName);
                    // Errors are cleared before the store and validation runs after it, so
                    // validators see the new value and no stale errors.
                    PropertySetterEntry("PortName");
                    _portName = value;
                    PropertySetterExit("PortName", value);
                    // Raised last, so a listener reading IDataErrorInfo already sees this
                    // assignment's errors.
                    OnPropertyChanged("PortName");
                }
            }
        }
        private string _portName;
    
        #endregion

        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }
    
        /// <summary>
        /// Base validation runs first, then this class's actions; for a named property only its
        /// list runs, fed with the passed value rather than the field.
        /// </summary>
        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);
            // if there are no property validations registered, skip the execution context switches.
            if (ValidationActions.Count > 0)
            {
                // null or empty property name depicts that all validations should happen.
                if (string.IsNullOrEmpty(propertyName))
                {
                    // create a copy of the list to avoid modification of list within action
                    // which would eventually lead to .NET framework exception for modifying the list 
                    // while iterating
                    foreach (string member in ValidationActions.Keys.ToList())
                    {
                        List<Action<object>> actions = ValidationActions[member];

                        // simple property
                        if (string.IsNullOrEmpty(member))
                        {
                            actions.ForEach(action => action(this));
                        }
                        // complex property
                        else
                        {
                            // GetType resolves on the runtime type, so a key may name a property
                            // declared on a subclass; each non-empty key must name a public
                            // instance property.
                            object memberValue = GetType().GetProperty(member).GetValue(this, null);
                            actions.ForEach(action => action(memberValue));
                        }
                    }
                }
                // execute validations targeted against specific property
                else if (ValidationActions.ContainsKey(propertyName))
                {
                    ValidationActions[propertyName].ForEach(action => action(value));
                }
            }
        }
    
        /// <summary>
        /// Runs every registered action whatever the property; the base return value is discarded,
        /// and the result is true only if ValidationErrors is empty afterwards.
        /// </summary>
        public override bool TryValidate()
        {
            base.TryValidate();
            // if there are no property validations registered, skip the execution context switches.
            if (ValidationActions.Count > 0)
            {
                foreach (String member in ValidationActions.Keys.ToList())
                {
                    List<Action<object>> actions = ValidationActions[member];

                    // simple property
                    if (String.IsNullOrEmpty(member))
                    {
                        actions.ForEach(action => action(this));
                    }
                    // complex property
                    else
                    {
                        object memberValue = GetType().GetProperty(member).GetValue(this, null);
                        actions.ForEach(action => action(memberValue));
                    }
                }
            }
            return ValidationErrors.Count == 0;
        }
    
        /// <summary>
        /// The entity is added to visitedGraph before its navigation properties are walked, so a
        /// cycle leading back here stops at the reference check. validated is only ever set to
        /// false, so the caller starts it at true.
        /// </summary>
        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }
    
            if (!TryValidate())
            {
                validated = false;
            }
    
            visitedGraph.Add(this);
    
            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }
    
        /// <summary>
        /// With the static ValidateEntityOnPropertyChanged on, all errors are cleared because
        /// PropertySetterExit then revalidates the whole entity; otherwise only the changed
        /// property's errors are cleared, matching the single-property validation that follows.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            // do not handle validation if the property is being set by IEntityWithBinding deserialization
            // or if ValidateObjectGraph is executing.
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }
    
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
        /// Same skip conditions and flag as PropertySetterEntry: either every action runs via an
        /// empty name, or only the changed property's actions run with its new value.
        /// </summary>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            // do not handle validation if this property is being set by IEntityWithBinding deserialization
            // or if ValidateObjectGraph is executing.
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }
    
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged)
            {
                // complete graph validation
                Validate(String.Empty, this);
            }
            else
            {
                // complete validation
                Validate(propertyName, propertyValue);
            }
        }
    
        /// <summary>
        /// Maps a property name to its validation actions, with the empty key holding entity-level
        /// ones; being private, each subclass that declares its own map keeps a separate set.
        /// </summary>
        private Dictionary<String, List<Action<object>>> _validationActions;
        private Dictionary<String, List<Action<object>>> ValidationActions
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
        /// Appends to the name's list, creating it on first use; an action added twice runs twice.
        /// </summary>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> actions;

            if (!ValidationActions.ContainsKey(propertyName))
            {
                actions = new List<Action<object>>();
                ValidationActions.Add(propertyName, actions);
            }
            else
            {
                actions = ValidationActions[propertyName];
            }

            actions.Add(validationAction);
        }
    
        /// <summary>
        /// PortName is copied through the public setter, so the copy is tracked, validated and
        /// announced like an edit; a source that is not a HmsAnybusConfiguration leaves PortName
        /// unchanged.
        /// </summary>
        public override void Accept(object entity)
        {
            base.Accept(entity);
            if (entity is HmsAnybusConfiguration)
            {
                PortName = ((HmsAnybusConfiguration)entity).PortName;
            }
        }
    
        #region ChangeTracking
        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }
    
        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }
    
        /// <summary>
        /// This entity's own changes are settled before the base continues through the graph;
        /// RejectObjectGraphChanges keeps the same order.
        /// </summary>
        public override void AcceptObjectGraphChanges()
        {
            this.AcceptChanges();
            base.AcceptObjectGraphChanges();
        }
    
        public override void RejectObjectGraphChanges()
        {
            this.RejectChanges();
            base.RejectObjectGraphChanges();
        }

        /// <summary>
        /// The visited check keeps an entity reached along several paths from being counted twice;
        /// the base call may already have listed it, hence the check before adding.
        /// </summary>
        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
                return;

            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += this.EstimateSize;
            if (visitedGraph.All(i => i != this))
                visitedGraph.Add(this);
        }
    
        /// <summary>
        /// No visited list here; the own estimate is simply added to the base contribution.
        /// </summary>
        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += this.EstimateSize;
        }

        /// <summary>
        /// Two bytes per UTF-16 character: a four-character port name such as COM3 gives 8, and
        /// null gives 0.
        /// </summary>
        internal override long EstimateSize
        {
            get
            {
                long result = 0;
                result += PortName != null ? PortName.Length * 2 : 0;
                return result;
            }
        }
        #endregion
    
        #region IChangeTracking
    
        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }
    
        bool IChangeTracking.IsChanged
        {
            get { return this.HasChanges; }
        }
    
        #endregion
    
        #region IRevertibleChangeTracking
    
        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }
    
        #endregion
    
        #region IDataErrorInfo Members
    
        /// <summary>
        /// Gets the error message for the entity as a whole.
        /// </summary>
        /// <value>Error string.</value>
        string IDataErrorInfo.Error
        {
            get
            {
                // Entity-level errors live under the empty-string key; null means none.
                if (ValidationErrors.ContainsKey(String.Empty))
                {
                    return ValidationErrors[String.Empty].ErrorMessage;
                }
                return null;
            }
        }
    
        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="propertyName">Name of the property with error.</param>
        /// <value>Error string.</value>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name maps to the empty key, so this[null] returns the same message as
                // Error.
                if (propertyName == null)
                    propertyName = string.Empty;
                if (ValidationErrors.ContainsKey(propertyName))
                {
                    return ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }
        #endregion
    
        #region IEditableObject Members
    
        /// <summary>
        /// Values snapshotted by BeginEdit, keyed by property name; an empty cache means no edit is
        /// pending.
        /// </summary>
        private Dictionary<String, object> _cache;
    
        /// <summary>
        /// Begins an edit on an object.
        /// </summary>
        public override void BeginEdit()
        {
            base.BeginEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            // A repeated BeginEdit overwrites the snapshot, so cancelling returns only to the
            // latest BeginEdit.
            _cache["PortName"] = PortName;
        }
    
        /// <summary>
        /// Cancels an edit on an object.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            // Without a snapshot (no BeginEdit, or after EndEdit or a prior CancelEdit) nothing is
            // restored.
            if (_cache.Count == 0)
                return;
            // Tracking is paused so the restore is not recorded as a change, and the saved state,
            // rather than a fixed true, is put back.
            bool changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            // A differing value goes back through the setter, which raises PropertyChanged; an
            // equal value gets PropertyChanged raised directly, so listeners are notified either
            // way.
            if (PortName != (string)_cache["PortName"])
            {
                PortName = (string)_cache["PortName"];
            }
            else
            {
                OnPropertyChanged("PortName");
            }
            ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            _cache.Clear();
        }
    
        /// <summary>
        /// Pushes changes since last BeginEdit.
        /// </summary>
        public override void EndEdit()
        {
            // Current values stay and the snapshot is dropped, so a later CancelEdit finds nothing
            // to restore.
            base.EndEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            _cache.Clear();
        }
    
        #endregion
    }
}
