using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Cynerix.iM2.Dal
{
    /// <summary>
    /// The change record an entity carries across tiers: its state, the original values of changed properties,
    /// the key values of its references and the objects added to or removed from its collections.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ObjectChangeTracker
    {
        private bool _isDeserializing;
        private ObjectState _objectState = ObjectState.Added;
        private bool _changeTrackingEnabled;
        private OriginalValuesDictionary _originalValues;
        private ExtendedPropertiesDictionary _extendedProperties;
        private ObjectsAddedToCollectionProperties _objectsAddedToCollections;
        private ObjectsRemovedFromCollectionProperties _objectsRemovedFromCollections;
        private IObjectWithChangeTracker _parent;

        public event EventHandler<ObjectStateChangingEventArgs> ObjectStateChanging;

        public event EventHandler<ObjectStateChangedEventArgs> ObjectStateChanged;

        /// <summary>Raised when what makes up the entity's HasChanges changed without a change of state.</summary>
        public event EventHandler UpdateHasChanges;

        /// <summary>Set only while tracking is enabled (or while deserializing).</summary>
        [DataMember]
        public ObjectState State
        {
            get { return _objectState; }
            set
            {
                if (_isDeserializing || _changeTrackingEnabled)
                {
                    OnObjectStateChanging(value);
                    _objectState = value;
                    OnObjectStateChanged(value);
                }
            }
        }

        public bool ChangeTrackingEnabled
        {
            get { return _changeTrackingEnabled; }
            set
            {
                if (_changeTrackingEnabled != value)
                {
                    _changeTrackingEnabled = value;
                    OnUpdateHasChanges();
                }
            }
        }

        [DataMember]
        public OriginalValuesDictionary OriginalValues
        {
            get { return _originalValues ?? (_originalValues = new OriginalValuesDictionary()); }
            private set { _originalValues = value; }
        }

        /// <summary>Key values of references ("Navigation.Key"), needed to match the stored relationships.</summary>
        [DataMember]
        public ExtendedPropertiesDictionary ExtendedProperties
        {
            get { return _extendedProperties ?? (_extendedProperties = new ExtendedPropertiesDictionary()); }
            private set { _extendedProperties = value; }
        }

        [DataMember]
        public ObjectsAddedToCollectionProperties ObjectsAddedToCollectionProperties
        {
            get { return _objectsAddedToCollections ?? (_objectsAddedToCollections = new ObjectsAddedToCollectionProperties()); }
            private set { _objectsAddedToCollections = value; }
        }

        [DataMember]
        public ObjectsRemovedFromCollectionProperties ObjectsRemovedFromCollectionProperties
        {
            get { return _objectsRemovedFromCollections ?? (_objectsRemovedFromCollections = new ObjectsRemovedFromCollectionProperties()); }
            private set { _objectsRemovedFromCollections = value; }
        }

        /// <summary>The entity this tracker belongs to; RejectChanges restores its properties.</summary>
        public void SetParentObject(IObjectWithChangeTracker parent)
        {
            _parent = parent;
        }

        protected virtual void OnObjectStateChanging(ObjectState newState)
        {
            ObjectStateChanging?.Invoke(this, new ObjectStateChangingEventArgs { NewState = newState });
        }

        protected virtual void OnObjectStateChanged(ObjectState newState)
        {
            ObjectStateChanged?.Invoke(this, new ObjectStateChangedEventArgs { NewState = newState });
        }

        protected virtual void OnUpdateHasChanges()
        {
            UpdateHasChanges?.Invoke(this, EventArgs.Empty);
        }

        [OnDeserializing]
        public void OnDeserializingMethod(StreamingContext context)
        {
            _isDeserializing = true;
        }

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            _isDeserializing = false;
        }

        /// <summary>Resets to Unchanged, forgets the original values and collection changes, and tracks on.</summary>
        public void AcceptChanges()
        {
            OnObjectStateChanging(ObjectState.Unchanged);
            OriginalValues.Clear();
            ObjectsAddedToCollectionProperties.Clear();
            ObjectsRemovedFromCollectionProperties.Clear();
            _changeTrackingEnabled = true;
            _objectState = ObjectState.Unchanged;
            OnObjectStateChanged(ObjectState.Unchanged);
        }

        /// <summary>
        /// Puts the recorded original values back into the entity's properties, undoes the collection changes and
        /// returns it to Unchanged; an Added entity has nothing to go back to and stays Added.
        /// </summary>
        public void RejectChanges()
        {
            bool tracking = _changeTrackingEnabled;
            _changeTrackingEnabled = false;
            if (_parent != null)
            {
                Type type = _parent.GetType();
                foreach (KeyValuePair<string, object> original in OriginalValues)
                {
                    PropertyInfo property = type.GetProperty(original.Key);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(_parent, original.Value, null);
                    }
                }
                foreach (KeyValuePair<string, ObjectList> added in ObjectsAddedToCollectionProperties)
                {
                    var collection = (IList)type.GetProperty(added.Key).GetValue(_parent, null);
                    foreach (object item in added.Value)
                    {
                        collection.Remove(item);
                    }
                }
                foreach (KeyValuePair<string, ObjectList> removed in ObjectsRemovedFromCollectionProperties)
                {
                    var collection = (IList)type.GetProperty(removed.Key).GetValue(_parent, null);
                    foreach (object item in removed.Value)
                    {
                        collection.Add(item);
                    }
                }
            }
            OriginalValues.Clear();
            ObjectsAddedToCollectionProperties.Clear();
            ObjectsRemovedFromCollectionProperties.Clear();
            _changeTrackingEnabled = tracking;
            if (_objectState != ObjectState.Added)
            {
                OnObjectStateChanging(ObjectState.Unchanged);
                _objectState = ObjectState.Unchanged;
                OnObjectStateChanged(ObjectState.Unchanged);
            }
            else
            {
                OnUpdateHasChanges();
            }
        }

        /// <summary>A copy of the record (state, tracking flag, the dictionaries), with no parent or listeners.</summary>
        public ObjectChangeTracker Clone()
        {
            var clone = new ObjectChangeTracker { _objectState = _objectState, _changeTrackingEnabled = _changeTrackingEnabled };
            foreach (var entry in OriginalValues) clone.OriginalValues.Add(entry.Key, entry.Value);
            foreach (var entry in ExtendedProperties) clone.ExtendedProperties.Add(entry.Key, entry.Value);
            foreach (var entry in ObjectsAddedToCollectionProperties) clone.ObjectsAddedToCollectionProperties.Add(entry.Key, entry.Value.Copy());
            foreach (var entry in ObjectsRemovedFromCollectionProperties) clone.ObjectsRemovedFromCollectionProperties.Add(entry.Key, entry.Value.Copy());
            return clone;
        }

        /// <summary>Keeps the first original value of a property while the entity is tracked and not Added.</summary>
        public void RecordOriginalValue(string propertyName, object value)
        {
            if (_changeTrackingEnabled && _objectState != ObjectState.Added && !OriginalValues.ContainsKey(propertyName))
            {
                OriginalValues[propertyName] = value;
            }
        }

        /// <summary>Records an object added to a collection; adding back a removed object cancels the removal.</summary>
        public void RecordAdditionToCollectionProperties(string propertyName, object value)
        {
            Record(propertyName, value, ObjectsAddedToCollectionProperties, ObjectsRemovedFromCollectionProperties);
        }

        /// <summary>Records an object removed from a collection; removing an added object cancels the addition.</summary>
        public void RecordRemovalFromCollectionProperties(string propertyName, object value)
        {
            Record(propertyName, value, ObjectsRemovedFromCollectionProperties, ObjectsAddedToCollectionProperties);
        }

        private void Record(string propertyName, object value, Dictionary<string, ObjectList> records, Dictionary<string, ObjectList> opposites)
        {
            if (!_changeTrackingEnabled)
            {
                return;
            }
            if (opposites.TryGetValue(propertyName, out ObjectList opposite) && opposite.Remove(value))
            {
                if (opposite.Count == 0)
                {
                    opposites.Remove(propertyName);
                }
            }
            else
            {
                if (!records.TryGetValue(propertyName, out ObjectList list))
                {
                    records[propertyName] = list = new ObjectList();
                }
                if (!list.Contains(value))
                {
                    list.Add(value);
                }
            }
            OnUpdateHasChanges();
        }
    }

    [CollectionDataContract(Name = "ObjectsAddedToCollectionProperties", ItemName = "AddedObjectsForProperty",
        KeyName = "CollectionPropertyName", ValueName = "AddedObjects")]
    public class ObjectsAddedToCollectionProperties : Dictionary<string, ObjectList>
    {
    }

    [CollectionDataContract(Name = "ObjectsRemovedFromCollectionProperties", ItemName = "DeletedObjectsForProperty",
        KeyName = "CollectionPropertyName", ValueName = "DeletedObjects")]
    public class ObjectsRemovedFromCollectionProperties : Dictionary<string, ObjectList>
    {
    }

    [CollectionDataContract(Name = "OriginalValuesDictionary", ItemName = "OriginalValues", KeyName = "Name", ValueName = "OriginalValue")]
    public class OriginalValuesDictionary : Dictionary<string, object>
    {
    }

    [CollectionDataContract(Name = "ExtendedPropertiesDictionary", ItemName = "ExtendedProperties", KeyName = "Name", ValueName = "ExtendedProperty")]
    public class ExtendedPropertiesDictionary : Dictionary<string, object>
    {
    }

    [CollectionDataContract(ItemName = "ObjectValue")]
    public class ObjectList : List<object>
    {
        internal ObjectList Copy()
        {
            var copy = new ObjectList();
            copy.AddRange(this);
            return copy;
        }
    }

    public class ObjectStateChangingEventArgs : EventArgs
    {
        public ObjectState NewState { get; set; }
    }

    public class ObjectStateChangedEventArgs : EventArgs
    {
        public ObjectState NewState { get; set; }
    }
}
