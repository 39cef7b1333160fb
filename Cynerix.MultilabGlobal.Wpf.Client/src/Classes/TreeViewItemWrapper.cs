using System.Collections.Generic;
using System.ComponentModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>A check box tree item: a name, the object it stands for and its child items.</summary>
    public class TreeViewItemWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts unchecked rather than null.
        /// </summary>
        private bool? _isSelected = false;

        public TreeViewItemWrapper()
        {
            Leafs = new List<TreeViewItemWrapper>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public object AttachedObject { get; set; }

        public List<TreeViewItemWrapper> Leafs { get; set; }

        /// <summary>
        /// Null is a third state a tri-state check box can bind to. The setter notifies on every
        /// set, even with the same value, and changes no leaf.
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
    }
}
