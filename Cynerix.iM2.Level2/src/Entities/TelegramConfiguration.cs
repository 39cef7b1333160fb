/*
 * Holds a lookup type code and a property name, linked to one ReflectionTelegram, and tracks its
 * own edits for a self-tracking data layer. Each scalar setter clears and re-runs validation
 * around the assignment, hands the old value to the ObjectChangeTracker, and raises
 * PropertyChanged, which also moves the tracker to Modified. The tracker's events recompute
 * HasChanges, and a switch to Deleted cuts the link to the ReflectionTelegram. The graph methods
 * walk from this entity to its ReflectionTelegram to validate, measure, accept, reject or extract
 * only the changed parts. To avoid revisiting nodes they use either a visited list or a level
 * dictionary built by GetNodeLevelDictionary. BeginEdit, CancelEdit and EndEdit snapshot and
 * restore field values together with a clone of the tracker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using Cynerix.iM2.Dal;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace Cynerix.iM2.Level2.Entities
{
	/// <summary>
	/// Serialized as a data contract with IsReference, so shared instances keep their identity and
	/// the two-way link with ReflectionTelegram (which lists this entity back) can be written.
	/// ReflectionTelegram is declared as a known type for deserialization.
	/// </summary>
	[DataContract(IsReference = true)]
    [KnownType(typeof(ReflectionTelegram))]
    public class TelegramConfiguration : Cynerix.iM2.Dal.IObjectWithChangeTracker, System.ComponentModel.INotifyPropertyChanged, Cynerix.iM2.Dal.IEntityKey, Cynerix.iM2.Level2.Entities.IClientChangeTracking, System.ComponentModel.IChangeTracking, System.ComponentModel.IRevertibleChangeTracking, System.ComponentModel.IDataErrorInfo, INodeLevel, IEditableObject
    {
    	#region Primitive Properties
    	
    	/// <summary>
    	/// Key property: once tracking is enabled it may change only while the tracker state is
    	/// Added, otherwise the setter throws. Unlike the other scalar setters it records no
    	/// original value.
    	/// </summary>
    	[DataMember]
        public long ID
        {
            get
            {
                return _iD;
            }
            set
            {
                // Assigning the current value is a no-op, so no validation, notification or state
                // change happens.
                if (_iD != value)
                {
                    if (ChangeTracker.ChangeTrackingEnabled && ChangeTracker.State != Cynerix.iM2.Dal.ObjectState.Added)
                    {
                        throw new InvalidOperationException("The property 'ID' is part of the object's key and cannot be" +
                             " changed. Changes to key properties can only be made when the object is not being tracked" +
                             " or is in the Added state.");
                    }
                    // Errors for ID are cleared before the assignment and re-checked after it,
                    // unless deserialization is in progress or SuspendValidation is set.
                    PropertySetterEntry("ID");
                    _iD = value;
                    PropertySetterExit("ID", value);
                    // OnPropertyChanged marks the tracker Modified unless it is Added or Deleted.
                    OnPropertyChanged("ID");
                }
            }
        }
        private long _iD;
        
        /// <summary>
        /// Integer code behind LookUpTypeEnum, which only casts to and from TelegramDataType.
        /// </summary>
        [DataMember]
        public int LookUpType
        {
            get
            {
                return _lookUpType;
            }
            set
            {
                if (_lookUpType != value)
                {
                    // The old value goes to the tracker before it is overwritten, so this line
                    // must stay ahead of the assignment for a later reject to have something to
                    // restore.
                    ChangeTracker.RecordOriginalValue("LookUpType", _lookUpType);
                    PropertySetterEntry("LookUpType");
                    _lookUpType = value;
                    PropertySetterExit("LookUpType", value);
                    OnPropertyChanged("LookUpType");
                }
            }
        }
        private int _lookUpType;
        
        [DataMember]
        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
            set
            {
                // String inequality compares by value, so an equal string does nothing, while null
                // versus empty counts as a change.
                if (_propertyName != value)
                {
                    ChangeTracker.RecordOriginalValue("PropertyName", _propertyName);
                    PropertySetterEntry("PropertyName");
                    _propertyName = value;
                    PropertySetterExit("PropertyName", value);
                    OnPropertyChanged("PropertyName");
                }
            }
        }
        private string _propertyName;
        
        /// <summary>
        /// Explicit interface event: outside code can subscribe only through an
        /// INotifyPropertyChanged reference, and the class raises the private backing delegate
        /// directly.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        private event System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Used by scalar setters, Selected and the error helpers. It first sets the tracker to
        /// Modified unless the state is Added or Deleted, then notifies listeners. So adding or
        /// clearing a validation error also marks an Unchanged entity Modified.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (ChangeTracker.State != Cynerix.iM2.Dal.ObjectState.Added
                && ChangeTracker.State != Cynerix.iM2.Dal.ObjectState.Deleted)
            {
                ChangeTracker.State = Cynerix.iM2.Dal.ObjectState.Modified;
            }
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Notifies without touching tracker state. The navigation property and
        /// RaisePropertyChanged use this path.
        /// </summary>
        protected virtual void OnNavigationPropertyChanged(String propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
		#endregion

		#region Navigation Properties
		
        /// <summary>
        /// Parent telegram. It is compared by reference, so assigning a distinct but equal instance
        /// still counts as a change and runs fixup.
        /// </summary>
        [DataMember]
        public ReflectionTelegram ReflectionTelegram
        {
            get
            {
                return _reflectionTelegram;
            }
            set
            {
                if (!ReferenceEquals(_reflectionTelegram, value))
                {
                    var previousValue = _reflectionTelegram;
                    PropertySetterEntry("ReflectionTelegram");
                    _reflectionTelegram = value;
                    PropertySetterExit("ReflectionTelegram", value);
                    // Fixup runs after the field is set, so it sees the new parent through the
                    // property while receiving the old one to detach from.
                    FixupReflectionTelegram(previousValue);
                    // The relationship change does not go through OnPropertyChanged. It is
                    // recorded instead as an original value inside FixupReflectionTelegram.
                    this.OnNavigationPropertyChanged("ReflectionTelegram");
                }
            }
        }
        private ReflectionTelegram _reflectionTelegram;

                #endregion

        #region ChangeTracking

        /// <summary>
        /// Created lazily and wired to this entity's three handlers. The setter moves those
        /// subscriptions from the old tracker to the new one, so the old tracker stops driving
        /// HasChanges.
        /// </summary>
        [DataMember]
        public Cynerix.iM2.Dal.ObjectChangeTracker ChangeTracker
        {
            get
            {
                // Every setter and OnPropertyChanged read this property, so a tracker exists as
                // soon as any property is assigned.
                if (_changeTracker == null)
                {
                    _changeTracker = new Cynerix.iM2.Dal.ObjectChangeTracker();
                    _changeTracker.SetParentObject(this);
                    _changeTracker.ObjectStateChanging += HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged += HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges += HandleUpdateHasChanges;
                }
                return _changeTracker;
            }
            set
            {
                if (_changeTracker != null)
                {
                    _changeTracker.ObjectStateChanging -= HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged -= HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges -= HandleUpdateHasChanges;
                }
                _changeTracker = value;
                _changeTracker.SetParentObject(this);
                if (_changeTracker != null)
                {
                    _changeTracker.ObjectStateChanging += HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged += HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges += HandleUpdateHasChanges;
                }
            }
        }
        private Cynerix.iM2.Dal.ObjectChangeTracker _changeTracker;

        /// <summary>
        /// Starts true, so a fresh instance reports changes until a tracker event recomputes the
        /// flag.
        /// </summary>
        private bool _hasChanges = true;

        /// <summary>
        /// When true, PropertySetterEntry and PropertySetterExit skip all clearing and validation,
        /// leaving existing errors in place.
        /// </summary>
        public bool SuspendValidation;

        /// <summary>
        /// Before the tracker enters Deleted, the parent link is cut. Through fixup this removes
        /// the entity from that telegram's collection.
        /// </summary>
        private void HandleObjectStateChanging(object sender, Cynerix.iM2.Dal.ObjectStateChangingEventArgs e)
        {
            if (e.NewState == Cynerix.iM2.Dal.ObjectState.Deleted)
            {
                ClearNavigationProperties();
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so Added alone gives true even with tracking off.
        /// Otherwise tracking must be on and the state not Unchanged, or a collection-change list
        /// must be non-empty. Example: Modified with tracking disabled yields false.
        /// </summary>
        private void HandleObjectStateChanged(object sender, Cynerix.iM2.Dal.ObjectStateChangedEventArgs e)
        {
            HasChanges = ChangeTracker.State == Cynerix.iM2.Dal.ObjectState.Added
                        || ChangeTracker.ChangeTrackingEnabled
                        && (ChangeTracker.State != Cynerix.iM2.Dal.ObjectState.Unchanged
                            || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0
                            || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0);
        }

        /// <summary>
        /// Same formula as HandleObjectStateChanged, recomputed whenever the tracker raises
        /// UpdateHasChanges.
        /// </summary>
        private void HandleUpdateHasChanges(object sender, EventArgs e)
        {
            HasChanges = ChangeTracker.State == Cynerix.iM2.Dal.ObjectState.Added
                        || ChangeTracker.ChangeTrackingEnabled
                        && (ChangeTracker.State != Cynerix.iM2.Dal.ObjectState.Unchanged
                            || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0
                            || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0);
        }

        /// <summary>
        /// True only between OnDeserializing and OnDeserialized. While set, setters skip validation
        /// and relationship fixup, so values arriving from the serializer are not reworked.
        /// </summary>
        protected bool IsDeserializing { get; private set; }

        [OnDeserializing]
        public void OnDeserializingMethod(StreamingContext context)
        {
            IsDeserializing = true;
        }

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            IsDeserializing = false;
            // Tracking is switched on only after all members are read, so edits made after arrival
            // are recorded but the deserialized values themselves are not.
            ChangeTracker.ChangeTrackingEnabled = true;
        }

        /// <summary>
        /// Nulling the parent runs fixup, which detaches this entity from the old telegram's
        /// collection. The key fixup then moves any stored foreign key into the original values.
        /// </summary>
        protected virtual void ClearNavigationProperties()
        {
                    this.ReflectionTelegram = null;
                    
                    FixupReflectionTelegramKeys();
                }

        /// <summary>
        /// Static and false by default, so each setter checks only its own property. When true,
        /// every setter clears all errors and revalidates the whole object.
        /// </summary>
        protected static bool ValidateEntityOnPropertyChanged = false;

        /// <summary>
        /// Validate the object and record the validation errors.
        /// If the property name is not empty validate a single property otherwise validate the entire object.
        /// </summary>
        public virtual void Validate(string propertyName, object value)
        {
            // Attribute-based results are gathered first, then any custom actions registered
            // through AddPropertyValidationAction run. This method does not clear old errors, so
            // callers clear them first.
            Collection<ValidationResult> validationResults = new Collection<ValidationResult>();

            // An empty name validates the whole object including all properties (the true flag). A
            // name that is not a public property skips attribute validation but can still run
            // custom actions below.
            if (String.IsNullOrEmpty(propertyName))
            {
                ValidationContext validationContext = new ValidationContext(this, null, null);
                Validator.TryValidateObject(this, validationContext, validationResults, true);
            }
            else if(this.GetType().GetProperty(propertyName) != null)
            {
                ValidationContext validationContext = new ValidationContext(this, null, null);
                validationContext.MemberName = propertyName;
                Validator.TryValidateProperty(value, validationContext, validationResults);
            }

            // Results naming no member are stored as object-level errors under the empty key, and
            // a result naming several members is stored once per member. AddError keeps only the
            // first error per key, so later results for the same member are dropped.
            if (validationResults.Count != 0)
            {
                foreach (ValidationResult result in validationResults)
                {
                    if (result.MemberNames.Count() == 0)
                    {
                        AddError(String.Empty, result);
                    }
                    else
                    {
                        foreach (var member in result.MemberNames)
                        {
                            AddError(member, result);
                        }
                    }
                }
            }

            if (ValidationActions.Count > 0)
            {                
                // Run all "object-level" validation actions if propery name is empty
                // else run on specific property actions.

                if (String.IsNullOrEmpty(propertyName))
                {
                        // Keys are copied to a list so the loop does not enumerate the live key
                        // collection while actions run.
                        var globalPropertyValidations = ValidationActions.Keys.ToList();
                        foreach (var key in globalPropertyValidations)
                        {
                            var validationActionList = ValidationActions[key];
                            // The empty key holds object-level actions that receive the entity
                            // itself. Other keys receive the current value of the named property,
                            // read by reflection.
                            if (String.IsNullOrEmpty(key))
                                validationActionList.ForEach(action => action(this));
                            else
                                {
                                    var memberValue = GetType().GetProperty(key).GetValue(this, null);
                                    validationActionList.ForEach(action => action(memberValue));
                                }
                        }
                }
                    else
                    {
                        // In single-property mode, actions receive the value passed in rather than
                        // re-reading the property.
                        if (ValidationActions.ContainsKey(propertyName))
                            ValidationActions[propertyName].ForEach(action => action(value));                    
                    }
                }
        }
        
        /// <summary>
        /// Method to validate all properties on a class.
        /// </summary>
        /// <returns>true if valid, all errors are returned in the ValidationErrors dictionary.</returns>
        public virtual bool TryValidate()
        {
            // Every stored error is cleared first, raising PropertyChanged per key, so the outcome
            // reflects only this run.
            ClearErrors();
            ValidationContext validationContext = new ValidationContext(this, null, null);
            var validationResults = new Collection<ValidationResult>();            
            Validator.TryValidateObject(	this, validationContext, validationResults, true);
            if (validationResults.Count > 0)
            {
                foreach (ValidationResult result in validationResults)
                {
                    if (result.MemberNames.Count() == 0)
                    {
                        AddError(String.Empty, result);
                    }
                    else
                    {
                        foreach (var member in result.MemberNames)
                        {
                            AddError(member, result);
                        }
                    }
                }
            }

            if (ValidationActions.Count > 0)
            {
                var globalPropertyValidations = ValidationActions.Keys.ToList();
                foreach (var key in globalPropertyValidations)
                {
                    var validationActionList = ValidationActions[key];
                    if (String.IsNullOrEmpty(key))
                        validationActionList.ForEach(action => action(this));
                    else
                    {
                        var memberValue = GetType().GetProperty(key).GetValue(this, null);
                        validationActionList.ForEach(action => action(memberValue));
                    }
                }
            }

            // The result is read from ValidationErrors, so any error recorded during this call,
            // from attributes or elsewhere, makes it false.
            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Method to validate a single property on a class.
        /// </summary>
        /// <returns>true if valid, all errors are returned in the ValidationErrors dictionary.</returns>
        public bool TryValidate(string propertyName)
        {
            // An empty name falls back to whole-object validation, and an unknown name throws
            // rather than passing silently.
            if (String.IsNullOrEmpty(propertyName))
        	{
        		return TryValidate();
        	}

			if(this.GetType().GetProperty(propertyName) == null)
				throw new ArgumentException(propertyName + " does not exist.");

            // Only this property's error is cleared, and the result checks only this key, so an
            // existing object-level error does not make it return false.
            ClearErrors(propertyName);

            object value = this.GetType().GetProperty(propertyName).GetValue(this, null);
            Validate(propertyName, value);
            return !ValidationErrors.ContainsKey(propertyName);

        }

        /// <summary>
        /// Method to validate all properties on a class and navigation properties.
        /// </summary>
        /// <returns>true if valid, all errors are returned in the ValidationErrors dictionary.</returns>
        public bool TryValidateObjectGraph()
        {
            // The visited list stops the walk from looping between this entity and its
            // ReflectionTelegram, which lists it back, so each node is validated once.
            bool validated = true;
            List<object> visitedGraph = new List<object>();

            this.TryValidateObjectGraph(ref validated, ref visitedGraph);

            return validated;
        }

        /// <summary>
        /// Validate an object and child objects if validation fails then validated will be set to false.
        /// </summary>
        /// <param name="validated">set to false if current object or a child fail validation else value isn't changed</param>
        internal virtual void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // Object == compares references, so a node seen before is skipped. The lookup is
            // linear in the number of visited nodes.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            // A failure only clears the flag and the walk continues, so every reachable entity
            // gets its errors filled in.
            if (!TryValidate())
            {
                validated = false;
            }
            // The node is marked visited after its own validation but before its neighbour is
            // visited.
            visitedGraph.Add(this);

            this.TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        /// <summary>
        /// Used internally to validate this objects navigation properties.
        /// </summary>
        internal virtual void TryValidateOnNavigationProperties(ref bool validated, ref List<object> visitedGraph)
        {
                if (this.ReflectionTelegram != null)
                {
                    this.ReflectionTelegram.TryValidateObjectGraph(ref validated, ref visitedGraph);
                }
        }
        
        /// <summary>
        /// Clears either all errors or just this property's, matching what PropertySetterExit will
        /// check after the assignment.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            if (IsDeserializing || SuspendValidation)
                return;

            if (TelegramConfiguration.ValidateEntityOnPropertyChanged)
            {
                this.ClearErrors();
            }
            else
            {
                this.ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// Whole-object mode passes the entity as the value, which Validate ignores when the name
        /// is empty.
        /// </summary>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing || SuspendValidation)
                return;

            if (TelegramConfiguration.ValidateEntityOnPropertyChanged)
            {
                this.Validate(String.Empty, this);
            }
            else
            {
                this.Validate(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Maps a property name, or the empty string for object-level checks, to its actions. The
        /// map is created on first access.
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
        /// Actions for the same name accumulate in registration order, and registering the same
        /// action twice makes it run twice.
        /// </summary>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> validationActionList;

            if (!ValidationActions.ContainsKey(propertyName))
            {
                validationActionList = new List<Action<object>>();
                ValidationActions.Add(propertyName, validationActionList);
            }
            else
            {
                validationActionList = ValidationActions[propertyName];
            }

            validationActionList.Add(validationAction);
        }

        private Dictionary<string, List<Action<object>>> _validationActions;

        /// <summary>
        /// Fixes the change tracker if the other end of the relationship changes.
        /// </summary>
        /// <param name="previousValue">The entity in the relationship this change tracker is associated wtih prior to this change</param>
        private void FixupReflectionTelegram(ReflectionTelegram previousValue)
        {
            // The serializer sets both ends of the relationship itself, so collection and tracker
            // fixup are skipped.
            if (IsDeserializing)
            {
                return;
            }

            // Keeps both sides consistent: this entity leaves the old parent's collection and
            // joins the new one only if it is not already there, so repeated fixups add no
            // duplicates.
            if (previousValue != null && previousValue.TelegramConfigurations.Contains(this))
            {
                previousValue.TelegramConfigurations.Remove(this);
            }

            if (ReflectionTelegram != null)
            {
                if (!ReflectionTelegram.TelegramConfigurations.Contains(this))
                {
                    ReflectionTelegram.TelegramConfigurations.Add(this);
                }
            }

            if (ChangeTracker.ChangeTrackingEnabled)
            {
                // If the parent is set back to the reference stored as original, the entry is
                // dropped, so switching from A to B and back to A leaves no recorded change.
                // Otherwise the previous parent is handed to the tracker as the original.
                if (ChangeTracker.OriginalValues.ContainsKey("ReflectionTelegram")
                    && ChangeTracker.OriginalValues["ReflectionTelegram"] == ReflectionTelegram)
                {
                    // This means that the change tracker is in the same state as it was when the relationship was last changed so we
                    // just want to accept the changes
                    ChangeTracker.OriginalValues.Remove("ReflectionTelegram");
                }
                else
                {
                    // Adding or changing this relationship has caused a change
                    ChangeTracker.RecordOriginalValue("ReflectionTelegram", previousValue);
                }
                // A newly attached parent that is not tracking is started, so its later edits are
                // recorded too.
                if (ReflectionTelegram != null && !ReflectionTelegram.ChangeTracker.ChangeTrackingEnabled)
                {
                    ReflectionTelegram.StartTracking();
                }
                FixupReflectionTelegramKeys();
            }
        }

        /// <summary>
        /// Fixes up the foreign keys in the change tracker so that it is clear where the
        /// entity is in the graph.
        /// </summary>
        /// <remarks>
        /// This is required because fixup can change the state of the change tracker based
        /// on the state of the entities and where they are in the entity graph
        /// </remarks>
        private void FixupReflectionTelegramKeys()
        {
            // A foreign key held in ExtendedProperties is consumed once. It is recorded as an
            // original value when there is no parent or the parent's ID differs, and removed
            // either way. Example: stored 5 with new parent ID 7 records 5, while ID 5 just
            // removes it.
            if (ChangeTracker.ExtendedProperties.ContainsKey("ReflectionTelegram.ID"))
            {
                if (ReflectionTelegram == null || !Object.Equals(ChangeTracker.ExtendedProperties["ReflectionTelegram.ID"], ReflectionTelegram.ID))
                {
                    ChangeTracker.RecordOriginalValue("ReflectionTelegram.ID", ChangeTracker.ExtendedProperties["ReflectionTelegram.ID"]);
                }
                ChangeTracker.ExtendedProperties.Remove("ReflectionTelegram.ID");
            }
        }

        #endregion

        /// <summary>
        /// Copies the non-key scalars from another TelegramConfiguration through their setters, so
        /// validation, original values and notifications apply. ID and the parent are left alone,
        /// and other object types are ignored.
        /// </summary>
        public virtual void Accept(object entity)
        {
            if (entity is TelegramConfiguration)
            {
                this.LookUpType = ((TelegramConfiguration)entity).LookUpType;
                this.PropertyName = ((TelegramConfiguration)entity).PropertyName;
            }
        }        
        
        /// <summary>
        /// Not a DataMember, so it is not serialized. The cast does no range check, so an int with
        /// no matching TelegramDataType member passes through unchanged.
        /// </summary>
        public TelegramDataType LookUpTypeEnum {
            get { return (TelegramDataType)(this.LookUpType); }
            set { this.LookUpType = (int)value;}
        }

        /// <summary>
        /// UI selection flag, excluded from serialization. It goes through OnPropertyChanged, so
        /// selecting an Unchanged entity moves its tracker to Modified.
        /// </summary>
        [IgnoreDataMember]
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }
        private bool selected = false;

        #region IClientChangeTracking Members

        /// <summary>
        /// Raises PropertyChanged for any name without changing tracker state.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            this.OnNavigationPropertyChanged(propertyName);
        }

        /// <summary>
        /// Both IClientChangeTracking members forward to the entity's AcceptChanges and
        /// RejectChanges.
        /// </summary>
        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        #endregion

        #region INodeLevel Members

        /// <summary>
        /// Only the tracker handlers set this. It raises PropertyChanged directly, so it never
        /// changes tracker state.
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
            private set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, new PropertyChangedEventArgs("HasChanges"));
                    }
                }
            }
        }
        
        /// <summary>
        /// Reaches only this entity and its immediate ReflectionTelegram, without recursing
        /// further.
        /// </summary>
        public virtual void AcceptObjectGraphChanges()
        {
            this.AcceptChanges();
            if (ReflectionTelegram != null)
            {
                ReflectionTelegram.AcceptChanges();
            }
            
        }

        public virtual void RejectObjectGraphChanges()
        {
            this.RejectChanges();
            if (ReflectionTelegram != null)
            {
                ReflectionTelegram.RejectChanges();
            }
            
        }

        /// <summary>
        /// Depth-first search over the graph that stops at the first entity with changes.
        /// </summary>
        public bool ObjectGraphHasChanges()
        {
            List<object> visitedGraph = new List<object>();
            return ObjectGraphHasChanges(ref visitedGraph);
        }
        
        internal virtual bool ObjectGraphHasChanges(ref List<object> visitedGraph)
        {
            // An already visited node returns false, so cycles end. A changed node returns true
            // before it is recorded as visited.
            if (visitedGraph.Any(n => n == this))
            {
                return false;
            }
            if (this.HasChanges)
            {
                return true;
            }
            visitedGraph.Add(this);

            if (this.ReflectionTelegram != null && ReflectionTelegram.ObjectGraphHasChanges(ref visitedGraph))
                return true;

            return false;
        }
        
        /// <summary>
        /// Follows the parent only when it sits exactly one level deeper in the dictionary, so the
        /// walk moves outward from the root and never back. Single throws if this entity has no
        /// entry.
        /// </summary>
        internal virtual bool ObjectGraphHasChanges(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            if (this.HasChanges)
            {
                return true;
            }

            int currentLevel = nodeLevelDictionary
                .Single(n => n.Key == this)
                .Value;

            if (this.ReflectionTelegram != null
                && nodeLevelDictionary.Any(n => n.Key == this.ReflectionTelegram && n.Value == currentLevel + 1)
                && ReflectionTelegram.ObjectGraphHasChanges(nodeLevelDictionary))
            {
                return true;
            }

            return false;
        }
    
        /// <summary>
        /// Breadth-first levelling: the root gets 1, then each pass asks every node at the current
        /// level for unseen neighbours and gives them the next level. Example: this entity 1, its
        /// ReflectionTelegram 2, that telegram's unseen neighbours 3. The loop ends on a pass that
        /// finds nothing.
        /// </summary>
        internal Dictionary<INodeLevel, int> GetNodeLevelDictionary()
        {
            int level = 1;
            Dictionary<INodeLevel, int> nodeLevelDictionary = new Dictionary<INodeLevel, int>
            {
                { this, level }
            };
            bool foundMoreNodes;
            do
            {
                int currentLevel = level;
                List<INodeLevel> nextLevelNodes = new List<INodeLevel>();
                foreach (var levelEntry in nodeLevelDictionary.Where(i => i.Value == currentLevel))
                {
                        // Candidates already gathered in this pass are filtered out by reference,
                        // so the same node reached from two nodes is added to the dictionary once.
                        nextLevelNodes.AddRange(levelEntry.Key.GetNextLevelNodes(nodeLevelDictionary).Where(n => !nextLevelNodes.Any(a => ReferenceEquals(a, n))).ToList());
                }

                foundMoreNodes = nextLevelNodes.Count > 0;
                if (foundMoreNodes)
                {
                    level++;
                    foreach (var node in nextLevelNodes)
                    {
                        nodeLevelDictionary.Add(node, level);
                    }
                }
            }
            while (foundMoreNodes);

            return nodeLevelDictionary;
        }

        /// <summary>
        /// The only possible neighbour is the ReflectionTelegram, offered unless it already has a
        /// level.
        /// </summary>
        public virtual List<INodeLevel> GetNextLevelNodes(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            List<INodeLevel> nextLevelNodes = new List<INodeLevel>();
                                if (ReflectionTelegram != null && 
                    nodeLevelDictionary.All(i => i.Key != this.ReflectionTelegram))
                {
                    nextLevelNodes.Add(ReflectionTelegram);
                }
                
            return nextLevelNodes;
        }

        /// <summary>
        /// Sums EstimateSize over each entity reachable without revisits, giving a rough byte
        /// count.
        /// </summary>
        public long EstimateObjectGraphSize()
        {
            long size = 0;
            List<object> visitedGraph = new List<object>();
            this.EstimateObjectGraphSize(ref size, ref visitedGraph);
            return size;
        }

        internal virtual void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }
            // This node's own estimate is added before descending to the parent telegram.
            size = size + EstimateSize;
            if (visitedGraph.All(i => i != this))
            {
                visitedGraph.Add(this);
            }

                    if (ReflectionTelegram != null)
                    {
                        ReflectionTelegram.EstimateObjectGraphSize(ref size, ref visitedGraph);
                    }
                
        }

        /// <summary>
        /// Returns 0 when nothing in the graph changed. Otherwise it levels the graph from this
        /// root and sums estimates along branches that hold changes.
        /// </summary>
        public long EstimateObjectGraphChangeSize()
        {
            Dictionary<INodeLevel, int> nodeLevelDictionary;
            long size = 0;

            if (!this.ObjectGraphHasChanges())
            {
                return size;
            }

            nodeLevelDictionary = this.GetNodeLevelDictionary();

            this.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            return size;
        }

        /// <summary>
        /// Always counts this node, then descends to the parent only when the level check passes
        /// and the parent's subgraph reports changes.
        /// </summary>
        internal virtual void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            size = size + EstimateSize;

            int currentLevel = nodeLevelDictionary
                .Single(n => n.Key == this)
                .Value;

            if(this.ReflectionTelegram != null
                && nodeLevelDictionary.Any(n => n.Key == this.ReflectionTelegram && n.Value != currentLevel - 1)
                && ReflectionTelegram.ObjectGraphHasChanges(nodeLevelDictionary))
            {
                ReflectionTelegram.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            }
        }

        /// <summary>
        /// Returns null when nothing changed. Otherwise the object returned by Clone is levelled
        /// and trimmed, not this instance.
        /// </summary>
        public Cynerix.iM2.Dal.IObjectWithChangeTracker GetObjectGraphChanges()
        {
            Dictionary<INodeLevel, int> nodeLevelDictionary;
            TelegramConfiguration telegramConfiguration;

            if (!this.ObjectGraphHasChanges())
            {
                return null;
            }

            telegramConfiguration = this.Clone();
            // Levels are built from the clone, so the dictionary keys are the clone's nodes, which
            // the trim looks up by reference.
            nodeLevelDictionary = telegramConfiguration.GetNodeLevelDictionary();

            telegramConfiguration.TrimUnchangedEntities(nodeLevelDictionary);

            return telegramConfiguration;
        }

        /// <summary>
        /// The tracking setting is saved, StopTracking is called while pruning, and the setting is
        /// written back at the end. A parent with changes is trimmed recursively, and an unchanged
        /// one is cut off by setting it to null.
        /// </summary>
        internal virtual void TrimUnchangedEntities(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            bool changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            int currentLevel = nodeLevelDictionary
                .Single(n => n.Key == this)
                .Value;

            if (this.ReflectionTelegram != null
                && nodeLevelDictionary.Any(n => n.Key == this.ReflectionTelegram && n.Value != currentLevel - 1))
            {
                if(this.ReflectionTelegram.ObjectGraphHasChanges(nodeLevelDictionary))
                {
                    this.ReflectionTelegram.TrimUnchangedEntities(nodeLevelDictionary);
                }
                else
                {
                    this.ReflectionTelegram = null;
                }
            }

            this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
        }

        /// <summary>
        /// Rough method to estimate the size of this object in memory.
        /// </summary>
        internal virtual long EstimateSize
        {
            // 8 bytes for the long ID, 4 for the int LookUpType, and 2 per UTF-16 character of
            // PropertyName. Example: "Speed" gives 8 + 4 + 10 = 22.
            get
            {
                long size = 0;
                // Code generated simple types
                size += 8;
                // Length for columns of type int
                size += 4;
                // Length of columns of strings
                if (this.PropertyName != null)
                {
                    size += this.PropertyName.Length * 2;
                }
                return size;
            }
        }

        #endregion

        #region IChangeTracking Members

        /// <summary>
        /// The explicit IChangeTracking and IRevertibleChangeTracking members route to the Dal
        /// interface's methods, and IsChanged reports HasChanges.
        /// </summary>
        void System.ComponentModel.IChangeTracking.AcceptChanges()
        {
            ((Cynerix.iM2.Dal.IObjectWithChangeTracker)this).AcceptChanges();
        }

        bool System.ComponentModel.IChangeTracking.IsChanged
        {
            get { return HasChanges; }
        }

        #endregion

        #region IRevertibleChangeTracking Members

        void System.ComponentModel.IRevertibleChangeTracking.RejectChanges()
        {
            ((Cynerix.iM2.Dal.IObjectWithChangeTracker)this).RejectChanges();
        }

        #endregion

        #region IDataError Members
        #region Properties

        /// <summary>
        /// Holds at most one ValidationResult per key, either a property name or the empty string
        /// for object-level errors. It is created on first access.
        /// </summary>
        protected Dictionary<string, ValidationResult> ValidationErrors
        {
            get
            {
                if (_validationErrors == null)
                {
                    _validationErrors = new Dictionary<string, ValidationResult>();
                }
                return _validationErrors;
            }
        }

        // Utilizes the ValidationErrors dictionary to supply edititing errors when binding the entity to WPF controls

        string System.ComponentModel.IDataErrorInfo.Error
        {
            // Returns the object-level message stored under the empty key, or null when there is
            // none.
            get
            {
                if (ValidationErrors.ContainsKey(String.Empty))
                {
                    return ValidationErrors[String.Empty].ErrorMessage;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Null or empty names map to the object-level entry, and a name without an error yields
        /// null.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string retVal = null;

                if (String.IsNullOrEmpty(propertyName))
                {
                    propertyName = String.Empty;
                }

                if (ValidationErrors.ContainsKey(propertyName))
                {
                    retVal = ValidationErrors[propertyName].ErrorMessage;
                }
                return retVal;
            }
        }

        /// <summary>
        /// The first error per key wins and later ones are ignored. Adding raises PropertyChanged
        /// under the property's name, which through OnPropertyChanged also marks the tracker
        /// Modified unless it is Added or Deleted.
        /// </summary>
        protected void AddError(string propertyName, ValidationResult validationResult)
        {
            if (validationResult == null)
            {
                throw new ArgumentNullException("validationResult");
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                propertyName = String.Empty;
            }

            if (!ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors.Add(propertyName, validationResult);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Removes the entry only when its message text matches under current-culture comparison,
        /// so a result with a different message leaves the stored error in place.
        /// </summary>
        protected void RemoveError(string propertyName, ValidationResult validationResult)
        {
            if (validationResult == null)
            {
                throw new ArgumentNullException("validationResult");
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                propertyName = String.Empty;
            }

            // Only remove if current message is the same one that was previously added to the dictionary

            if (ValidationErrors.ContainsKey(propertyName)
                &&  String.Equals(ValidationErrors[propertyName].ErrorMessage, validationResult.ErrorMessage, StringComparison.CurrentCulture))
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Removes one key and notifies listeners. A missing key is a no-op.
        /// </summary>
        protected void ClearErrors(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                propertyName = String.Empty;
            }

            if (ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Keys are copied first because entries are removed inside the loop. Each removal notifies
        /// listeners and so passes through OnPropertyChanged.
        /// </summary>
        protected void ClearErrors()
        {
            var retVal = ValidationErrors.Keys.ToList();

            foreach (string key in retVal)
            {
                ValidationErrors.Remove(key);
                OnPropertyChanged(key);
            }
        }

        private Dictionary<string, ValidationResult> _validationErrors;

        #endregion
        #endregion

        #region EditableObject Members
        /// <summary>
        /// Snapshots both scalars, the parent reference and a clone of the tracker. Calling it
        /// again overwrites the earlier snapshot.
        /// </summary>
        public virtual void BeginEdit()
        {
                    if (this._cache == null)
                        this._cache = new Dictionary<string, object>();
                
                        this._cache["LookUpType"] = this.LookUpType;
                        this._cache["PropertyName"] = this.PropertyName;
                        
                            this._cache["ReflectionTelegram"] = this.ReflectionTelegram;
                            
                        this._cache["ChangeTracker"] = this.ChangeTracker.Clone();
                    }

        /// <summary>
        /// Without an earlier BeginEdit the cache is empty and this returns at once. Values that
        /// did not change still raise PropertyChanged, so bound views refresh either way.
        /// </summary>
        public virtual void CancelEdit()
        {
                    if (this._cache == null)
                        this._cache = new Dictionary<string, object>();

                    if (this._cache.Count == 0)
                        return;
                
                    // The tracking flag is saved before StopTracking and applied to the restored
                    // tracker at the end.
                    bool changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
                    this.StopTracking();
                    if (this.LookUpType != (int)this._cache["LookUpType"])
                        this.LookUpType = (int)this._cache["LookUpType"];
                    else
                        OnPropertyChanged("LookUpType");

                    if (this.PropertyName != (string)this._cache["PropertyName"])
                        this.PropertyName = (string)this._cache["PropertyName"];
                    else
                        OnPropertyChanged("PropertyName");
                    
                        // Assigning the cached reference runs fixup, moving this entity back into
                        // the original parent's collection when the parent changed.
                        this.ReflectionTelegram = (ReflectionTelegram)this._cache["ReflectionTelegram"];
                        
                    // The tracker clone saved by BeginEdit replaces the current one, and the
                    // setter moves the event subscriptions onto it.
                    this.ChangeTracker = (Cynerix.iM2.Dal.ObjectChangeTracker)this._cache["ChangeTracker"];
                    ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
                    this._cache.Clear();
                }

        /// <summary>
        /// Commits by discarding the snapshot, keeping the values already set.
        /// </summary>
        public virtual void EndEdit()
        {
                    if (this._cache == null)
                        this._cache = new Dictionary<string, object>();

                    this._cache.Clear();
                }

        /// <summary>
        /// Holds the BeginEdit snapshot, and an empty cache means no edit is in progress.
        /// </summary>
        private Dictionary<string, object> _cache;
        #endregion
    }
}
