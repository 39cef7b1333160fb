/*
 * Measurement states numbered 0 to 5, from no measurement to measurement saved.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MeasurementState
    {
        NoMeasurement = 0,
        StartMeasuring = 1,
        ReadyToMeasure = 2,
        WaitingProbeRemoval = 3,
        PostCalculationFinished = 4,
        MeasurementSaved = 5
    }
}
