/*
 * Keeps one status byte, for Place1 only, where bit 0 flags a below-400 error and bit 7 is a
 * heartbeat that flips on each ToggleHeartBeat call. A single shared instance is reached through
 * Instance. GetPlaceByte reads the packed byte, and ResetAll clears every bit except the
 * heartbeat.
 */
#region using

using System;
using System.Collections.Specialized;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.Status
{
	public class QuikTapStatusByte
	{
		#region public properties

		/// <summary>
		/// Chained one-bit sections: Below400 is bit 0 (value 1), SectionBit1 to SectionBit6 are
		/// bits 1 to 6, and HeartBeat is bit 7 (value 128).
		/// </summary>
		public static readonly BitVector32.Section Below400 = BitVector32.CreateSection(1);
		public static readonly BitVector32.Section SectionBit1 = BitVector32.CreateSection(1, Below400);
		public static readonly BitVector32.Section SectionBit2 = BitVector32.CreateSection(1, SectionBit1);
		public static readonly BitVector32.Section SectionBit3 = BitVector32.CreateSection(1, SectionBit2);
		public static readonly BitVector32.Section SectionBit4 = BitVector32.CreateSection(1, SectionBit3);
		public static readonly BitVector32.Section SectionBit5 = BitVector32.CreateSection(1, SectionBit4);
		public static readonly BitVector32.Section SectionBit6 = BitVector32.CreateSection(1, SectionBit5);
		public static readonly BitVector32.Section HeartBeat = BitVector32.CreateSection(1, SectionBit6);
		private SafeBitVector32 _place1InfoVector = new SafeBitVector32(0);

		#endregion

		#region public properties

		public static QuikTapStatusByte Instance
		{
			get { return Nested.Configurator; }
		}

		#endregion

		#region public functions

		/// <summary>
		/// HeartBeat is not cleared here, so its current value survives a reset. Places other than
		/// Place1 change nothing.
		/// </summary>
		public void ResetAll(Places place)
		{
			switch (place)
			{
				case Places.Place1:
					_place1InfoVector[Below400] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit1] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit2] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit3] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit4] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit5] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit6] = Convert.ToInt32(false);
					break;
			}
		}

		/// <summary>
		/// Sets the bit in the Place1 vector whatever place is passed.
		/// </summary>
		public void SetErrorBelow400(Places place)
		{
			_place1InfoVector[Below400] = 1;
		}

		/// <summary>
		/// Returns the low byte on a little-endian machine, and 0 for any other place. Example:
		/// after SetErrorBelow400 and one ToggleHeartBeat the byte is 129.
		/// </summary>
		public byte GetPlaceByte(Places place)
		{
			switch (place)
			{
				case Places.Place1:
					return BitConverter.GetBytes(_place1InfoVector.Data)[0];
				default:
					return 0;
			}
		}

		/// <summary>
		/// Flips bit 7, so the byte goes up and down by 128 on successive calls.
		/// </summary>
		public void ToggleHeartBeat()
		{
			_place1InfoVector[HeartBeat] = _place1InfoVector[HeartBeat] == 0 ? 1 : 0;
		}

		#endregion

		private class Nested
		{
			internal static readonly QuikTapStatusByte Configurator = new QuikTapStatusByte();
		}
	}
}
