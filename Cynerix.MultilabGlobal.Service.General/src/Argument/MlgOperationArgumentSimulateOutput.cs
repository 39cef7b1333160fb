using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Dynamic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// KnownType and XmlInclude list the concrete types the contract and XML serializers must
    /// accept when they meet them behind a base-typed or object-typed member; a new setting type
    /// needs an entry in both lists.
    /// </summary>
    [KnownType(typeof(Place.Places))]
    [KnownType(typeof(CommunicationPlace))]
    [KnownType(typeof(Enums.CommunicationType))]
    [KnownType(typeof(Communication))]
    [KnownType(typeof(ApplicationTelegram))]
    [KnownType(typeof(MlgOperationArgumentOutputSettingsTCP.TCPMode))]
    [XmlInclude(typeof(EthernetSetting))]
    [XmlInclude(typeof(SerialSetting))]
    [XmlInclude(typeof(ProfibusSetting))]
    [XmlInclude(typeof(DigitalInSetting))]
    [XmlInclude(typeof(EthernetIpSetting))]
    [XmlInclude(typeof(Communication))]
    [XmlInclude(typeof(ApplicationTelegram))]
    [XmlInclude(typeof(CommunicationPlace))]
    [XmlInclude(typeof(Enums.CommunicationType))]
    [XmlInclude(typeof(MlgOperationArgumentOutputSettingsTCP.TCPMode))]
    public class MlgOperationArgumentSimulateOutput : MlgOperationArgumentBase
    {
        private CommunicationPlace _communicationPlace;

        public Place.Places Place { get; set; }

        /// <summary>
        /// Setting this also overwrites Place, so a Place assigned before it is lost.
        /// Deserialization runs this setter as well.
        /// </summary>
        public CommunicationPlace CommunicationPlace
        {
            get { return _communicationPlace; }
            set
            {
                _communicationPlace = value;
                // A value outside the three handled cases leaves Place as it was.
                switch (value)
                {
                    case CommunicationPlace.CommunicationPlaceA:
                        this.Place = Places.Place1;
                        break;
                    case CommunicationPlace.CommunicationPlaceB:
                        this.Place = Places.Place2;
                        break;
                    // AB maps to Place1, the same as A.
                    case CommunicationPlace.CommunicationPlaceAB:
                        this.Place = Places.Place1;
                        break;
                }
            }
        }
        /// <summary>
        /// This parameter is used to simulate the output Telegram for Profibus or Ethernet
        /// </summary>
        public CommunicationType OutputType { get; set; }

        /// <summary>
        /// This parameter is used to simulate the output Telegram for Profibus or Ethernet
        /// </summary>
        public TelegramApplicationType TelegramAppType { get; set; }

        /// <summary>
        /// This parameter is used to simulate the output Telegram for Profibus or Ethernet
        /// </summary>
        public Communication CommunicationSettings { get; set; }

        /// <summary>
        /// This parameter is used to simulate the output Telegram for Profibus or Ethernet
        /// </summary>
        public string TelegramString { get; set; }

        /// <summary>
        /// This parameter is used to simulate the output Telegram for Profibus or Ethernet
        /// </summary>
        public string TelegramData { get; set; }

        /// <summary>
        /// For ADO to COM Object -> http://docs.python.org/library/win32com.client.html
        /// </summary>
        public ExpandoObject AdditionalData { get; set; }
    }
}
