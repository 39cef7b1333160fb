namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// The error a measurement ended with.
    /// </summary>
    public enum ErrorCode : byte
    {
        NoError = 0,
        AnalysisIncomplete = 1,
        Err_20_RackAddress = 2,
        QubeParadise = 3,
        QubeBatteryLow = 4,
    }
}
