using System.IO.Ports;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Modbus RTU output settings: the serial line and the slave id.
    /// </summary>
    public class MlgOperationArgumentOutputSettingsModbusRtu : MlgOperationArgumentOutputSettings
    {
        public string COMPort { get; set; }

        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public int DataBit { get; set; }

        public Handshake Handshake { get; set; }

        public StopBits StopBits { get; set; }

        /// <summary>
        /// The values are kept as given, and nothing here checks them. CommunicationType shares
        /// storage with the base's RequiredCommunicationType.
        /// </summary>
        public int SlaveId { get; set; }

        public CommunicationType CommunicationType
        {
            get { return RequiredCommunicationType; }
            set { RequiredCommunicationType = value; }
        }
    }
}
