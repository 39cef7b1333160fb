using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Level2.PhysicalLayer.Beckhoff;
using Cynerix.iM2.Level2.Service;



namespace Cynerix.iM2.Level2.Entities {

    [DataContract(IsReference = true)]
    public partial class AdsModbusTcpConfiguration : IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel,
        IEditableObject {

        #region Private data members

        #endregion

        #region Public data members

        #endregion

        #region Navigation properties

        #endregion

        #region Validation 

        #region BL validation code

        /// <summary>
        /// The key is empty string if the action has to be called for new property value instance. Otherwise the key is property name
        /// </summary>
        private Dictionary<String, List<Action<Object>>> _validationActions;
        /// <summary>
        /// This level declares no fields, so the cache is never filled here and CancelEdit below
        /// returns at the empty check.
        /// </summary>
        private Dictionary<string, object> _cache;

        #endregion

        /// <summary>
        /// Resets all navigation properties.
        /// </summary>
        protected override void ClearNavigationProperties() {
            base.ClearNavigationProperties();
        }

        /// <summary>
        /// Only validation actions registered on this instance run here; the base runs its own
        /// first.
        /// </summary>
        public override void Validate(String propertyName, Object value) {
            base.Validate(propertyName, value);

            // call all non special validation actions
            if (ValidationActions.Count > 0) {
                if (String.IsNullOrEmpty(propertyName)) {
                    foreach (String key in ValidationActions.Keys.ToList()) {
                        List<Action<Object>> validationActions = ValidationActions[key];
                        if (String.IsNullOrEmpty(key)) {
                            validationActions.ForEach(action => action.Invoke(this));
                        } else {
                                // A key naming no public property makes this line throw.
                                Object memberValue = this.GetType().GetProperty(key).GetValue(this, null);
                                validationActions.ForEach(action => action.Invoke(memberValue));
                            }
                        
                    }
                } else if (ValidationActions.ContainsKey(propertyName)) {
                    ValidationActions[propertyName].ForEach(action => action.Invoke(value));
                }
            }
        }

        /// <summary>
        /// The result covers all errors held, including the base's.
        /// </summary>
        public override Boolean TryValidate() {
            base.TryValidate();

            // call all non special validation actions
            if (ValidationActions.Count > 0) {
                foreach (String key in ValidationActions.Keys.ToList()) {
                    List<Action<Object>> validationActions = ValidationActions[key];
                    if (String.IsNullOrEmpty(key)) {
                        validationActions.ForEach(action => action.Invoke(this));
                    } else {
                            Object value = this.GetType().GetProperty(key).GetValue(this, null);
                            validationActions.ForEach(action => action.Invoke(value));
                        }
                    }

                }


            return ValidationErrors.Count == 0;

        }

        /// <summary>
        /// This instance is added to the visited list before navigation properties are walked, so
        /// cycles stop at the check above.
        /// </summary>
        internal override void TryValidateObjectGraph(ref Boolean validated, ref List<Object> visitedGraph) {
            // if this instance has already been visited then exit (we need to break cyclic dependencies)
            if (visitedGraph.Any(n => n == this)) {
                return;
            }

            if (!TryValidate()) {
                validated = false;
            }

            // add this instance to the visited list in order to break cyclic dependencies
            visitedGraph.Add(this);

            TryValidateOnNavigationProperties(ref validated, ref visitedGraph);

        }

        /// <summary>
        /// Whole-entity mode clears all errors; otherwise only this property's errors are cleared.
        /// </summary>
        private void PropertySetterEntry(String propertyName) {
            if (IsDeserializing || SuspendValidation) {
                return;
            }
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged) {
                ClearErrors();
            } else {
                ClearErrors(propertyName);
            }
        }

        /// <summary>
        /// Revalidates after assignment, either the whole entity or just the property, to match how
        /// the entry step cleared errors.
        /// </summary>
        private void PropertySetterExit(String propertyName, Object propertyValue) {
            if (IsDeserializing || SuspendValidation) {
                return;
            }
            if (PhysicalConfiguration.ValidateEntityOnPropertyChanged) {
                Validate(String.Empty, this);
            } else {
                Validate(propertyName, propertyValue);
            }
        }

        private Dictionary<String, List<Action<Object>>> ValidationActions {
            get {
                return _validationActions ?? (_validationActions = new Dictionary<String, List<Action<Object>>>());
            }
        }

        private void AddPropertyValidationAction(String propertyName, Action<Object> validationAction) {
            List<Action<Object>> actions;
            if (!ValidationActions.ContainsKey(propertyName)) {
                actions = new List<Action<Object>>();
                ValidationActions.Add(propertyName, actions);
            } else {
                actions = ValidationActions[propertyName];
            }
            actions.Add(validationAction);
        }

