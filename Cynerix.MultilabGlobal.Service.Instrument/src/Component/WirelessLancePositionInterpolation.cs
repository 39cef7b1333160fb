/*
 * Spreads the lance movement between two consecutive readings evenly over the sub-samples of the
 * current reading. Each sub-sample gets its own interpolated position. When either reading's
 * position is missing or NaN, every sub-sample gets the current reading's position unchanged.
 */
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class WirelessLancePositionInterpolation
    {
        private readonly InstrumentSample _previousSample;
        private readonly InstrumentSample _currentSample;

        public WirelessLancePositionInterpolation(InstrumentSample previousSample, InstrumentSample currentSample)
        {
            _previousSample = previousSample;
            _currentSample = currentSample;
        }

        public void Interpolate()
        {
            // With no sub-samples there is nothing to assign. This check also returns when the
            // current sample is null.
            if (_currentSample?.Samples == null || !_currentSample.Samples.Any())
            {
                return;
            }

            if (_previousSample?.LancePosition == null || double.IsNaN(_previousSample.LancePosition.Position) ||
                _currentSample?.LancePosition == null || double.IsNaN(_currentSample.LancePosition.Position))
            {
                // Every sub-sample shares the same LancePosition instance, which may be null.
                foreach (var sample in _currentSample.Samples)
                {
                    sample.LancePosition = _currentSample.LancePosition;
                }
                return;
            }

            // Worked example: previous 10, current 14 and 4 sub-samples give a delta of 1, so the
            // positions are 11, 12, 13 and 14. The last one always equals the current position.
            var delta = (_currentSample.LancePosition.Position - _previousSample.LancePosition.Position) / _currentSample.Samples.Length;

            for (var i = 0; i < _currentSample.Samples.Length; i++)
            {
                var interpolatedPosition = _previousSample.LancePosition.Position + ((i + 1) * delta);
                // Only the position varies; each sub-sample gets the current reading's timestamp
                // and state.
                _currentSample.Samples[i].LancePosition = new LancePosition(_currentSample.LancePosition.Timestamp, interpolatedPosition)
                {
                    State = _currentSample.LancePosition.State
                };
            }
        }
    }
}
