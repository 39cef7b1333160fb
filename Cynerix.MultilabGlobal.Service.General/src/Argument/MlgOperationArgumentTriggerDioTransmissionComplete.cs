namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Asks the digital I/O client to set the "transmission complete" output of the place.
    /// </summary>
    public class MlgOperationArgumentTriggerDioTransmissionComplete : MlgOperationArgumentPlaceBase
    {
    }
}
