/*
 * Snapshot of analysis results: three flags plus five measurements, each measurement null when
 * unset.
 */
namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    public sealed class Status
    {
        public bool FlagMaxShape;
        public bool FlagMinShape;
        public bool FlagNoise;
        public double? BestMaxSlope = null;
        public double? BestPoint = null;
        public double? MaxShape = null;
        public double? MinShape = null;
        public double? Noise = null;

        /// <summary>
        /// Copies all eight fields from the argument into this instance, overwriting the flags as
        /// well as the measurements.
        /// </summary>
        public void Accept(Status target)
        {
            FlagMaxShape = target.FlagMaxShape;
            FlagMinShape = target.FlagMinShape;
            FlagNoise = target.FlagNoise;
            BestMaxSlope = target.BestMaxSlope;
            BestPoint = target.BestPoint;
            MaxShape = target.MaxShape;
            MinShape = target.MinShape;
            Noise = target.Noise;
        }
    }
}
