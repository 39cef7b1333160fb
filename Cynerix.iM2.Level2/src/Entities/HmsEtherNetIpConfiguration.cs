/*
 * Configures an EtherNet/IP Anybus port: two address strings join the inherited PortName, and
 * CreatePhysical turns all three into a HmsEtherNetIP physical-layer object. Setters follow the
 * same record, clear, store, validate and notify path as the parent, but with private copies of
 * the setter helpers and validation dictionary. This keeps this class's validators apart from the
 * parent's, which run through the base calls. Edit buffering chains too: base.BeginEdit snapshots
 * PortName, and this class snapshots the two addresses.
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
    /// No KnownType list is needed here; the abstract parent names this class for the serializer.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HmsEtherNetIpConfiguration : HmsAnybusConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
    
        [DataMember]
        public string IPAddress
        {
            get
            {
                
                return _iPAddress;
            }
            set
            {
                // Equal strings are ignored, so rewriting the same address causes no tracking
                // entry, validation or notification.
                if (_iPAddress != value)
                {
                    // The previous address is handed to the tracker before the field changes.
                    ChangeTracker.RecordOriginalValue("IPAddress", _iPAddress);
                    PropertySetterEntry("IPAddress");
                    _iPAddress = value;
                    PropertySetterExit("IPAddress", value);
                    OnPropertyChanged("IPAddress");
                }
            }
        }
        private string _iPAddress;
    
        [DataMember]
        public string SubnetMask
        {
            get
            {
                
                return _subnetMask;
            }
            set
            {
                // SubnetMask follows the same order as IPAddress: record the old value, clear
                // errors, store, validate, notify.
                if (_subnetMask != value)
                {
                    ChangeTracker.RecordOriginalValue("SubnetMask", _subnetMask);
                    PropertySetterEntry("SubnetMask");
                    _subnetMask = value;
                    PropertySetterExit("SubnetMask", value);
                    OnPropertyChanged("SubnetMask");
                }
            }
        }
        private string _subnetMask;
    
        #endregion
    
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }
    
        /// <summary>
        /// base.Validate first runs the parent's actions and those above it, then this class's own
        /// map; with an empty name, every level runs all of its actions.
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
                            // The property is read by reflection on the runtime type, so each
                            // non-empty key must name a public instance property such as IPAddress
                            // or SubnetMask.
                            object memberValue = GetType().GetProperty(member).GetValue(this, null);
                            actions.ForEach(action => action(memberValue));
                        }
                    }
                }
                // execute validations targeted against specific property
                else if (ValidationActions.ContainsKey(propertyName))
                {
                    // For a named property the caller's value is passed; from PropertySetterExit,
                    // that is the value just stored.
                    ValidationActions[propertyName].ForEach(action => action(value));
                }
            }
        }
    
        /// <summary>
        /// The parent's TryValidate runs its own actions first; its return value is ignored, and
        /// the answer comes from the error count after this class's actions have also run.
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
        /// Replaces the parent's graph walk without calling it; the parent's actions still run
        /// through TryValidate's base chain. A reference-based visited check, with this entity
        /// added before recursing, stops cycles.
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
        /// The flag chooses between clearing every error, ahead of a whole-entity revalidation, and
        /// clearing only this property's errors.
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
        /// Whole-entity mode calls Validate with an empty name, which runs the actions of every
        /// level; otherwise only the changed property is checked.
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
        /// Private to this class, so it is distinct from the parent's field of the same name and
        /// holds only validators added here.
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
        /// Creates the list the first time a name is registered and appends afterwards, keeping
        /// duplicates.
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
        /// base.Accept copies PortName first; the addresses are copied only from another
        /// HmsEtherNetIpConfiguration. Accepting a HmsProfibusConfiguration therefore updates
        /// PortName and leaves both addresses as they were.
        /// </summary>
        public override void Accept(object entity)
        {
            base.Accept(entity);
            if (entity is HmsEtherNetIpConfiguration)
            {
                IPAddress = ((HmsEtherNetIpConfiguration)entity).IPAddress;
                SubnetMask = ((HmsEtherNetIpConfiguration)entity).SubnetMask;
            }
        }
    
        /// <summary>
        /// Builds a fresh HmsEtherNetIP on each call from the current values, with the initializer
        /// assigning them after construction.
        /// </summary>
        public override Level2.PhysicalLayer.PhysicalBase CreatePhysical()
        {
            return new Level2.PhysicalLayer.Hms.HmsEtherNetIP() { PortName = this.PortName, IPAddress = this.IPAddress, SubnetMask = this.SubnetMask };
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
        /// Own changes are accepted before the base walks on; rejection below keeps the same order.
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
        /// Skips entities already counted; the base call may already list this one, so it is added
        /// only if absent.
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
        /// Adds the own estimate to the base contribution without consulting any visited list.
        /// </summary>
        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += this.EstimateSize;
        }

        internal override long EstimateSize
        {
            get
            {
                long result = 0;
                result += IPAddress != null ? IPAddress.Length * 2 : 0;
                result += SubnetMask != null ? SubnetMask.Length * 2 : 0;
                return result;
            }
        }
        #endregion
    
        #region IChangeTracking
    
        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }
    
        /// <summary>
        /// IsChanged maps onto HasChanges.
        /// </summary>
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
                // The empty key carries entity-level errors; none gives null.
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
                // Null is treated as the empty key, so it returns the entity-level error.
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
        /// Holds the two addresses snapshotted by BeginEdit; PortName's snapshot belongs to the
        /// parent's cache.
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
            // Assigning by indexer overwrites any earlier snapshot, so only the latest BeginEdit
            // counts.
            _cache["IPAddress"] = IPAddress;
            _cache["SubnetMask"] = SubnetMask;
        }
    
        /// <summary>
        /// Cancels an edit on an object.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            // An empty cache means no edit is pending, so nothing is restored here, although
            // base.CancelEdit has already run.
            if (_cache.Count == 0)
                return;
            // Tracking is paused for the restore and its earlier enabled state put back
            // afterwards, so rolling back is not itself recorded as a change.
            bool changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            // The cache stores strings, so the casts match; a changed address goes back through
            // its setter, and an unchanged one still gets PropertyChanged.
            if (IPAddress != (string)_cache["IPAddress"])
            {
                IPAddress = (string)_cache["IPAddress"];
            }
            else
            {
                OnPropertyChanged("IPAddress");
            }
            if (SubnetMask != (string)_cache["SubnetMask"])
            {
                SubnetMask = (string)_cache["SubnetMask"];
            }
            else
            {
                OnPropertyChanged("SubnetMask");
            }
            ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            // Clearing makes a repeated CancelEdit restore nothing.
            _cache.Clear();
        }
    
        /// <summary>
        /// Pushes changes since last BeginEdit.
        /// </summary>
        public override void EndEdit()
        {
            base.EndEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            // Keeps the edited values and drops the snapshot.
            _cache.Clear();
        }
    
        #endregion
    }
}
