using System.ComponentModel;

namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures
{
    /// <summary>
    /// A preview feature the user can switch on or off.
    /// </summary>
    public class PreviewFeature : INotifyPropertyChanged
    {
        private bool _enabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public Features Feature { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // Raised on every set, even when the value did not change.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled)));
            }
        }
    }
}
