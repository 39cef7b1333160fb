namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Stops the bath level EMF detection of the place.
    /// </summary>
    public class MlgOperationArgumentStopBathLevelEmfDetection : MlgOperationArgumentPlaceBase
    {
    }
}
