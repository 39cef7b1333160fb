using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Validators;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Base of the data entities: change notification, an edit session that backs up the entity
    /// (BeginEdit) and puts it back (CancelEdit), change tracking and validation through the
    /// attributes in Validation.Attributes.
    /// </summary>
    [Serializable]
    public abstract class DataEntityBase : INotifyPropertyChanged, IEditableObject, IDataErrorInfo
    {
        /// <summary>
        /// The event is not serialized, so subscribers are not written out with the entity.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NonSerialized]
        private DataEntityBase _backUp;

        [NonSerialized]
        private List<string> _ignoredProperties;

        private bool _hasChanges;

        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                // The event is raised directly, because going through OnPropertyChanged would set
                // the flag back to true.
                _hasChanges = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasChanges"));
            }
        }

        /// <summary>
        /// True when no validation attribute of a property reports an error.
        /// </summary>
        public bool IsValid()
        {
            return EditableProperties().All(p => string.IsNullOrEmpty(Validate(p)));
        }

        public string Error
        {
            get
            {
                // Each property with errors adds a line, and the result is empty when every
                // property is valid.
                return string.Join(Environment.NewLine, EditableProperties().Select(Validate).Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // An unknown property name gives null, which means no error.
                PropertyInfo property = GetType().GetProperty(columnName);
                return property == null ? null : Validate(property);
            }
        }

        /// <summary>
        /// A property (e.g. a selection flag of the UI) whose changes do not count as changes and that
        /// validation and CustomEquals leave out.
        /// </summary>
        protected void AddIgnoredProperty(string propertyName)
        {
            if (_ignoredProperties == null)
                _ignoredProperties = new List<string>();
            _ignoredProperties.Add(propertyName);
        }

        /// <summary>Public because the WPF client (038) raises changes on entities it shows.</summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // An ignored property still raises PropertyChanged; only the change flag stays as it
            // is. The field is set directly, so no HasChanges event follows.
            if (_ignoredProperties == null || !_ignoredProperties.Contains(propertyName))
                _hasChanges = true;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // The body must be a member access such as () => Name; anything else throws
            // InvalidCastException.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public virtual void BeginEdit()
        {
            // A second BeginEdit replaces the backup with the current state.
            CreateBackUp();
        }

        public virtual void EndEdit()
        {
            DeleteBackUp();
        }

        public virtual void CancelEdit()
        {
            RestoreBackUp();
            DeleteBackUp();
        }

        /// <summary>
        /// Saves the current state (the entity's fields, the change flag included).
        /// </summary>
        public void CreateBackUp()
        {
            // This is a shallow copy, so lists and child entities are shared with the backup, and
            // changes inside them are not undone by CancelEdit.
            _backUp = (DataEntityBase)MemberwiseClone();
        }

        public bool HasBackUp()
        {
            return _backUp != null;
        }

        /// <summary>
        /// Puts back the state saved by BeginEdit and tells listeners that every property may have
        /// changed; the backup is kept.
        /// </summary>
        public void RestoreBackUp()
        {
            // Without a backup nothing changes and no event is raised.
            if (_backUp == null)
                return;

            // Each class is walked from the runtime type upward with DeclaredOnly, to reach the
            // private fields of every level. DataEntityBase's own fields are skipped, and the
            // change flag is restored below.
            for (Type type = GetType(); type != typeof(DataEntityBase); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Delegate fields are left alone, so event handlers attached since BeginEdit
                    // stay attached.
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                        field.SetValue(this, field.GetValue(_backUp));
                }
            }
            _hasChanges = _backUp._hasChanges;
            // The fields were set directly, so a single event with an empty name tells listeners
            // that every property changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public void DeleteBackUp()
        {
            _backUp = null;
        }

        public virtual void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
        }

        /// <summary>
        /// Compares the public properties of two entities of the same type.
        /// </summary>
        public virtual bool CustomEquals(object obj)
        {
            // Entities of different runtime types never compare equal, derived types included.
            if (obj == null || obj.GetType() != GetType())
                return false;

            foreach (PropertyInfo property in EditableProperties().Where(p => p.Name != "HasChanges"))
            {
                object mine = property.GetValue(this, null);
                object other = property.GetValue(obj, null);
                DataEntityBase entity = mine as DataEntityBase;
                // Child entities are compared by CustomEquals, and every other value by
                // object.Equals.
                if (entity != null ? !entity.CustomEquals(other) : !Equals(mine, other))
                    return false;
            }
            return true;
        }

        public virtual bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            // The base ignores the compare parameters.
            return CustomEquals(obj);
        }

        private IEnumerable<PropertyInfo> EditableProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.GetSetMethod() != null
                            && (_ignoredProperties == null || !_ignoredProperties.Contains(p.Name)));
        }

        private string Validate(PropertyInfo property)
        {
            StringBuilder errors = new StringBuilder();
            object value = null;
            bool read = false;

            foreach (Attribute attribute in property.GetCustomAttributes(true))
            {
                // The value is read only for a property that carries attributes, so other getters
                // never run during validation.
                if (!read)
                {
                    value = property.GetValue(this, null);
                    read = true;
                }

                string error = null;
                if (attribute is IsRequired)
                {
                    error = value is string || value == null
                        ? new RequiredValidator().Validate(value as string, (IsRequired)attribute)
                        : new RequiredValidator().Validate(value, (IsRequired)attribute);
                }
                else if (attribute is IsInRange)
                {
                    // Convert.ToDecimal throws for a value it can't convert, and a double beyond
                    // the decimal range throws OverflowException.
                    error = new RangeValidator().Validate(value == null ? (decimal?)null : Convert.ToDecimal(value), this, (IsInRange)attribute);
                }
                else if (attribute is IsIpAddress)
                {
                    error = new IpAddressValidator().Validate(value as string, this, (IsIpAddress)attribute);
                }
                else if (attribute is IsValidRelation)
                {
                    error = new RelationValidator().Validate(value, this, (IsValidRelation)attribute);
                }

                // Errors from several attributes are joined with line breaks.
                if (!string.IsNullOrEmpty(error))
                {
                    if (errors.Length > 0)
                        errors.AppendLine();
                    errors.Append(error);
                }
            }

            return errors.ToString();
        }
    }
}
