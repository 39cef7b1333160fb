using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The export file chosen in the export window and the files used before.</summary>
    public class ModelExport : ModelBase
    {
        private string _selectedDestination;

        public ObservableCollection<string> Destinations { get; } = new ObservableCollection<string>();

        public string SelectedDestination
        {
            get { return _selectedDestination; }
            set { _selectedDestination = value; OnPropertyChanged("SelectedDestination"); }
        }

        public void SetDestination(string path)
        {
            SelectedDestination = path;
            // A new path goes to the top, and a path already listed keeps its place, so the list
            // holds no duplicates. The comparison is ordinal, so paths differing only in case are
            // both kept.
            if (!Destinations.Contains(path))
                Destinations.Insert(0, path);
        }
    }
}
