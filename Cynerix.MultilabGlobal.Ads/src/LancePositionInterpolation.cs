/*
 * Reduces a series of timed lance positions to the samples where the position changes, and answers
 * position queries at any time from them. The constructor sorts by timestamp and drops samples
 * whose position differs from the preceding one by no more than _tolerance. It always keeps the
 * first and last samples, so the stored array stays sorted and spans the full recorded range.
 * Interpolate returns a stored sample on an exact timestamp match and otherwise a new point built
 * from the nearest stored samples on each side. It returns null outside the range or when no
 * samples were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Utils;
using static Cynerix.MultilabGlobal.Service.General.Utils.LinearInterpolation;

namespace Cynerix.MultilabGlobal.Ads
{
    public class LancePositionInterpolation
    {
        private readonly LancePositionInfo[] _lancePositions;

        private double _tolerance;

        public LancePositionInterpolation(IEnumerable<LancePositionInfo> lancePositions)
        {
            var sorted = lancePositions.OrderBy(p => p.Timestamp).ToArray();

            List<LancePositionInfo> normalized = new List<LancePositionInfo>();
            LancePositionInfo prev = null;

            for (int i = 0; i < sorted.Length; i++)
            {
                LancePositionInfo current = sorted[i];

                // Each sample is compared with the immediately preceding sorted sample, not with
                // the last kept one; with a tolerance below 1.0, positions 1.0, 1.0, 2.0 keep the
                // first and third.
                if (prev == null) // first sample
                {
                    normalized.Add(current);
                }
                else if (Math.Abs(current.Position - prev.Position) > _tolerance)
                {
                    normalized.Add(current);
                }

                prev = current;
            }

            // Re-adds the final sample when the change filter dropped it, so queries up to the
            // last recorded timestamp still have a right-hand neighbour; Contains compares by
            // reference here.
            LancePositionInfo lastRecordedPosition = sorted.LastOrDefault();
            if (lastRecordedPosition != null)
            {
                if (!normalized.Contains(lastRecordedPosition))
                {
                    normalized.Add(lastRecordedPosition);
                }
            }

            _lancePositions = normalized.ToArray();
        }

        /// <summary>
        /// Only Ticks is compared, so DateTime callers need positions whose timestamps are in
        /// ticks.
        /// </summary>
        public LancePositionInfo Interpolate(DateTime timestamp)
        {
            return this.Interpolate(timestamp.Ticks);
        }

        public LancePositionInfo Interpolate(long timestamp)
        {
            if (!_lancePositions.Any())
            {
                return null;
            }

            var match = _lancePositions.FirstOrDefault(d => d.Timestamp == timestamp);
            if (match != null)
            {
                return match;
            }

            // After the exact-match check, before is the latest sample earlier than the query and
            // after is the earliest later one; either is null when the query lies outside the
            // stored range.
            LancePositionInfo before = Enumerable.Reverse(_lancePositions).FirstOrDefault(d => d.Timestamp <= timestamp);
            LancePositionInfo after = _lancePositions.FirstOrDefault(d => d.Timestamp >= timestamp);

            // Both neighbours exist only for queries strictly inside the range; the result carries
            // the query timestamp and the Y value from LinearInterpolation.CalculateY.
            if (before != null && after != null)
            {
                Coordinate a = new Coordinate(before.Timestamp, before.Position);
                Coordinate b = new Coordinate(after.Timestamp, after.Position);
                double y = LinearInterpolation.CalculateY(a, b, timestamp);

                return new LancePositionInfo(timestamp, y);
            }
            return null;
        }
    }
}
