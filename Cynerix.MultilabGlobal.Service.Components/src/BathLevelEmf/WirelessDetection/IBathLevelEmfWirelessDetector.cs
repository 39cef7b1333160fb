/*
 * Contract for detectors fed one sample at a time: AddSample returns true and fills the out value
 * on detection, otherwise false with null.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public interface IBathLevelEmfWirelessDetector
    {
        double MinimumEmfThreshold { get; set; }
        bool MinimumEmfThresholdEnabled { get; set; }

        bool AddSample(Sample sample, out BathLevelEmfDetected bathLevelEmfDetected);
    }
}