        #endregion

        #region Implementation of IClientChangeTracking

        void IClientChangeTracking.AcceptChanges() {
            this.AcceptChanges();
        }

        void IClientChangeTracking.RejectChanges() {
            this.RejectChanges();
        }

        #endregion

        #region AcceptChanges & RejectChanges

        /// <summary>
        /// Accepts all modifications that were made to the object instance since it was loaded, the last time <see cref="M:System.Data.Objects.DataClasses.EntityObject.AcceptChanges" /> was called, or <see cref="M:System.Data.Objects.DataClasses.IEntityWithChangeTracker.SetChangeTracker(System.Data.Objects.DataClasses.IEntityChangeTracker)" /> was called.
        /// </summary>
        public override void AcceptObjectGraphChanges() {
            ((IObjectWithChangeTracker) this).AcceptChanges();
            base.AcceptObjectGraphChanges();
        }

        /// <summary>
        /// Rejects all modifications made to the object instance since it was last loaded, <see cref="M:System.Data.Objects.DataClasses.EntityObject.AcceptChanges" /> was called, or <see cref="M:System.Data.Objects.DataClasses.IEntityWithChangeTracker.SetChangeTracker(System.Data.Objects.DataClasses.IEntityChangeTracker)" /> was called.
        /// </summary>
        public override void RejectObjectGraphChanges() {
            ((IObjectWithChangeTracker) this).RejectChanges();
            base.RejectObjectGraphChanges();
        }

        #endregion

        #region Object graph size estimation

        internal override void EstimateObjectGraphSize(ref long size, ref List<object> visitedGraph) {
            // if this instance has already been visited then exit (we need to break cyclic dependencies)
            if (visitedGraph.Any(n => n == this)) return;

            // estimate entity size
            base.EstimateObjectGraphSize(ref size, ref visitedGraph);
            size += EstimateSize;

            // add this instance to the visited list in order to break cyclic dependencies
            if (visitedGraph.All(i => i != this)) {
                visitedGraph.Add(this);
            }
        }

        internal override void EstimateObjectGraphChangeSize(ref long size, Dictionary<INodeLevel, int> nodeLevelDictionary) {
            base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
            size += EstimateSize;
        }

        internal override long EstimateSize {
            get {
                long size = 0;
                // This level adds no fields, so it contributes zero bytes beyond what the base
                // counts.
                return size;
            }
        }

        #endregion

        #region IChangeTracking

        /// <summary>
        /// Method called when the instance is sent across the wire to the client
        /// </summary>
        void IChangeTracking.AcceptChanges() {
            ((IObjectWithChangeTracker) this).AcceptChanges();
        }

        /// <summary>
        /// Returns whether or not the instance has been modified
        /// </summary>
        Boolean IChangeTracking.IsChanged {
            get {
                return HasChanges;
            }
        }

        #endregion

        /// <summary>
        /// Revert all changes to the object graph
        /// </summary>
        void IRevertibleChangeTracking.RejectChanges() {
            ((IObjectWithChangeTracker) this).RejectChanges();
        }

        #region IDataErrorInfo

        String IDataErrorInfo.Error {
            get {
                if (ValidationErrors.ContainsKey(String.Empty)) {
                    return ValidationErrors[String.Empty].ErrorMessage;
                }
                return null;
            }
        }

        String IDataErrorInfo.this[String propertyName] {
            get {
                if (propertyName == null) {
                    propertyName = String.Empty;
                }
                if (ValidationErrors.ContainsKey(propertyName)) {
                    return ValidationErrors[propertyName].ErrorMessage;
                }
                return null;
            }
        }

        #endregion

        #region IEditableObject

        /// <summary>
        /// Saves current state
        /// </summary>
        public override void BeginEdit() {
            base.BeginEdit();

            // Nothing is cached at this level, so the cache stays empty.
            if (_cache == null) _cache = new Dictionary<string, object>();
        }

        /// <summary>
        /// Reverts to saved state
        /// </summary>
        public override void CancelEdit() {
            base.CancelEdit();

            if (_cache == null) _cache = new Dictionary<string, object>();
            // if cache is empty do nothing
            if (_cache.Count == 0) return;

            var oldValue = ChangeTracker.ChangeTrackingEnabled;
            // Tracking is stopped and restored with nothing in between, because this level has no
            // fields to revert.
            this.StopTracking();

            ChangeTracker.ChangeTrackingEnabled = oldValue;
            _cache.Clear();
        }

        /// <summary>
        /// Clears saved state
        /// </summary>
        public override void EndEdit() {
            base.EndEdit();

            if (_cache == null) _cache = new Dictionary<string, object>();
            _cache.Clear();
        }

        #endregion
    }
}
