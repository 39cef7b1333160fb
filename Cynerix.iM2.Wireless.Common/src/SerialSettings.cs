/*
 * Holds the serial-port settings an AccessPoint hands to its DataLink; the name-only constructor
 * fills in 115200 baud, 8 data bits, no parity and one stop bit, while the empty constructor
 * leaves every property at its default.
 */
using System;
using System.IO.Ports;

namespace Cynerix.iM2.Wireless.Common
{
	public class SerialSettings
	{
		public string PortName { get; set; }
		public int BaudRate { get; set; }
		public Parity Parity { get; set; }
		public int DataBits { get; set; }
		public StopBits StopBits { get; set; }

        public SerialSettings()
        {
        }

		public SerialSettings(string portName)
		{
			PortName = portName;
			BaudRate = 115200;
			Parity = Parity.None;
			DataBits = 8;
			StopBits = StopBits.One;
		}

		public override string ToString()
		{
			return String.Format("[PortName: {0}; BaudRate: {1}; Parity: {2}; DataBits: {3}; StopBits: {4};]", PortName, BaudRate, Parity, DataBits, StopBits);
		}
	}
}
