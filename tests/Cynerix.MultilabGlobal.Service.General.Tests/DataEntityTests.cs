using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.General.Tests
{
    public class DataEntityTests
    {
        [Fact]
        public void EditSessionCancelRestoresAndEndKeeps()
        {
            var setting = new EthernetSetting { Port = 5000, FirstAddressBlock = 192 };
            // Start unchanged so that the flag CancelEdit restores can be checked as false.
            setting.HasChanges = false;

            setting.BeginEdit();
            setting.Port = 6000;
            setting.FirstAddressBlock = 10;
            Assert.True(setting.HasChanges);
            // CancelEdit restores every value, and the HasChanges flag, as they were at BeginEdit.
            setting.CancelEdit();

            Assert.Equal(5000, setting.Port);
            Assert.Equal(192, setting.FirstAddressBlock);
            Assert.False(setting.HasChanges);

            setting.BeginEdit();
            setting.Port = 6000;
            setting.EndEdit();
            // After EndEdit no session is left, so CancelEdit keeps the committed port and flag.
            setting.CancelEdit();

            Assert.Equal(6000, setting.Port);
            Assert.True(setting.HasChanges);
        }

        /// <summary>
        /// Both ends of the inclusive range [1000;65535], and one past each end.
        /// </summary>
        [Theory]
        [InlineData(999, false)]
        [InlineData(1000, true)]
        [InlineData(65535, true)]
        [InlineData(65536, false)]
        public void PortRangeRule(int port, bool valid)
        {
            var setting = new EthernetSetting { Port = port };

            // The indexer gives the property's error message; null or empty means valid.
            Assert.Equal(valid, string.IsNullOrEmpty(setting["Port"]));
            Assert.Equal(valid, setting.IsValid());
        }

        [Fact]
        public void RangeRuleMessage()
        {
            Assert.Equal("should be in range [1000;65535]", new EthernetSetting { Port = 1 }["Port"]);
        }

        [Fact]
        public void BathLevelThresholdIsEditedInTheStoredIntegerValue()
        {
            // Parameter 79 has type 'I': its value is in the integer slot, the decimal slot is empty.
            var parameters = new SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>>();
            foreach (Places place in new[] { Places.Place1, Places.Place2 })
            {
                parameters[place] = new SerializableDictionary<int, UsedParameter>();
                foreach (int id in Enum.GetValues(typeof(ParameterNumbers)))
                    parameters[place][id] = new UsedParameter { ParamNameId = id, ParamBitValue = true, ParamIntegerValue = 1, ParamDecimalValue = 1,
                        DefaultParamIntegerValue = 1, DefaultParamDecimalValue = 1, MaximumValue = 100 };
                parameters[place][79].ParamIntegerValue = 30;
                parameters[place][79].DefaultParamIntegerValue = 10;
                // With the decimal slot null, the 30 read back can only come from the integer
                // slot.
                parameters[place][79].ParamDecimalValue = null;
            }
            var configuration = new BathlevelConfiguration();

            configuration.BeginEdit(ref parameters);
            Assert.Equal(30, configuration.DetectionTempThresholdPlace1);
            configuration.DetectionTempThresholdPlace1 = 40;
            // EndEdit writes back through the same dictionary passed by ref.
            configuration.EndEdit(ref parameters);

            Assert.Equal(40, parameters[Places.Place1][79].ParamIntegerValue);
        }

        [Fact]
        public void DisplayValuesAfterADuplicateKeepTheirLinks()
        {
            var display = new ModelApplicationDisplay
            {
                DisplayValues = new List<DisplayVariableType> { new DisplayVariableType("T", "T", 5, false), new DisplayVariableType("T", "T", 5, false), new DisplayVariableType("O", "O", 7, false) },
                EvaluationTypeList = new ObservableCollection<EvaluationLink>()
            };

            // The second "T" with id 5 gives no link, and the sequence ids stay consecutive: O
            // gets 1, not 2.
            List<EvaluationLink> links = display.MergeDisplaySettingsIntoEvaluationLinks(new List<EvaluationLink>(), 1);

            Assert.Equal(new[] { 5, 7 }, links.Select(l => l.EvaluationTypeId));
            Assert.Equal(new[] { 0, 1 }, links.Select(l => l.DisplaySequenceId));
        }
    }
}
