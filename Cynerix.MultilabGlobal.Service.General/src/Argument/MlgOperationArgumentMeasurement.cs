using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Timestamp is set by the sender; nothing here fills it in.
    /// </summary>
    public class MlgOperationArgumentMeasurement : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the TimeStamp of the event
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the measurement state
        /// </summary>
        public MeasurementState State { get; set; }

        /// <summary>
        /// Gets or sets the measurement requests application error
        /// </summary>
        public ErrorCode MeasurementFinallyErrorCode { get; set; }
    }
}
