using System;
using System.ComponentModel;
using System.Reflection;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Base of telegram blocks and formatters: reports property changes and supports an edit
    /// session (the telegram editor calls BeginEdit, then EndEdit or CancelEdit).
    /// </summary>
    [Serializable]
    public abstract class EditableBase : INotifyPropertyChanged, IEditableObject
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NonSerialized]
        private object _backUp;

        /// <summary>Public because the WPF client (038) raises TypeId after editing a block.</summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void BeginEdit()
        {
            _backUp = MemberwiseClone();
        }

        public void EndEdit()
        {
            _backUp = null;
        }

        /// <summary>
        /// Puts back every field as it was at BeginEdit.
        /// </summary>
        public void CancelEdit()
        {
            if (_backUp == null)
            {
                return;
            }
            for (Type type = GetType(); type != typeof(EditableBase); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(this, field.GetValue(_backUp));
                }
            }
            _backUp = null;
            OnPropertyChanged(string.Empty);
        }
    }
}
