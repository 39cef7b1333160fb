using System;
using Cynerix.iM2.Dal;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using System.Reflection;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.iM2.Level2.Entities
{
    #region Base Classes
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(Telegram))]
    [KnownType(typeof(PhysicalConfiguration))]
    public class ChannelConfiguration: IObjectWithChangeTracker, INotifyPropertyChanged, IEntityKey, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
    
        [DataMember]
        public long ID
        {
            get
            {
                return _iD;
            }
            set
            {
                // The key can only change while tracking is off or the entity is Added. No
                // original value is recorded for it.
                if (_iD != value)
                {
                    if(ChangeTracker.ChangeTrackingEnabled)
                    {
                        if (ChangeTracker.State != ObjectState.Added)
                        {
                            throw new InvalidOperationException("The property 'ID' is part of the object's key and cannot be changed. Changes to key properties can only be made when the object is not being tracked or is in the Added state.");
                        }
                    }
                    PropertySetterEntry("ID");
                    _iD = value;
                    PropertySetterExit("ID", value);
                    OnPropertyChanged("ID");
                }
            }
        }
        private long _iD;
    
        [DataMember]
        public System.Int32 SendEvent
        {
            get
            {
                return _sendEvent;
            }
            set
            {
                if (_sendEvent != value)
                {
                    // The original is recorded before the assignment, so it holds the value from
                    // before the edit.
                    ChangeTracker.RecordOriginalValue("SendEvent", _sendEvent);
                    PropertySetterEntry("SendEvent");
                    _sendEvent = value;
                    PropertySetterExit("SendEvent", value);
                    OnPropertyChanged("SendEvent");
                }
            }
        }
        private int _sendEvent;
    
        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    ChangeTracker.RecordOriginalValue("Name", _name);
                    PropertySetterEntry("Name");
                    _name = value;
                    PropertySetterExit("Name", value);
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _name;

        #endregion
        #region Navigation Properties
        
        [DataMember]
        public PhysicalConfiguration PhysicalConfiguration
        {
            get
            {
                return _physicalConfiguration;
            }
            set
            {
                // Reference comparison is used, so assigning an equal but different instance still
                // counts as a change.
                if(!ReferenceEquals(_physicalConfiguration, value))
                {
                    var previousValue = _physicalConfiguration;
                    PropertySetterEntry("PhysicalConfiguration");
                    _physicalConfiguration = value;
                    PropertySetterExit("PhysicalConfiguration", value);
                    FixupPhysicalConfiguration(previousValue);
                    OnNavigationPropertyChanged("PhysicalConfiguration");
                }
            }
        }
        private PhysicalConfiguration _physicalConfiguration;
    
        [DataMember]
        public Telegram Telegram
        {
            get
            {
                return _telegram;
            }
            set
            {
                if(!ReferenceEquals(_telegram, value))
                {
                    var previousValue = _telegram;
                    PropertySetterEntry("Telegram");
                    _telegram = value;
                    PropertySetterExit("Telegram", value);
                    FixupTelegram(previousValue);
                    OnNavigationPropertyChanged("Telegram");
                }
            }
        }
        private Telegram _telegram;

        #endregion
        #region ChangeTracking
    
        /// <summary>
        /// Added and Deleted are kept as they are, so a new entity is not downgraded to Modified
        /// and a deleted one stays deleted.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (ChangeTracker.State != ObjectState.Added && ChangeTracker.State != ObjectState.Deleted)
            {
                ChangeTracker.State = ObjectState.Modified;
            }
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    
        /// <summary>
        /// Reference changes do not set the state here. The fixup methods record them as original
        /// values instead.
        /// </summary>
        protected virtual void OnNavigationPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        private event PropertyChangedEventHandler _propertyChanged;
        private ObjectChangeTracker _changeTracker;
    
        /// <summary>
        /// The tracker is created on first access and wired to this entity's handlers, so this
        /// getter does not return null on its own.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker
        {
            get
            {
                if(_changeTracker == null)
                {
                    _changeTracker = new ObjectChangeTracker();
                    _changeTracker.SetParentObject(this);
                    _changeTracker.ObjectStateChanging += HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged += HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges += new EventHandler(HandleUpdateHasChanges); 
                }
                return _changeTracker;
            }
            set
            {
                // The old tracker's handlers are detached, so it no longer updates this entity's
                // HasChanges.
                if(_changeTracker != null)  
                {
                    _changeTracker.ObjectStateChanging -= HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged -= HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges -= new EventHandler(HandleUpdateHasChanges); 
                }
                _changeTracker = value;
                _changeTracker.SetParentObject(this);
                if(_changeTracker != null)
                {
                    _changeTracker.ObjectStateChanging += HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged += HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges += new EventHandler(HandleUpdateHasChanges);                
                }
            }
        }
    
        /// <summary>
        /// This runs before the state becomes Deleted, so nulling the references here still goes
        /// through the fixups while tracking is on, and their original values are recorded.
        /// </summary>
        private void HandleObjectStateChanging(object sender, ObjectStateChangingEventArgs e)
        {
            if (e.NewState == ObjectState.Deleted)
            {
                ClearNavigationProperties();
            }
        }
    
        private void HandleObjectStateChanged(object sender, ObjectStateChangedEventArgs e)
        {
            // Added always counts as changed, even with tracking off. Any other state counts only
            // while tracking is enabled.
            HasChanges = ChangeTracker.State == ObjectState.Added || (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }
        
        private void HandleUpdateHasChanges(object sender, EventArgs e)
        {
            HasChanges = ChangeTracker.State == ObjectState.Added || (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }
        
        /// <summary>
        /// Denotes whether or not the object is being deserialized.
        /// </summary>
        protected bool IsDeserializing { get; private set; }
        
        /// <summary>
        /// This method is called when the containing object is being deserialized from a stream.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializingMethod(StreamingContext context)
        {
            // While this flag is set, setters skip validation and fixups, because the serializer
            // fills members in no fixed order.
            IsDeserializing = true;
        }
        
        /// <summary>
        /// This method is called when the containing object is finished being deserialized from a stream.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            IsDeserializing = false;
            // Entities arriving from the service begin tracking immediately after deserialization.
            ChangeTracker.ChangeTrackingEnabled = true;
        }
        
        protected virtual void ClearNavigationProperties()
        {
            PhysicalConfiguration = null;
            FixupPhysicalConfigurationKeys();
            Telegram = null;
            FixupTelegramKeys();
        }
    
        #endregion
        #region Validation
        
        /// <summary>
        /// When set, setters neither clear nor re-run validation, so existing errors stay as they
        /// are.
        /// </summary>
        public bool SuspendValidation;
        
        /// <summary>
        /// This flag is static, so it applies to every ChannelConfiguration. When it is true, each
        /// setter clears all errors and re-validates the whole object.
        /// </summary>
        protected static bool ValidateEntityOnPropertyChanged;
        
        /// <summary>
        /// Method to manually execute validation routines for this object.
        /// </summary>
        /// <param name="propertyName">The name of the property to be validated.</param>
        /// <param name="value">The current value of that named property.</param>
        public virtual void Validate(string propertyName, object value)
        {
            var results = new Collection<ValidationResult>();
            // An empty name validates every property. A name with no matching property skips
            // attribute validation, but actions registered under that name still run.
            if(string.IsNullOrEmpty(propertyName))
            {
                var context = new ValidationContext(this, null, null);
                Validator.TryValidateObject(this, context, results, true);
            }
            else if(GetType().GetProperty(propertyName) != null)
            {
                var context = new ValidationContext(this, null, null)
                {
                    MemberName = propertyName
                };
                Validator.TryValidateProperty(value, context, results);
            }
            // Existing errors are not cleared here; callers clear them first. AddError keeps only
            // the first result per member name.
            if(results.Count != 0)
            {
                foreach (var result in results)
                {
                    // Results without member names are stored under the empty key, which
                    // IDataErrorInfo.Error reports.
                    if (result.MemberNames.Count() == 0)
                    {
                        AddError(string.Empty, result);
                    }
                    else
                    {
                        foreach(var p in result.MemberNames)
                        {
                            AddError(p, result);
                        }
                    }
                }
            }
            if(ValidationActions.Count != 0)
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    // The keys are copied to a list so the loop can continue even if an action
                    // changes the dictionary. Actions under the empty key receive the entity; the
                    // others receive the property's current value.
                    foreach (var pair in ValidationActions.Keys.ToList())
                    {
                        var actions = ValidationActions[pair];
                        if (string.IsNullOrEmpty(pair))
                        {
                            actions.ForEach(action=>action.Invoke(this));
                        }
                        else
                        {
                            var memberValue = GetType().GetProperty(pair).GetValue(this, null);
                            actions.ForEach(action=>action.Invoke(memberValue));
                        }
                    }
                }
                else
                {
                    if (ValidationActions.ContainsKey(propertyName))
                    {
                        var actions = ValidationActions[propertyName];
                        actions.ForEach(action=>action.Invoke(value));
                    }
                }
            }
        }
    
        /// <summary>
        /// Method to manually execute validation routines for this ChannelConfiguration object.
        /// </summary>
        public virtual bool TryValidate()
        {
            ClearErrors();
            var context = new ValidationContext(this, null, null);
            var results = new Collection<ValidationResult>();
            Validator.TryValidateObject(this, context, results, true);
            if(results.Count != 0)
            {
                foreach (var result in results)
                {
                    if(result.MemberNames.Count() == 0)
                    {
                        AddError(string.Empty, result);
                    }
                    else
                    {
                        foreach(var p in result.MemberNames)
                        {
                            AddError(p, result);
                        }
                    }
                }
            }
            if(ValidationActions.Count != 0)
            {
                foreach (var pair in ValidationActions.Keys.ToList())
                {
                    var actions = ValidationActions[pair];
                    if (string.IsNullOrEmpty(pair))
                    {
                        actions.ForEach(action=>action.Invoke(this));
                    }
                    else
                    {
                        var value = GetType().GetProperty(pair).GetValue(this, null);
                        actions.ForEach(action=>action.Invoke(value));
                    }
                }
            }
            return ValidationErrors.Count == 0;
        }
    
        /// <summary>
        /// Method to manually execute validation routines for a named property on this ChannelConfiguration object.
        /// </summary>
        /// <param name="propertyName">The name of the property to be validated.</param>
        public bool TryValidate(string propertyName)
        {
            if(string.IsNullOrEmpty(propertyName))
            {
                return TryValidate();
            }
            // Unknown names throw, unlike Validate, which ignores them.
            if (GetType().GetProperty(propertyName) == null)
            {
                throw new ArgumentException(propertyName + " does not exist.");
            }
            ClearErrors(propertyName);
            var value = GetType().GetProperty(propertyName).GetValue(this, null);
            Validate(propertyName, value);
            // Only this property's error decides the result. Errors on other properties are
            // ignored.
            return ValidationErrors.ContainsKey(propertyName) == false;
        }
    
        /// <summary>
        /// Recursively validates this ChannelConfiguration and its entity graph.
        /// </summary>
        public bool TryValidateObjectGraph()
        {
            var validated = true;
            var visitedGraph = new List<object>();
            TryValidateObjectGraph(ref validated, ref visitedGraph);
            return validated;
        }
    
        internal virtual void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // Visited nodes are matched by reference, so shared children and cycles are validated
            // once. The walk continues after a failure, so errors are collected across the whole
            // graph.
            if (visitedGraph.Any(n=> n == this))
                return;
            if (!TryValidate())
            {
                validated = false;
            }
            visitedGraph.Add(this);
            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }
        
        internal virtual void TryValidateOnNavigationProperties(ref bool validated, ref List<object> visitedGraph)
        {
            if (PhysicalConfiguration != null)
            {
                PhysicalConfiguration.TryValidateObjectGraph(ref validated, ref visitedGraph);
            }
            if (Telegram != null)
            {
                Telegram.TryValidateObjectGraph(ref validated, ref visitedGraph);
            }
        }
        
        /// <summary>
        /// The setter entry logic for any property which must execute validation logic.
        /// </summary>
        /// <param name="propertyName">Name of the property that is being set.</param>
        private void PropertySetterEntry(string propertyName)
        {
            // Do nothing if currently being deserialized from a stream
            if (IsDeserializing || SuspendValidation) return;
            if (ValidateEntityOnPropertyChanged)
            {
                ClearErrors();
            }
            else
            {
                ClearErrors(propertyName);
            }
        }
    
        /// <summary>
        /// The setter exit logic for any property which must execute validation logic.
        /// </summary>
        /// <param name="propertyName">Name of the property that is being set.</param>
        /// <param name="propertyValue">Value of the property being set.</param>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            // Do nothing if currently being deserialized from a stream
            if (IsDeserializing || SuspendValidation) return;
            if (ValidateEntityOnPropertyChanged)
            {
                Validate(string.Empty, this);
            }
            else
            {
                Validate(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Allows client code to specify additional validation rules for that entity.
        /// </summary>
        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get
            {
                if(_validationActions == null)
                {
                    _validationActions = new Dictionary<string, List<Action<object>>>();
                }
                return _validationActions;
            }
        }
        private Dictionary<string, List<Action<object>>> _validationActions;
    
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> propertyValidationActions;
            if(!ValidationActions.ContainsKey(propertyName))
            {
                propertyValidationActions = new List<Action<object>>();
                ValidationActions.Add(propertyName, propertyValidationActions);
            }
            else
            {
                propertyValidationActions = ValidationActions[propertyName];
            }
            propertyValidationActions.Add(validationAction);
        }

        #endregion
        #region Association Fixup
        
        private void FixupPhysicalConfiguration(PhysicalConfiguration previousValue)
        {
            if (IsDeserializing)
            {
                return;
            }
            if (ChangeTracker.ChangeTrackingEnabled)
            {
                if (ChangeTracker.OriginalValues.ContainsKey("PhysicalConfiguration") && ChangeTracker.OriginalValues["PhysicalConfiguration"] == PhysicalConfiguration)
                {
                    ChangeTracker.OriginalValues.Remove("PhysicalConfiguration");
                }
                else
                {
                    ChangeTracker.RecordOriginalValue("PhysicalConfiguration", previousValue);
                }
                // A newly attached child starts tracking, so its own edits are recorded from this
                // point on.
                if (PhysicalConfiguration != null && !PhysicalConfiguration.ChangeTracker.ChangeTrackingEnabled)
                {
                    PhysicalConfiguration.StartTracking();
                }
                FixupPhysicalConfigurationKeys();
            }
        }
        
        /// <summary>
        /// ExtendedProperties may hold the foreign key of a reference that was not loaded. On the
        /// first change, that old key is recorded as the original unless the new object carries the
        /// same ID, and the entry is removed either way.
        /// </summary>
        private void FixupPhysicalConfigurationKeys()
        {
            if (ChangeTracker.ExtendedProperties.ContainsKey("PhysicalConfiguration.ID"))
            {
                if (PhysicalConfiguration == null || !object.Equals(ChangeTracker.ExtendedProperties["PhysicalConfiguration.ID"], PhysicalConfiguration.ID))
                {
                    ChangeTracker.RecordOriginalValue("PhysicalConfiguration.ID", ChangeTracker.ExtendedProperties["PhysicalConfiguration.ID"]);
                }
                ChangeTracker.ExtendedProperties.Remove("PhysicalConfiguration.ID");
            }
        }
        
        private void FixupTelegram(Telegram previousValue)
        {
            if (IsDeserializing)
            {
                return;
            }
            if (ChangeTracker.ChangeTrackingEnabled)
            {
                if (ChangeTracker.OriginalValues.ContainsKey("Telegram") && ChangeTracker.OriginalValues["Telegram"] == Telegram)
                {
                    ChangeTracker.OriginalValues.Remove("Telegram");
                }
                else
                {
                    ChangeTracker.RecordOriginalValue("Telegram", previousValue);
                }
                if (Telegram != null && !Telegram.ChangeTracker.ChangeTrackingEnabled)
                {
                    Telegram.StartTracking();
                }
                FixupTelegramKeys();
            }
        }
        
        /// <summary>
        /// Same key handling as FixupPhysicalConfigurationKeys, for the Telegram reference.
        /// </summary>
        private void FixupTelegramKeys()
        {
            if (ChangeTracker.ExtendedProperties.ContainsKey("Telegram.ID"))
            {
                if (Telegram == null || !object.Equals(ChangeTracker.ExtendedProperties["Telegram.ID"], Telegram.ID))
                {
                    ChangeTracker.RecordOriginalValue("Telegram.ID", ChangeTracker.ExtendedProperties["Telegram.ID"]);
                }
                ChangeTracker.ExtendedProperties.Remove("Telegram.ID");
            }
        }

        #endregion
        /// <summary>
        /// The Accept method is the generic method for setting the values of a business entity. It can update any scalar properties directly. Navigation properties will be updated according to their cardinality. 
        /// For many-to-many relationships, this method will update the foreign key relationships in the join table. In all cases, the source object is expected to be a different instance than the current object, e.g. returned by the service operation method.
        /// This is a connected Self-Tracking Entities method. It can not be used to attach to or detach from the object graph. Please use the EntityState property to mark an object graph as Added, Unchanged, Modified or Deleted. Alternatively, use the object's StartTracking, RevertChanges or ChangeTrackingEnabled properties.
        /// </summary>
        /// <param name="entity">The 'source' object whose scalar properties will be copied to the current instance of the entity type.</param>
        public virtual void Accept(object entity)
        {
			// A null or foreign argument is ignored. SendEvent, Name and the two references are
			// copied; ID keeps its current value.
			if(entity is ChannelConfiguration)
			{
			    SendEvent = ((ChannelConfiguration)entity).SendEvent;
			    Name = ((ChannelConfiguration)entity).Name;
                PhysicalConfiguration = ((ChannelConfiguration)entity).PhysicalConfiguration;
                Telegram = ((ChannelConfiguration)entity).Telegram;
			}
        }
		
		#region INodeLevel/I2SynchronizeContractToEntity
		/// <summary>
		/// Gets or Sets the WhenToSendOutTelegram for a iM2.Level1 Sensor
		/// </summary>
		[IgnoreDataMember]
		public InstrumentOperation WhenToSendOutTelegram
        {
            get
            {
                // Any int casts to the enum, including values that no member names.
                return (InstrumentOperation)SendEvent;
            }

            set
            {
                // The SendEvent setter records the change and marks the state. The extra
                // notification is raised even when the value is unchanged.
                SendEvent = (int)value;
                RaisePropertyChanged("WhenToSendOutTelegram");
            }
        }

        private bool selected;

        [IgnoreDataMember]
        public bool Selected
        {
            get
            {
                return this.selected;
            }

            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    this.OnPropertyChanged("Selected");
                }
            }
        }

        #endregion
        #region  INodeLevel

        public void RaisePropertyChanged(string propertyName)
        {
            OnNavigationPropertyChanged(propertyName);
        }


        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// A new instance reports changes until a tracker event recomputes the flag.
        /// </summary>
        private bool _hasChanges = true;

        public bool HasChanges
        {
            get { return _hasChanges; }
            private set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    if (this._propertyChanged != null)
                    {
                        this._propertyChanged(this, new PropertyChangedEventArgs("HasChanges"));
                    }
                }

            }
        }

        #region INodeLevel

        /// <summary>
        /// Accepts all changed entities in entity graph
        /// </summary>
        public virtual void AcceptObjectGraphChanges()

        {
            // Only this node and its direct children are accepted. Deeper entities are left as
            // they are.
            this.AcceptChanges();

            if (this.PhysicalConfiguration != null)
            {
                this.PhysicalConfiguration.AcceptChanges();
            }
            if (this.Telegram != null)
            {
                this.Telegram.AcceptChanges();
            }
        }

        /// <summary>
        /// Rejects all changed entities in entity graph
        /// </summary>
        public virtual void RejectObjectGraphChanges()
        {
            // Like the accept, only this node and its direct children are rejected.
            this.RejectChanges();

            if (this.PhysicalConfiguration != null)
            {
                this.PhysicalConfiguration.RejectChanges();
            }
            if (this.Telegram != null)
            {
                this.Telegram.RejectChanges();
            }
        }

        /// <summary>
        /// Indicates if object graph has changes
        /// </summary>
        /// <returns> Flag indicating changes</returns>
        public bool ObjectGraphHasChanges()
        {
            var visitedGraph = new List<object>();
            return ObjectGraphHasChanges(ref visitedGraph);
        }

        /// <summary>
        /// Indicates if object graph has changes - overload meant for 'internal' object traversal
        /// </summary>
        /// <param name="visitedGraph">List of Object which are already traversed through or being traversed in the current graph</param>
        /// <returns> Flag indicating changes</returns>
        internal virtual bool ObjectGraphHasChanges(ref List<object> visitedGraph)
        {
            // A revisited node reports no changes, so cycles end. This node is marked visited only
            // after its own flag is checked.
            if (visitedGraph.Any(n => n == this))
                return false;

            if (this.HasChanges)
                return true;

            visitedGraph.Add(this);

            if (this.PhysicalConfiguration != null)
            {
                if (this.PhysicalConfiguration.ObjectGraphHasChanges(ref visitedGraph))
                {
                    return true;
                }
            }
            if (this.Telegram != null)
            {
                if (this.Telegram.ObjectGraphHasChanges(ref visitedGraph))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Indicates if object graph of 1st lvl children has changes - overload meant for 'internal' object traversal
        /// </summary>
        /// <param name="nodeLevelDictionary">Dictionary containing object graph (e.g. creted using "GetNodeLevelDictionary()")</param>
        /// <returns> Flag indicating changes</returns>
        internal virtual bool ObjectGraphHasChanges(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            if (this.HasChanges)
                return true;

            // Single throws unless this node occurs exactly once in the dictionary. The dictionary
            // must come from GetNodeLevelDictionary on this same graph.
            int currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;

            // Only children exactly one level deeper are followed, so a node reached earlier in
            // the breadth-first build is not walked again from here.
            if (PhysicalConfiguration != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, PhysicalConfiguration) && n.Value == currentLevel + 1))
            {
                if (PhysicalConfiguration.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    return true;
                }
            }
            if (Telegram != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, Telegram) && n.Value == currentLevel + 1))
            {
                if (Telegram.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get dictionary of containing objectgraph entities and with their level
        /// </summary>
        /// <returns> Dictionary of objectgraph with level</returns>
        internal Dictionary<INodeLevel, int> GetNodeLevelDictionary()
        {
            // Breadth-first numbering starting at 1. Example: this node gets 1, and its
            // PhysicalConfiguration and Telegram get 2. A node reachable at several depths keeps
            // the smallest level, because GetNextLevelNodes skips nodes already present.
            int level = 1;
            Dictionary<INodeLevel, int> nodeLevelDictionary = new Dictionary<INodeLevel, int>() { { this, level } };
            bool entitiesAdded;
            do
            {
                // New nodes are collected first and added after the loop, because adding to the
                // dictionary while the Where query enumerates it would throw.
                List<INodeLevel> addedEntities = new List<INodeLevel>();
                int tmpLevel = level;
                foreach (var item in nodeLevelDictionary.Where(i => i.Value == tmpLevel))
                {
                    addedEntities.AddRange(item.Key.GetNextLevelNodes(nodeLevelDictionary).Where(n => !addedEntities.Any(a => ReferenceEquals(a, n))).ToList());
                }
                entitiesAdded = addedEntities.Count > 0;
                if (entitiesAdded)
                {
                    level++;
                    foreach (var attachEntity in addedEntities)
                    {
                        nodeLevelDictionary.Add(attachEntity, level);
                    }
                }
            } while (entitiesAdded);

            return nodeLevelDictionary;
        }

        /// <summary>
        /// Get List of child navigation properties of INodeLevel1 type, which are not already in the provided dictionary
        /// 1st level objectgraph
        /// </summary>
        /// <param name="nodeLevelDictionary"></param>
        /// <returns></returns>
        public virtual List<INodeLevel> GetNextLevelNodes(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            List<INodeLevel> nodes = new List<INodeLevel>();

            // Reference comparison decides whether a child is already known, regardless of how the
            // child type defines Equals.
            if (PhysicalConfiguration != null && nodeLevelDictionary.All(i => !ReferenceEquals(i.Key, this.PhysicalConfiguration)))
            {
                nodes.Add(PhysicalConfiguration);
            }
            if (Telegram != null && nodeLevelDictionary.All(i => !ReferenceEquals(i.Key, this.Telegram)))
            {
                nodes.Add(Telegram);
            }

            return nodes;
        }

        /// <summary>
        /// Estimate byte size of complete object graph
        /// </summary>
        /// <returns>Size in byte</returns>
        public long EstimateObjectGraphSize()
        {
            long size = 0;
            var visitedGraph = new List<object>();
            this.EstimateObjectGraphSize(ref size, ref visitedGraph);
            return size;
        }

        /// <summary>
        /// Estimate byte size of complete object graph
        /// overload meant for 'internal' object traversal
        /// </summary>
        /// <param name="size">byte size parameter</param>
        /// <param name="visitedGraph">List of Object which are already traversed through or being traversed in the current graph</param>
        /// <returns></returns>
        internal virtual void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            // Each node is counted once per walk, even when several references lead to it.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            size += this.EstimateSize;

            if (visitedGraph.All(i => i != this))
                visitedGraph.Add(this);

            if (PhysicalConfiguration != null)
            {
                PhysicalConfiguration.EstimateObjectGraphSize(ref size, ref visitedGraph);
            }
            if (Telegram != null)
            {
                Telegram.EstimateObjectGraphSize(ref size, ref visitedGraph);
            }
        }

        /// <summary>
        /// Estimate byte size of changed entities in object graph
        /// </summary>
        /// <returns>Size in byte</returns>
        public long EstimateObjectGraphChangeSize()
        {
            // Returns 0 when nothing in the graph changed, without building the level dictionary.
            long size = 0;
            if (!this.ObjectGraphHasChanges())
                return size;

            var nodeLevelDictionary = GetNodeLevelDictionary();

            EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            return size;
        }

        /// <summary>
        /// Estimate byte size of changed entities in object graph (level-aware)
        /// </summary>
        /// <param name="size"></param>
        /// <param name="nodeLevelDictionary">Dictionary containing object graph (e.g. creted using "GetNodeLevelDictionary()")</param>
        internal virtual void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            // Example: if this node is unchanged with Name null and only Telegram changed, this
            // adds 12 plus the Telegram's own estimate.
            size += this.EstimateSize;

            int currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;

            // Same rule as in the trim: children recorded one level above this node are skipped.
            // This node is always counted, even if unchanged, because it is needed to reach its
            // changed children.
            if (PhysicalConfiguration != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, PhysicalConfiguration) && n.Value != currentLevel - 1))
            {
                if (PhysicalConfiguration.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    PhysicalConfiguration.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
                }
            }
            if (Telegram != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, Telegram) && n.Value != currentLevel - 1))
            {
                if (Telegram.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    Telegram.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
                }
            }
        }

        /// <summary>
        /// Returns Copy of object graph with only changed entities
        /// </summary>
        /// <returns>Copy of object graph with only changed entities</returns>
        public IObjectWithChangeTracker GetObjectGraphChanges()
        {
            // Null means the graph has no changes to send.
            if (!this.ObjectGraphHasChanges())
                return null;

            // First copy, than trim to accomodate needed navigation properties e.g. m:n relationship
            var objectGraphChanges = this.Clone();
            // The dictionary is built from the copy, not from this graph, because the level
            // lookups in the trim match nodes by reference.
            var nodeLevelDictionary = objectGraphChanges.GetNodeLevelDictionary();
            
            objectGraphChanges.TrimUnchangedEntities(nodeLevelDictionary);
            
            return objectGraphChanges;
        }

        /// <summary>
        /// Removes all entities without chagnes from Object Graph (level-aware)
        /// </summary>
        /// <param name="nodeLevelDictionary">Dictionary containing object graph (e.g. creted using "GetNodeLevelDictionary()")</param>
        internal virtual void TrimUnchangedEntities(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            var originalChangeTrackingFlag = ChangeTracker.ChangeTrackingEnabled;

            // With tracking off, nulling an unchanged child in the fixup records no original
            // value, so the trim itself is not reported as a change. The original flag is restored
            // at the end.
            this.StopTracking();

            int currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;

            // A child is followed unless it is recorded one level above this node, so a reference
            // back to the parent is not walked again.
            if (PhysicalConfiguration != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, PhysicalConfiguration) && n.Value != currentLevel - 1))
            {
                if (PhysicalConfiguration.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    PhysicalConfiguration.TrimUnchangedEntities(nodeLevelDictionary);
                }
                else
                {
                    PhysicalConfiguration = null;
                }
            }

            if (Telegram != null && nodeLevelDictionary.Any(n => ReferenceEquals(n.Key, Telegram) && n.Value != currentLevel - 1))
            {
                if (Telegram.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    Telegram.TrimUnchangedEntities(nodeLevelDictionary);
                }
                else
                {
                    Telegram = null;
                }
            }

            ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingFlag;
        }

        #endregion
        /// <summary>
        /// Implementation-specific size Estimation
        /// </summary>
        internal virtual long EstimateSize
        {
            get
            {
                long size = 0;

                // Example: with Name "Temp", the estimate is 8 + 4 + 4 * 2 = 20 bytes. Child
                // entities are added by the graph walk, not here.
                size += 8; //ID = 1 * Int64 = 8 byte
                size += 4; //SendEvent = 1 * Int32 = 4 byte
                if(Name!=null) {size += Name.Length*2;} //Name = X * 2 byte

                return size;
            }
        }

        #endregion
        #region IChangeTracking

        /// <summary>
        /// Method called after an entity has been properly saved and should be prepared to continue tracking further changes.
        /// </summary>
        void System.ComponentModel.IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        /// <summary>
        /// Indicates if entity has changes
        /// </summary>
        bool System.ComponentModel.IChangeTracking.IsChanged
        {
            // IsChanged reflects HasChanges, so it follows the same Added and tracking rules.
            get { return this.HasChanges; }
        }

        #endregion
        #region IRevertibleChangeTracking
    
        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }
    
        #endregion
            
    #region IDataErrorInfo
    
    /// <summary>
    /// Dictionary getter as storage of all errors.
    /// </summary>
    protected Dictionary<string, ValidationResult> ValidationErrors
    {
        get
        {
            if(_validationErrors == null)
            {
                _validationErrors = new Dictionary<string, ValidationResult>();
            }
            return _validationErrors;
        }
    }
    private Dictionary<string, ValidationResult> _validationErrors;
    
    string IDataErrorInfo.Error
    {
        get
        {
            if(ValidationErrors.ContainsKey(string.Empty))
            {
                return ValidationErrors[string.Empty].ErrorMessage;
            }
            else
            {
                return null;
            }
        }
    }
    
    /// <summary>
    /// Item getter
    /// </summary>
    /// <param name="propertyName">Name of the property that is being validated.</param>
    /// <returns>The error message for the property.</returns>
    string IDataErrorInfo.this[string propertyName]
    {
        get
        {
            // A null name maps to the empty key, so it returns the same message as Error.
            if (propertyName == null)
            {
                propertyName = string.Empty;
            }
            if (ValidationErrors.ContainsKey(propertyName))
            {
                return ValidationErrors[propertyName].ErrorMessage;
            }
            else
            {
                return null;
            }
        }
    }
    
    protected void AddError(string propertyName, ValidationResult validationResult)
    {
        if (validationResult == null)
        {
            throw new ArgumentNullException("validationResult");
        }
        if (propertyName == null)
        {
            propertyName = string.Empty;
        }
        if (!ValidationErrors.ContainsKey(propertyName))
        {
            ValidationErrors.Add(propertyName, validationResult);
            OnPropertyChanged(propertyName);
        }
    }
    
    protected void RemoveError(string propertyName, ValidationResult validationResult)
    {
        if (validationResult == null)
        {
            throw new ArgumentNullException("validationResult");
        }
        if (propertyName == null)
        {
            propertyName = string.Empty;
        }
        // An error is removed only if the stored message matches, using a culture-sensitive
        // comparison.
        if (ValidationErrors.ContainsKey(propertyName) && string.Equals(ValidationErrors[propertyName].ErrorMessage, validationResult.ErrorMessage, StringComparison.CurrentCulture))
        {
            ValidationErrors.Remove(propertyName);
            OnPropertyChanged(propertyName);
        }
    }
    
    protected void ClearErrors(string propertyName)
    {
        if (propertyName == null)
        {
            propertyName = string.Empty;
        }
        if (ValidationErrors.ContainsKey(propertyName))
        {
            ValidationErrors.Remove(propertyName);
            OnPropertyChanged(propertyName);
        }
    }

    protected void ClearErrors()
    {
        // The keys are copied first, because removing entries while enumerating Keys would throw.
        // Each removal raises PropertyChanged for that name.
        foreach (var item in ValidationErrors.Keys.ToList())
        {
            ValidationErrors.Remove(item);
            OnPropertyChanged(item);
        }
    }
    
    #endregion
    #region IEditableObject
    private Dictionary<string, object> _cache;
    
    /// <summary>
    /// To support transactions against the underlying data source, we provide a generic method for caching.
    /// </summary>
    public virtual void BeginEdit()
    {
        if(_cache == null)
        {
            _cache = new Dictionary<string, object>();
        }
        // Calling BeginEdit again overwrites the snapshot. The navigation properties are cached as
        // references, not copies, so edits made inside the child entities are not undone by
        // CancelEdit.
        _cache["SendEvent"] = SendEvent;
        _cache["Name"] = Name;
        _cache["PhysicalConfiguration"] = PhysicalConfiguration;
        _cache["Telegram"] = Telegram;
        _cache["ChangeTracker"] = ChangeTracker.Clone();
    }
    
    /// <summary>
    /// To support transactions against the underlying data source, we provide a generic method for canceling.
    /// </summary>
    public virtual void CancelEdit()
    {
        if(_cache == null)
        {
            _cache = new Dictionary<string, object>();
        }
        // An empty cache means BeginEdit was never called, or the edit was already ended or
        // cancelled, so there is nothing to undo.
        if(_cache.Count == 0)
        {
            return;
        }
        var originalChangeTrackingFlag = ChangeTracker.ChangeTrackingEnabled;
        // With tracking off, restoring the navigation properties records no original values.
        // Values that already match the snapshot still raise PropertyChanged, so bound views
        // refresh either way.
        this.StopTracking();
        if (SendEvent != (int)_cache["SendEvent"])
        {
            SendEvent = (int)_cache["SendEvent"];
        }
        else
        {
            OnPropertyChanged("SendEvent");
        }
        if (Name != (string)_cache["Name"])
        {
            Name = (string)_cache["Name"];
        }
        else
        {
            OnPropertyChanged("Name");
        }
        PhysicalConfiguration = (PhysicalConfiguration)_cache["PhysicalConfiguration"];
        Telegram = (Telegram)_cache["Telegram"];
        // The cached tracker is restored last, so any state change made while restoring the values
        // above is discarded and the pre-edit state and original values come back. The flag is
        // then set again because the cached clone carries its own flag.
        ChangeTracker = (ObjectChangeTracker)_cache["ChangeTracker"];
    ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingFlag;
    _cache.Clear();
    }
    
    /// <summary>
    /// To support transactions against the underlying data source, we provide a generic method for ending.
    /// </summary>
    public virtual void EndEdit()
    {
        if(_cache == null)
        {
            _cache = new Dictionary<string, object>();
        }
        // This drops the snapshot only. The current values stay as they are, and a later
        // CancelEdit does nothing.
        _cache.Clear();
    }
    
    #endregion
    
    }

    #endregion
}
