/*
 * ReflectionTelegram turns an ordered list of TelegramConfiguration entries into a telegram
 * payload: OnGetData reads each entry's value from the latest sample or a named result in the
 * level2 Data and joins the values with Delimiter into UTF-16 bytes. The rest keeps that
 * collection in step with the entity's change tracking. A CollectionChanged handler sets each
 * item's back-reference and records additions and removals. Validation runs actions registered per
 * property name. The graph walks for validation, change detection, size estimation and trimming
 * handle base first and then descend into each configuration. BeginEdit caches the collection
 * reference so that CancelEdit can put it back.
 */
namespace Cynerix.iM2.Level2.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using Cynerix.iM2.Dal;
    using Cynerix.iM2.Instrument.Common;
    using Cynerix.iM2.Level2.DataLayer;
    using Cynerix.iM2.Level2.DataLayer.Parsers;
    using Cynerix.iM2.Logging;
    
 
    /// <summary>
    /// Represents a Reflectiontelegram with its property TelegramConfigurations
    /// </summary>
    [DataContract(IsReference=true)]
    [KnownType(typeof(TelegramConfiguration))]
    public class ReflectionTelegram : Telegram, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Primitive Properties
        /// <summary>
        /// Get or sets the TelegramConfigurations of a ReflectionTelegram
        /// </summary>

        [DataMember]
        public TrackableCollection<TelegramConfiguration> TelegramConfigurations
        {
            get
            {
                // The collection is created on first read and hooked to
                // FixupTelegramConfigurations at once, so items added before any setter call still
                // get their back-reference and tracking records.
                if (_telegramConfigurations == null)
                {
                    _telegramConfigurations = new TrackableCollection<TelegramConfiguration>();
                    _telegramConfigurations.CollectionChanged += FixupTelegramConfigurations;
                }
                
                return _telegramConfigurations;
            }
            set
            {
                // Assigning the same instance does nothing and raises no notification.
                if (!ReferenceEquals(_telegramConfigurations, value))
                {
                    // Replacing the whole collection is refused while tracking is on. CancelEdit
                    // and TrimUnchangedEntities turn tracking off around their work and then
                    // restore the previous flag.
                    if (ChangeTracker.ChangeTrackingEnabled)
                    {
                        throw new InvalidOperationException("Cannot set the FixupChangeTrackingCollection when ChangeTracking is enabled");
                    }

                    if (_telegramConfigurations != null)
                    {
                        // The old collection is unhooked, so its later changes no longer rewrite
                        // back-references on its items.
                        _telegramConfigurations.CollectionChanged -= FixupTelegramConfigurations;
                    }

                    _telegramConfigurations = value;
                    if (_telegramConfigurations != null)
                    {
                        // Only later changes to the new collection go through the fixup handler.
                        // Items it already holds are not re-pointed at this telegram here.
                        _telegramConfigurations.CollectionChanged += FixupTelegramConfigurations;
                    }
                    this.OnNavigationPropertyChanged("TelegramConfigurations");
                }
            }
        }
        #endregion

        private TrackableCollection<TelegramConfiguration> _telegramConfigurations;

        #region Navigation Properties
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
            // Runs after base has cleared its own navigation properties.
            TelegramConfigurations.Clear();
        }

        /// <summary>
        /// With an empty propertyName every registered action runs. Actions under the empty key
        /// receive the entity, and the others receive the current value of their property. With a
        /// name, only that name's actions run, and they receive the passed value. For example,
        /// Validate("Name", "x") runs only the "Name" actions with "x".
        /// </summary>
        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);

            if (ValidationActions.Count> 0)
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    // Iterates over a copy of the keys, so an action that registers another action
                    // does not break the enumeration.
                    foreach (string key in ValidationActions.Keys.ToList())
                    {
                        var actionsForKey = ValidationActions[key];
                        if (string.IsNullOrEmpty(key))
                        {
                            actionsForKey.ForEach(action => action(this));
                        }
                        else
                        {
                            // The key must name a public property of the runtime type. Otherwise
                            // GetProperty returns null and the GetValue call throws.
                            var memberValue = this.GetType().GetProperty(key).GetValue(this, null);
                            actionsForKey.ForEach(action => action(memberValue));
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
        }

        /// <summary>
        /// Runs the same full pass as Validate with an empty name. The result is read from
        /// ValidationErrors as a whole, so errors added by base also make it false.
        /// </summary>
        public override bool TryValidate()
         {
             base.TryValidate();

             if (ValidationActions.Count > 0)
             {
                 foreach (string key in ValidationActions.Keys.ToList())
                 {
                     var actionsForKey = ValidationActions[key];
                     if (string.IsNullOrEmpty(key))
                     {
                         actionsForKey.ForEach(action => action(this));
                     }
                     else
                     {
                         var memberValue = this.GetType().GetProperty(key).GetValue(this, null);
                         actionsForKey.ForEach(action => action(memberValue));
                     }
                 }
             }

             return ValidationErrors.Count == 0;
         }

        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // The visited list stops the walk from re-entering a node it has already handled in a
            // graph with cycles.
            if (visitedGraph.Any(n => n == this))
                return;
            if (!this.TryValidate())
                validated = false;
            // The node is added before its children are walked, so a path from a configuration
            // back to this telegram stops here.
            visitedGraph.Add(this);

            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        internal override void TryValidateOnNavigationProperties(ref bool validated, ref List<object> visitedGraph)
        {
            base.TryValidateOnNavigationProperties(ref validated, ref visitedGraph);

            // Each configuration validates its own graph into the shared flag and visited list, so
            // one failure anywhere leaves validated false.
            foreach (var telegramConfigurations in TelegramConfigurations)
            {
                telegramConfigurations.TryValidateObjectGraph(ref validated, ref visitedGraph);
            }
        }

        /// <summary>
        /// Nothing happens during deserialization or while validation is suspended. In whole-entity
        /// mode every error is cleared, because the exit step revalidates everything. Otherwise
        /// only this property's errors are cleared.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            if (Telegram.ValidateEntityOnPropertyChanged)
            {
                this.ClearErrors();
            }
            else
            {
                this.ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// Counterpart to PropertySetterEntry. It revalidates either the whole entity or just the
        /// changed property, matching what the entry step cleared.
        /// </summary>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing || SuspendValidation)
            {
                return;
            }

            if (Telegram.ValidateEntityOnPropertyChanged)
            {
                this.Validate(string.Empty, this);
            }
            else
            {
                this.Validate(propertyName, propertyValue);
            }
        }
        #endregion

        /// <summary>
        /// Maps a property name, or the empty string for entity-level rules, to its actions. It is
        /// created on first use.
        /// </summary>
        private Dictionary<string, List<Action<object>>> _validationActions = null;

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
        /// Appends to the list for the name, creating it if needed. Registering the same action
        /// twice makes it run twice.
        /// </summary>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> actionsForKey;
            if (!ValidationActions.ContainsKey(propertyName))
            {
                actionsForKey = new List<Action<object>>();
                ValidationActions.Add(propertyName, actionsForKey);
            }
            else
            {
                actionsForKey = ValidationActions[propertyName];
            }
            actionsForKey.Add(validationAction);
        }

        #region Fixup
        private void FixupTelegramConfigurations(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made while deserializing leave back-references and tracking records
            // untouched.
            if (IsDeserializing)
            {
                return;
            }

            if (e.NewItems != null)
            {
                foreach (TelegramConfiguration item in e.NewItems)
                {
                    // Every added configuration is pointed back at this telegram.
                    item.ReflectionTelegram = this;
                    if (ChangeTracker.ChangeTrackingEnabled)
                    {
                        // A new item starts tracking if this telegram tracks and it does not yet,
                        // so its own later edits are recorded too.
                        if (!item.ChangeTracker.ChangeTrackingEnabled)
                        {
                            item.StartTracking();
                        }

                        ChangeTracker.RecordAdditionToCollectionProperties("TelegramConfigurations", item);
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (TelegramConfiguration item in e.OldItems)
                {
                    // The back-reference is cleared only if it still points here. An item that
                    // already points at another telegram keeps that owner.
                    if (ReferenceEquals(item.ReflectionTelegram, this))
                    {
                        item.ReflectionTelegram = null;
                    }
                    if (ChangeTracker.ChangeTrackingEnabled)
                    {
                        ChangeTracker.RecordRemovalFromCollectionProperties("TelegramConfigurations", item);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Initialised to an empty list by the constructor. OnGetData builds the payload from
        /// TelegramConfigurations instead.
        /// </summary>
        public List<TelegramConfiguration> TelegramValues;

        /// <summary>
        /// Creates a new instance of the ReflectionTelegram class.
        /// </summary>
        public ReflectionTelegram()
        {
            this.TelegramValues = new List<TelegramConfiguration>();
            // Set to null, which matches GetDefaultTelegramParser returning null.
            Parser = null;
        }


        /// <summary>
        /// Reads all defined properties from the level2Data object and returns the serialized data to send as telegram
        /// </summary>
        /// <param name="level2Data">objec containing all level2 data</param>
        /// <returns>the byte date to send to the interface</returns>
        protected override byte[] OnGetData(Data level2Data)
        {                  
            // Collects one string per Sample or Result configuration, in collection order.
            List<string> valueList = new List<string>();
            // The values are those of the mapped TelegramConfigurations.
            foreach (TelegramConfiguration conf in this.TelegramConfigurations)
            {
                switch (conf.LookUpTypeEnum)
                {
                    case TelegramDataType.Sample:
                        // With no samples, an empty slot keeps the later positions in place. The
                        // continue moves on to the next configuration.
                        if (level2Data.Samples.Count == 0)
                        {
                            valueList.Add(string.Empty);
                            SyncLogger.LogInfo("No samples available for the reflection telegram");
                            continue;
                        }

                        // The property is looked up on the runtime type of the last sample. A name
                        // it lacks throws and aborts the whole telegram, not just this slot.
                        PropertyInfo p = level2Data.Samples.Last().GetType().GetProperty(conf.PropertyName);
                        if (p == null)
                        {
                            throw new InvalidOperationException(string.Format("Can't read property {0} from sample", conf.PropertyName));
                        }

                        
                        // A null property value adds an empty slot.
                        object sampleValue = p.GetValue(level2Data.Samples.Last(), null);
                        valueList.Add(sampleValue == null ? string.Empty : sampleValue.ToString());
                        break;
                    case TelegramDataType.Result:
                        // If several results share the name, the last one in Results wins. A
                        // missing name gives an empty slot and a warning.
                        var result = level2Data.Results.LastOrDefault(r => r.Name == conf.PropertyName);
                        if (result == null)
                        {
                            valueList.Add(string.Empty);
                            SyncLogger.LogWarn("Can't find result with name {0} to add in the telegram", conf.PropertyName);
                        }
                        else
                        {
                            valueList.Add(result.Value.ToString());
                        }
                        break;
                    default:
                        continue;
                }

            }

            // Values are joined in TelegramConfigurations order, so the receiver can only match a value to
            // its configuration by position. Every Sample or Result entry adds exactly one slot,
            // even an empty one, and that keeps the positions stable. Entries of any other type
            // add no slot and so shift every later value. The text is encoded as UTF-16
            // little-endian, two bytes per character. For example, values "12" and "7" with
            // delimiter ";" give "12;7", which is 8 bytes.
            return Encoding.Unicode.GetBytes(string.Join(Delimiter, valueList));
        }

        public override void Accept(object entity)
        {
            // Base state is copied first. The configuration collection is copied only when the
            // source is a ReflectionTelegram, through the setter, which throws if tracking is
            // enabled on this entity.
            base.Accept(entity);
            if (entity is ReflectionTelegram)
                TelegramConfigurations = new TrackableCollection<TelegramConfiguration>(((ReflectionTelegram)entity).TelegramConfigurations);
        }

        public override Cynerix.iM2.Level2.DataLayer.Parsers.ITelegramParser GetDefaultTelegramParser()
        {
            // There is no default parser, so Parser stays null unless it is set elsewhere.
            return null;
        }

        #region Change Tracking

        void IClientChangeTracking.AcceptChanges()
        {
            // The explicit interface members forward to the entity's own AcceptChanges and
            // RejectChanges.
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// Accepts this entity, then each configuration's own changes (not their further graphs),
        /// then lets base continue the graph.
        /// </summary>
        public override void AcceptObjectGraphChanges()
        {
            this.AcceptChanges();

            foreach (var telegramConfigurations in TelegramConfigurations)
            {
                telegramConfigurations.AcceptChanges();
            }

            base.AcceptObjectGraphChanges();
        }

        public override void RejectObjectGraphChanges()
        {
            this.RejectChanges();

            foreach (var telegramConfigurations in TelegramConfigurations)
            {
                telegramConfigurations.RejectChanges();
            }

            base.RejectObjectGraphChanges();
        }

        /// <summary>
        /// A node already visited counts as unchanged, so cycles end. The walk returns true at the
        /// first changed node, checking base first and then the configurations in order.
        /// </summary>
        internal override bool ObjectGraphHasChanges(ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
                return false;

            if (base.ObjectGraphHasChanges(ref visitedGraph))
                return true;

            // Base may already have added this node, so the check avoids adding it twice.
            if (visitedGraph.All(i => (i != this)))
            {
                visitedGraph.Add(this);
            }
            foreach (var telegramConfigurations in TelegramConfigurations)
            {
                if (telegramConfigurations.ObjectGraphHasChanges(ref visitedGraph))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Descends only into configurations recorded exactly one level below this node. For
        /// example, this telegram at level 2 checks the configurations at level 3. Single throws if
        /// this node is missing from the dictionary.
        /// </summary>
        internal override bool ObjectGraphHasChanges(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            if (base.ObjectGraphHasChanges(nodeLevelDictionary))
                return true;

            var currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;
            
            foreach (var item in TelegramConfigurations)
            {
                if (nodeLevelDictionary.Any(n => n.Key == item && n.Value == currentLevel + 1))
                    if (item.ObjectGraphHasChanges(nodeLevelDictionary))
                        return true;
            }

            return false;
        }

        public override List<INodeLevel> GetNextLevelNodes(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            List<INodeLevel> returnList = base.GetNextLevelNodes(nodeLevelDictionary);
            // Adds only configurations not yet in the dictionary, so each node gets one level when
            // the caller builds levels outward.
            returnList.AddRange(this.TelegramConfigurations.Where(n => nodeLevelDictionary.All(i => i.Key != n)));
            return returnList;
        }
        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
                return;
            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            // EstimateSize is zero here, so this node adds no bytes of its own and only the walk
            // into configurations can grow size.
            size = size + EstimateSize;
            if (visitedGraph.All(i => (i != this)))
            {
                visitedGraph.Add(this);
            }
            foreach (var telegramConfigurations in TelegramConfigurations)
            {
                telegramConfigurations.EstimateObjectGraphSize(ref size, ref visitedGraph);
            }
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size = size + EstimateSize;
            var currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;

            foreach (var item in TelegramConfigurations)
            {
                // Skips entries recorded at the level above, which are treated as parents.
                // Configurations added to the collection since tracking began are always counted,
                // and the others only when their graph has changes.
                if (nodeLevelDictionary.Any(n => n.Key == item && n.Value != currentLevel - 1))
                {
                    if (ChangeTracker.ObjectsAddedToCollectionProperties.ContainsKey("TelegramConfigurations") && ChangeTracker.ObjectsAddedToCollectionProperties["TelegramConfigurations"].Contains(item))
                        item.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
                    else if (item.ObjectGraphHasChanges(nodeLevelDictionary))
                        item.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
                }
            }
        }

        internal override void TrimUnchangedEntities(Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.TrimUnchangedEntities(nodeLevelDictionary);

            // Tracking is paused so that removing unchanged items is not recorded as a removal,
            // then the previous flag is restored.
            bool original = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            var currentLevel = nodeLevelDictionary.Single(n => n.Key == this).Value;

            // Iterates over a snapshot because items are removed from the collection inside the
            // loop.
            foreach (var item in this.TelegramConfigurations.ToList())
            {
                if (nodeLevelDictionary.Any(n => n.Key == item && n.Value != currentLevel - 1))
                {
                    if (ChangeTracker.ObjectsAddedToCollectionProperties.ContainsKey("TelegramConfigurations") && ChangeTracker.ObjectsAddedToCollectionProperties["TelegramConfigurations"].Contains(item))
                        item.TrimUnchangedEntities(nodeLevelDictionary);
                    else if (item.ObjectGraphHasChanges(nodeLevelDictionary))
                        item.TrimUnchangedEntities(nodeLevelDictionary);
                    else
                        this.TelegramConfigurations.Remove(item);
                }
            }
            ChangeTracker.ChangeTrackingEnabled = original;
        }

        internal override long EstimateSize
        {
            // Fixed at zero, so this type adds nothing to size estimates for itself.
            get { return 0; }
        }
        #endregion

        #region IChangeTracking
        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        bool IChangeTracking.IsChanged
        {
            // IsChanged reports the entity's HasChanges value.
            get { return this.HasChanges; }
        }
        #endregion IChangeTracking

        #region IRevertibleChangeTracking
        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }
        #endregion IRevertibleChangeTracking

        #region IDataErrorInfo Support
        string IDataErrorInfo.Error
        {
            get
            {
                // Entity-level errors are stored under the empty key. Without one the result is
                // null.
                if (this.ValidationErrors.ContainsKey(string.Empty))
                {
                    return this.ValidationErrors[string.Empty].ErrorMessage;
                }
                return null;
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Error info expects an empty string if no property name is given
                if (propertyName == null)
                {
                    // A null name is mapped to the empty key used for entity-level errors.
                    propertyName = string.Empty;
                }

                if (this.ValidationErrors.ContainsKey(propertyName))
                {
                    return this.ValidationErrors[propertyName].ErrorMessage;
                }

                return null;
            }
        }
        #endregion

        /// <summary>
        /// Holds the state saved by BeginEdit. Only the collection reference is stored.
        /// </summary>
        private Dictionary<string, object> _cache;

        public override void BeginEdit()
        {
            base.BeginEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }

            // A reference is cached, not a copy. CancelEdit undoes replacing the collection but
            // not adds or removes made to the same instance during the edit.
            _cache["TelegramConfigurations"] = TelegramConfigurations;
        }

        public override void CancelEdit()
        {
            base.CancelEdit();

            // Without a prior BeginEdit, or after EndEdit or CancelEdit, the cache is empty and
            // nothing is restored.
            if (_cache == null ||
                _cache.Count == 0)
            {
                return;
            }

            // The setter throws while tracking is on, so tracking is turned off for the swap and
            // then set back to its previous state.
            var ct = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();

            TelegramConfigurations = (TrackableCollection<TelegramConfiguration>)_cache["TelegramConfigurations"];
            ChangeTracker.ChangeTrackingEnabled = ct;

            // Clearing the cache makes a second CancelEdit do nothing.
            _cache.Clear();
        }

        public override void EndEdit()
        {
            base.EndEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // Clearing the cache commits the edit, so a later CancelEdit restores nothing.
            _cache.Clear();
        }
    }
}
