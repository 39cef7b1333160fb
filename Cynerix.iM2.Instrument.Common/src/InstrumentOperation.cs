namespace Cynerix.iM2.Instrument.Common
{
    public enum InstrumentOperation
    {
        /// <summary>
        /// Zero is the enum default, so an unassigned field reads as Notset.
        /// </summary>
        Notset = 0,
        OnNewSample,
        OnNewResult,
        OnNewApplication,
        OnMeasurementStarted,
        OnMeasurementStopped,
        OnPropertyChanged,
        OnAnyChange,
        OnDemand,
        /// <summary>
        /// Calculation of a result has begun (Level2 register telegrams wait for the finished data).
        /// </summary>
        OnCalculationStart
    }
}
