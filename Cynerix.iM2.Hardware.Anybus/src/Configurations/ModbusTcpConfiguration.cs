/*
 * Holds the network settings for a Modbus TCP module as an immutable value: IP address, subnet
 * mask, byte swapping and the two buffer sizes, with DHCP stored as off. Every equality path ends
 * in the typed Equals, which compares all six properties, and GetHashCode combines the same
 * properties so equal values hash equal.
 */
namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
	using System;
	using System.Net;

	public struct ModbusTcpConfiguration : IAnybusModuleConfiguration, IEquatable<IAnybusModuleConfiguration>, IEquatable<ModbusTcpConfiguration>
	{
		public ModbusTcpConfiguration(IPAddress ip,
			IPAddress subnetMask,
			bool byteSwappingEnabled = true,
			ushort outputBufferSize = 128,
			ushort inputBufferSize = 128)
			: this()
		{
			Ip = ip;
			SubnetMask = subnetMask;
			// The constructor always stores DHCP as disabled; no shown path turns it on.
			DhcpEnabled = false;
			OutputBufferSize = outputBufferSize;
			InputBufferSize = inputBufferSize;
			ByteSwappingEnabled = byteSwappingEnabled;
		}

		public IPAddress Ip { get; }

		public IPAddress SubnetMask { get; }

		public bool DhcpEnabled { get; }

		public ushort OutputBufferSize { get; }

		public ushort InputBufferSize { get; }

		public bool ByteSwappingEnabled { get; }

		public override string ToString()
		{
			return string.Format("EtherNet/Ip config: " +
								"IP:{0}, Subnet:{1}, DHCP:{2}, {3}:{4}, {5}:{6}, {7}:{8}",
								Ip, SubnetMask, DhcpEnabled,
								nameof(ByteSwappingEnabled), ByteSwappingEnabled,
								nameof(InputBufferSize), InputBufferSize,
								nameof(OutputBufferSize), OutputBufferSize);
		}

		public bool Equals(IAnybusModuleConfiguration other)
		{
			if(!(other is ModbusTcpConfiguration))
			{
				return false;
			}

			return Equals((ModbusTcpConfiguration)other);
		}

		public bool Equals(ModbusTcpConfiguration other)
		{
			// The static object.Equals treats two null addresses as equal and otherwise uses
			// IPAddress equality, which compares address values rather than references, so two
			// separately parsed copies of one address match.
			return Equals(Ip, other.Ip) && Equals(SubnetMask, other.SubnetMask) &&
					DhcpEnabled == other.DhcpEnabled && ByteSwappingEnabled == other.ByteSwappingEnabled &&
					OutputBufferSize == other.OutputBufferSize && InputBufferSize == other.InputBufferSize;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			return obj is ModbusTcpConfiguration && Equals((ModbusTcpConfiguration) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Null addresses, as in a default(ModbusTcpConfiguration), hash as 0, which keeps
				// the hash consistent with the null handling in Equals.
				var hashCode = Ip != null ? Ip.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (SubnetMask != null ? SubnetMask.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ DhcpEnabled.GetHashCode();
				hashCode = (hashCode * 397) ^ OutputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ InputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ ByteSwappingEnabled.GetHashCode();

				return hashCode;
			}
		}

		public static bool operator ==(ModbusTcpConfiguration left, ModbusTcpConfiguration right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ModbusTcpConfiguration left, ModbusTcpConfiguration right)
		{
			return !left.Equals(right);
		}
	}
}
