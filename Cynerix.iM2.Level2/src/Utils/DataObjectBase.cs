using System;
using System.ComponentModel;

namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// A named piece of a register image that occupies Capacity bytes: it writes itself into a buffer
    /// (Apply), reads itself back (Accept) and can be marked Unused or Invalid as a whole.
    /// </summary>
    [Serializable]
    public abstract class DataObjectBase : INotifyPropertyChanged, IDisposable
    {
        private string _name;
        private int _capacity;
        private ByteOrder _byteOrder;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>Number of bytes taken in the image.</summary>
        public virtual int Capacity
        {
            get { return _capacity; }
            set
            {
                if (_capacity != value)
                {
                    _capacity = value;
                    OnPropertyChanged("Capacity");
                }
            }
        }

        public ByteOrder ByteOrder
        {
            get { return _byteOrder; }
            set
            {
                if (_byteOrder != value)
                {
                    _byteOrder = value;
                    OnPropertyChanged("ByteOrder");
                }
            }
        }

        /// <summary>Writes this object's bytes into buffer at offset.</summary>
        public abstract void Apply(byte[] buffer, int offset);

        /// <summary>Reads this object from the bytes at offset in buffer.</summary>
        public abstract void Accept(byte[] buffer, int offset);

        public abstract void MarkAs(DataState state);

        /// <summary>Throws when the object's layout is inconsistent; a plain object has nothing to check.</summary>
        public virtual void ValidateInvariant()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
