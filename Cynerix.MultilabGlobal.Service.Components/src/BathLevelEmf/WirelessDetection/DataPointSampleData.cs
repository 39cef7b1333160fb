/*
 * Holds one reading's time, sample index, temperature and EMF, which are raw or averaged depending
 * on the detector.
 */
namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public class DataPointSampleData
    {
        public long Timestamp { get; set; }
        public double SampleIndex { get; set; }
        public double Temperature { get; set; }
        public double Emf { get; set; }
    }
}
