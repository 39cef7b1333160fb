/*
 * Base for serializable physical-layer configuration entities that carry an ID, a Name and an
 * AllowsInput flag, track their own edits and validate themselves. The Name and AllowsInput
 * setters run a fixed sequence: record the original value with the ObjectChangeTracker, clear
 * stale errors, assign, revalidate, then raise PropertyChanged, which also moves an Unchanged
 * entity to Modified. The tracker's events recompute HasChanges, which lets callers ask whether
 * this entity or its graph has changes, estimate the payload size, or get a trimmed copy of the
 * changes. Validation merges data-annotation results with registered per-property actions into one
 * error dictionary that IDataErrorInfo exposes. IEditableObject snapshots let an edit session be
 * rolled back, and subclasses supply CreatePhysical and may override the graph-walking hooks to
 * reach child entities.
 */
using Cynerix.iM2.Dal;
using System.Runtime.Serialization;
using System.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reflection;

namespace Cynerix.iM2.Level2.Entities
{
    /// <summary>
    /// Lists the concrete subclasses DataContractSerializer must recognise when a
    /// PhysicalConfiguration-typed member is deserialized; a new subclass must be added here or
    /// made known some other way. IsReference = true keeps object identity, so shared or cyclic
    /// references are written once.
    /// </summary>
    [KnownType(typeof(TcpIpConfiguration))]
    [KnownType(typeof(SerialConfiguration))]
    [KnownType(typeof(TcpIpClientConfiguration))]
    [KnownType(typeof(TcpIpServerConfiguration))]
    [KnownType(typeof(SerialNoProtocolConfiguration))]
    [KnownType(typeof(SerialStxEtxProtocolConfiguration))]
    [KnownType(typeof(SerialStxBccEtxProtocolConfiguration))]
    [KnownType(typeof(BusConfiguration))]
    [KnownType(typeof(AdsBusConfiguration))]
    [KnownType(typeof(AdsProfibusConfiguration))]
    [KnownType(typeof(AdsProfinetConfiguration))]
    [KnownType(typeof(AdsEtherNetIpConfiguration))]
    [KnownType(typeof(AdsModbusTcpConfiguration))]
    [KnownType(typeof(SerialStxEtxBccProtocolConfiguration))]
    [KnownType(typeof(HmsAnybusConfiguration))]
    [KnownType(typeof(HmsProfibusConfiguration))]
    [KnownType(typeof(HmsEtherNetIpConfiguration))]
    [DataContract(IsReference = true)]
    public abstract class PhysicalConfiguration : IObjectWithChangeTracker, INotifyPropertyChanged, IEntityKey, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties

        [DataMember]
        public long ID
        {
            get { return _iD; }
            set
            {
                if (_iD != value)
                {
                    // ID is the entity key: while tracking is enabled it may only change in the
                    // Added state, and otherwise the setter throws before any validation or
                    // notification runs.
                    if (ChangeTracker.ChangeTrackingEnabled && ChangeTracker.State != ObjectState.Added)
                    {
                        throw new InvalidOperationException("The property 'ID' is part of the object's key and cannot be changed. Changes to key properties can only be made when the object is not being tracked or is in the Added state.");
                    }
                    // PropertySetterEntry clears old errors and PropertySetterExit revalidates
                    // with the new value; both skip their work while deserializing or while
                    // SuspendValidation is set.
                    PropertySetterEntry("ID");
                    _iD = value;
                    PropertySetterExit("ID", value);
                    OnPropertyChanged("ID");
                }
            }
        }
        private long _iD;

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    // Recorded before the assignment, while _name still holds the old value; the
                    // equality guard above means assigning the same value records and notifies
                    // nothing.
                    ChangeTracker.RecordOriginalValue("Name", _name);
                    PropertySetterEntry("Name");
                    _name = value;
                    PropertySetterExit("Name", value);
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _name;

        [DataMember]
        public bool AllowsInput
        {
            get { return _allowsInput; }
            set
            {
                if (_allowsInput != value)
                {
                    ChangeTracker.RecordOriginalValue("AllowsInput", _allowsInput);
                    PropertySetterEntry("AllowsInput");
                    _allowsInput = value;
                    PropertySetterExit("AllowsInput", value);
                    OnPropertyChanged("AllowsInput");
                }
            }
        }
        private bool _allowsInput;

        #endregion
        #region ChangeTracking

