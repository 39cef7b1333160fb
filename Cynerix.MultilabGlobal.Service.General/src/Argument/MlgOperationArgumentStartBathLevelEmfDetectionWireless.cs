namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Starts the bath level EMF detection of the wireless place.
    /// </summary>
    public class MlgOperationArgumentStartBathLevelEmfDetectionWireless : MlgOperationArgumentPlaceBase
    {
    }
}
