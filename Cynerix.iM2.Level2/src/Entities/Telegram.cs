namespace Cynerix.iM2.Level2.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using Cynerix.iM2.Dal;
    using Cynerix.iM2.Level2.DataLayer;
    using Cynerix.iM2.Level2.DataLayer.Parsers;

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference=true)]
    [KnownType(typeof(ReflectionTelegram))]
    [KnownType(typeof(ValueTelegram))]
    [KnownType(typeof(RegisterTelegram))]
    public abstract class Telegram : IObjectWithChangeTracker, INotifyPropertyChanged, IEntityKey, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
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
                if (_iD != value)
                {
                    // ID is the entity key. Once tracking is on, it may only change while the
                    // entity is still Added. Otherwise the tracked identity would no longer match
                    // the stored row.
                    if (ChangeTracker.ChangeTrackingEnabled && ChangeTracker.State != ObjectState.Added)
                    {
                        throw new InvalidOperationException("The property 'ID' is part of the object's key and cannot be changed. Changes to key properties can only be made when the object is not being tracked or is in the Added state.");
                    }
                    PropertySetterEntry("ID");
                    _iD = value;
                    PropertySetterExit("ID", value);
                    OnPropertyChanged("ID");
                }
            }
        }
        private long _iD;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [DataMember]
        public string Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                if (_delimiter != value)
                {
                    // The old value must be recorded before the field is overwritten, or
                    // RejectChanges has nothing to restore.
                    ChangeTracker.RecordOriginalValue("Delimiter", _delimiter);
                    PropertySetterEntry("Delimiter");
                    _delimiter = value;
                    PropertySetterExit("Delimiter", value);
                    OnPropertyChanged("Delimiter");
                }
            }
        }
        private string _delimiter;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Any call here moves an Unchanged entity to Modified, including calls from Selected,
            // Used, Parser and the error helpers. Added and Deleted are kept so that an insert or
            // delete is not turned into an update.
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
        /// No Metadata Documentation available.
        /// </summary>
        protected virtual void OnNavigationPropertyChanged(string propertyName)
        {
            // Unlike OnPropertyChanged, this leaves the object state untouched.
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
        #endregion
    
        #region ChangeTracking
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker
        {
            get
            {
                // Lazily created so the property setters can use ChangeTracker from the first
                // assignment in the constructor onward.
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
                // Unhook the old tracker first so its events stop reaching this object once it is
                // replaced.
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
        /// No Metadata Documentation available.
        /// </summary>
        private void HandleObjectStateChanging(object sender, ObjectStateChangingEventArgs e)
        {
            // Navigation references are dropped as the entity moves to Deleted, before the new
            // state is applied.
            if (e.NewState == ObjectState.Deleted)
            {
                ClearNavigationProperties();
            }
        }

        private void HandleObjectStateChanged(object sender, ObjectStateChangedEventArgs e)
        {
            // Added always counts as changed, even with tracking off. Every other state counts
            // only while tracking is enabled, and collection additions or removals count even when
            // the state is Unchanged.
            HasChanges = ChangeTracker.State == ObjectState.Added || (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }

        private void HandleUpdateHasChanges(object sender, EventArgs e)
        {
            HasChanges = ChangeTracker.State == ObjectState.Added || (ChangeTracker.ChangeTrackingEnabled && (ChangeTracker.State != ObjectState.Unchanged || ChangeTracker.ObjectsAddedToCollectionProperties.Count != 0 || ChangeTracker.ObjectsRemovedFromCollectionProperties.Count != 0));
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        protected bool IsDeserializing { get; private set; }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializingMethod(StreamingContext context)
        {
            // While set, property setters skip validation, so partially deserialized values are
            // not validated.
            IsDeserializing = true;
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            IsDeserializing = false;
            // Tracking is switched on only after all members are populated, so deserialization
            // itself records no original values.
            ChangeTracker.ChangeTrackingEnabled = true;
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        protected virtual void ClearNavigationProperties()
        {
        }
        #endregion
    
        #region Validation
    
        /// <summary>
        /// Runs validation on the entity. 
        /// Each time validation is run the results of the previous validation are cleared and re-validated.
        /// If the optional propertyName is specified then only errors for that property are cleared and re-validated. 
        /// </summary>
        /// <param name="propertyName">Optional property name to only perform validation for a single property</param>
        public virtual void Validate(string propertyName, object value)
        {
            var validationResults = new Collection<ValidationResult>();
            // Validate adds errors but never clears them; callers clear first. A null or empty
            // name validates the whole object.
            if (string.IsNullOrEmpty(propertyName))
            {
                var vc = new ValidationContext(this, null, null);
                Validator.TryValidateObject(this, vc, validationResults, true);
            }
            else if (GetType().GetProperty(propertyName) != null)
            {
                var vc = new ValidationContext(this, null, null) { MemberName = propertyName };
                Validator.TryValidateProperty(value, vc, validationResults);
            }
            if (validationResults.Count != 0)
            {
                foreach (ValidationResult validationResult in validationResults)
                {
                    // Results naming no member are stored under the empty name, which
                    // IDataErrorInfo.Error reads.
                    if (validationResult.MemberNames.Count() == 0)
                    {
                        AddError(string.Empty, validationResult);}
                    else
                    {
                        foreach (var memberName in validationResult.MemberNames)
                        {
                            AddError(memberName, validationResult);
                        }
                    }
                }
            }
            var items = ValidationActions.Count;
            if (string.IsNullOrEmpty(propertyName))
            {
                // Iterates over a copy of the names, so actions may register further actions
                // without breaking the loop.
                foreach (var key in ValidationActions.Keys.ToList())
                {
                    List<Action<object>> actions = ValidationActions[key];
                    // Actions under the empty name receive the entity itself, the others receive
                    // the property's current value.
                    if (string.IsNullOrEmpty(key)) { actions.ForEach(action => action.Invoke(this)); }
                    else
                    {
                        //Reflection is used to get the property value so that a Expression.Call
                        //does need to be created for each property call in the lambda expression
                        object memberValue = GetType().GetProperty(key).GetValue(this, null);
                        actions.ForEach(action => action.Invoke(memberValue));
                    }
                }                
            }
            else 
            {
                if (ValidationActions.ContainsKey(propertyName))
                {
                    ValidationActions[propertyName].ForEach(action => action.Invoke(value));
                }
            }        
        }
    
        /// <summary>
        /// Run validation on every property
        /// </summary>
        public virtual bool TryValidate()
        {
            // All errors are cleared first, so the result reflects only this run.
            ClearErrors();
            var vc = new ValidationContext(this, null, null);
            var validationResults = new Collection<ValidationResult>();
            Validator.TryValidateObject(this, vc, validationResults, true);
            if (validationResults.Count != 0)
            {
                foreach (ValidationResult validationResult in validationResults)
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
            var items = ValidationActions.Count;
            foreach (var key in ValidationActions.Keys.ToList())
            {
                List<Action<object>> actions = ValidationActions[key];
                if (string.IsNullOrEmpty(key)) { actions.ForEach(action => action.Invoke(this)); }
                else 
                {
                    //Reflection is used to get the property value so that a Expression.Call
                    //does need to be created for each property call in the lambda expression
                    object value = GetType().GetProperty(key).GetValue(this, null); 
                    actions.ForEach(action => action.Invoke(value));
                }
            }
            // True only if neither attributes nor actions left any error.
            return ValidationErrors.Count == 0;
        }
    
        /// <summary>
        /// Run validation on specified property
        /// </summary>
        /// <param name = "propertyName">Property to be validated. For entity level validation send string.Empty</param>
        public bool TryValidate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return TryValidate();
            }
            // Unknown property names throw instead of silently validating nothing.
            if (GetType().GetProperty(propertyName) == null)
            {
                throw new ArgumentException(propertyName + " does not exist.");
            }
            ClearErrors(propertyName);
            object value = GetType().GetProperty(propertyName).GetValue(this, null);
            Validate(propertyName, value);
            // Only this property's errors decide the result; entity-level errors are ignored.
            return !ValidationErrors.ContainsKey(propertyName);
        }
    
        /// <summary>
        /// Run validation on object graph
        /// </summary>
        public bool TryValidateObjectGraph()
        {
            bool validated = true;
            var visitedGraph = new List<object>();
            TryValidateObjectGraph(ref validated, ref visitedGraph);
            return validated;
        }
        internal virtual void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {            
            // The visited list guards against cycles, so each object in the graph is validated at
            // most once.
            if (visitedGraph.Any(n=> n== this)) { return; }
            if (!TryValidate()) { validated=false; }
            visitedGraph.Add(this);
            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }
        internal virtual void TryValidateOnNavigationProperties(ref bool validated, ref List<object> visitedGraph)
        {
        }
    
        /// <summary>
        /// Errors are cleared before the assignment and revalidated in PropertySetterExit after it.
        /// With ValidateEntityOnPropertyChanged all errors are cleared, otherwise only this
        /// property's.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            if (IsDeserializing || SuspendValidation) { return; }
            if (ValidateEntityOnPropertyChanged) { ClearErrors(); }
            else { ClearErrors(propertyName); }
        }
    
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing || SuspendValidation) { return; }
            // With an empty property name Validate checks the whole object, and the value argument
            // is not used.
            if (ValidateEntityOnPropertyChanged) { Validate(string.Empty, this); }
            else { Validate(propertyName, propertyValue); }
        }
        public bool SuspendValidation = false;
        /// <summary>
        /// Static, so the setting applies to every Telegram instance at once.
        /// </summary>
        protected static bool ValidateEntityOnPropertyChanged = false;
    
        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get { return _validationActions ?? (_validationActions = new Dictionary<string, List<Action<object>>>()); }
        }
        private Dictionary<string, List<Action<object>>> _validationActions;
    
        /// <summary>
        /// Actions are appended; several may share one property, and the empty name registers an
        /// entity-level action.
        /// </summary>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> actions;
            if (!ValidationActions.ContainsKey(propertyName))
            {
                actions = new List<Action<object>>();
                ValidationActions.Add(propertyName, actions);
            }
            else { actions = ValidationActions[propertyName]; }
            actions.Add(validationAction);
        }
        #endregion

        
        /// <summary>
        /// Field initializers and the constructor do not run when DataContractSerializer creates an
        /// instance. After deserialization this field is null, so GetData falls through to
        /// OnGetData until Parser is read or set.
        /// </summary>
        private ITelegramParser parser = new BasicValueTelegramParser();
        /// <summary>
        /// Starts true so a newly constructed telegram reports changes until a tracker event
        /// recomputes the flag.
        /// </summary>
        private bool _hasChanges = true;

        public Telegram()
        {
            // Goes through the setter, so it creates the tracker, records an original value and
            // runs validation like any other edit.
            Delimiter = ";";
        }
        /// <summary>
        /// Copies only Delimiter and Name, through their setters, so both are tracked and
        /// validated. ID is not copied.
        /// </summary>
        public virtual void Accept(object entity)
        {
            if (entity is Telegram)
            {
                Delimiter = (entity as Telegram).Delimiter;
                Name = (entity as Telegram).Name;
            }
        }
        public byte[] GetData(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            // The parser, when present, always wins over the subclass's own OnGetData. OnGetData
            // is reached only while the field is null.
            if (parser != null)
            {
                return parser.Parse(this, level2Data);
            }

            return OnGetData(level2Data);
        }
        protected abstract byte[] OnGetData(Cynerix.iM2.Level2.DataLayer.Data level2Data);

        public abstract ITelegramParser GetDefaultTelegramParser();

        /// <summary>
        /// Selected and Used are not serialized, yet setting them still marks the entity Modified
        /// through OnPropertyChanged.
        /// </summary>
        [IgnoreDataMember]
        public bool Selected
        {
            get { return selected; }
            set 
            {
                if (selected != value)
                {
                    selected = value;
                    this.OnPropertyChanged("Selected");
                }
            }
        }
        private bool selected;

        [IgnoreDataMember]
        public bool Used
        {
            get { return used; }
            set
            {
                if (used != value)
                {
                    used = value;
                    this.OnPropertyChanged("Used");
                }
            }
        }
        private bool used;

        [IgnoreDataMember]
        public ITelegramParser Parser
        {
            get
            {
                // Reading Parser fills a null parser with the subclass default. GetData reads the
                // field directly, so it only uses the default after this getter has run.
                if (parser == null)
                    parser = GetDefaultTelegramParser();

                return parser;
            }
            set
            {
                if (parser != value)
                {
                    parser = value;
                    this.OnPropertyChanged("Parser");
                }
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Uses the navigation path, so notifying does not mark the entity Modified.
            OnNavigationPropertyChanged(propertyName);
        }
        

     
        #region IClientChangeTracking Members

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
        /// Indicates true, if any changes has been made at this node level only.
        /// This property is true, even if the object is in unchanged state
        /// but one of the related objects has been modified or any objects were
        /// removed from or added to a CollectionProperty.
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
            // Raises the event directly rather than through OnPropertyChanged, so updating
            // HasChanges never alters the object state.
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
        /// Use this method to accept the changes made in the single object.
        /// This method should be used, when you have loaded the object graph
        /// and when you need to accept the changes made on the object graph.
        /// In the object model, all the object has a property called HasChanges
        /// to know if the changes has been made. (HasChanges will be true, if any properties or if 
        /// any of its related objects has been modified or if any objects were removed from or added
        /// to a CollectionProperty). When AcceptObjectGraphChanges is called, all the objects which has
        /// the changes in the object state and all the objects which has the property ojbectstate as modified
        /// on the parent object will be set to unchanged state on the parent object.
        /// The method AcceptObjectGraphChanges needs to be called from the parent level of the
        /// object hierarchy. This method takes care of calling all the lower level (recursive)
        /// and sets the State to unchanged state.
        /// </summary>
        public virtual void AcceptObjectGraphChanges()
        {
            this.AcceptChanges();
        }

        /// <summary>
        /// Use this method to reject the changes made. This method should be called from the
        /// top level method, so the method recursively calls the lower level nodes to handle reject changes.
        /// This method calls reject changes on every object where it finds the objectstate as Modified, New or deleted.
        /// </summary>
        public virtual void RejectObjectGraphChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// Checks if any changes has been made to any objects or to the object itself in the entire
        /// hierarchy.
        /// </summary>
        public bool ObjectGraphHasChanges()
        {
            List<object> visitedGraph = new List<object>();
            return ObjectGraphHasChanges(ref visitedGraph);
        }

        internal virtual bool ObjectGraphHasChanges(ref List<object> visitedGraph)
        {
            // Already-visited nodes count as unchanged, so cycles end the walk.
            if (visitedGraph.Any(n => n == this)) { return false; }
            if (this.HasChanges) { return true; }
            visitedGraph.Add(this);
            return false;
        }

        internal virtual bool ObjectGraphHasChanges(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            if (HasChanges) { return true; }
            return false;
        }

        /// <summary>
        /// Assigns breadth-first levels starting at 1 for this node. Each pass asks every node of
        /// the current level for its next nodes and stops when a pass yields none. For example, a
        /// root with two children, each with one child, gives root=1, the children=2 and the
        /// grandchildren=3. A node returned by two nodes of one level is collected once, and
        /// GetNextLevelNodes must skip nodes already in the dictionary it is given.
        /// </summary>
        internal Dictionary<INodeLevel, int> GetNodeLevelDictionary()
        {
            var level = 1;
            var nodeLevelDictionary = new Dictionary<INodeLevel, int>(){ { this, level } };
            var levelFound = false;
            do
            {
                var nextLevels = new List<INodeLevel>();
                var thisLevel = level;
                foreach (var node in nodeLevelDictionary.Where(i => i.Value == thisLevel))
                {
                    nextLevels.AddRange(node.Key.GetNextLevelNodes(nodeLevelDictionary).Where(n => !nextLevels.Any(a => ReferenceEquals(a, n))).ToList());
                }
                levelFound = nextLevels.Count > 0;
                if (levelFound)
                {
                    level++;
                    foreach (var node in nextLevels)
                    {
                        nodeLevelDictionary.Add(node, level);
                    }
                }
            } while (levelFound);
            return nodeLevelDictionary;
        }

        public virtual List<INodeLevel> GetNextLevelNodes(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            return new List<INodeLevel>();
        }

        #endregion

        #region ObjectSize Estimation and Change Detection
        /// <summary>
        /// Estimates the memory size of the complete object graph
        /// </summary>
        public long EstimateObjectGraphSize()
        {
            long size = 0;
            var visitedGraph = new List<object>();
            EstimateObjectGraphSize(ref size, ref visitedGraph);
            return size;
        }

        internal virtual void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this)) { return; }
            size += EstimateSize;
            if (visitedGraph.All(i => i != this)) { visitedGraph.Add(this); }
        }

        /// <summary>
        /// Returns the estimated size of all the objects that has changes in the object graph
        /// </summary>
        public long EstimateObjectGraphChangeSize()
        {
            long size = 0;
            if (!ObjectGraphHasChanges()) { return size; }
            var nodeLevelDictionary = GetNodeLevelDictionary();
            EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            return size;
        }

        internal virtual void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            size += EstimateSize;
        }

        /// <summary>
        /// Gets the copy of the object graph with only the objects that has changes in it
        /// </summary>
        public IObjectWithChangeTracker GetObjectGraphChanges()
        {
            // Returns null when nothing in the graph has changes.
            if (!ObjectGraphHasChanges()) { return null; }
            var objectGraph = this.Clone();
            var nodeLevelDictionary = objectGraph.GetNodeLevelDictionary();
            objectGraph.TrimUnchangedEntities(nodeLevelDictionary);
            return objectGraph;
        }

        internal virtual void TrimUnchangedEntities(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
        }

        /// <summary>
        /// 8 bytes for ID plus 2 per character of each string. For example, Delimiter ";" and Name
        /// "Status" give 8 + 2 + 12 = 22.
        /// </summary>
        internal virtual long EstimateSize
        {
            get 
            { 
                long size = 0;
                size += 8;
                size += (Delimiter != null) ? (Delimiter.Length * 2) : 0;
                size += (Name != null) ? (Name.Length * 2) : 0;
                return size;
            }
        }
        #endregion

        #region IChangeTracking Members

        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        bool IChangeTracking.IsChanged
        {
            get { return HasChanges; }
        }

        #endregion

        #region IRevertibleChangeTracking Members

        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        #endregion


        #region IDataErrorInfo Members

        protected Dictionary<string, ValidationResult> ValidationErrors
        {
            get { return _validationErrors ?? (_validationErrors = new Dictionary<string, ValidationResult>()); }
        }
        private Dictionary<string, ValidationResult> _validationErrors;

        string IDataErrorInfo.Error
        {
            get
            {
                if (ValidationErrors.ContainsKey(string.Empty)) { return ValidationErrors[string.Empty].ErrorMessage; }
                else { return null; }
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name maps to the empty name, the entity-level error slot.
                if (propertyName == null) { propertyName = string.Empty;}
                if (ValidationErrors.ContainsKey(propertyName)) { return ValidationErrors[propertyName].ErrorMessage; }
                else { return null; }
            }
        }

        protected void AddError(string propertyName, ValidationResult validationResult)
        {
            if (validationResult == null) { throw new ArgumentNullException("validationResult"); }
            if (propertyName == null) {propertyName = string.Empty;}
            // Only the first error per property is kept. Later ones are dropped until the
            // property's errors are cleared.
            if (!ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors.Add(propertyName, validationResult);
                OnPropertyChanged(propertyName);
            }
        }

        protected void RemoveError(string propertyName, ValidationResult validationResult)
        {
            if (validationResult == null) { throw new ArgumentNullException("validationResult"); }
            if (propertyName == null) { propertyName = string.Empty; }
            // Removes only when the stored message equals the given one under current-culture
            // comparison; otherwise the stored error stays.
            if (ValidationErrors.ContainsKey(propertyName) && string.Equals(ValidationErrors[propertyName].ErrorMessage, validationResult.ErrorMessage, StringComparison.CurrentCulture))
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        protected void ClearErrors(string propertyName)
        {
            if (propertyName == null) { propertyName = string.Empty; }
            if (ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        protected void ClearErrors()
        {
            // A copy of the names is needed because removing while enumerating Keys would throw.
            foreach (string propertyName in ValidationErrors.Keys.ToList())
            {
                ValidationErrors.Remove(propertyName);
                OnPropertyChanged(propertyName);
            }
        }
        #endregion

        #region IEditableObject Members
        private Dictionary<string, object> _cache;

        /// <summary>
        /// A second BeginEdit overwrites the earlier snapshot. The tracker is cloned so later edits
        /// do not alter the saved state.
        /// </summary>
        public virtual void BeginEdit()
        {
            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            _cache["Delimiter"] = Delimiter;
            _cache["Name"] = Name;
            _cache["ChangeTracker"] = ChangeTracker.Clone();
        }

        public virtual void CancelEdit()
        {
            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            // Without a snapshot from BeginEdit there is nothing to restore.
            if (_cache.Count == 0) { return; }
            // The flag is captured before StopTracking so it can be restored afterward.
            var changeTracking = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();

            // When the value already matches, a notification is still raised so bound views
            // refresh.
            if (Delimiter != (string)_cache["Delimiter"]) { Delimiter = (string)_cache["Delimiter"]; }
            else { OnPropertyChanged("Delimiter"); }
            if (Name != (string)_cache["Name"]) { Name = (string)_cache["Name"]; }
            else { OnPropertyChanged("Name"); }
            // The setter rehooks the tracker events to the restored clone.
            ChangeTracker = (ObjectChangeTracker)_cache["ChangeTracker"];
            ChangeTracker.ChangeTrackingEnabled = changeTracking;
            // Cleared so a second CancelEdit, or an EndEdit, does nothing.
            _cache.Clear();
        }

        public virtual void EndEdit()
        {
            if (_cache == null) { _cache = new Dictionary<string, object>(); }
            // Discards the snapshot and keeps the current values.
            _cache.Clear();
        }
        #endregion
    }
}
