namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Starting the application for a detected probe failed at a place; an empty message clears
    /// an earlier failure (the probe was released or the place went offline).
    /// </summary>
    public class MlgOperationArgumentApplicationInitializeFailure : MlgOperationArgumentPlaceBase
    {
        public string Message { get; set; }
    }
}
