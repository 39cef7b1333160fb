using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Status;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class StatusTests
    {
        [Fact]
        public void StatusWordPacksFlagsProbeCharAndPlaceForLevel2()
        {
            var word = new StatusWord();
            word.SetValue(Places.Place1, StatusWord.RedSection, true);
            word.SetValue(Places.Place1, StatusWord.BathLevelSection, true);
            word.SetValue(Places.Place1, StatusWord.ProbeTypeCharSection, 'C');

            // Byte 0 holds the flags (0x21 is the two bits set above), byte 2 the probe character
            // and byte 3 the place number. An untouched place shows 'N'.
            Assert.Equal(new byte[] { 0x21, 0x00, (byte)'C', 0x01 }, word.Place1StatusWord);
            Assert.Equal(new byte[] { 0x00, 0x00, (byte)'N', 0x02 }, word.Place2StatusWord);
            Assert.Equal('C', word.GetValue<char>(Places.Place1, StatusWord.ProbeTypeCharSection));
            Assert.True(word.GetValue<bool>(Places.Place1, StatusWord.BathLevelSection));
            // Setting an unchanged value reports no change.
            Assert.False(word.SetValue(Places.Place1, StatusWord.RedSection, true));
        }

        [Fact]
        public void StatusWordChangedCarriesTheErrorByteOfThePlace()
        {
            // ErrorByte.Instance is shared, so Place2 is reset at the end to keep these bits from
            // other tests.
            ErrorByte.Instance.SetValue(Places.Place2, ErrorByte.TCBreak, true);
            ErrorByte.Instance.SetValue(Places.Place2, ErrorByte.HWERR, true);

            var argument = StatusWord.StatusWordChanged(Places.Place2);

            Assert.Equal(Places.Place2, argument.Place);
            // 0x0A is the two bits set above, TCBreak and HWERR.
            Assert.Equal(0x0A, argument.ErrorByte);
            ErrorByte.Instance.ResetAll(Places.Place2);
            Assert.Equal(0, ErrorByte.Instance.Place2ErrorByte);
        }
    }
}
