using Cynerix.MultilabGlobal.Service.General.Component;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// Represents one specific ICheckmateMeasurementDetector raising CheckmateMeasurementDetected when a new Checkmate measurement was detected.
    /// </summary>
    public interface ICheckmateMeasurementDetector : IComponentBase
    {
        /// <summary>
        /// Event that is triggered when the interface detects a new Checkmate measurement.
        /// </summary>
        event CheckmateMeasurementDetector.CheckmateMeasurementDetectedEventHandler CheckmateMeasurementDetected;
    }
}
