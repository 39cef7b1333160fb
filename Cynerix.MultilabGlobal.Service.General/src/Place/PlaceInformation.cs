/*
 * Data entity that holds a place's name, type, wireless code and Places value. Each setter stores
 * the new value and raises a change notification named after the property. It does both only when
 * the value differs from the current one, so assigning an equal value triggers no notification.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Place
{
    public class PlaceInformation : DataEntityBase
    {
        private string _placeName;
        private PlaceType _placeType;
        private string _wirelessCode;
        private Places _place;

        /// <summary>
        /// Gets or sets the place name.
        /// </summary>
        public string PlaceName
        {
            get { return _placeName; }
            set
            {
                // String != compares by value, so assigning equal text from a different instance
                // raises nothing.
                if (_placeName != value)
                {
                    _placeName = value;
                    OnPropertyChanged("PlaceName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the place.
        /// </summary>
        public PlaceType PlaceType
        {
            get { return _placeType; }
            set
            {
                if (_placeType != value)
                {
                    _placeType = value;
                    OnPropertyChanged("PlaceType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless code.
        /// </summary>
        public string WirelessCode
        {
            get { return _wirelessCode; }
            set
            {
                if (_wirelessCode != value)
                {
                    _wirelessCode = value;
                    OnPropertyChanged("WirelessCode");
                }
            }
        }

        public Places Place
        {
            get { return _place; }
            set
            {
                // Enum values compare by underlying value.
                if (_place != value)
                {
                    _place = value;
                    OnPropertyChanged("Place");
                }
            }
        }
    }
}
