/*
 * Configures a Profibus Anybus port with a node id byte and an integer type code on top of the
 * inherited PortName. CreatePhysical builds a HmsProfibus from these, translating the type code
 * into an ident number for the two known types. The rest repeats the parent's machinery with
 * private copies: setters record, clear, store, validate and notify, and a per-class validator map
 * is walked after the base calls. BeginEdit, CancelEdit and EndEdit buffer NodeId and Type, while
 * the parent buffers PortName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cynerix.iM2.Dal;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Cynerix.iM2.Level2.Entities
{
    /// <summary>
    /// IsReference keeps shared instances as references when serialized.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HmsProfibusConfiguration : HmsAnybusConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
    
        /// <summary>
        /// Being a byte, the node id is confined by its type to 0–255.
        /// </summary>
        [DataMember]
        public byte NodeId
        {
            get
            {
                
                return _nodeId;
            }
            set
            {
                // This is a numeric comparison, so setting the current value again has no effect
                // at all.
                if (_nodeId != value)
                {
                    // The old value is boxed into the tracker before the field changes.
                    ChangeTracker.RecordOriginalValue("NodeId", _nodeId);
                    PropertySetterEntry("NodeId");
                    _nodeId = value;
                    PropertySetterExit("NodeId", value);
                    OnPropertyChanged("NodeId");
                }
            }
        }
        private byte _nodeId;
    
        /// <summary>
        /// Type is stored as an int, but CreatePhysical reads it through a cast to HmsProfibusType.
        /// </summary>
        [DataMember]
        public int Type
        {
            get
            {
                
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    ChangeTracker.RecordOriginalValue("Type", _type);
                    PropertySetterEntry("Type");
                    _type = value;
                    PropertySetterExit("Type", value);
                    OnPropertyChanged("Type");
                }
            }
        }
        private int _type;
    
        #endregion
    
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }
    
        /// <summary>
        /// Parent validation runs first via base.Validate, then this class's actions: all of them
        /// for an empty name, or only the named property's list.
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
                            // Reflection on the runtime type reads the named property, so every
                            // non-empty key must name a public instance property; NodeId arrives
                            // boxed as a byte.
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
        /// The result reflects ValidationErrors after both parent and own actions have run;
        /// base.TryValidate's own return value is dropped.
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
        /// validated can only turn false here; the reference-based visited list, filled before
        /// recursing, stops cycles.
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
        /// Skipped while deserializing or with validation suspended; otherwise the static flag
        /// chooses between clearing all errors and clearing only this property's.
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
        /// Runs either a whole-entity pass with an empty name or a single-property pass with the
        /// new value, matching the clearing done before the store.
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
        /// A private map, separate from the parent's field of the same name, so validators
        /// registered here run only in this class's passes.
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
        /// Adds to the list for the name, creating it if missing; duplicates are kept.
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
        /// After base.Accept copies PortName, NodeId and Type are copied through their setters only
        /// when the source is also a HmsProfibusConfiguration.
        /// </summary>
        public override void Accept(object entity)
        {
            base.Accept(entity);
            if (entity is HmsProfibusConfiguration)
            {
                NodeId = ((HmsProfibusConfiguration)entity).NodeId;
                Type = ((HmsProfibusConfiguration)entity).Type;
            }
        }
    
        /// <summary>
        /// Builds a new HmsProfibus on each call; PortName and NodeId are copied directly, while
        /// IdentNumber depends on the type code.
        /// </summary>
        public override Level2.PhysicalLayer.PhysicalBase CreatePhysical()
        {
            Level2.PhysicalLayer.Hms.HmsProfibus physical = new Level2.PhysicalLayer.Hms.HmsProfibus();
            physical.PortName = this.PortName;
            physical.NodeId = this.NodeId;
            // The int is first narrowed to ushort, which in the default unchecked context keeps
            // only its low 16 bits, and is then treated as HmsProfibusType. A value matching
            // neither M30 nor M40 leaves IdentNumber as HmsProfibus had it after construction.
            switch ((Level2.PhysicalLayer.Hms.HmsProfibusType)(ushort)Type)
            {
                case PhysicalLayer.Hms.HmsProfibusType.M30:
                    physical.IdentNumber = Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus.ProfibusIdentNumber.M30;
                    break;
                case PhysicalLayer.Hms.HmsProfibusType.M40:
                    physical.IdentNumber = Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus.ProfibusIdentNumber.M40;
                    break;
            }
            return physical;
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
        /// Own changes are accepted first, then the base handles the graph.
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
        /// Already-visited entities are skipped; the base call may have listed this one, hence the
        /// check before adding.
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
        /// No visited list; the own estimate is added on top of the base result.
        /// </summary>
        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += this.EstimateSize;
        }

        /// <summary>
        /// A fixed size regardless of the values: 1 byte for NodeId plus 4 for the int Type, so
        /// always 5.
        /// </summary>
        internal override long EstimateSize
        {
            get
            {
                long result = 0;
                result += 1;
                result += 4;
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
                // The entity-level error sits under the empty key; otherwise null is returned.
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
                // Null becomes the empty key, giving the entity-level error.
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
        /// Holds the boxed NodeId and Type from the last BeginEdit; empty means no edit is pending.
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
            // Stored boxed as byte and int. CancelEdit unboxes with exactly these types, so
            // changing either property's type needs matching casts there, or the unboxing throws
            // InvalidCastException.
            _cache["NodeId"] = NodeId;
            _cache["Type"] = Type;
        }
    
        /// <summary>
        /// Cancels an edit on an object.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            // Nothing is restored without a pending snapshot; base.CancelEdit has still run for
            // PortName.
            if (_cache.Count == 0)
                return;
            // Saves whether tracking was on, pauses it for the rollback and puts the saved state
            // back afterwards, so the rollback is not logged as a change.
            bool changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            // A changed NodeId is reset through the setter; an unchanged one still raises
            // PropertyChanged, so listeners are notified either way.
            if (NodeId != (byte)_cache["NodeId"])
            {
                NodeId = (byte)_cache["NodeId"];
            }
            else
            {
                OnPropertyChanged("NodeId");
            }
            // Type is restored the same way, whether or not NodeId differed.
            if (Type != (int)_cache["Type"])
            {
                Type = (int)_cache["Type"];
            }
            else
            {
                OnPropertyChanged("Type");
            }
            ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            // Clearing makes a second CancelEdit restore nothing.
            _cache.Clear();
        }
    
        /// <summary>
        /// Pushes changes since last BeginEdit.
        /// </summary>
        public override void EndEdit()
        {
            // Keeps the edited NodeId and Type and drops their snapshot.
            base.EndEdit();
            if (_cache == null)
                _cache = new Dictionary<string, object>();
            _cache.Clear();
        }
    
        #endregion
    }
}
