/*
 * Base for components that receive samples, may process them, and pass them on through the
 * TransmitSample event. InitializeComponent must run before a component is made active, or the
 * first sample it receives throws. A subclass can set GuardSample inside DoInternalWork to stop
 * the current sample from being forwarded.
 */
using System;

using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    public abstract class ComponentBase : IComponentBase
    {
        #region Fields

        private ComponentState _state = ComponentState.Inactive;
        private bool _isInitialized;

        /// <summary>
        /// SampleArrived resets this to false for every sample, so a guard set for one sample never
        /// carries over to the next.
        /// </summary>
        protected bool GuardSample = false;

        private Sample.Sample _currentSample;
        #endregion Fields

        #region Event and delegates

        public delegate void DoTransmitSampleEventHandler(Sample.Sample sample);

        public event DoTransmitSampleEventHandler TransmitSample;

        #endregion Event and delegates
        
        #region Properties
        public ComponentState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public Sample.Sample CurrentSample
        {
            get { return _currentSample; }
        }
        #endregion Properties

        #region abstract

        protected abstract void DoInternalWork(Sample.Sample sample);

        protected abstract void Initialize();
        #endregion abstract

        #region Methods
        public void Activate()
        {
            // State changes before the hook runs, so OnActivated already sees the Active state.
            State = ComponentState.Active;
            OnActivated();
        }

        public void Deactivate()
        {
            // The hook runs before the state changes, so OnDeactivating still sees the component
            // as Active.
            OnDeactivating();
            State = ComponentState.Inactive;
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivating()
        {
        }

        public void SampleArrived(Sample.Sample sample)
        {
            string sampleData = "";

            sample.Values.ForEach(s => {
                sampleData += $"{ s.ChannelType.ToString()} : {s.Value.ToString()} | ";
            });

            GuardSample = false;

            _currentSample = sample;

            // An inactive component skips processing, and because GuardSample was just reset it
            // always forwards the sample unchanged.
            if (State == ComponentState.Active)
            {
                // This exception reports a wrong call order, not a missing override:
                // InitializeComponent was not called before activation.
                if (!_isInitialized)
                    throw new System.NotImplementedException("Component needs to be initialized first.");
                DoInternalWork(sample);
            }
            if (!this.GuardSample)
                RaiseTransmitSample(sample);
        }

        /// <summary>
        /// Initialize runs only on the first successful call. If it throws, _isInitialized stays
        /// false, so a later call tries again.
        /// </summary>
        public void InitializeComponent()
        {
            if (!_isInitialized)
            {
                Initialize();
                _isInitialized = true;
            }
        }

        protected virtual void RaiseTransmitSample(Sample.Sample sample)
        {
            // The local copy keeps the last subscriber from detaching between the null check and
            // the call.
            DoTransmitSampleEventHandler handler = TransmitSample;
            if (handler != null)
            {
                handler(sample);
            }
        }
        #endregion Methods
    }
}
