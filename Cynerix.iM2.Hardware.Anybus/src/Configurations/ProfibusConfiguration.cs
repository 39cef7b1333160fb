/*
 * Builds Profibus settings from a node ID and counts of output and input modules. Each module adds
 * 16 bytes to its buffer size and one entry to ConfigurationData, output modules first. Equality
 * compares node ID, buffer sizes and array contents, and tolerates the null array a
 * default(ProfibusConfiguration) has.
 */
namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
	using System;
	using System.Linq;

	public struct ProfibusConfiguration : IAnybusModuleConfiguration, IEquatable<IAnybusModuleConfiguration>, IEquatable<ProfibusConfiguration>
	{
		internal const byte ModuleDefinition = 0x8F;
		
		public ProfibusConfiguration(byte nodeId, byte amountOfOutputModules = 8, byte amountOfInputModules = 8)
			: this()
		{
			NodeId = nodeId;

			// Example: the default 8 output and 8 input modules give 128-byte buffers and a
			// 16-entry array; the largest count, 255, gives 4080, which still fits a ushort.
			OutputBufferSize = (ushort)(amountOfOutputModules * 16);
			InputBufferSize = (ushort)(amountOfInputModules * 16);

			ConfigurationData = new byte[amountOfOutputModules + amountOfInputModules];

			for(int i = 0; i < amountOfOutputModules; i++)
			{
				ConfigurationData[i] = 0x9F;
			}

			// Input entries start right after the last output entry, so with 8 and 8 they fill
			// indexes 8 to 15.
			for(int i = amountOfOutputModules; i < (amountOfOutputModules + amountOfInputModules); i++)
			{
				ConfigurationData[i] = 0xAF;
			}
		}

		public byte NodeId { get; }

		public ushort OutputBufferSize { get; }

		public ushort InputBufferSize { get; }

		internal byte[] ConfigurationData { get; }

		public override string ToString()
		{
			// A null array is printed as empty because BitConverter.ToString throws on null.
			return string.Format("PROFIBUS config: " +
								"ID:{0}, {1}:{2}, {3}:{4}, {5}:{6}",
								NodeId, nameof(InputBufferSize), InputBufferSize, nameof(OutputBufferSize), OutputBufferSize, nameof(ConfigurationData), BitConverter.ToString(ConfigurationData ?? new byte[0]));
		}

		public bool Equals(IAnybusModuleConfiguration other)
		{
			if(!(other is ProfibusConfiguration))
			{
				return false;
			}

			return Equals((ProfibusConfiguration) other);
		}

		public bool Equals(ProfibusConfiguration other)
		{
			var equals = NodeId == other.NodeId &&
						OutputBufferSize == other.OutputBufferSize &&
						InputBufferSize == other.InputBufferSize;
			
			if(!equals)
			{
				return false;
			}

			equals &= (ConfigurationData == null) == (other.ConfigurationData == null);

			if(!equals)
			{
				return false;
			}

			// Reached only when both arrays are null or both are set; contents are compared
			// element by element, so separate arrays holding the same bytes count as equal.
			if((ConfigurationData != null) && (other.ConfigurationData != null))
			{
				equals &= ConfigurationData.SequenceEqual(other.ConfigurationData);
			}

			return equals;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj))
			{
				return false;
			}

			return obj is ProfibusConfiguration && Equals((ProfibusConfiguration) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = NodeId.GetHashCode();
				hashCode = (hashCode * 397) ^ OutputBufferSize.GetHashCode();
				hashCode = (hashCode * 397) ^ InputBufferSize.GetHashCode();
				// Only the array length enters the hash, so equal values still hash equal while
				// different arrays of one length collide.
				hashCode = (hashCode * 397) ^ (ConfigurationData != null ? ConfigurationData.Length : 0);
				return hashCode;
			}
		}

		public static bool operator ==(ProfibusConfiguration left, ProfibusConfiguration right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ProfibusConfiguration left, ProfibusConfiguration right)
		{
			return !left.Equals(right);
		}
	}
}
