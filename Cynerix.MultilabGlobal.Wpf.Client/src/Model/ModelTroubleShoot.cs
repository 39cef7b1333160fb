using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The troubleshooting screen's data, filled by the troubleshooting callback client: per place
    /// the live raw samples, lamps, probe, CJC and wireless state; the sample log; the Level2 log;
    /// the serial ports' received text; the digital I/O; the mA inputs and the wireless scoreboards.
    /// </summary>
    public class ModelTroubleShoot : ModelBase
    {
        private int _logCount;
        private bool _logMode;
        private mAInValue _place1MaValue;
        private mAInValue _place2MaValue;
        private int _selectedTabIndex;
        /// <summary>
        /// There are 16 false entries, so the views can index every I/O line before the service
        /// first reports.
        /// </summary>
        private List<bool> _ioResponseIn = new List<bool>(new bool[16]);
        private List<bool> _ioResponseOut = new List<bool>(new bool[16]);

        public ModelTroubleShoot()
        {
            TroubleShootList = new List<TroubleShoot>();
            // There is one entry per place, in the order GetPlaces gives. PlaceName is the enum
            // name as text.
            foreach (Places place in ModelPlace.GetPlaces())
                TroubleShootList.Add(new TroubleShoot { Place = place, PlaceName = place.ToString() });
            SampleLogDictionary = new SerializableDictionary<Places, List<SampleLog>>();
            Level2Log = new ObservableCollection<Level2Log>();
            Data = new List<SerialData>();
            Scoreboards = new ObservableCollection<WirelessScoreboardInfo>();
        }

        /// <summary>The client that receives the troubleshooting callbacks and sends requests (I/O test).</summary>
        public MlgClientTroubleShooting TroubleShootingClient { get; set; }

        public List<TroubleShoot> TroubleShootList { get; private set; }

        public SerializableDictionary<Places, List<SampleLog>> SampleLogDictionary { get; private set; }

        /// <summary>Samples logged since logging was switched on.</summary>
        public int LogCount
        {
            get { return _logCount; }
            set { _logCount = value; OnPropertyChanged("LogCount"); }
        }

        /// <summary>While true every raw sample is logged.</summary>
        public bool LogMode
        {
            get { return _logMode; }
            set { _logMode = value; OnPropertyChanged("LogMode"); }
        }

        /// <summary>
        /// Newest entries are inserted at index 0, and the collection notifies its views by itself.
        /// </summary>
        public ObservableCollection<Level2Log> Level2Log { get; private set; }

        /// <summary>
        /// This is a plain list, so added entries raise nothing. Views see them only after a change
        /// for Data is raised.
        /// </summary>
        public List<SerialData> Data { get; private set; }

        public ObservableCollection<WirelessScoreboardInfo> Scoreboards { get; private set; }

        public mAInValue Place1MaValue
        {
            get { return _place1MaValue; }
            set { _place1MaValue = value; OnPropertyChanged("Place1MaValue"); }
        }

        public mAInValue Place2MaValue
        {
            get { return _place2MaValue; }
            set { _place2MaValue = value; OnPropertyChanged("Place2MaValue"); }
        }

        /// <summary>The tab shown on the trouble shooting page (0: place 1, 1: place 2).</summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { _selectedTabIndex = value; OnPropertyChanged("SelectedTabIndex"); }
        }

        /// <summary>The 16 digital inputs as last reported by the service.</summary>
        public List<bool> IOResponseIn
        {
            get { return _ioResponseIn; }
            // Only replacing the list notifies. Changing entries in place raises no change, since
            // List<bool> has no events.
            set { _ioResponseIn = value; OnPropertyChanged("IOResponseIn"); }
        }

        /// <summary>The 16 digital outputs as last reported by the service.</summary>
        public List<bool> IOResponseOut
        {
            get { return _ioResponseOut; }
            set { _ioResponseOut = value; OnPropertyChanged("IOResponseOut"); }
        }

        /// <summary>The parameters of both places (ADC ranges, gains) as currently used by the service.</summary>
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> AdcParameters { get; private set; }

        /// <summary>
        /// AdcParameters stays null until this is first called. Each call fetches the values anew
        /// and notifies.
        /// </summary>
        public void RefreshADCParameters()
        {
            AdcParameters = Utils.GetCurrentParameterValues();
            OnPropertyChanged("AdcParameters");
        }

        /// <summary>Adds a Level2 log line, stamped now (newest first).</summary>
        public void AddLevel2Log(string log)
        {
            // The timestamp is local time. Inserting at index 0 keeps the newest line on top.
            Level2Log.Insert(0, new Level2Log { LogDate = DateTime.Now, LogMessage = log });
        }

        /// <summary>
        /// This is public, hiding the protected base member, so other classes can raise a change
        /// after they fill collections of this model in place.
        /// </summary>
        public new void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }
    }

    /// <summary>The live troubleshooting values of one place.</summary>
    public class TroubleShoot : ModelBase
    {
        /// <summary>
        /// These start as empty objects, so bindings never meet null before the service first
        /// reports.
        /// </summary>
        private List<InstrumentSampleValue> _instrumentSampleList = new List<InstrumentSampleValue>();
        private double _lancePosition;
        private Lamps _lampState = new Lamps();
        private ProbeType _probeType;
        private MeasurementState _measurementState;
        private double _cjcTemp;
        private double _stateOfCharge;
        private double _sensorBoardStateOfCharge;
        private double _voltage;
        private double _strenghtPercentage;
        private WirelessPlaceState _wirelessPlaceState;
        private bool _isWirelessPlace;
        /// <summary>
        /// This starts true, so a place counts as not taken over by hand until the service says
        /// otherwise.
        /// </summary>
        private bool _placeIsNotManuallyOvertaken = true;
        private string _placeName;

        public Places Place { get; set; }

        /// <summary>While the user drives the place by hand, the service's manual-takeover state is not shown.</summary>
        public bool ManualMode { get; set; }

        public string PlaceName { get { return _placeName; } set { _placeName = value; OnPropertyChanged("PlaceName"); } }
        public bool PlaceIsNotManuallyOvertaken { get { return _placeIsNotManuallyOvertaken; } set { _placeIsNotManuallyOvertaken = value; OnPropertyChanged("PlaceIsNotManuallyOvertaken"); } }
        /// <summary>
        /// Only assigning a new list notifies. Adding samples to the current one does not.
        /// </summary>
        public List<InstrumentSampleValue> InstrumentSampleList { get { return _instrumentSampleList; } set { _instrumentSampleList = value; OnPropertyChanged("InstrumentSampleList"); } }
        public double LancePosition { get { return _lancePosition; } set { _lancePosition = value; OnPropertyChanged("LancePosition"); } }
        public Lamps LampState { get { return _lampState; } set { _lampState = value; OnPropertyChanged("LampState"); } }
        public ProbeType ProbeType { get { return _probeType; } set { _probeType = value; OnPropertyChanged("ProbeType"); } }
        public MeasurementState MeasurementState { get { return _measurementState; } set { _measurementState = value; OnPropertyChanged("MeasurementState"); } }
        public double CjcTemp { get { return _cjcTemp; } set { _cjcTemp = value; OnPropertyChanged("CjcTemp"); } }
        /// <summary>
        /// Unlike its neighbours, this raises no change notification.
        /// </summary>
        public string CjcUnitDescription { get; set; }
        public double StateOfCharge { get { return _stateOfCharge; } set { _stateOfCharge = value; OnPropertyChanged("StateOfCharge"); } }
        public double SensorBoardStateOfCharge { get { return _sensorBoardStateOfCharge; } set { _sensorBoardStateOfCharge = value; OnPropertyChanged("SensorBoardStateOfCharge"); } }
        public double Voltage { get { return _voltage; } set { _voltage = value; OnPropertyChanged("Voltage"); } }
        public double StrenghtPercentage { get { return _strenghtPercentage; } set { _strenghtPercentage = value; OnPropertyChanged("StrenghtPercentage"); } }
        public WirelessPlaceState WirelessPlaceState { get { return _wirelessPlaceState; } set { _wirelessPlaceState = value; OnPropertyChanged("WirelessPlaceState"); } }
        public bool IsWirelessPlace { get { return _isWirelessPlace; } set { _isWirelessPlace = value; OnPropertyChanged("IsWirelessPlace"); } }
    }

    /// <summary>The text received on one serial port of the instrument.</summary>
    public class SerialData
    {
        /// <summary>
        /// This has plain properties, so changes made after display are not pushed to views.
        /// </summary>
        public string COMPort { get; set; }

        public string Data { get; set; }
    }

    /// <summary>A wireless scoreboard connected to the instrument.</summary>
    public class WirelessScoreboardInfo : ModelBase
    {
        private string _panId;
        private DateTime _connectedSince;
        private double _rssi;

        /// <summary>
        /// Rssi starts at 0 until it is first set.
        /// </summary>
        public WirelessScoreboardInfo(string connectionIdentifier, string panId, DateTime connectedSince)
        {
            ConnectionIdentifier = connectionIdentifier;
            _panId = panId;
            _connectedSince = connectedSince;
        }

        /// <summary>
        /// This is the only value that cannot change after construction.
        /// </summary>
        public string ConnectionIdentifier { get; private set; }
        public string PanId { get { return _panId; } set { _panId = value; OnPropertyChanged("PanId"); } }
        public DateTime ConnectedSince { get { return _connectedSince; } set { _connectedSince = value; OnPropertyChanged("ConnectedSince"); } }
        public double Rssi { get { return _rssi; } set { _rssi = value; OnPropertyChanged("Rssi"); } }
    }
}
