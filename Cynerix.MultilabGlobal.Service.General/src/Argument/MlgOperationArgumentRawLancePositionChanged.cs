namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A new raw lance position of a place, as read from the lance input.
    /// </summary>
    public class MlgOperationArgumentRawLancePositionChanged : MlgOperationArgumentPlaceBase
    {
        public double LancePosition { get; set; }
    }
}
