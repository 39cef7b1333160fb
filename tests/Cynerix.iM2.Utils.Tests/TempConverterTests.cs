using Cynerix.iM2.Utils;
using Cynerix.iM2.Utils.TempConversion;
using Xunit;

namespace Cynerix.iM2.Utils.Tests
{
    public class TempConverterTests
    {
        // Reference values: NIST ITS-90 thermocouple tables (reference junction at 0 °C).
        [Theory]
        [InlineData(ThermoType.IPTS90K, 100, 4096)]
        [InlineData(ThermoType.IPTS90J, 100, 5269)]
        [InlineData(ThermoType.IPTS90J, 800, 45494)]
        [InlineData(ThermoType.IPTS90E, 500, 37005)]
        [InlineData(ThermoType.IPTS90T, 300, 14862)]
        [InlineData(ThermoType.IPTS90N, 1000, 36256)]
        [InlineData(ThermoType.IPTS90S, 1000, 9587)]
        [InlineData(ThermoType.IPTS90R, 1500, 17451)]
        [InlineData(ThermoType.IPTS90B, 1500, 10099)]
        public void EmfToTemperatureAndBack_MatchTheStandardTable(ThermoType type, double celsius, double microVolt)
        {
            var converter = new TempConverter { ThermoType = type };

            // Temperature must match to 0.1 °C, and the emf back within ±1 µV.
            Assert.Equal(celsius, converter.ConvertToTemp(microVolt, 0), 1);
            Assert.InRange(converter.ConvertToMicroVolt(celsius, 0), microVolt - 1, microVolt + 1);
        }

        [Fact]
        public void TypeD_CoversTheWholeRangeUpTo2315C()
        {
            var converter = new TempConverter { ThermoType = ThermoType.IPTS68D };

            // 34990 µV and 39505 µV are expected near 1949 °C and near the 2315 °C top of the
            // range.
            Assert.InRange(converter.ConvertToTemp(34990, 0), 1948.5, 1950);
            Assert.InRange(converter.ConvertToTemp(39505, 0), 2314, 2316);
        }

        /// <summary>
        /// With compensation, 3096 µV and a 25 °C junction give the same 99.97 °C as 4096 µV
        /// without it, so the junction's emf is added back. 99.97 °C is 211.95 °F. A NaN junction
        /// temperature gives double.MaxValue, and −6000 µV gives double.MinValue.
        /// </summary>
        [Theory]
        [InlineData(false, TempUnit.Celsius, 4096, 0, 99.97)]
        [InlineData(true, TempUnit.Celsius, 3096, 25, 99.97)]
        [InlineData(true, TempUnit.Fahrenheit, 3096, 25, 211.95)]
        [InlineData(true, TempUnit.Celsius, 3096, double.NaN, double.MaxValue)]
        [InlineData(false, TempUnit.Celsius, -6000, 0, double.MinValue)]
        public void ColdJunctionCompensationAndLimits(bool compensate, TempUnit unit, double microVolt, double cjTemp, double expected)
        {
            var converter = new TempConverter { ThermoType = ThermoType.IPTS90K, CjCompensation = compensate, TempUnit = unit };

            Assert.Equal(expected, converter.ConvertToTemp(microVolt, cjTemp), 2);
        }
    }
}
