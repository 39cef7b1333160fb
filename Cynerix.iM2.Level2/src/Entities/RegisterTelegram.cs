/*
 * RegisterTelegram holds its register data as a block collection and keeps it in step with the
 * serialized Value bytes: ConstructValue writes the collection into Value, and
 * ConstructDataCollection rebuilds it. The serialization callbacks call these two methods, so only
 * Value is stored. Each collection gets a data observer, chosen by its ByteSwappingMode, whose
 * change events are passed on as DataChanged with a byte buffer and offset. Reset and observer
 * swaps also publish a full snapshot. Validation runs actions registered per property name, where
 * an empty name means the whole entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Schema;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.Entities
{
    /// <summary>
    /// <para> Represents a RegisterTelegram object.</para>
    /// <para> Object representation of TelegramType table in database.</para>
    /// <para> To check for changes see the <see cref="T:Cynerix.iM2.Dal.IObjectWithChangeTracker"/> interface.</para>
    /// </summary>
    [DataContract(IsReference = true)]
    public class RegisterTelegram : ValueTelegram, IObjectWithChangeTracker, INotifyPropertyChanged, IDisposable, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Navigation Properties

        /// <summary>
        /// Has no navigation properties of its own, so it defers entirely to base.
        /// </summary>
        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validation actions keyed by property name; the empty key holds actions that receive the
        /// entity itself rather than one property value.
        /// </summary>
        Dictionary<string, List<Action<object>>> _validationActions;

        /// <summary>
        /// With an empty or null propertyName every key is run: empty-key actions receive this, and
        /// the others receive the current value of the property of that name. With a named
        /// property, only that key's actions run, and they receive the value passed in rather than
        /// the stored one.
        /// </summary>
        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);

            var validationActionsCount = ValidationActions.Count;

            if ( string.IsNullOrEmpty(propertyName) )
            {
                // Keys are copied to a list first, so an action that registers another action
                // during the loop does not break enumeration of the dictionary.
                var keys = ValidationActions.Keys.ToList();

                foreach ( var key in keys )
                {
                    // Each non-empty key must name a public property of the runtime type, because
                    // GetProperty returns null otherwise and reading the value then fails.
                    var validationActions = ValidationActions[key];

                    // should we validate on 'this'?
                    if ( string.IsNullOrEmpty(key) )
                    {
                        validationActions.ForEach((action) =>
                        {
                            action(this);
                        });
                    }
                    else
                    {
                        // default validate on 'propertyName'
                        object memberValue = this.GetType().GetProperty(key).GetValue(this, null);

                        // The property is read once per key, so every action for that key sees the
                        // same value.
                        validationActions.ForEach((action) =>
                        {
                            action(memberValue);
                        });
                    }
                }
            }
            else
            {
                // A name with no registered actions is passed over, leaving only base validation
                // for it.
                if ( ValidationActions.ContainsKey(propertyName) )
                {
                    ValidationActions[propertyName].ForEach((action) =>
                    {
                        action(value);
                    });
                }
            }
        }

        /// <summary>
        /// Runs base validation, then every registered action the same way Validate does with an
        /// empty name. The result depends only on ValidationErrors being empty afterwards, so an
        /// action can report failure only by the entries it leaves there.
        /// </summary>
        public override bool TryValidate()
        {
            bool isValid = base.TryValidate();
            var validationActionsCount = ValidationActions.Count;

            var keys = ValidationActions.Keys.ToList();

            foreach ( var key in keys )
            {
                var validationActions = ValidationActions[key];

                if ( string.IsNullOrEmpty(key) )
                {
                    validationActions.ForEach((action) =>
                    {
                        action(this);
                    });
                }
                else
                {
                    // default validate on 'propertyName'
                    object value = this.GetType().GetProperty(key).GetValue(this, null);

                    validationActions.ForEach((action) =>
                    {
                        action(value);
                    });
                }
            }

            return ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Walks the entity graph; an entity already in visitedGraph returns at once, which stops
        /// cycles through navigation properties. validated is only ever set to false here, so one
        /// failing entity makes the whole walk fail.
        /// </summary>
        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            if ( visitedGraph.Any(n => n == this) )
            {
                return;
            }

            if ( !TryValidate() )
            {
                validated = false;
            }

            // Marked as visited before descending, so a reference back to this entity from a
            // navigation property returns immediately.
            visitedGraph.Add(this);
            base.TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        /// <summary>
        /// Clears all errors in whole-entity mode, or only this property's errors otherwise,
        /// matching the scope that PropertySetterExit then re-validates. Does nothing while
        /// deserializing or when validation is suspended.
        /// </summary>
        private void PropertySetterEntry(string propertyName)
        {
            if ( IsDeserializing || SuspendValidation )
            {
                return;
            }

            if ( ValidateEntityOnPropertyChanged )
            {
                ClearErrors();
            }
            else
            {
                ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// In whole-entity mode it calls Validate with an empty name; the value argument is then
        /// not read, because that path reads each property itself.
        /// </summary>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if ( IsDeserializing || SuspendValidation )
            {
                return;
            }

            if ( ValidateEntityOnPropertyChanged )
            {
                Validate(string.Empty, this);
            }
            else
            {
                Validate(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Creates the dictionary on first access and returns the same one afterwards, so readers
        /// never see null.
        /// </summary>
        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get
            {
                if ( _validationActions == null )
                {
                    _validationActions = new Dictionary<string, List<Action<object>>>();
                }
                return _validationActions;
            }
        }

        /// <summary>
        /// Appends rather than replaces: registering twice under one name keeps both actions, and
        /// they run in registration order. An empty name registers an entity-level action, and a
        /// null name throws because Dictionary keys cannot be null.
        /// </summary>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
        {
            List<Action<object>> validationActions;

            if ( !ValidationActions.ContainsKey(propertyName) )
            {
                validationActions = new List<Action<object>>();
                ValidationActions.Add(propertyName, validationActions);
            }
            else
            {
                validationActions = ValidationActions[propertyName];
            }

            validationActions.Add(validationAction);
        }

        #endregion

        #region Data Changed Event

        /// <summary>
        /// Raised for observer-reported changes unless suppressed, and with a full snapshot at
        /// offset 0 after Reset or an observer rebuild.
        /// </summary>
        public event DataChangedHandler DataChanged;

        #endregion

        #region Private Constants

        private const int DEFAULT_CAPACITY = 128;

        #endregion

        #region Private Fields

        /// <summary>
        /// True only while Reset reloads the collection, so per-item observer events are dropped
        /// and Reset publishes one snapshot instead.
        /// </summary>
        private bool _suppressDataObserver;

        /// <summary>
        /// Set while ConstructValue runs and by the serialization callbacks.
        /// </summary>
        private bool _serializing;

        /// <summary>
        /// Set from OnDeserializing until OnDeserialized has rebuilt the collection.
        /// </summary>
        private bool _deserializing;

        /// <summary>
        /// Owned by this entity: replacing it through DataCollection, or disposing the entity,
        /// disposes the previous instance.
        /// </summary>
        private RegisterTelegramBlockCollection _dataCollection;

        /// <summary>
        /// Forwards the collection's changes to _dataObserver_DataChanged; it is rebuilt when the
        /// collection or its ByteSwappingMode changes.
        /// </summary>
        private DataObserverBase _dataObserver;

        /// <summary>
        /// Edit-session cache; CancelEdit resets tracking only when this holds entries.
        /// </summary>
        private Dictionary<String, object> _cache;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets properties to their default values.
        /// </summary>
        public RegisterTelegram()
        {
            this.Delimiter = ";";
            this.Parser = new DataLayer.Parsers.RegisterTelegramParser();
            // Assigned through the property rather than the field, so the observer and the
            // ByteSwappingMode handler are attached from the start.
            this.DataCollection = new RegisterTelegramBlockCollection();

        }

        #endregion

        #region Public Methods

        public override void Accept(object entity)
        {
            base.Accept(entity);
        }

        /// <summary>
        /// Resets the register data by taking a snapshot of the given data.
        /// </summary>
        /// <param name="level2Data">The data to use.</param>
        /// <remarks>
        /// Use this method for initiailizing the register.
        /// </remarks>
        public void Reset(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            if ( _dataCollection != null )
            {
                // Observer events raised during the reload are dropped; the finally block clears
                // the flag even if Reset throws, so later changes are still reported.
                _suppressDataObserver = true;

                try
                {
                    _dataCollection.Reset(level2Data);
                }
                finally
                {
                    _suppressDataObserver = false;
                }

                // Apply fills a buffer of Capacity bytes from offset 0, giving listeners one image
                // of the whole register.
                var data = new Byte[_dataCollection.Capacity];

                _dataCollection.Apply(data, 0);

                OnDataChanged(data, 0);
                OnPropertyChanged("DataCollection");
            }
        }

        /// <summary>
        /// Checks for changes when the given data has changed.
        /// </summary>
        /// <param name="level2Data">The data.</param>
        /// <remarks>
        /// Use this method for synchronizing the register.
        /// </remarks>
        public void CheckForChanges(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            // _suppressDataObserver stays false here, so any notifications the observer raises
            // during the check reach DataChanged.
            if ( _dataCollection != null )
            {
                _dataCollection.CheckForChanges(level2Data);
            }
        }

        /// <summary>
        /// Converts current DataCollection onto serialized binary data array.
        /// This method should be called before saving data to underlying
        /// repository or SubmitChanges() is called.
        /// </summary>
        public void ConstructValue()
        {
            // With no collection, Value becomes null, and a later ConstructDataCollection turns
            // that back into a null collection.
            if ( _dataCollection != null )
            {
                // The earlier flag value is restored rather than cleared, because OnSerializing
                // sets it before calling here and OnSerialized is what clears it.
                var oldserializing = _serializing;
                _serializing = true;

                try
                {
                    this.Value = ObjectSerializer.Serialize<RegisterTelegramBlockCollection>(_dataCollection);
                }
                finally
                {
                    _serializing = oldserializing;
                }
            }
            else
            {
                this.Value = null;
            }
        }

        /// <summary>
        /// Converts the serialized binary data array back into DataCollection.
        /// </summary>
        public void ConstructDataCollection()
        {
            // Assigning through DataCollection disposes the current collection and observer before
            // the new one is attached. If deserialization fails, the collection is set to null and
            // the exception is rethrown, so no old collection stays attached that no longer
            // matches Value.
            if ( this.Value != null )
            {
                var olddeserializing = _deserializing;
                _deserializing = true;

                try
                {
                    this.DataCollection = ObjectSerializer.Deserialize<RegisterTelegramBlockCollection>(this.Value);
                }
                catch
                {
                    this.DataCollection = null;
                    throw;
                }
                finally
                {
                    _deserializing = olddeserializing;
                }
            }
            else
            {
                this.DataCollection = null;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the observer, then the collection it watches, then drops every DataChanged
        /// subscriber. Both helpers null their field, so a second call does nothing further.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool dispose)
        {
            DisposeDataObserver();
            DisposeDataCollection();
            DataChanged = null;
        }

        protected void DisposeDataObserver()
        {
            if ( _dataObserver != null )
            {
                _dataObserver.Dispose();
                _dataObserver = null;
            }
        }

        protected void DisposeDataCollection()
        {
            if ( _dataCollection != null )
            {
                _dataCollection.Dispose();
                _dataCollection = null;
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// FirstPass byte swapping gets an item-level observer, and every other mode gets a
        /// collection-level one; subclasses can override this to supply another observer.
        /// </summary>
        protected virtual DataObserverBase OnCreateDataObserver(RegisterTelegramBlockCollection dataCollection)
        {
            if ( dataCollection.ByteSwappingMode == ByteSwappingMode.FirstPass )
            {
                return new DataItemObserver(dataCollection);
            }
            else
            {
                return new DataCollectionObserver(dataCollection);
            }
        }

        /// <summary>
        /// Disposes the current observer before building a new one and subscribes the new one to
        /// _dataObserver_DataChanged; the caller is responsible for storing the result.
        /// </summary>
        protected DataObserverBase CreateDataObserver(RegisterTelegramBlockCollection dataCollection)
        {
            DisposeDataObserver();

            var dataObserver = OnCreateDataObserver(this.DataCollection);
            dataObserver.DataChanged += new DataChangedHandler(_dataObserver_DataChanged);

            return dataObserver;
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so losing the last subscriber
        /// between the check and the call cannot cause a null invocation. PropertyChanged for
        /// DataCollection follows every data change.
        /// </summary>
        protected virtual void OnDataChanged(byte[] data, int offset)
        {
            var dataChanged = DataChanged;

            if ( dataChanged != null )
            {
                dataChanged(this, data, offset);
            }

            OnPropertyChanged("DataCollection");
        }

        #endregion

        #region Event Handlers

        private void _dataObserver_DataChanged(object sender, byte[] data, int offset)
        {
            if ( !_suppressDataObserver )
            {
                OnDataChanged(data, offset);
            }
        }

        /// <summary>
        /// Only ByteSwappingMode matters, because the observer type depends on it.
        /// </summary>
        private void _dataCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // React to BSM change.
            if ( e.PropertyName == "ByteSwappingMode" )
            {
                UpdateDataObserver();
            }
        }

        /// <summary>
        /// After rebuilding the observer, it publishes a full Capacity-sized snapshot at offset 0
        /// so listeners resync; this snapshot is not suppressed.
        /// </summary>
        private void UpdateDataObserver()
        {
            if ( _dataCollection != null )
            {
                _dataObserver = CreateDataObserver(_dataCollection);

                var data = new Byte[_dataCollection.Capacity];
                _dataCollection.Apply(data, 0);

                OnDataChanged(data, 0);
            }
            else
            {
                _dataObserver = null;
            }
        }

        #endregion

        #region Serialization Support

        /// <summary>
        /// Runs before the serializer writes, so Value reflects the current collection;
        /// DataCollection is IgnoreDataMember and travels only as Value.
        /// </summary>
        [OnSerializing]
        void OnSerializing(StreamingContext sc)
        {
            _serializing = true;
            ConstructValue();
        }

        [OnSerialized]
        void OnSerialized(StreamingContext sc)
        {
            _serializing = false;
        }

        [OnDeserializing]
        void OnDeserializing(StreamingContext sc)
        {
            _deserializing = true;
        }

        /// <summary>
        /// Value has been read when this runs, so the collection is rebuilt from it. The flag stays
        /// set if ConstructDataCollection throws, because it is cleared only afterwards.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext sc)
        {
            ConstructDataCollection();
            _deserializing = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// This property is not tracked.
        /// </summary>
        [IgnoreDataMember]
        public RegisterTelegramBlockCollection DataCollection
        {
            get
            {
                return _dataCollection;
            }
            // Assigning the same instance does nothing. Otherwise the old observer and the old
            // collection are disposed before the new value is stored, so the previous collection
            // object must not be used after it is replaced.
            set
            {
                if ( _dataCollection != value )
                {
                    DisposeDataObserver();
                    DisposeDataCollection();

                    _dataCollection = value;

                    if ( _dataCollection != null )
                    {
                        UpdateDataObserver();
                        // Subscribed after the observer exists, so a later ByteSwappingMode change
                        // swaps in the matching observer type.
                        _dataCollection.PropertyChanged += new PropertyChangedEventHandler(_dataCollection_PropertyChanged);
                    }

                    OnPropertyChanged("DataCollection");
                }
            }
        }

        #endregion

        #region ITelegram methods
        /// <summary>
        /// Returns a new parser on every call, of the same type the constructor assigns to Parser.
        /// </summary>
        public override DataLayer.Parsers.ITelegramParser GetDefaultTelegramParser()
        {
            return new DataLayer.Parsers.RegisterTelegramParser();
        }
        #endregion

        #region Change tracking

        /// <summary>
        /// This explicit member and the ones for IChangeTracking and IRevertibleChangeTracking all
        /// forward to the entity's own AcceptChanges or RejectChanges, so every interface path runs
        /// the same logic.
        /// </summary>
        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// Accepts this entity's changes before base handles the rest of the graph.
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

        #endregion

        #region Entity size estimation

        /// <summary>
        /// An already visited entity is skipped so it is not counted twice; otherwise this entity
        /// adds EstimateSize on top of what base adds.
        /// </summary>
        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if ( visitedGraph.Any(n => n == this) )
            {
                return;
            }

            base.EstimateObjectGraphSize(ref size, ref visitedGraph);

            size += this.EstimateSize;

            // The check keeps this entity from being listed twice if base already added it.
            if ( visitedGraph.All(i => i != this) )
            {
                visitedGraph.Add(this);
            }
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += EstimateSize;
        }

        /// <summary>
        /// Always 0, so this type adds nothing beyond what base estimates.
        /// </summary>
        internal override long EstimateSize
        {
            get { return 0; }
        }

        #endregion

        #region IChangeTracking Members

        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        /// <summary>
        /// Maps IsChanged onto HasChanges.
        /// </summary>
        bool IChangeTracking.IsChanged
        {
            get
            {
                return this.HasChanges;
            }
        }

        #endregion

        #region IRevertibleChangeTracking Members

        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Returns the entity-level message stored under the empty key, or null when there is none,
        /// which IDataErrorInfo reads as no error.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get
            {
                if ( this.ValidationErrors.ContainsKey(String.Empty) )
                {
                    return this.ValidationErrors[String.Empty].ErrorMessage;
                }

                return null;
            }
        }

        /// <summary>
        /// A null name is treated as the empty key, so it returns the same entity-level message as
        /// Error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                if ( propertyName == null )
                {
                    propertyName = String.Empty;
                }

                if ( this.ValidationErrors.ContainsKey(propertyName) )
                {
                    return this.ValidationErrors[propertyName].ErrorMessage;
                }

                return null;
            }
        }

        #endregion

        #region Editable Object
        /// <summary>
        /// Only makes sure the cache exists; nothing is added to it here.
        /// </summary>
        public override void BeginEdit()
        {
            base.BeginEdit();
            if ( null == _cache )
                _cache = new Dictionary<String, object>();

        }
        /// <summary>
        /// Returns early when the cache is empty. Otherwise it calls StopTracking, then sets
        /// ChangeTrackingEnabled back to the value read before that call, and clears the cache.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();

            if ( null == _cache )
                _cache = new Dictionary<String, object>();

            if ( _cache.Count == 0 )
                return;

            Boolean changeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;

            _cache.Clear();
        }

        /// <summary>
        /// Clears the cache, which ends the edit session for CancelEdit's purposes.
        /// </summary>
        public override void EndEdit()
        {
            base.EndEdit();

            if ( null == _cache )
                _cache = new Dictionary<String, object>();

            _cache.Clear();
        }
        #endregion
    }
}
