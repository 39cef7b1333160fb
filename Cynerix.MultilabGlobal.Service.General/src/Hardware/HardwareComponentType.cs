using System;

namespace Cynerix.MultilabGlobal.Service.General.Hardware
{
	/// <summary>
	/// Specifies the type of a hardware component.
	/// </summary>
	[Serializable]
	public enum HardwareComponentType
	{
		/// <summary>
		/// Represents MA voltage card.
		/// </summary>
		ADC_CARD = 1001,

		/// <summary>
		/// Represents analog output channel.
		/// </summary>
		ACOUT_0 = 1003,

		/// <summary>
		/// Represents digital output port.
		/// </summary>
		DOUT_0 = 1004,

		/// <summary>
		/// Represents digital input port.
		/// </summary>
		DIN_0 = 1005,

		/// <summary>
		/// Represents serial out port.
		/// </summary>
		SERIALOUT_0 = 1006,

		/// <summary>
		/// Represents RS485 port.
		/// </summary>
		RS485_0 = 1007,

		/// <summary>
		/// Represents RS232 port.
		/// </summary>
		RS232_0 = 1008,

		/// <summary>
		/// Represents Profibus DP.
		/// </summary>
		PROFIBUS_0 = 1009,

		/// <summary>
		/// Represents Ethernet port.
		/// </summary>
		ETHERNET_0 = 1010,

		/// <summary>
		/// Second instance of <see cref="PROFIBUS_0"/>.
		/// </summary>
		PROFIBUS_1 = 1011,

		/// <summary>
		/// Represents PROFINET 1 port.
		/// </summary>
		PROFINET_0 = 1012,

		/// <summary>
		/// Represents PROFINET 2 port.
		/// </summary>
		PROFINET_1 = 1013,

		/// <summary>
		/// Second instance of <see cref="RS485_0"/>.
		/// </summary>
		RS485_1 = 1014,

		/// <summary>
		/// Second instance of <see cref="RS232_0"/>.
		/// </summary>
		RS232_1 = 1015,

		/// <summary>
		/// Represents mA output port.
		/// </summary>
		MAOUT_0 = 1016,

		/// <summary>
		/// Second instance of <see cref="MAOUT_0"/>.
		/// </summary>
		MAOUT_1 = 1017,

		/// <summary>
		/// Represents BCD group 1 port.
		/// </summary>
		BCD_GROUP1_0 = 1018,

		/// <summary>
		/// Represents BCD group 1 port.
		/// </summary>
		BCD_GROUP1_1 = 1019,

		/// <summary>
		/// Represents BCD group 2 port.
		/// </summary>
		BCD_GROUP2_0 = 1020,

		/// <summary>
		/// Represents BCD group 2 port.
		/// </summary>
		BCD_GROUP2_1 = 1021,

		/// <summary>
		/// Represents ModbusRTU port.
		/// </summary>
		MODBUSRTU_0 = 1022,

		/// <summary>
		/// Represents ModbusTCP port.
		/// </summary>
		MODBUSTCP_0 = 1023,

		/// <summary>
		/// Represents analog inputs.
		/// </summary>
		MA_IN_0 = 1027,

		/// <summary>
		/// Represents the .NET Framework.
		/// </summary>
		DotNetFramework = 10000,

		/// <summary>
		/// Represents the touch screen driver.
		/// </summary>
		TouchScreenDriver = 10001,

		/// <summary>
		/// Represents the TwinCat PLC.
		/// </summary>
		TwinCat = 10002,

		/// <summary>
		/// Represents the TwinCat Serial Communication service.
		/// </summary>
		TwinCatSerialCom = 10003,

		/// <summary>
		/// Represents the TwinCat EtherNet/IP service.
		/// </summary>
		TwinCatEthernetIp = 10004,

		/// <summary>
		/// Represents the operating system.
		/// </summary>
		OperatingSystem = 10005,

		/// <summary>
		/// Represents the Local Area Network adapter (wired or wireless).
		/// </summary>
		LanAdapter = 10006,

		/// <summary>
		/// Represents the EtherCAT adapter.
		/// </summary>
		EthercatAdapter = 10007,

		/// <summary>
		/// Represents the Twincat Modbus TCP Server service component.
		/// </summary>
		TwincatModbusTcpServer = 10008,
		ThermoStirrer = 10009
	}
}
