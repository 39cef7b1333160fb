/*
 * Keeps one status byte each for Place1 and Place2 that records the outcomes of results with one
 * particular name, with each outcome packed into its own bit of a SafeBitVector32. Callers reach
 * the shared object through Instance and feed results in with SetEvaluatedResult, which only ever
 * sets bits. They read the packed value with GetPlaceByte. ResetAll is the only code here that
 * returns bits to zero, so bits build up across many results until a reset.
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
	public class BathLevelEmfInfoByte
	{
		#region fields

		/// <summary>
		/// Each one-bit section is chained to the one before it, so the eight sections take bits 0
		/// to 7 in declaration order. SectionNoEvaluation is bit 0 (value 1), SectionQuality1 is
		/// bit 1 (value 2), SectionQuality2 is bit 2 (value 4), and so on up to SectionBit7 at bit
		/// 7 (value 128).
		/// </summary>
		public static readonly BitVector32.Section SectionNoEvaluation = BitVector32.CreateSection(1);
		public static readonly BitVector32.Section SectionQuality1 = BitVector32.CreateSection(1, SectionNoEvaluation);
		public static readonly BitVector32.Section SectionQuality2 = BitVector32.CreateSection(1, SectionQuality1);
		public static readonly BitVector32.Section SectionBit3 = BitVector32.CreateSection(1, SectionQuality2);
		public static readonly BitVector32.Section SectionBit4 = BitVector32.CreateSection(1, SectionBit3);
		public static readonly BitVector32.Section SectionBit5 = BitVector32.CreateSection(1, SectionBit4);
		public static readonly BitVector32.Section SectionBit6 = BitVector32.CreateSection(1, SectionBit5);
		public static readonly BitVector32.Section SectionBit7 = BitVector32.CreateSection(1, SectionBit6);
		/// <summary>
		/// Both vectors start at zero and are shared by every caller, because the class is used
		/// through its single Instance.
		/// </summary>
		private SafeBitVector32 _place1InfoVector = new SafeBitVector32(0);
		private SafeBitVector32 _place2InfoVector = new SafeBitVector32(0);

		#endregion

		#region public properties

		public static BathLevelEmfInfoByte Instance
		{
			get { return Nested.Configurator; }
		}

		#endregion

		#region public functions

		/// <summary>
		/// Clears all eight bits for the given place. Any place other than Place1 or Place2 leaves
		/// both vectors untouched.
		/// </summary>
		public void ResetAll(Places place)
		{
			switch (place)
			{
				case Places.Place1:
					_place1InfoVector[SectionQuality1] = Convert.ToInt32(false);
					_place1InfoVector[SectionQuality2] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit3] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit4] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit5] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit6] = Convert.ToInt32(false);
					_place1InfoVector[SectionNoEvaluation] = Convert.ToInt32(false);
					_place1InfoVector[SectionBit7] = Convert.ToInt32(false);
					break;
				case Places.Place2:
					_place2InfoVector[SectionQuality1] = Convert.ToInt32(false);
					_place2InfoVector[SectionQuality2] = Convert.ToInt32(false);
					_place2InfoVector[SectionBit3] = Convert.ToInt32(false);
					_place2InfoVector[SectionBit4] = Convert.ToInt32(false);
					_place2InfoVector[SectionBit5] = Convert.ToInt32(false);
					_place2InfoVector[SectionBit6] = Convert.ToInt32(false);
					_place2InfoVector[SectionNoEvaluation] = Convert.ToInt32(false);
					_place2InfoVector[SectionBit7] = Convert.ToInt32(false);
					break;
			}
		}

		public bool SetEvaluatedResult(Places place, EvaluatedResult result)
		{
			// A result with any other name is rejected with false and changes nothing.
			if (result.Name != "BLpBHt")
				return false;

			BitVector32.Section section;
			// A result that is not Valid marks the no-evaluation bit whatever its quality. A valid
			// result picks its bit by quality, and QualityFour or any unlisted quality returns
			// false without writing anything.
			if (result.State != ResultState.Valid)
				section = SectionNoEvaluation;
			else
			{
				switch (result.Quality)
				{
					case EvaluatedResultQuality.QualityOne:
						section = SectionQuality1;
						break;
					case EvaluatedResultQuality.QualityTwo:
						section = SectionQuality2;
						break;
					case EvaluatedResultQuality.QualityFour:
					default:
						//unsupported state!!
						return false;
				}
			}

			// The chosen bit is added to what is already there, so earlier bits stay set. Example:
			// on Place1, a valid QualityOne result followed by an invalid one sets bits 1 and 0,
			// so GetPlaceByte returns 3.
			switch (place)
			{
				case Places.Place1:
					_place1InfoVector[section] = 1;
					break;
				case Places.Place2:
					_place2InfoVector[section] = 1;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns bits 0 to 7 of the place's vector, since on a little-endian machine element 0 of
		/// BitConverter.GetBytes is the low byte. An unknown place gives 0.
		/// </summary>
		public byte GetPlaceByte(Places place)
		{
			switch (place)
			{
				case Places.Place1:
					return BitConverter.GetBytes(_place1InfoVector.Data)[0];
				case Places.Place2:
					return BitConverter.GetBytes(_place2InfoVector.Data)[0];
				default:
					return 0;
			}
		}

		#endregion

		private class Nested
		{
			internal static readonly BathLevelEmfInfoByte Configurator = new BathLevelEmfInfoByte();
		}
	}
}
