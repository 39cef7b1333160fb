using Cynerix.iM2.Utils.ResistanceCalculation;
using Xunit;

namespace Cynerix.iM2.Utils.Tests
{
    public class ResistanceCalculatorTests
    {
        /// <summary>
        /// int.MaxValue as a double. This is the result for an open sensor or for burnout turned
        /// off.
        /// </summary>
        private const double OpenSensor = 2147483647;

        /// <summary>
        /// The expected values fit Ri·V/(Vb−V): 1000·0.5/1.5 = 333.33 and 374000·(−0.1)/(−1.4) =
        /// 26714.29. A voltage of the opposite sign gives 0, and a voltage past Vb gives
        /// OpenSensor.
        /// </summary>
        [Theory]
        [InlineData(true, 1000, 2.0, 0.5, 333.33)]
        [InlineData(true, 374000, -1.5, -0.1, 26714.29)]
        [InlineData(true, 1000, 2.0, -0.5, 0)]
        [InlineData(true, 1000, 2.0, 2.5, OpenSensor)]
        [InlineData(false, 1000, 2.0, 0.5, OpenSensor)]
        public void CalculateResistance_WithBurnoutOnAndOff(bool burnout, double internalResistance, double burnoutVoltage, double voltage, double expected)
        {
            var calculator = new ResistanceCalculator
            {
                BurnoutEnabled = burnout,
                InternalResistance = internalResistance,
                BurnoutVoltage = burnoutVoltage
            };

            Assert.Equal(expected, calculator.CalculateResistance(voltage), 2);
        }
    }
}