        /// <summary>
        /// Any property notification also marks the entity Modified unless it is Added or Deleted,
        /// so a new entity stays Added and a deleted one stays Deleted. AddError, RemoveError and
        /// ClearErrors also call this method, so a change in validation errors alone can move an
        /// Unchanged entity to Modified.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (!((ChangeTracker.State == ObjectState.Added) ||
                (ChangeTracker.State == ObjectState.Deleted)))
            {
                ChangeTracker.State = ObjectState.Modified;
            }
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Notifies listeners without touching the tracker state, so navigation changes and
        /// RaisePropertyChanged never mark the entity Modified.
        /// </summary>
        protected virtual void OnNavigationPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Explicit implementation over a private backing event, so the class raises
        /// PropertyChanged only through its own helpers and the HasChanges setter.
        /// </summary>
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

        /// <summary>
        /// Created lazily and wired to this entity on first read, so the getter never returns null.
        /// The setter unhooks the old tracker's handlers before hooking the new one, so a replaced
        /// tracker, as in CancelEdit, no longer updates HasChanges.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker
        {
            get
            {
                if (_changeTracker == null)
                {
                    _changeTracker = new ObjectChangeTracker();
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
                if (_changeTracker != null)
                {
                    _changeTracker.SetParentObject(this);
                    _changeTracker.ObjectStateChanging += HandleObjectStateChanging;
                    _changeTracker.ObjectStateChanged += HandleObjectStateChanged;
                    _changeTracker.UpdateHasChanges += HandleUpdateHasChanges;
                }
            }
        }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// Entering Deleted clears navigation properties first; the base hook is empty, and
        /// subclasses that hold references override ClearNavigationProperties.
        /// </summary>
        void HandleObjectStateChanging(object sender, ObjectStateChangingEventArgs e)
        {
            if (e.NewState == ObjectState.Deleted)
            {
                ClearNavigationProperties();
            }
        }

        void HandleObjectStateChanged(object sender, ObjectStateChangedEventArgs e)
        {
            // Any Added entity has changes even with tracking off; otherwise tracking must be
            // enabled and the state must not be Unchanged, or collection additions or removals
            // must be pending. Example: Modified with tracking disabled gives false; Unchanged
            // with one object added to a collection gives true.
            HasChanges = ChangeTracker.State == ObjectState.Added ||
                (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged ||
                    ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 ||
                    ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }

        void HandleUpdateHasChanges(object sender, EventArgs e)
        {
            // Same rule as HandleObjectStateChanged, applied when the tracker signals a change
            // without a state transition.
            HasChanges = ChangeTracker.State == ObjectState.Added ||
                (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged ||
                    ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 ||
                    ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }

        /// <summary>
        /// True only between the OnDeserializing and OnDeserialized callbacks; the setter helpers
        /// check it so values assigned by the serializer through the DataMember setters are not
        /// validated.
        /// </summary>
        protected bool IsDeserializing
        {
            get;
            private set;
        }

        [OnDeserializing]
        public void OnDeserializingMethod(StreamingContext context)
        {
            IsDeserializing = true;
        }

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            IsDeserializing = false;
            // Deserialization ends with tracking switched on, so edits made after a round trip are
            // recorded against the received state.
            ChangeTracker.ChangeTrackingEnabled = true;
        }

        protected virtual void ClearNavigationProperties()
        {
        }

        #endregion

        #region Data validation methods

        /// <summary>
        /// Adds failures to ValidationErrors without clearing earlier ones, so callers clear errors
        /// first. A null or empty propertyName validates the whole object and runs every registered
        /// action; a named property is checked with the supplied value and runs only its own
        /// actions. A name matching no public property skips annotation checks but still runs any
        /// actions registered under it.
        /// </summary>
        public virtual void Validate(string propertyName, object value)
        {
            Collection<ValidationResult> validationResults = new Collection<ValidationResult>();
            if (string.IsNullOrEmpty(propertyName))
            {
                ValidationContext validationContext = new ValidationContext(this, serviceProvider: null, items: null);
                // The last argument makes TryValidateObject check every validation attribute, not
                // only Required.
                Validator.TryValidateObject(this, validationContext, validationResults, true);
            }
            else if (this.GetType().GetProperty(propertyName) != null)
            {
                var validationContext = new ValidationContext(this, serviceProvider: null, items: null) { MemberName = propertyName };
                Validator.TryValidateProperty(value, validationContext, validationResults);
            }

            if (validationResults.Count != 0)
            {
                foreach (var validationResult in validationResults)
                {
                    // Results tied to no member are stored under the empty key, which
                    // IDataErrorInfo.Error reads; AddError keeps only the first result per key, so
                    // a later failure for the same member is dropped.
                    if (validationResult.MemberNames.Count() == 0)
                    {
                        AddError(string.Empty, validationResult);
                    }
                    else
                    {
                        foreach (var memberName in validationResult.MemberNames)
                        {
                            AddError(memberName, validationResult);
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                foreach (var validationPropertyName in ValidationActions.Keys.ToList())
                {
                    List<Action<object>> actions = ValidationActions[validationPropertyName];

                    if (string.IsNullOrEmpty(validationPropertyName))
                    {
                        // Actions under the empty key receive the entity itself, named ones
                        // receive the property's current value read by reflection; iterating a
                        // copied key list lets the dictionary change while the loop runs.
                        actions.ForEach(action => action(this));
                    }
                    else
                    {
                        // GetProperty must find the registered name here, so every name given to
                        // AddPropertyValidationAction has to be a public property of the runtime
                        // type.
                        object memberValue = this.GetType().GetProperty(validationPropertyName).GetValue(this, null);
                        actions.ForEach(action => action(memberValue));
                    }
                }
            }
            else
            {
                if (ValidationActions.ContainsKey(propertyName))
                {
                    ValidationActions[propertyName].ForEach(action => action(value));
                }
            }
        }

        /// <summary>
        /// Validates from a clean slate: every error is cleared, annotations are checked, then
        /// every registered action runs with the entity or the current property value. Returns true
        /// only if no error under any key remains, including errors the actions add through
        /// AddError.
        /// </summary>
        public virtual bool TryValidate()
        {
            ClearErrors();
            ValidationContext validationContext = new ValidationContext(this, serviceProvider: null, items: null);
            Collection<ValidationResult> validationResults = new Collection<ValidationResult>();
            Validator.TryValidateObject(this, validationContext, validationResults, true);

            if (validationResults.Count != 0)
            {
                foreach (var validationResult in validationResults)
                {
                    if (validationResult.MemberNames.Count() == 0)
                    {
                        AddError(string.Empty, validationResult);
                    }
                    else
                    {
                        foreach (var memberName in validationResult.MemberNames)
                        {
                            AddError(memberName, validationResult);
                        }
                    }
                }
            }

            foreach (var propertyName in ValidationActions.Keys.ToList())
            {
                List<Action<object>> actions = ValidationActions[propertyName];

                if (string.IsNullOrEmpty(propertyName))
                {
                    actions.ForEach(action => action(this));
                }
                else
                {
                    object value = this.GetType().GetProperty(propertyName).GetValue(this, null);
                    actions.ForEach(action => action(value));
                }
            }

            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Validates one property by its current value after clearing only its own errors, and the
        /// result reflects only that key, ignoring errors on other properties or the empty key. A
        /// null or empty name falls back to the full TryValidate; an unknown name throws
        /// ArgumentException before any error is cleared.
        /// </summary>
        public bool TryValidate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return TryValidate();
            }
            else
            {
                if (this.GetType().GetProperty(propertyName) == null)
                {
                    throw new ArgumentException(propertyName + " does not exist.");
                }

                ClearErrors(propertyName);

                object value = this.GetType().GetProperty(propertyName).GetValue(this, null);
                Validate(propertyName, value);

                return !(ValidationErrors.ContainsKey(propertyName));
            }
        }

        /// <summary>
        /// Validates this entity and whatever related entities TryValidateOnNavigationProperties
        /// reaches; one failure makes the result false, but the walk continues so every reached
        /// node gets its errors populated.
        /// </summary>
        public bool TryValidateObjectGraph()
        {
            bool validated = true;
            List<object> visitedGraph = new List<object>();
            this.TryValidateObjectGraph(ref validated, ref visitedGraph);

            return validated;
        }

        internal virtual void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // The visited check uses reference equality, so each instance is validated once even
            // in cyclic graphs, while equal but distinct instances are each validated.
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
        /// Empty here; subclasses with navigation properties override it to recurse with the same
        /// flag and visited list.
        /// </summary>
        internal virtual void TryValidateOnNavigationProperties(ref bool validated, ref List<object> visitedGraph)
        {
        }

        /// <summary>
        /// With entity-wide validation on, every error is cleared because any property may affect
        /// another; otherwise only the changed property's errors go. PropertySetterExit uses the
        /// same mode, so whatever is cleared here is recomputed there.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            if (ValidateEntityOnPropertyChanged)
            {
                ClearErrors();
            }
            else
            {
                ClearErrors(propertyName);
            }
        }

        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            // Entity-wide mode validates the whole object, where the value argument is ignored
            // because the name is empty; per-property mode validates the incoming value under its
            // own name.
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
        /// While true, the setters neither clear nor recompute errors, so existing errors stay
        /// until TryValidate or TryValidate(name) runs.
        /// </summary>
        public bool SuspendValidation = false;

        /// <summary>
        /// Created on first use; maps a property name to its actions, with the empty key for
        /// entity-level actions that receive the whole object.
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
        /// Appends rather than replaces, so several actions can share one property and run in
        /// registration order.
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
        /// Static, so it switches the setter validation mode for every instance of every subclass
        /// at once; false by default.
        /// </summary>
        static protected bool ValidateEntityOnPropertyChanged = false;

        private Dictionary<string, List<Action<object>>> _validationActions;

        #endregion

        /// <summary>
        /// Each concrete configuration builds its own physical-layer object.
        /// </summary>
        public abstract PhysicalLayer.PhysicalBase CreatePhysical();

        /// <summary>
        /// Copies data from other instance.
        /// </summary>
        /// <param name="entity">Data source.</param>
        public virtual void Accept(object entity)
        {
            // Copies through the public setters, so the copy is tracked, validated and notified
            // like a user edit; ID and the tracker are left alone. A null or
            // non-PhysicalConfiguration argument does nothing.
            if (entity is PhysicalConfiguration)
            {
                this.Name = (entity as PhysicalConfiguration).Name;
                this.AllowsInput = (entity as PhysicalConfiguration).AllowsInput;
            }
        }

        #region NotifyOnPropertyChanged

        /// <summary>
        /// Backing fields for transient flags that are excluded from serialization; their setters
        /// still go through OnPropertyChanged, so toggling one marks an Unchanged entity Modified.
        /// </summary>
        private bool selected;
        private bool used;

        [IgnoreDataMember]
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        [IgnoreDataMember]
        public bool Used
        {
            get { return used; }
            set
            {
                if (used != value)
                {
                    used = value;
                    OnPropertyChanged("Used");
                }
            }
        }

        /// <summary>
        /// Lets outside code raise PropertyChanged for any name without changing the tracker state.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            OnNavigationPropertyChanged(propertyName);
        }

        #endregion

        #region IClientChangeTracking

        /// <summary>
        /// Both client change-tracking interfaces forward to the IObjectWithChangeTracker
        /// AcceptChanges and RejectChanges, so every accept or reject path ends in the same call.
        /// </summary>
        void IClientChangeTracking.AcceptChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
        }

        /// <summary>
        /// Starts true, so a new instance reports changes until a tracker event recomputes the
        /// flag.
        /// </summary>
        private bool _hasChanges = true;

        public bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            // Notifies only on an actual change and raises the event directly rather than through
            // OnPropertyChanged, so updating HasChanges never alters the tracker state.
            private set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;

                    //Notify of completion of changes or rejection.
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, new PropertyChangedEventArgs("HasChanges"));
                    }
                }
            }
        }

        public virtual void AcceptObjectGraphChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
        }

        public virtual void RejectObjectGraphChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
        }

        /// <summary>
        /// Starts a fresh visited list; the base version reduces to HasChanges, and subclasses
        /// extend the walk to related entities.
        /// </summary>
        public bool ObjectGraphHasChanges()
        {
            List<object> objectGraphVisited = new List<object>();
            return ObjectGraphHasChanges(ref objectGraphVisited);
        }

        internal virtual bool ObjectGraphHasChanges(ref List<object> visitedGraph)
        {
            // An instance already visited contributes false so cycles end; a changed instance
            // returns true at once, ending the search without being marked visited.
            if (visitedGraph.Any(n => n == this))
            {
                return false;
            }

            if (this.HasChanges)
            {
                return true;
            }

            visitedGraph.Add(this);

            return false;
        }

        internal virtual bool ObjectGraphHasChanges(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            // For callers that already built the node-level map; the base class has no children to
            // consult, so only its own HasChanges counts.
            if (this.HasChanges)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Breadth-first layering: this entity is level 1, then each pass asks every node of the
        /// current level for its next-level nodes and gives them the next number, stopping when a
        /// pass yields none. The map is passed to GetNextLevelNodes so implementations can skip
        /// placed nodes; each new node must be returned once per pass, since Add throws on a
        /// duplicate key. Example: with the base GetNextLevelNodes the result is just {this: 1}.
        /// </summary>
        internal Dictionary<INodeLevel, int> GetNodeLevelDictionary()
        {
            int nodeLevel = 1;
            Dictionary<INodeLevel, int> nodeLevelDictionary = new Dictionary<INodeLevel, int>() { { this, nodeLevel } };

            bool nodesExtracted = false;
            do
            {
                List<INodeLevel> nextLevelNodes = new List<INodeLevel>();
                var level = nodeLevel; //Prevents error on accessing modified closure from outer scope.
                foreach (var nodeWithLevel in nodeLevelDictionary.Where(i => i.Value == level))
                {
                    nextLevelNodes.AddRange(nodeWithLevel.Key.GetNextLevelNodes(nodeLevelDictionary));
                }

                nodesExtracted = nextLevelNodes.Count > 0;
                if (nodesExtracted)
                {
                    nodeLevel++;
                    foreach (INodeLevel nextLevelNode in nextLevelNodes)
                    {
                        nodeLevelDictionary.Add(nextLevelNode, nodeLevel);
                    }
                }
            } while (nodesExtracted == true);

            return nodeLevelDictionary;
        }

        /// <summary>
        /// Overridable method used to find child objects.
        /// </summary>
        /// <param name="nodeLevelDictionary">Dictionary containing node and their level. Helps to prevent duplicate children (Bi-Directionality and Circular References).</param>
        /// <returns>Gets objects that are the child/next level of current level.</returns>
        public virtual List<INodeLevel> GetNextLevelNodes(System.Collections.Generic.Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            // Leaf by default: an empty list ends GetNodeLevelDictionary after the first pass.
            return new List<INodeLevel>();
        }

        /// <summary>
        /// Gives approximate size of current instance. Does not take into account alignment and CLR overheads.
        /// </summary>
        /// <returns>Estimate of size occupied by the current instance of class.</returns>
        public long EstimateObjectGraphSize()
        {
            // Sums EstimateSize over every distinct instance reached, with the visited list
            // keeping shared or cyclic references from being counted twice.
            long size = 0;
            List<object> visitedGraph = new List<object>();

            EstimateObjectGraphSize(ref size, ref visitedGraph);

            return size;
        }

        internal virtual void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            size += this.EstimateSize;
            if (visitedGraph.All(i => i != this))
            {
                visitedGraph.Add(this);
            }
        }

        public long EstimateObjectGraphChangeSize()
        {
            // Returns 0 without building the level map when nothing in the graph has changed;
            // otherwise the map goes to the overridable estimator, whose base version adds only
            // this entity's EstimateSize.
            long size = 0;
            if (!ObjectGraphHasChanges())
            {
                return size;
            }

            var nodeLevelDictionary = this.GetNodeLevelDictionary();

            EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);

            return size;
        }

        internal virtual void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            size += this.EstimateSize;
        }

        public IObjectWithChangeTracker GetObjectGraphChanges()
        {
            // Returns null when nothing changed; otherwise the level map is built on the Clone and
            // TrimUnchangedEntities prunes that copy before it is returned.
            if (!ObjectGraphHasChanges())
            {
                return null;
            }

            var changeGraph = this.Clone();
            var nodeLevelDictionary = changeGraph.GetNodeLevelDictionary();

            changeGraph.TrimUnchangedEntities(nodeLevelDictionary);

            return changeGraph;
        }

        /// <summary>
        /// Empty in the base class, so a single entity comes back as cloned; subclasses use the
        /// level map to drop unchanged children.
        /// </summary>
        internal virtual void TrimUnchangedEntities(System.Collections.Generic.Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
        }

        /// <summary>
        /// Calculates and returns size of current object based on Field/primitive properties and not navigation properties. This is helpfull to approximately calculate no of instances of object to be sent across network.
        /// </summary>
        /// <remarks>This does not include alignment and CLR overheads.</remarks>
        /// <returns>Size of object in bytes.</returns>
        internal virtual long EstimateSize
        {
            get
            {
                // Counts 8 bytes for the long ID, 2 per Name character and 1 for the bool.
                // Example: Name "COM1" gives 8 + 4 × 2 + 1 = 17 bytes; a null Name gives 9.
                long size = 0;

                size += 8; //ID
                size += (Name == null ? 0 : Name.Length * sizeof(char));
                size++; //AllowsInput
                
                return size;
            }
        }

        #endregion

        #region IChangeTracking

        void System.ComponentModel.IChangeTracking.AcceptChanges()
        {
            ((IObjectWithChangeTracker)this).AcceptChanges();
        }

        bool System.ComponentModel.IChangeTracking.IsChanged
        {
            // Reports the tracker-derived HasChanges flag rather than comparing properties with
            // their original values.
            get { return this.HasChanges; }
        }

        #endregion

        #region IRevertibleChangeTracking

        void System.ComponentModel.IRevertibleChangeTracking.RejectChanges()
        {
            ((IObjectWithChangeTracker)this).RejectChanges();
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// At most one ValidationResult per property name, with the empty key for entity-level
        /// errors; created on first use.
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

        string IDataErrorInfo.Error
        {
            // Only the entity-level error under the empty key, or null when there is none;
            // per-property messages come from the indexer.
            get
            {
                if (ValidationErrors.ContainsKey(string.Empty))
                {
                    return ValidationErrors[string.Empty].ErrorMessage;
                }
                return null;
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name maps to the empty key, so the indexer then returns the same
                // entity-level message as Error.
                if (propertyName == null)
                {
                    propertyName = string.Empty;
                }

                if (ValidationErrors.ContainsKey(propertyName))
                {
                    return ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }

        /// <summary>
        /// Throws on a null result, keeps the first result per key and ignores later ones, and
        /// raises PropertyChanged for that name only when something was added so bindings re-read
        /// the error.
        /// </summary>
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

            if (!this.ValidationErrors.ContainsKey(propertyName))
            {
                this.ValidationErrors.Add(propertyName, validationResult);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Removes the stored error only when its message equals the given one under
        /// culture-sensitive comparison; a different message for the same key stays.
        /// </summary>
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

            if (ValidationErrors.ContainsKey(propertyName) && string.Equals(ValidationErrors[propertyName].ErrorMessage, validationResult.ErrorMessage, StringComparison.CurrentCulture))
            {
                this.ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Removes one key's error and notifies for it; a missing key does nothing and raises no
        /// event.
        /// </summary>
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
            // Keys are copied first because the dictionary is modified inside the loop; one
            // PropertyChanged is raised per removed key.
            foreach (var propertyName in ValidationErrors.Keys.ToList())
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        private Dictionary<string, ValidationResult> _validationErrors;

        #endregion

        #region IEditableObject

        /// <summary>
        /// Snapshots Name, AllowsInput and the tracker's Clone so CancelEdit can restore the values
        /// and the tracking state; calling it again overwrites the previous snapshot, and ID is not
        /// captured.
        /// </summary>
        public virtual void BeginEdit()
        {
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }

            _cache["Name"] = this.Name;
            _cache["AllowsInput"] = this.AllowsInput;

            _cache["ChangeTracker"] = this.ChangeTracker.Clone();
        }

        public virtual void CancelEdit()
        {
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }

            // An empty cache means no BeginEdit is pending or the edit already ended, so
            // cancelling does nothing.
            if (_cache.Count == 0)
            {
                return;
            }

            // The current enabled flag is saved before StopTracking and reapplied to the restored
            // tracker, so the rollback does not change whether tracking is on.
            bool changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();

            if (this.Name != (string)_cache["Name"])
            {
                this.Name = (string)_cache["Name"];
            }
            else
            {
                // Raised even when the value matches the snapshot, so listeners refresh in either
                // case.
                this.OnPropertyChanged("Name");
            }
            if (this.AllowsInput != (bool)_cache["AllowsInput"])
            {
                this.AllowsInput = (bool)_cache["AllowsInput"];
            }
            else
            {
                this.OnPropertyChanged("AllowsInput");
            }

            // Assigning through the ChangeTracker setter rewires the event handlers to the
            // snapshot tracker; clearing the cache afterwards makes a second CancelEdit a no-op.
            this.ChangeTracker = (ObjectChangeTracker)_cache["ChangeTracker"];
            this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            _cache.Clear();
        }

        public virtual void EndEdit()
        {
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }

            // Commits by discarding the snapshot, keeping the current values and the live tracker.
            _cache.Clear();
        }

        /// <summary>
        /// Keyed by property name plus "ChangeTracker" for the tracker copy; null before the first
        /// edit call and empty outside an edit session.
        /// </summary>
        private Dictionary<string, object> _cache;

        #endregion
    }
}
