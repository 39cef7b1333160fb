/*
 * Factory for the parts of a session: a state machine, a communication manager bound to a port and
 * that machine, and a lifetime manager for a port.
 */
using System.Collections.Concurrent;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.States;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.StateMachine;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal interface ICommunicationFactory
    {
        IOperatableCommunicationManager CreateCommunicationManager(string port, IAnybusStateMachine stateMachine);

        IAnybusStateMachine CreateStateMachine();

        ICommunicationLifetimeManager CreateLifeTimeManager(string port);
    }
}
