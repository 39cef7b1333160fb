/*
 * Holds the serial settings for a Modbus module as an immutable value. The constructor stores the
 * slave ID, baud rate, parity, byte swapping and buffer sizes, fixes the mode to RTU, and packs
 * baud rate and parity into one CommunicationSetting byte. Every equality path, meaning the object
 * and interface overloads and both operators, ends in the typed Equals, which compares all stored
 * fields including the packed byte. GetHashCode mixes the same fields, so equal values hash equal.
 */
namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
	using System;

	public struct ModbusRtuConfiguration : IAnybusModuleConfiguration, IEquatable<IAnybusModuleConfiguration>, IEquatable<ModbusRtuConfiguration>
	{
		/// <summary>
		/// Values step by 4, so each baud rate sets only bits 2 to 5 and leaves bits 0 and 1 free
		/// for the parity value when the two are ORed in the constructor.
		/// </summary>
		public enum ModbusRtuBaudRate : byte
		{
			Rate1200 = 0x00,
			Rate2400 = 0x04,
			Rate4800 = 0x08,
			Rate9600 = 0x0c,
			Rate19200 = 0x10,
			Rate38400 = 0x14,
			Rate57600 = 0x18,
			Rate76800 = 0x1C,
			Rate115200 = 0x20,

		}

		/// <summary>
		/// Values 0 to 3 fit in bits 0 and 1, below every baud rate value.
		/// </summary>
		public enum ModbusRtuParity : byte
		{
			EvenParityWithOneStopBit = 0x00,
			OddParityWithOneStopBit = 0x01,
			NoParityWithTwoStopBits = 0x02,
			NoParityWithOneStopBit = 0x03
		}

		public enum CommunicationMode : byte
		{
			RTU = 0x00,
			ASCII = 0x01
		}

		/// <summary>
		/// A default(ModbusRtuConfiguration) skips this constructor and leaves every field zero,
		/// which reads as slave 0, Rate1200, EvenParityWithOneStopBit, RTU and byte swapping off.
		/// </summary>
		public ModbusRtuConfiguration(byte slaveId,
			ModbusRtuBaudRate baudRate,
			ModbusRtuParity parity,
			bool byteSwappingEnabled = true,
			ushort outputBufferSize = 128,
			ushort inputBufferSize = 128)
			: this()
		{
			SlaveId = slaveId;
			BaudRate = baudRate;
			Parity = parity;
			OutputBufferSize = outputBufferSize;
			InputBufferSize = inputBufferSize;
			// The constructor always picks RTU; nothing shown here sets ASCII.
			Mode = CommunicationMode.RTU;

			ByteSwappingEnabled = byteSwappingEnabled;

			var baudRateMask = (byte)BaudRate;
			var parityMask = (byte)Parity;

			// Example: Rate9600 (0x0C) ORed with NoParityWithOneStopBit (0x03) gives 0x0F; because
			// the bit ranges don't overlap, each pair gives a distinct byte.
			CommunicationSetting = (byte)(baudRateMask | parityMask);
		}

		public byte SlaveId { get; }

		public ushort OutputBufferSize { get; }

		public ushort InputBufferSize { get; }

		public ModbusRtuBaudRate BaudRate { get; }

		public ModbusRtuParity Parity { get; }

		public bool ByteSwappingEnabled { get; }

		internal byte CommunicationSetting { get; }

		internal CommunicationMode Mode { get; }

		public override string ToString()
		{
			return string.Format("MODBUS RTU config: " +
							"ID:{0}, {1}:{2}, {3}:{4}, {5}:{6}, {7}:{8}, {9}:{10}, {11}:{12}",
							SlaveId, nameof(BaudRate), BaudRate, nameof(Parity), Parity, nameof(Mode), Mode,
							nameof(ByteSwappingEnabled), ByteSwappingEnabled,
							nameof(InputBufferSize), InputBufferSize, nameof(OutputBufferSize), OutputBufferSize);
		}

		public bool Equals(IAnybusModuleConfiguration other)
		{
			if (!(other is ModbusRtuConfiguration))
			{
				return false;
			}

			return Equals((ModbusRtuConfiguration)other);
		}

		public bool Equals(ModbusRtuConfiguration other)
		{
			return SlaveId == other.SlaveId &&
				OutputBufferSize == other.OutputBufferSize &&
				InputBufferSize == other.InputBufferSize &&
				BaudRate == other.BaudRate &&
				Parity == other.Parity &&
				CommunicationSetting == other.CommunicationSetting &&
				Mode == other.Mode &&
				ByteSwappingEnabled == other.ByteSwappingEnabled;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj))
			{
				return false;
			}

			return obj is ModbusRtuConfiguration && Equals((ModbusRtuConfiguration) obj);
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiply-and-xor wrap on overflow instead of throwing, whatever
			// the project's overflow checking setting.
			unchecked
			{
				var hashCode = SlaveId.GetHashCode();
				hashCode = (hashCode * 397) ^ OutputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ InputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ (byte) BaudRate;
				hashCode = (hashCode * 397) ^ (byte) Parity;
				hashCode = (hashCode * 397) ^ CommunicationSetting.GetHashCode();
				hashCode = (hashCode * 397) ^ (byte) Mode;
				hashCode = (hashCode * 397) ^ ByteSwappingEnabled.GetHashCode();
				return hashCode;
			}
		}

		public static bool operator ==(ModbusRtuConfiguration left, ModbusRtuConfiguration right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ModbusRtuConfiguration left, ModbusRtuConfiguration right)
		{
			return !left.Equals(right);
		}
	}
}
