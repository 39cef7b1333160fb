/*
 * A checkmate detector whose Initialize and DoInternalWork have empty bodies, so samples are
 * accepted and discarded and CheckmateMeasurementDetected is not raised here.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Sample;


namespace Cynerix.MultilabGlobal.Service.Components
{
    public class QuikTapMeasurementCheckmateDetector : ComponentBase, ICheckmateMeasurementDetector
    {
        #region Interface implementation
        public event CheckmateMeasurementDetector.CheckmateMeasurementDetectedEventHandler CheckmateMeasurementDetected;

        protected override void Initialize()
        {
        }

        protected override void DoInternalWork(Sample sample)
        {
        }
        #endregion
    }
}
