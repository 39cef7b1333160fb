using System;
using System.ComponentModel;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>
    /// The login session for the views (bindable): the service's SecurityManager, or null when it
    /// could not be reached.
    /// </summary>
    public class SecurityInstance : INotifyPropertyChanged
    {
        private static readonly Lazy<SecurityInstance> _instance = new Lazy<SecurityInstance>(() => new SecurityInstance());

        public static SecurityInstance Instance
        {
            get { return _instance.Value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SecurityManager SecurityManager
        {
            get
            {
                try
                {
                    return SecurityManager.Instance;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>Makes bindings to the session (rights of the current level) read it again.</summary>
        public void RefreshBindings()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
