/*
 * Holds one bath-level EMF detection as two trigger points, a real-time one and a post-calculated
 * one, together with the EMF change between them.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public class BathLevelEmfDetected
    {
        #region Nested

        public class TriggeringSampleData
        {
            public long Timestamp { get; }

            public double SampleIndex { get; }
            
            public TriggeringSampleData(long timestamp, double sampleIndex)
            {
                Timestamp = timestamp;
                SampleIndex = sampleIndex;
            }
        }

        #endregion

        #region Properties

        public TriggeringSampleData RealTimeSample { get; }

        public TriggeringSampleData PostCalcSample { get;}

        /// <summary>
        /// Stored exactly as passed to the constructor.
        /// </summary>
        public double EmfDelta { get; }
        
        #endregion
        
        #region Constructor

        /// <summary>
        /// Only Timestamp and SampleIndex are taken from each DataPointSampleData, into get-only
        /// TriggeringSampleData objects, so the detection cannot change afterwards.
        /// </summary>
        public BathLevelEmfDetected(DataPointSampleData realTimeSample, DataPointSampleData postCalcSample, double emfDelta)
        {
            RealTimeSample = new TriggeringSampleData(realTimeSample.Timestamp, realTimeSample.SampleIndex);
            PostCalcSample = new TriggeringSampleData(postCalcSample.Timestamp, postCalcSample.SampleIndex);
            EmfDelta = emfDelta;
        }

        #endregion
    }
}
