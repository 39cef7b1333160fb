/*
 * Holds one thermocouple's polynomial tables: voltage-to-temperature ranges with their underflow
 * limit, cold-junction ranges, and temperature-to-voltage ranges. The counts are stored separately
 * from the arrays, and the converter loops up to each count, so no count may exceed the length of
 * its array.
 */
namespace Cynerix.iM2.Utils.TempConversion
{
	internal class ThermoFunction
	{
		public int RangeCount { get; private set; }

		public double RangeUnderflowLimit { get; private set; }

		public ThermoRange[] Ranges { get; private set; }

		public int CjcRangeCount { get; private set; }

		public ThermoRange[] CjcFunc { get; private set; }

        public int TempToMvRangeCount { get; private set; }

        public ThermoRange[] TempToMvFunc { get; private set; }

        public ThermoFunction(int rangeCount, double rangeUnderflowLimit, ThermoRange[] ranges, int cjcRangeCount,
		                      ThermoRange[] cjcFunc, int? tempToMvRangeCount = null, ThermoRange[] tempToMvFunc = null)
		{
			RangeCount = rangeCount;
			RangeUnderflowLimit = rangeUnderflowLimit;
			Ranges = ranges;
			CjcRangeCount = cjcRangeCount;
			CjcFunc = cjcFunc;

            // If the temperature-to-voltage count or array is left out, the cold-junction one is
            // reused, so ConvertToMicroVolt then evaluates the CJC polynomials.
            if (!tempToMvRangeCount.HasValue)
            {
                TempToMvRangeCount = cjcRangeCount;
            }
            else
            {
                TempToMvRangeCount = tempToMvRangeCount.Value;
            }

		    if (tempToMvFunc == null)
		    {
                TempToMvFunc = cjcFunc;
		    }
            else
            {
                TempToMvFunc = tempToMvFunc;
            }
		}
	}
}
