/*
 * Contract for creating a communication state of type T for a given manager, optionally passing
 * custom data to that state.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.States
{
    internal interface IStateFactory
    {
        ICommunicationState Create<T>(IOperatableCommunicationManager manager, object customData = null) where T : ICommunicationState;
    }
}
