using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class DataEntityTests
    {
        [Fact]
        public void EditSessionCancelRestoresAndEndKeeps()
        {
            var setting = new EthernetSetting { Port = 5000, FirstAddressBlock = 192 };
            setting.HasChanges = false;

            setting.BeginEdit();
            setting.Port = 6000;
            setting.FirstAddressBlock = 10;
            Assert.True(setting.HasChanges);
            setting.CancelEdit();

            Assert.Equal(5000, setting.Port);
            Assert.Equal(192, setting.FirstAddressBlock);
            Assert.False(setting.HasChanges);

            setting.BeginEdit();
            setting.Port = 6000;
            setting.EndEdit();
            setting.CancelEdit();

            Assert.Equal(6000, setting.Port);
            Assert.True(setting.HasChanges);
        }

        [Theory]
        [InlineData(999, false)]
        [InlineData(1000, true)]
        [InlineData(65535, true)]
        [InlineData(65536, false)]
        public void PortRangeRule(int port, bool valid)
        {
            var setting = new EthernetSetting { Port = port };

            Assert.Equal(valid, string.IsNullOrEmpty(setting["Port"]));
            Assert.Equal(valid, setting.IsValid());
        }

        [Fact]
        public void RangeRuleMessage()
        {
            Assert.Equal("should be in range [1000;65535]", new EthernetSetting { Port = 1 }["Port"]);
        }
    }
}
