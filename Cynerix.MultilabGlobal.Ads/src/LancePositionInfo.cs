/*
 * Immutable pair of a timestamp and a lance position, the point type LancePositionInterpolation
 * stores and returns.
 */
namespace Cynerix.MultilabGlobal.Ads
{
    public class LancePositionInfo
    {
        public long Timestamp { get; }
        public double Position { get; }

        public LancePositionInfo(long timestamp, double position)
        {
            Timestamp = timestamp;
            Position = position;
        }
    }
}
