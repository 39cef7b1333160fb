namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
	using System;
	using System.Net;

	/// <summary>
	/// Value type holding EtherNet/IP settings; Ip and SubnetMask may be null, including in a
	/// default instance. The producing and consuming assembly instance numbers are optional.
	/// </summary>
	public struct EthernetIpConfiguration : IAnybusModuleConfiguration, IEquatable<IAnybusModuleConfiguration>, IEquatable<EthernetIpConfiguration>
	{
		public EthernetIpConfiguration(IPAddress ip,
			IPAddress subnetMask,
			ushort outputBufferSize = 128,
			ushort inputBufferSize = 128,
			ushort? producingInstanceNumber = null,
			ushort? consumingInstanceNumber = null)
			: this()
		{
			Ip = ip;
			SubnetMask = subnetMask;
			// DHCP is always off for instances built by this constructor.
			DhcpEnabled = false;
			OutputBufferSize = outputBufferSize;
			InputBufferSize = inputBufferSize;
			ProducingInstanceNumber = producingInstanceNumber;
			ConsumingInstanceNumber = consumingInstanceNumber;
		}

		public IPAddress Ip { get; }

		public IPAddress SubnetMask { get; }

		public bool DhcpEnabled { get; }

		public ushort OutputBufferSize { get; }

		public ushort InputBufferSize { get; }

		public ushort? ProducingInstanceNumber { get; }

		public ushort? ConsumingInstanceNumber { get; }

		public override string ToString()
		{
			return string.Format("EtherNet/IP config: " +
								"IP:{0}, Subnet:{1}, DHCP:{2}, {3}:{4}, {5}:{6}, {7}:{8}, {9}:{10}",
								Ip, SubnetMask, DhcpEnabled,
								nameof(InputBufferSize), InputBufferSize,
								nameof(OutputBufferSize), OutputBufferSize,
								nameof(ProducingInstanceNumber), ProducingInstanceNumber,
								nameof(ConsumingInstanceNumber), ConsumingInstanceNumber);
		}

		public bool Equals(IAnybusModuleConfiguration other)
		{
			return other is EthernetIpConfiguration && Equals((EthernetIpConfiguration)other);
		}

		public bool Equals(EthernetIpConfiguration other)
		{
			return Equals(Ip, other.Ip) && Equals(SubnetMask, other.SubnetMask) && DhcpEnabled == other.DhcpEnabled &&
					OutputBufferSize == other.OutputBufferSize && InputBufferSize == other.InputBufferSize &&
					ProducingInstanceNumber == other.ProducingInstanceNumber && ConsumingInstanceNumber == other.ConsumingInstanceNumber;
		}

		public override bool Equals(object obj)
		{
			return obj is EthernetIpConfiguration && Equals((EthernetIpConfiguration)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Ip != null ? Ip.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (SubnetMask != null ? SubnetMask.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ DhcpEnabled.GetHashCode();
				hashCode = (hashCode * 397) ^ OutputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ InputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ ProducingInstanceNumber.GetHashCode();
				hashCode = (hashCode * 397) ^ ConsumingInstanceNumber.GetHashCode();
				return hashCode;
			}
		}

		public static bool operator ==(EthernetIpConfiguration left, EthernetIpConfiguration right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(EthernetIpConfiguration left, EthernetIpConfiguration right)
		{
			return !left.Equals(right);
		}
	}
}
