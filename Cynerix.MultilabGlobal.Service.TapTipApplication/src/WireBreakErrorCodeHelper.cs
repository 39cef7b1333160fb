/*
 * Maps a channel error to the code reported after a wire break. It weighs whether each channel
 * still has a usable evaluated result and how each channel's wire break is configured to be
 * treated.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication
{
    public class WireBreakErrorCodeHelper
    {
        public static ErrorCode DetermineErrorCode(Places place, ErrorCode errorCode, Measurement measurement)
        {
            if (errorCode == ErrorCode.NO_ERROR) return errorCode;
            // Only WIRE_BREAK is reinterpreted; every other code, NO_ERROR included, is returned
            // as given.
            if (errorCode != ErrorCode.WIRE_BREAK) return errorCode;

            // A result counts as usable when its quality is anything but Error; an empty list
            // counts as unusable.
            var primaryChannelHasUsableResult = measurement.Channels[0].EvaluatedResults.Any(r => r.Quality != EvaluatedResultQuality.Error);
            var secondaryChannelHasUsableResult = measurement.Channels[1].EvaluatedResults.Any(r => r.Quality != EvaluatedResultQuality.Error);

            var primaryChannelWireBreakTreatment = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(place, ParameterName.PRIMARY_WIRE_BREAK_EVALUATION_TYPE);
            var secondaryChannelWireBreakTreatment = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(place, ParameterName.SECONDARY_WIRE_BREAK_EVALUATION_TYPE);
            // Despite the name, this is true when every channel without a usable result has its
            // wire break treatment configured as a warning.
            var primaryChannelWireBreakAndAllWireBreakResult = (primaryChannelHasUsableResult || primaryChannelWireBreakTreatment == EvaluationType.WARNING) && (secondaryChannelHasUsableResult || secondaryChannelWireBreakTreatment == EvaluationType.WARNING);

            // Both channels usable gives NO_ERROR in either branch. For example, a usable primary
            // and a secondary without results configured as WARNING gives WIRE_BREAK_WARNING,
            // while the same case with any other secondary treatment gives WIRE_BREAK.
            if (primaryChannelWireBreakAndAllWireBreakResult)
            {
                return (primaryChannelHasUsableResult && secondaryChannelHasUsableResult) ? ErrorCode.NO_ERROR : ErrorCode.WIRE_BREAK_WARNING;
            }
            else
            {
                return (primaryChannelHasUsableResult && secondaryChannelHasUsableResult) ? ErrorCode.NO_ERROR : ErrorCode.WIRE_BREAK;
            }
        }
    }
}
