using System;
using System.ComponentModel;

namespace Cynerix.iM2.Level2.WPF.Common
{
    /// <summary>
    /// Base of the models, view models, mementos and wrappers: raises PropertyChanged and is disposable:
    /// subclasses drop their references in Dispose(bool).
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
        }
    }
}
