/*
 * Holds the network settings for a PROFINET IO module as an immutable value: IP address, subnet
 * mask and two buffer sizes, with DHCP stored as off and no byte swapping setting. Every equality
 * path ends in the typed Equals, and GetHashCode mixes the same five properties so equal values
 * hash equal.
 */
namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
	using System;
	using System.Net;

	public struct ProfinetIoConfiguration : IAnybusModuleConfiguration, IEquatable<IAnybusModuleConfiguration>, IEquatable<ProfinetIoConfiguration>
	{
		public ProfinetIoConfiguration(IPAddress ip, IPAddress subnetMask, ushort outputBufferSize = 128, ushort inputBufferSize = 128)
			: this()
		{
			Ip = ip;
			SubnetMask = subnetMask;
			// This constructor always stores DHCP as disabled.
			DhcpEnabled = false;
			OutputBufferSize = outputBufferSize;
			InputBufferSize = inputBufferSize;
		}

		public IPAddress Ip { get; }

		public IPAddress SubnetMask { get; }

		public bool DhcpEnabled { get; }

		public ushort OutputBufferSize { get; }

		public ushort InputBufferSize { get; }

		public override string ToString()
		{
			return string.Format("PROFINET IO config: " +
								"IP:{0}, Subnet:{1}, DHCP:{2}, {3}:{4}, {5}:{6}",
								Ip, SubnetMask, DhcpEnabled,
								nameof(InputBufferSize), InputBufferSize,
								nameof(OutputBufferSize), OutputBufferSize);
		}

		public bool Equals(IAnybusModuleConfiguration other)
		{
			if(!(other is ProfinetIoConfiguration))
			{
				return false;
			}

			return Equals((ProfinetIoConfiguration) other);
		}

		public bool Equals(ProfinetIoConfiguration other)
		{
			// object.Equals treats two null addresses as equal and otherwise compares address
			// values, not references.
			return Equals(Ip, other.Ip) && Equals(SubnetMask, other.SubnetMask) && DhcpEnabled == other.DhcpEnabled &&
					OutputBufferSize == other.OutputBufferSize && InputBufferSize == other.InputBufferSize;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj))
			{
				return false;
			}

			return obj is ProfinetIoConfiguration && Equals((ProfinetIoConfiguration) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null address, as in a default(ProfinetIoConfiguration), contributes 0 instead
				// of throwing.
				var hashCode = Ip != null ? Ip.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (SubnetMask != null ? SubnetMask.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ DhcpEnabled.GetHashCode();
				hashCode = (hashCode * 397) ^ OutputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ InputBufferSize.GetHashCode();
				return hashCode;
			}
		}

		public static bool operator ==(ProfinetIoConfiguration left, ProfinetIoConfiguration right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ProfinetIoConfiguration left, ProfinetIoConfiguration right)
		{
			return !left.Equals(right);
		}
	}
}
