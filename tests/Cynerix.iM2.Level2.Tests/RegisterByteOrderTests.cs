using System;
using System.Linq;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab;
using Cynerix.iM2.Level2.Utils;
using Xunit;

namespace Cynerix.iM2.Level2.Tests
{
    public class RegisterByteOrderTests
    {
        /// <summary>
        /// Built as 031's fixed register layouts are: blocks added, the collection's order applied with
        /// SetByteOrder, then the image written (Apply) and read back (Accept).
        /// </summary>
        [Theory]
        [InlineData(ByteOrder.NetInt16Float, "1234" + "0038CEFC" + "3FC00000")]
        [InlineData(ByteOrder.NetInt16, "1234" + "FCCE3800" + "0000C03F")]
        public void NetOrdersPut16BitValuesAndForNetInt16FloatAlsoWiderOnesMsbFirst(ByteOrder order, string expectedHex)
        {
            // Capacity 10 matches the image: 2 bytes of status, 4 of time and 4 of result.
            var collection = new RegisterTelegramBlockCollection { Capacity = 10, IsCollating = false, IsGuarding = true };
            var status = new StatusBlockInt16 { PlaceId = 0 };
            var time = new MeasurementUtcTimeBlock { PlaceId = 0 };
            var result = new ResultBlock { PlaceId = 0, ResultName = "Tmp" };
            collection.AddRange(status, time, result);
            // Called after AddRange, so every block already in the collection takes the order.
            collection.SetByteOrder(order);
            Assert.All(collection, block => Assert.Equal(order, block.ByteOrder));

            // Expected hex: status 0x1234, then 3723004 ms = 0x0038CEFC, then 1.5f = 0x3FC00000.
            // NetInt16 still puts the 16-bit value MSB first, but writes both wider values
            // little-endian.
            status.SetValue((ushort)0x1234);
            time.SetDateTime(new DateTime(2024, 1, 1, 1, 2, 3, 4));
            result.SetValue(1.5f);
            var image = new byte[10];
            collection.Apply(image, 0);
            Assert.Equal(expectedHex, string.Concat(image.Select(b => b.ToString("X2"))));

            collection.MarkAs(DataState.Unused);
            collection.Accept(image, 0);
            Assert.Equal((ushort)0x1234, status.GetValue<ushort>());
            // Time of day in milliseconds: 3600000 + 120000 + 3000 + 4.
            Assert.Equal(3723004u, time.GetValue<uint>());
            Assert.Equal(1.5f, result.GetValue<float>());
        }
    }
}
