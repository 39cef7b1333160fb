/*
 * Keeps evaluation bytes for two places with two channels each, as four separate bit vectors
 * shared through a single Instance. SetEvaluatedResult is the main entry: it checks the result's
 * quality and channel, maps the result to one bit with GetSection, and sets that bit through the
 * channel-specific SetValue. Bits build up until ResetAll replaces the vectors, and the four byte
 * properties read the packed values back. Place1 selects the Place1 vectors, every other place
 * value selects the Place2 vectors, and channels other than 0 and 1 raise
 * ArgumentOutOfRangeException.
 */
#region using

using System;
using System.Collections.Specialized;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.Status
{
	public class EvaluationByte
	{
		#region public properties

		/// <summary>
		/// Chained one-bit sections give Ev0 to Ev3 bits 0 to 3 (values 1, 2, 4 and 8). RESERVED_4
		/// and RESERVED_5 take bits 4 and 5, NE is bit 6 (64) and CM is bit 7 (128).
		/// </summary>
		public static readonly BitVector32.Section Ev0 = BitVector32.CreateSection(1);
		public static readonly BitVector32.Section Ev1 = BitVector32.CreateSection(1, Ev0);
		public static readonly BitVector32.Section Ev2 = BitVector32.CreateSection(1, Ev1);
		public static readonly BitVector32.Section Ev3 = BitVector32.CreateSection(1, Ev2);

		public static readonly BitVector32.Section RESERVED_4 = BitVector32.CreateSection(1, Ev3);
		public static readonly BitVector32.Section RESERVED_5 = BitVector32.CreateSection(1, RESERVED_4);
		public static readonly BitVector32.Section NE = BitVector32.CreateSection(1, RESERVED_5);
		public static readonly BitVector32.Section CM = BitVector32.CreateSection(1, NE);

		#endregion

		#region singleton

		public static EvaluationByte Instance
		{
			get { return Nested.Configurator; }
		}

		private class Nested
		{
			internal static readonly EvaluationByte Configurator = new EvaluationByte();
		}

		#endregion


		#region fields

		/// <summary>
		/// One vector for each place and channel pair, and all four start at zero.
		/// </summary>
		private SafeBitVector32 Place1Channel0EvaluationVector = new SafeBitVector32(0);
		private SafeBitVector32 Place1Channel1EvaluationVector = new SafeBitVector32(0);
		private SafeBitVector32 Place2Channel0EvaluationVector = new SafeBitVector32(0);
		private SafeBitVector32 Place2Channel1EvaluationVector = new SafeBitVector32(0);

		#endregion

		#region public functions

		/// <summary>
		/// Each byte property returns the low byte of its vector on a little-endian machine, which
		/// holds bits 0 to 7.
		/// </summary>
		public byte Place1Channel0EvaluationByte
		{
			get { return BitConverter.GetBytes(Place1Channel0EvaluationVector.Data)[0]; }
		}

		public byte Place1Channel1EvaluationByte
		{
			get { return BitConverter.GetBytes(Place1Channel1EvaluationVector.Data)[0]; }
		}

		public byte Place2Channel0EvaluationByte
		{
			get { return BitConverter.GetBytes(Place2Channel0EvaluationVector.Data)[0]; }
		}

		public byte Place2Channel1EvaluationByte
		{
			get { return BitConverter.GetBytes(Place2Channel1EvaluationVector.Data)[0]; }
		}

		public void SetEvaluatedResult(Places place, EvaluatedResult result)
		{
			// QualityFour results are dropped before the state is checked, so even an invalid
			// QualityFour result sets no bit.
			if (result.Quality == EvaluatedResultQuality.QualityFour)
				return;
			var channel = result.ChannelNumber;
			// Only channels 2 and above are caught here; a negative channel passes this check and
			// is rejected later by SetValue. Example: Place2, channel 1 with a valid QualityThree
			// result sets Ev2 in the Place2 channel 1 vector, so Place2Channel1EvaluationByte
			// becomes 4 if nothing else was set.
			if (channel >= 2)
				throw new ArgumentOutOfRangeException("channel " + channel + " not supported");

			SetValue(place, channel, GetSection(result), true);
		}

		/// <summary>
		/// Any result whose state is not Valid maps to NE, whatever its quality. For valid results,
		/// QualityOne, QualityTwo and QualityThree map to Ev0, Ev1 and Ev2, while QualityFour and
		/// unlisted qualities map to Ev3. A QualityFour result that comes through
		/// SetEvaluatedResult never reaches this method.
		/// </summary>
		protected BitVector32.Section GetSection(EvaluatedResult result)
		{
			BitVector32.Section section = default(BitVector32.Section);

			if (result.State == ResultState.Valid)
			{
				switch (result.Quality)
				{
					case EvaluatedResultQuality.QualityOne:
						section = Ev0;
						break;
					case EvaluatedResultQuality.QualityTwo:
						section = Ev1;
						break;
					case EvaluatedResultQuality.QualityThree:
						section = Ev2;
						break;
					case EvaluatedResultQuality.QualityFour:
					default:
						section = Ev3;
						break;
				}
			}
			else
			{
				section = NE;
			}
			return section;
		}

		/// <summary>
		/// Writes the same bit on both channels of the place, channel 0 first.
		/// </summary>
		public void SetValue(Places place, BitVector32.Section section, bool value)
		{
			SetValue(place, 0, section, value);
			SetValue(place, 1, section, value);
		}

		/// <summary>
		/// Writing true sets the bit and writing false clears it. The other bits of the vector keep
		/// their values.
		/// </summary>
		public void SetValue(Places place, int channel, BitVector32.Section section, bool value)
		{
			switch (place)
			{
				case Places.Place1:
					switch(channel)
					{
						case 0:
							Place1Channel0EvaluationVector[section] = Convert.ToInt32(value);
							break;
						case 1:
							Place1Channel1EvaluationVector[section] = Convert.ToInt32(value);
							break;
						default:
							throw new ArgumentOutOfRangeException("channel " + channel + " not supported for place 1");
					}
					break;
				default:
					switch (channel)
					{
						case 0:
							Place2Channel0EvaluationVector[section] = Convert.ToInt32(value);
							break;
						case 1:
							Place2Channel1EvaluationVector[section] = Convert.ToInt32(value);
							break;
						default:
							throw new ArgumentOutOfRangeException("channel " + channel + " not supported for place 2");
					}
					break;
			}
		}

		/// <summary>
		/// Resets channel 0 and then channel 1 of the place.
		/// </summary>
		public void ResetAll(Places place)
		{
			ResetAll(place, 0);
			ResetAll(place, 1);
		}

		/// <summary>
		/// Replaces the vector with a new zeroed one, which clears all eight bits at once,
		/// including CM and the reserved bits.
		/// </summary>
		public void ResetAll(Places place, int channel)
		{
			switch (place)
			{
				case Places.Place1:
					switch (channel)
					{
						case 0:
							Place1Channel0EvaluationVector = new SafeBitVector32(0);
							break;
						case 1:
							Place1Channel1EvaluationVector = new SafeBitVector32(0);
							break;
						default:
							throw new ArgumentOutOfRangeException("channel " + channel + " not supported for place 1");
					}
					break;
				default:
					switch (channel)
					{
						case 0:
							Place2Channel0EvaluationVector = new SafeBitVector32(0);
							break;
						case 1:
							Place2Channel1EvaluationVector = new SafeBitVector32(0);
							break;
						default:
							throw new ArgumentOutOfRangeException("channel " + channel + " not supported for place 2");
					}
					break;
			}
		}

		#endregion
	}
}
