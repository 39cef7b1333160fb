namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Starts the bath level EMF detection of the wired place; EmfEvaluation is NaN when there is none.
    /// </summary>
    public class MlgOperationArgumentStartBathLevelEmfDetectionWired : MlgOperationArgumentPlaceBase
    {
        public double EmfEvaluation { get; set; }

        public bool EmfEvalWindowOffsetEnabled { get; set; }

        public double EmfEvalWindowOffset { get; set; }
    }
}
