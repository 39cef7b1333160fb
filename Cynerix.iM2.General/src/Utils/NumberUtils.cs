/*
 * Counts a double's decimal places from the text of its fractional part: 3.25 gives "0.25", length
 * 4 minus 2, so 2.
 */
using System;

namespace Cynerix.iM2.General.Utils
{
	public static class NumberUtils
	{
		public static int CalculateNumberOfDecimals(double value)
		{
			int numberOfDecimals = Math.Abs(value - (int)value).ToString().Length - 2;
			if (numberOfDecimals >= 0)
				return numberOfDecimals;
			return 0;
		}
	}
}
