/*
 * Holds one buffered reading with the slopes computed for it and decides whether those slopes
 * count as rises. The detectors create a point per sample, then fill TmpSlope, EmfSlope and
 * EmfDelta. They read TmpAboveThreshold and EmfAboveThreshold when searching for triggers.
 */
namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public class DataPoint
    {
        private readonly double _emfThreshold;
        private readonly double _tmpThreshold;

        /// <summary>
        /// NaN until a detector sets it, and a NaN slope makes the matching threshold property
        /// return false.
        /// </summary>
        public double TmpSlope { get; set; } = double.NaN;
        public double EmfSlope { get; set; } = double.NaN;
        public double EmfDelta { get; set; } = double.NaN;

        /// <summary>
        /// False when the minimum EMF check is on and this sample's raw EMF is not above it; such
        /// a point's EMF rise never counts as a trigger.
        /// </summary>
        public bool EmfAboveMinimum { get; set; } = true;
        
        /// <summary>
        /// Used for EMF-only detection; _tmpThreshold stays 0, but TmpAboveThreshold stays false
        /// while TmpSlope is NaN.
        /// </summary>
        public DataPoint(DataPointSampleData sample, DataPointSampleData previousSample, double emfThreshold)
        {
            _emfThreshold = emfThreshold;
            Sample = sample;
            PreviousSample = previousSample;
        }

        public DataPoint(DataPointSampleData sample, DataPointSampleData previousSample, double tmpThreshold, double emfThreshold)
        {
            _emfThreshold = emfThreshold;
            _tmpThreshold = tmpThreshold;
            Sample = sample;
            PreviousSample = previousSample;
        }

        public DataPointSampleData Sample { get; }
        public DataPointSampleData PreviousSample { get; }

        public long Timestamp
        {
            get { return Sample.Timestamp; }
        }

        public bool TmpAboveThreshold
        {
            get
            {
                if (double.IsNaN(TmpSlope))
                {
                    return false;
                }

                if (double.IsNaN(_tmpThreshold))
                {
                    return false;
                }

                return TmpSlope > _tmpThreshold;
            }
        }

        public bool EmfAboveThreshold
        {
            get
            {
                if (double.IsNaN(EmfSlope))
                {
                    return false;
                }

                // A NaN threshold also yields false, since any comparison with NaN is false.
                return EmfSlope > _emfThreshold;
            }
        }
    }
}
