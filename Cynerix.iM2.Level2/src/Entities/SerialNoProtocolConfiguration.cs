namespace Cynerix.iM2.Level2.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;

    using Cynerix.iM2.Dal;
    using Cynerix.iM2.Level2.PhysicalLayer;
    using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

    /// <summary>
    /// Data transfer object for Serial protocol.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class SerialNoProtocolConfiguration : SerialConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject
    {
        #region Methods

        /// <summary>
        /// Clears the navigation properties.
        /// </summary>
        protected override void ClearNavigationProperties()
        {          
            base.ClearNavigationProperties();
        }

        /// <summary>
        /// Validates the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        public override void Validate(string propertyName, object value)
        {
            // The base rules run first, so its errors are already in ValidationErrors before the
            // rules registered here add theirs.
            base.Validate(propertyName, value); 

            // do property validation
            var propertyValidationCount = this.ValidationActions.Count;
            // An empty or null property name means the whole entity is checked, which is how
            // PropertySetterExit asks for a full check.
            if (string.IsNullOrEmpty(propertyName))
            {                                             
                // The loop runs over a copy of the keys, so an action that registers another
                // action does not break the enumeration.
                foreach (var key in this.ValidationActions.Keys.ToList())
                {                                       
                    var propertyValidationActions = this.ValidationActions[key];
                    // Rules under the empty key check the whole entity, so they receive the entity
                    // itself rather than a property value.
                    if (string.IsNullOrEmpty(key))
                    {
                        propertyValidationActions.ForEach(action => action(this));
                    }
                    else
                    {
                        // The value is read by reflection, so every other key must be the exact
                        // name of a public property on this type.
                        var memberValue = this.GetType().GetProperty(key).GetValue(this, null);
                        propertyValidationActions.ForEach(action => action(memberValue));
                    }
                }
            }
            else
            {
                // Only the rules for the named property run, and they get the value passed in. A
                // name with no rules does nothing.
                if (this.ValidationActions.ContainsKey(propertyName))
                {
                    this.ValidationActions[propertyName].ForEach(action => action(value));
                }
            }
        }

        /// <summary>
        /// Tries to validate.
        /// </summary>
        /// <returns><code>true</code> if the entity is valid; otherwise, <code>false</code>.</returns>
        public override bool TryValidate()
        {
            // The result of the base check is not used. Its errors still count because the return
            // value reads ValidationErrors.
            base.TryValidate();

            // do property validation
            var propertyValidationCount = this.ValidationActions.Count;                    
            // This runs the same full pass as Validate with an empty name: the entity itself for
            // empty keys, and the reflected property value for the others.
            foreach (var key in this.ValidationActions.Keys.ToList())
            {                                                            
                var propertyValidationActions = this.ValidationActions[key];
                if (string.IsNullOrEmpty(key))
                {
                    propertyValidationActions.ForEach(action => action(this));
                }
                else
                {
                    var value = this.GetType().GetProperty(key).GetValue(this, null);
                    propertyValidationActions.ForEach(action => action(value));
                }
            }
            // Valid means no error is left from either the base rules or these rules.
            return this.ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Tries to validate object graph.
        /// </summary>
        /// <param name="validated">A boolean that specifies whether the validation was successful.</param>
        /// <param name="visitedGraph">The visited graph.</param>
        internal override void TryValidateObjectGraph(ref bool validated, ref List<object> visitedGraph)
        {                            
            // Visited nodes are skipped, so cycles in the navigation graph end and each entity is
            // checked once.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }

            // A failed check clears the shared flag but does not stop the walk, so errors are
            // still gathered across the whole graph.
            if (!this.TryValidate())
            {
                validated = false;
            }
            // The entity is marked as visited before its navigation properties are walked, so a
            // path that leads back here stops.
            visitedGraph.Add(this);
            this.TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
        }                      

        /// <summary>
        /// Properties the setter entry.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void PropertySetterEntry(string propertyName)
        {
            // During deserialization, or while validation is suspended, errors are left as they
            // are. PropertySetterExit uses the same guard, so the two stay paired.
            if (this.IsDeserializing || this.SuspendValidation)
            {
                return;
            }

            // When the whole entity is checked on each change, every error is cleared. Otherwise
            // only this property's error is cleared, so errors on other properties stay.
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged)
            {
                this.ClearErrors();
            }
            else
            {
                this.ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// Properties the setter exit.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        private void PropertySetterExit(string propertyName, object propertyValue)
        {
            if (this.IsDeserializing || this.SuspendValidation)
            {
                return;
            }

            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged)
            {
                // A full check is used because a change to one field may make a rule on another
                // field pass or fail.
                this.Validate(string.Empty, this);
            }
            else
            {
                this.Validate(propertyName, propertyValue);
            }
        }
        #endregion

        #region Validation Actions

        /// <summary>Stores the validation actions for each property of the entity. </summary>
        private Dictionary<string, List<Action<object>>> _validationActions;

        /// <summary>
        /// Gets the validation actions.
        /// </summary>
        /// <value>The validation actions.</value>
        private Dictionary<string, List<Action<object>>> ValidationActions
        {
            get                                
            {
                // The dictionary is created on first use, which also covers instances built by
                // deserialization, where field initializers do not run.
                if (this._validationActions == null)
                {                                             
                    this._validationActions = new Dictionary<string, List<Action<object>>>();
                }
                return this._validationActions;
            }
        }

        /// <summary>
        /// Adds the property validation action.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="validationAction">The validation action.</param>
        private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)                            
        {                                                        
            List<Action<object>> validationActions;
            // Several rules can share one property name. They run in the order they were added.
            // The empty name holds entity-level rules.
            if (!this.ValidationActions.ContainsKey(propertyName))
            {                             
                validationActions = new List<Action<object>>();
                this.ValidationActions.Add(propertyName, validationActions);
            }
            else
            {
                validationActions = this.ValidationActions[propertyName];
            }

            validationActions.Add(validationAction);
        }
        #endregion

        /// <summary>
        /// Creates the physical layer.
        /// </summary>
        /// <returns>The physical layer.</returns>
        public override PhysicalBase CreatePhysical()
        {
            // Each call builds a new handler around the port returned by GetSerialPort. Callers
            // own the result.
            return new SerialNoProtocol(this.GetSerialPort());
        }

        /// <summary>
        /// Gets the protocol id.
        /// </summary>
        /// <returns>The protocol id.</returns>
        public override ProtocolId GetProtocolId()
        {
            // This id has to match the handler built in CreatePhysical.
            return ProtocolId.NoProtocol;
        }

        #region Change Tracking

        /// <summary>
        /// Accept changes for the object graph under this instance.
        /// </summary>
        /// <remarks>
        /// AcceptChanges() is not defined as internal, because all entities are either generated partial classes (and therefore internal methods cannot be resolved) or
        /// code gen'ed classes.
        /// </remarks>
        void IClientChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        /// <summary>
        /// Undo all changes for the object graph under this instance.
        /// </summary>
        /// <remarks>
        /// RejectChanges() is not defined as internal, because all entities are either generated partial classes (and therefore internal methods cannot be resolved) or
        /// code gen'ed classes.
        /// </remarks>
        void IClientChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }

        /// <summary>
        /// Accepts the object graph changes.
        /// </summary>
        public override void AcceptObjectGraphChanges()
        {
            // This entity's own changes are accepted before the base class handles the rest of the
            // graph.
            this.AcceptChanges();
            base.AcceptObjectGraphChanges();
        }

        /// <summary>
        /// Rejects the object graph changes.
        /// </summary>
        public override void RejectObjectGraphChanges()
        {
            // This entity is reverted first, then the base class reverts the rest of the graph.
            this.RejectChanges();
            base.RejectObjectGraphChanges();
        }

        /// <summary>
        /// Estimates the size of the object graph.
        /// </summary>
        /// <param name="size">A reference to the estimated size of te object graph.</param>
        /// <param name="visitedGraph">The visited nodes.</param>
        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph)
        {
            // Visited entities are skipped, so a cycle cannot count the same size twice.
            if (visitedGraph.Any(n => n == this))
            {
                return;
            }
            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += this.EstimateSize;
            // The base call may already have added this entity to the list. The check keeps it
            // from being listed twice.
            if (visitedGraph.All(i => i != this))
            {
                visitedGraph.Add(this);
            }
        }

        /// <summary>
        /// Estimates the size of the object graph change.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="nodeLevelDictionary">The visited graph.</param>
        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary)
        {
            // This path has no visited check, so the result depends on how nodeLevelDictionary is
            // handled by the caller.
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += this.EstimateSize;
        }

        /// <summary>
        /// Gets a heuristic value how much memory the entity has.
        /// </summary>
        /// <value>The estimate size of the entity in bytes.</value>
        internal override long EstimateSize
        {
            get
            {
                // This entity adds no bytes of its own. Its size comes from the base estimate
                // only.
                var count = 0L;
                return count;
            }
        }

        /// <summary>
        /// Accept changes for entity
        /// </summary>
        void IChangeTracking.AcceptChanges()
        {
            this.AcceptChanges();
        }

        /// <summary>
        /// Gets a boolean value specifying whether the entity has changes
        /// </summary>
        bool IChangeTracking.IsChanged
        {
            get
            {
                return this.HasChanges;
            }
        }

        /// <summary>
        /// Undo all changes for entity
        /// </summary>
        void IRevertibleChangeTracking.RejectChanges()
        {
            this.RejectChanges();
        }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets a message that describes any validation errors for this object.
        /// </summary>
        /// <returns>The validation message</returns>
        string IDataErrorInfo.Error
        {
            get
            {
                // The empty key holds the entity-level error, which is what bindings show for the
                // object as a whole.
                return this.ValidationErrors.ContainsKey(string.Empty) ? this.ValidationErrors[string.Empty].ErrorMessage : null;
            }
        }

        /// <summary>
        /// Gets the validation message for the specified property on the current object.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // A null name is treated as the empty key, so it returns the entity-level error
                // instead of throwing.
                propertyName = propertyName ?? string.Empty;
                return this.ValidationErrors.ContainsKey(propertyName) ? this.ValidationErrors[propertyName].ErrorMessage : null;
            }
        }
        #endregion

        #region IEditableObject Members

        /// <summary>
        /// Begins the edit on an object.
        /// </summary>
        /// <remarks>
        /// Creates the cache if it does not exist yet.
        /// </remarks>
        public override void BeginEdit()
        {
            base.BeginEdit();

            // The cache is created here, but existing entries are kept, so a nested BeginEdit does
            // not clear them.
            if (this._cache == null)
            {
                this._cache = new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Discards changes since the last BeginEdit call or resets the row's state to its original state if EndEdit has been invoked.
        /// </summary>
        /// <remarks>
        /// Restores the original state of an edited object when the user hits the escape key.
        /// </remarks>
        public override void CancelEdit()
        {
            base.CancelEdit();

            // The cache may be null if BeginEdit was never called. It is created here so the count
            // check below is safe.
            if (this._cache == null)
            {
                this._cache = new Dictionary<string, object>();
            }
            // With nothing cached there is nothing to undo, and tracking is left alone.
            if (this._cache.Count == 0)
            {
                return;
            }

            // StopTracking changes the tracker's enabled flag. The flag is saved first and
            // restored after, so cancelling does not change whether tracking is on.
            var changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
            this.StopTracking();
            this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
            this._cache.Clear();
        }

        /// <summary>
        /// Pushes changes since the last BeginEdit or IBindingList.AddNew call into the underlying object. If the row implements IChangeRecord, also clears the row's change log.
        /// </summary>
        /// <remarks>
        /// Clears the cache as soon as the user ends editing an object.
        /// </remarks>
        public override void EndEdit()
        {
            // The base commit runs first, and only then is the cache cleared, so a later
            // CancelEdit has nothing to undo.
            base.EndEdit();

            if (this._cache == null)
            {
                this._cache = new Dictionary<string, object>();
            }
            this._cache.Clear();
        }
        #endregion

        /// <summary>Used as a simple change tracking mechanism.</summary>
        private Dictionary<string, object> _cache;
    }
}
