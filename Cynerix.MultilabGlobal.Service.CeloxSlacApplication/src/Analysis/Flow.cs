/*
 * Holds the frames of one analysis run, keyed by sample timestamp, together with one shared Status
 * that trackers update and that frames copy when they are accepted. Trackers reach a frame through
 * the Sample indexer, which creates the frame on first use. Add, by contrast, requires the
 * timestamp to be new. End renumbers the frames before the zero point, and Frames hands out a
 * sorted copy.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    public sealed class Flow
    {
        #region Fields

        private Dictionary<long, Frame> _frames = new Dictionary<long, Frame>();
        public Status Status = new Status();

        #endregion

        #region Properties

        public void Add(Frame frame)
        {
            _frames.Add(
                frame.Timestamp,
                frame
            );
        }

        public Frame this[long timestamp]
        {
            // Throws KeyNotFoundException when no frame has this timestamp.
            get { return _frames[timestamp]; }
        }

        public Frame this[Sample sample]
        {
            get
            {
                if (!_frames.ContainsKey(sample.Timestamp))
                {
                    _frames.Add(
                        sample.Timestamp,
                        new Frame()
                        {
                            Timestamp = sample.Timestamp
                        }
                    );
                }

                return this[sample.Timestamp];
            }
        }

        #endregion

        #region Methods

        public void Clear()
        {
            _frames.Clear();
        }

        /// <summary>
        /// Finds the first frame in timestamp order whose TimeIndex is 0 and renumbers each earlier
        /// frame to -100 times its distance back. For example, with the zero frame at position 5,
        /// position 4 gets -100 and position 0 gets -500. Frames more than 20 steps back fall below
        /// -2000 and are removed. Nothing changes when no frame has TimeIndex 0.
        /// </summary>
        public void End()
        {
            var frames = Frames;
            var zero = frames.FirstOrDefault(frame => ((null != frame.TimeIndex) && (frame.TimeIndex.Value == 0)));
            if (null != zero)
            {
                var index = frames.IndexOf(zero);
                // The loop walks the snapshot list, so removing entries from the dictionary does
                // not shift the positions it uses.
                for (var i = index - 1; i >= 0; i--)
                {
                    Frame frame = frames[i];
                    frame.TimeIndex = (index - i) * -100;
                    if (frame.TimeIndex.Value < -2000)
                    {
                        _frames.Remove(frame.Timestamp);
                    }
                }
            }
        }

        public ReadOnlyCollection<Frame> Frames
        {
            get
            {
                // Each read builds and sorts a fresh list, so frames added or removed later do not
                // appear in a list already returned.
                var frames = _frames.Values.ToList();
                frames.Sort(Compare);

                return new ReadOnlyCollection<Frame>(frames);
            }
        }

        /// <summary>
        /// Orders nulls first, then by Timestamp. Equal timestamps fall back to TimeIndex, with a
        /// missing TimeIndex ordered before a present one.
        /// </summary>
        private static int Compare(Frame x, Frame y)
        {
            int result = 0;
            if (null == x)
            {
                result = (null == y ? 0 : -1);
            }
            else if (null == y)
            {
                result = 1;
            }
            else
            {
                result = x.Timestamp.CompareTo(y.Timestamp);
                if (result == 0)
                {
                    if (x.TimeIndex.HasValue && x.TimeIndex.HasValue)
                    {
                        if (y.TimeIndex.HasValue && y.TimeIndex.HasValue)
                        {
                            result = x.TimeIndex.Value.CompareTo(y.TimeIndex.Value);
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        result = y.TimeIndex.HasValue && y.TimeIndex.HasValue ? -1 : 0;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
