/*
 * Smooths one channel of a sample stream by replacing its value with the average of a buffer
 * holding the last NumberOfSamples valid values, then overwriting the newest buffer entry with
 * that average. Because each average is fed back into the buffer, later outputs depend on earlier
 * outputs and not only on raw inputs. Initialize must run before samples arrive. Invalid samples
 * pass through unchanged and are not buffered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class InfiniteImpulseResponseSlidingWindow : ComponentBase
    {
        private int _numberOfSamples = -1;
        private int _channelNumber = -1;
        private List<double> _buffer;

        public int NumberOfSamples
        {
            get { return _numberOfSamples; }
            set { _numberOfSamples = value; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        /// <summary>
        /// Until the buffer first fills, valid values are only stored. For example, with
        /// NumberOfSamples 3, inputs 3, 6 and 9 output 6 and leave [3, 6, 6]. Input 12 then gives
        /// [6, 6, 12], outputs 8 and leaves [6, 6, 8].
        /// </summary>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException(nameof(sample));
            }

            if (SampleIsValid(sample))
            {
                if (_buffer.Count >= _numberOfSamples)
                {
                    _buffer.RemoveAt(0);
                }

                _buffer.Add(sample.Values[ChannelNumber].Value);
            }

            if (SampleIsValid(sample) && _buffer.Count == _numberOfSamples)
            {
                var averageValue = _buffer.Average();

                sample.Values[_channelNumber].Value = averageValue;
                _buffer[_buffer.Count - 1] = averageValue;
            }
        }

        /// <summary>
        /// -1 means unset for both settings. The buffer is recreated empty, which drops any earlier
        /// history.
        /// </summary>
        protected override void Initialize()
        {
            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException("The Finite Impulse Response filter is not properly initialized (channel number).");
            }

            if (_numberOfSamples == -1)
            {
                throw new NotProperlyInitializedException("The Finite Impulse Response filter is not properly initialized (number of samples).");
            }

            _buffer = new List<double>();
        }

        /// <summary>
        /// Rejects a TmpSampleValue whose State is not Valid, and any NaN value.
        /// </summary>
        private bool SampleIsValid(General.Sample.Sample sample)
        {
            if (sample.Values[_channelNumber] is TmpSampleValue && ((TmpSampleValue)sample.Values[_channelNumber]).State != TmpSampleState.Valid)
            {
                return false;
            }

            if (double.IsNaN(sample.Values[ChannelNumber].Value))
            {
                return false;
            }

            return true;
        }
    }
}
