/*
 * Holds instrument display settings for data-contract transfer: a station mode plus a dictionary
 * of per-place settings keyed by Places. Each dictionary entry carries a heat number mode. Every
 * setter here raises PropertyChanged on each assignment, even when the value is unchanged.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// These KnownType entries let DataContractSerializer resolve the enum and nested types used by
    /// this class.
    /// </summary>
    [KnownType(typeof(DecimalSeparator))]
    [KnownType(typeof(TimeFormat))]
    [KnownType(typeof(Places))]
    [KnownType(typeof(InstrumentDisplaySettings.PlaceSpecificSettings))]

    public class InstrumentDisplaySettings : DataEntityBase
    {
        SerializableDictionary<Places, PlaceSpecificSettings> _placeSettings;
        /// <summary>
        /// Notifies only when the whole dictionary is replaced; adding or changing entries inside
        /// it raises nothing here. The field has no initialiser, so it is null until assigned.
        /// </summary>
        public SerializableDictionary<Places, PlaceSpecificSettings> PlaceSettings
        {
            get { return _placeSettings; }
            set
            {
                _placeSettings = value;
                this.OnPropertyChanged("PlaceSettings");
            }
        }

        InstrumentMode _stationMode;
        public InstrumentMode StationMode
        {
            get
            {
                return this._stationMode;
            }
            set
            {
                this._stationMode = value;
                this.OnPropertyChanged("StationMode");
            }
        }

        [KnownType(typeof(HeatNumberMode))]
        public class PlaceSpecificSettings : DataEntityBase
        {
            HeatNumberMode _heatnumberMode;
            public HeatNumberMode HeatNumberMode
            {
                get
                {
                    return this._heatnumberMode;
                }
                set
                {
                    this._heatnumberMode = value;
                    this.OnPropertyChanged("HeatNumberMode");
                }
            }
        }    
    }
}
