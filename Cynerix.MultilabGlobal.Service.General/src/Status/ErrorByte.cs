/*
 * Holds one error byte per place, with each bit a separate error flag addressed by a one-bit
 * BitVector32 section, and exposes a single shared instance through Instance. Callers set or clear
 * single flags with SetValue, read the packed bytes through Place1ErrorByte and Place2ErrorByte,
 * and clear all of a place's flags with ResetAll. Any place value that is not Place1 is written to
 * the Place2 vector.
 */
#region using

using System;
using System.Collections.Specialized;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.Status
{
	public class ErrorByte
	{
		#region public properties

		/// <summary>
		/// Chained one-bit sections take bits 0 to 7 in declaration order. Their values are NoCJC
		/// 1, TCBreak 2, OOR 4, HWERR 8, WirelessError 16, Reserved 32, NoEval 64 and B400 128.
		/// </summary>
		public static readonly BitVector32.Section NoCJC = BitVector32.CreateSection(1);
		public static readonly BitVector32.Section TCBreak = BitVector32.CreateSection(1, NoCJC);
		public static readonly BitVector32.Section OOR = BitVector32.CreateSection(1, TCBreak);
		public static readonly BitVector32.Section HWERR = BitVector32.CreateSection(1, OOR);
		public static readonly BitVector32.Section WirelessError = BitVector32.CreateSection(1, HWERR);
		public static readonly BitVector32.Section Reserved = BitVector32.CreateSection(1, WirelessError);
		public static readonly BitVector32.Section NoEval = BitVector32.CreateSection(1, Reserved);
		public static readonly BitVector32.Section B400 = BitVector32.CreateSection(1, NoEval);

		#endregion

		#region fields

		private SafeBitVector32 Place1ErrorVector = new SafeBitVector32(0);
		private SafeBitVector32 Place2ErrorVector = new SafeBitVector32(0);

		#endregion

		#region singleton

		public static ErrorByte Instance
		{
			get { return Nested.Configurator; }
		}

		private class Nested
		{
			internal static readonly ErrorByte Configurator = new ErrorByte();
		}

		#endregion

		#region public functions

		/// <summary>
		/// On a little-endian machine this is the low byte of the packed vector, which holds bits 0
		/// to 7.
		/// </summary>
		public byte Place1ErrorByte
		{
			get { return BitConverter.GetBytes(Place1ErrorVector.Data)[0]; }
		}

		public byte Place2ErrorByte
		{
			get { return BitConverter.GetBytes(Place2ErrorVector.Data)[0]; }
		}

		/// <summary>
		/// A section only names a bit position, so the argument should be one of this class's
		/// fields; a section from another status class would hit whatever bit sits at the same
		/// position. Example: setting OOR and TCBreak to true on Place1 makes Place1ErrorByte 6.
		/// </summary>
		public void SetValue(Places place, BitVector32.Section section, bool value)
		{
			switch (place)
			{
				case Places.Place1:
					Place1ErrorVector[section] = Convert.ToInt32(value);
					break;
				default:
					Place2ErrorVector[section] = Convert.ToInt32(value);
					break;
			}
		}

		/// <summary>
		/// Clears the eight flags one by one. As in SetValue, every value other than Place1 resets
		/// the Place2 vector.
		/// </summary>
		public void ResetAll(Places place)
		{
			switch (place)
			{
				case Places.Place1:
					Place1ErrorVector[NoCJC] = Convert.ToInt32(false);
					Place1ErrorVector[TCBreak] = Convert.ToInt32(false);
					Place1ErrorVector[OOR] = Convert.ToInt32(false);
					Place1ErrorVector[HWERR] = Convert.ToInt32(false);
					Place1ErrorVector[WirelessError] = Convert.ToInt32(false);
					Place1ErrorVector[Reserved] = Convert.ToInt32(false);
					Place1ErrorVector[NoEval] = Convert.ToInt32(false);
					Place1ErrorVector[B400] = Convert.ToInt32(false);
					break;
				default:
					Place2ErrorVector[NoCJC] = Convert.ToInt32(false);
					Place2ErrorVector[TCBreak] = Convert.ToInt32(false);
					Place2ErrorVector[OOR] = Convert.ToInt32(false);
					Place2ErrorVector[HWERR] = Convert.ToInt32(false);
					Place2ErrorVector[WirelessError] = Convert.ToInt32(false);
					Place2ErrorVector[Reserved] = Convert.ToInt32(false);
					Place2ErrorVector[NoEval] = Convert.ToInt32(false);
					Place2ErrorVector[B400] = Convert.ToInt32(false);
					break;
			}
		}

		#endregion
	}
}
