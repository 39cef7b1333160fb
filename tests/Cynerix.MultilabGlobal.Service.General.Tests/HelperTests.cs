using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Cryptography;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Crc32Mpeg2CheckValueAndSampleCrc()
        {
            var crc = new MelvoroCRC32();
            // CRC-32/MPEG-2 uses no reflection, an initial value of all ones and no final XOR.
            // 0x0376E6E7 is its check value for "123456789".
            var model = new CRCModel { Width = 32, Poly = 0x04C11DB7UL, InitValue = 0xFFFFFFFF, ReflectInput = false, ReflectOutput = false, OutputXOR = 0 };
            crc.Init(model);
            foreach (byte b in Encoding.ASCII.GetBytes("123456789"))
                crc.Next(model, b);

            Assert.Equal(0x0376E6E7UL, crc.CRC(model));
            Assert.Equal(new byte[] { 0xDA, 0x1B }, new SampleCrc().ComputeHash(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
        }

        [Fact]
        public void ByteHelpers()
        {
            // Bytes are swapped in pairs: 1,2,3,4 becomes 2,1,4,3.
            Assert.Equal(new byte[] { 2, 1, 4, 3 }, ByteConverter.SwapLoByteHiByte(new byte[] { 1, 2, 3, 4 }));
            Assert.Equal((ushort)0xA5F0, ByteConverter.GetValue(ByteConverter.GetBools(0xA5F0)));
            // One byte per character: "é" is the single byte 0xE9, not the two bytes UTF-8 would
            // give.
            Assert.Equal(new byte[] { 0x41, 0xE9 }, ByteConverter.Convert("Aé"));
            Assert.Equal("Aé", ByteConverter.Convert(new byte[] { 0x41, 0xE9 }));
        }
    }
}
