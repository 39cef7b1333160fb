/*
 * A telegram entity that adds a single string Value to the base Telegram, with change tracking,
 * validation, IEditableObject support and size estimation wired around that property. Setting
 * Value records the old value in the change tracker, clears errors, revalidates through
 * PropertySetterEntry and PropertySetterExit, and then raises PropertyChanged. Validation rules
 * are stored per property name in a lazily created dictionary, where the empty key means the rule
 * receives the whole entity. OnGetData produces bytes through BasicValueTelegramParser, while
 * GetDefaultTelegramParser returns a FormattedValueTelegramParser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.DataLayer.Parsers;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using FormattedValueTelegramParser = Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue.FormattedValueTelegramParser;

namespace Cynerix.iM2.Level2.Entities
{
    [DataContract(IsReference = true)]
    [KnownType(typeof (RegisterTelegram))]
    public class ValueTelegram : Telegram, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking,
        IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        private string _value;
        /// <summary>
        /// Maps a property name to its validation rules. Rules under the empty-string key validate
        /// the whole entity.
        /// </summary>
        private Dictionary<string, List<Action<object>>> _validationActions;

        [DataMember]
        public string Value
        {
            get { return _value; }
            set
            {
                // An equal assignment is ignored, so no original value is recorded and no
                // validation or notification runs. String inequality here compares contents, not
                // references.
                if (_value != value)
                {
                    // The old value is recorded before the field changes, so the tracker captures
                    // the value as it was.
                    ChangeTracker.RecordOriginalValue("Value", _value);
                    PropertySetterEntry("Value");
                    _value = value;
                    PropertySetterExit("Value", value);
                    OnPropertyChanged("Value");
                }
            }
        }

        protected override void ClearNavigationProperties()
        {
            base.ClearNavigationProperties();
        }

        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get { return _validationActions ?? (_validationActions = new Dictionary<string, List<Action<object>>>()); }
        }

        /// <summary>
        /// Appends to the property's list and creates the list on first use, so several rules can
        /// be stacked on one name.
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

        #region Validation

        public override void Validate(string propertyName, object value)
        {
            base.Validate(propertyName, value);

            // A null or empty name runs every rule. Rules under the empty key receive the entity
            // itself. The others receive the current value of the property with that name, read by
            // reflection. A key that names no public property makes that reflection call fail.
            if (string.IsNullOrEmpty(propertyName))
            {
                //Validate all properties
                List<string> actionKeys = ValidationActions.Keys.ToList();
                // The loop runs over a copy of the keys, so a rule that changes the dictionary
                // does not break the enumeration.
                foreach (string actionKey in actionKeys)
                {
                    List<Action<object>> actions = ValidationActions[actionKey];
                    if (string.IsNullOrEmpty(actionKey))
                    {
                        actions.ForEach(action => action(this));
                    }
                    else
                    {
                        object memberValue = GetType().GetProperty(actionKey).GetValue(this, null);
                        actions.ForEach(action => action(memberValue));
                    }
                }
            }
            else if (ValidationActions.ContainsKey(propertyName))
            {
                //Validate specific property
                ValidationActions[propertyName].ForEach(action => action(value));
            }
        }

        /// <summary>
        /// Runs the base checks and then every stored rule in the same way as a whole-entity
        /// Validate. Success is judged solely by ValidationErrors being empty afterwards.
        /// </summary>
        public override bool TryValidate()
        {
            base.TryValidate();

            List<string> actionKeys = ValidationActions.Keys.ToList();
            foreach (string actionKey in actionKeys)
            {
                List<Action<object>> actions = ValidationActions[actionKey];
                if (string.IsNullOrEmpty(actionKey))
                {
                    actions.ForEach(action => action(this));
                }
                else
                {
                    object value = GetType().GetProperty(actionKey).GetValue(this, null);
                    actions.ForEach(action => action(value));
                }
            }         

            return ValidationErrors.Count == 0;
        }

        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {
            // The visited list stops cycles in the object graph: a node already seen is skipped,
            // so each node is validated at most once per walk.
            if(visitedGraph.Any(n => n == this))
            {
                return;
            }
            if (!TryValidate())
            {
                validated = false;
            }
            // The node is added before its navigation properties are walked, so any path that
            // leads back here stops at the check above.
            visitedGraph.Add(this);
            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }

        private void PropertySetterEntry(string propertyName)
        {
            // Errors are not cleared while deserializing or while validation is suspended. With
            // whole-entity validation on, all errors are cleared, because PropertySetterExit will
            // revalidate everything. Otherwise only this property's errors are cleared.
            if (IsDeserializing)
            {
                return;
            }

            if (SuspendValidation)
            {
                return;
            }

            if (ValidateEntityOnPropertyChanged)
            {
                ClearErrors();
                return;
            }

            ClearErrors(propertyName);
        }

        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (IsDeserializing)
            {
                return;
            }

            if (SuspendValidation)
            {
                return;
            }

            // Mirrors PropertySetterEntry. Either the whole entity is revalidated through the
            // empty property name, or only the changed property is checked against its new value.
            if (ValidateEntityOnPropertyChanged)
            {
                Validate(string.Empty, this);
                return;
            }

            Validate(propertyName, propertyValue);
        }
             
        #endregion Validation

        /// <summary>
        /// Creates a new <see cref="ValueTelegram"/> instance
        /// </summary>
        public ValueTelegram()
        {
            // New instances start with a semicolon as their delimiter.
            Delimiter = ";";          
        }

        public override void Accept(object entity)
        {
            base.Accept(entity);

            var valueTelegram = entity as ValueTelegram;
            if (valueTelegram != null)
            {
                // Value is copied only when the source is a ValueTelegram; other sources
                // contribute just the base properties. Level2Facade.Update relies on Accept to
                // merge incoming edits into the stored entities.
                Value = valueTelegram.Value;
            }
        }

        protected override byte[] OnGetData(Data level2Data)
        {
            return new BasicValueTelegramParser().Parse(this, level2Data);
        }

        public override ITelegramParser GetDefaultTelegramParser()
        {
            return new FormattedValueTelegramParser();
        }

        #region IClientChangeTracking

        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// This entity's own changes are accepted before the base walks the rest of the graph.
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

        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }
            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += EstimateSize;
            // The reference check runs again before adding because the base call may already have
            // registered this node.
            if (visitedGraph.All(i => !ReferenceEquals(i, this)))
            {
                visitedGraph.Add(this);
            }
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            // This method has no visited check, so every call adds this node's size again.
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += EstimateSize;
        }

        internal override long EstimateSize
        {
            get
            {
                long s = 0;
                if (Value != null)
                {
                    // Two bytes are counted per character. For example, a 10-character Value adds
                    // 20, and a null Value adds 0.
                    s += Value.Length*2;
                }
                return s;
            }
        }
        #endregion IClientChangeTracking

        #region IChangeTracking

        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        bool IChangeTracking.IsChanged
        {
            // IsChanged simply reports HasChanges.
            get { return HasChanges; }
        }

        #endregion IChangeTracking

        #region IRevertibleChangeTracking

        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        #endregion IRevertibleChangeTracking

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            // Entity-level errors are stored under the empty key. The result is null when there is
            // no such entry.
            get { return ValidationErrors.ContainsKey(string.Empty) ? ValidationErrors[string.Empty].ErrorMessage : null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name is treated as a request for the entity-level error.
                if (propertyName == null)
                {
                    propertyName = string.Empty;
                }
                return ValidationErrors.ContainsKey(propertyName) ? ValidationErrors[propertyName].ErrorMessage : null;
            }
        }

        #endregion IDataErrorInfo

        #region IEditableObject

        private Dictionary<string, object> _cache;

        public override void BeginEdit()
        {
            base.BeginEdit();

            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // Only Value is snapshotted here. The base BeginEdit handles the inherited state.
            _cache["Value"] = Value;
        }

        public override void CancelEdit()
        {
            base.CancelEdit();
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }

            // An empty cache means no BeginEdit since the last EndEdit or CancelEdit, so there is
            // nothing to restore.
            if (_cache.Count == 0)
            {
                return;
            }

            bool originalChangeTrackingEnabled = ChangeTracker.ChangeTrackingEnabled;
            // Change tracking is switched off while Value is restored and then set back to its
            // earlier flag.
            this.StopTracking();

            // When Value already equals the snapshot the setter would do nothing, so
            // PropertyChanged is raised explicitly instead.
            if (Value != (string)_cache["Value"])
            {
                Value = (string)_cache["Value"];
            }
            else
            {
                OnPropertyChanged("Value");
            }

            ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingEnabled;

            // The snapshot is cleared, so a second CancelEdit returns early.
            _cache.Clear();
        }

        public override void EndEdit()
        {
            base.EndEdit();

            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            // EndEdit keeps the edits and discards the snapshot, so a later CancelEdit finds
            // nothing to restore.
            _cache.Clear();
        }

        #endregion IEditableObject
    }
}
