/*
 * Reports detection at once: the first sample processed raises CheckmateMeasurementDetected with
 * true. Every later sample is ignored.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Sample;


namespace Cynerix.MultilabGlobal.Service.Components
{
    public class QuikTapCalibrationCheckmateDetector : ComponentBase, ICheckmateMeasurementDetector
    {
        #region Interface implementation

        public event CheckmateMeasurementDetector.CheckmateMeasurementDetectedEventHandler CheckmateMeasurementDetected;

        protected override void Initialize()
        {
        }
        /// <summary>
        /// Set on the first sample and never cleared here, so the event fires at most once.
        /// </summary>
        private bool _detected = false;
        protected override void DoInternalWork(Sample sample)
        {
            if (_detected)
            {
                return;
            }

            _detected = true;
            CheckmateMeasurementDetected?.Invoke(true);
        }
        #endregion
    }
}
