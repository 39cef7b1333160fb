using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Simulation.Tests
{
    /// <summary>
    /// TapTip's wire break rule: usable results on both channels clear a wire break; otherwise a
    /// channel treated as WARNING downgrades it to a warning. Other codes pass through.
    /// </summary>
    [Collection(SettingsCollection.Name)]
    public class WireBreakErrorCodeTests
    {
        /// <summary>
        /// The rows cover each outcome: a usable second channel clears the wire break, an unusable
        /// one under StartToEnd keeps it, one treated as WARNING downgrades it, and any other code
        /// passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData(ErrorCode.WIRE_BREAK, EvaluationType.StartToEnd, true, ErrorCode.NO_ERROR)]
        [InlineData(ErrorCode.WIRE_BREAK, EvaluationType.StartToEnd, false, ErrorCode.WIRE_BREAK)]
        [InlineData(ErrorCode.WIRE_BREAK, EvaluationType.WARNING, false, ErrorCode.WIRE_BREAK_WARNING)]
        [InlineData(ErrorCode.NO_CJC, EvaluationType.WARNING, false, ErrorCode.NO_CJC)]
        public void WireBreakIsClearedDowngradedOrKept(ErrorCode error, EvaluationType secondaryTreatment, bool secondaryUsable, ErrorCode expected)
        {
            // These are the shared current parameters, changed in place, so the class sits in the
            // settings collection and does not run beside other tests that use them.
            var parameters = SystemConfigurator.Instance.GetCurrentParameterValues[Places.Simulation];
            parameters[(int)ParameterName.PRIMARY_WIRE_BREAK_EVALUATION_TYPE] = new UsedParameter { ParamValueType = "I", ParamIntegerValue = (int)EvaluationType.StartToEnd };
            parameters[(int)ParameterName.SECONDARY_WIRE_BREAK_EVALUATION_TYPE] = new UsedParameter { ParamValueType = "I", ParamIntegerValue = (int)secondaryTreatment };
            var measurement = new Measurement();
            // The first channel is always usable. Only the second channel's quality and wire break
            // treatment vary between rows.
            foreach (var quality in new[] { EvaluatedResultQuality.QualityOne, secondaryUsable ? EvaluatedResultQuality.QualityTwo : EvaluatedResultQuality.Error })
            {
                // Numbered from the count as it grows (0, then 1), so the second channel added is
                // the one the secondary settings apply to.
                var channel = new Channel { ChannelNumber = measurement.Channels.Count };
                channel.EvaluatedResults.Add(new EvaluatedResult { Quality = quality });
                measurement.AddChannel(channel);
            }

            Assert.Equal(expected, WireBreakErrorCodeHelper.DetermineErrorCode(Places.Simulation, error, measurement));
        }
    }
}
