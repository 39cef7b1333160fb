/*
 * Adds an idle check in front of UsaStartDetector. StartDebounce consecutive valid samples at or
 * below MinimumTreshold must arrive before any sample reaches the base detection, and any sample
 * that fails calls Reset and restarts the count. Once the check is met, idleStateOk stays true and
 * every later sample goes straight to base.DoInternalWork.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.Sample;
    using Cynerix.MultilabGlobal.Service.General.State;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
    public class UsaStartDetectorEnsureStableBelowMin : UsaStartDetector
    {
        private bool idleStateOk;

        protected override void DoInternalWork(Sample sample)
        {
            if (!idleStateOk)
            {
                if (sample == null)
                {
                    throw new ArgumentNullException("sample");
                }

                // Samples consumed in this phase are not handed to the base detector.
                if (this.IsValid(sample) && this.IsCandidate(sample))
                {
                    this.TakeIntoAccount(sample);
                    if (this.IsReadyToStart())
                    {
                        idleStateOk = true;
                        // Empties the window so the base logic starts its own debounce from
                        // nothing; the sample that completed the idle check is not passed on.
                        _samplesBuffer.Clear();
                    }
                }
                else
                {
                    this.Reset();
                }
            }
            else
            {
                base.DoInternalWork(sample);
            }
        }

        private void TakeIntoAccount(Sample sample)
        {
            _samplesBuffer.Add(sample.Values[_channelNumber].Value);
        }

        private bool IsReadyToStart()
        {
            return _samplesBuffer.Count == _startDebounce;
        }

        private bool IsCandidate(Sample sample)
        {
            return sample.Values[_channelNumber].Value <= MinimumTreshold;
        }
    }           
}
