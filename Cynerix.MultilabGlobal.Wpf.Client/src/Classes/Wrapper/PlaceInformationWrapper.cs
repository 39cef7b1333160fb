using System;
using System.ComponentModel;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper
{
    /// <summary>A place in a selection list: the place's information and whether it is chosen.</summary>
    public class PlaceInformationWrapper : INotifyPropertyChanged
    {
        private bool _isSelected;

        public PlaceInformationWrapper(PlaceInformation placeInformation)
        {
            PlaceInformation = placeInformation;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised after IsSelected changed.</summary>
        public event Action SelectionChangedEvent;

        public PlaceInformation PlaceInformation { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                SelectionChangedEvent?.Invoke();
            }
        }

        /// <summary>The same flag under the name the lance check view model uses.</summary>
        public bool Selected
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }
    }
}
