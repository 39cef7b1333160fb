/*
 * Contract for components with a state and a current sample. They can be activated, deactivated
 * and initialized, take arriving samples, and raise TransmitSample with a delegate declared on
 * ComponentBase.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Component;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    public interface IComponentBase
    {
        ComponentState State { get; set; }

        /// <summary>
        /// Fully qualified because Sample is also the name of a namespace imported above.
        /// </summary>
        Cynerix.MultilabGlobal.Service.General.Sample.Sample CurrentSample { get; }

        void Activate();

        void Deactivate();

        void SampleArrived( Cynerix.MultilabGlobal.Service.General.Sample.Sample sample );

        void InitializeComponent();

        event ComponentBase.DoTransmitSampleEventHandler TransmitSample;
    }
}
