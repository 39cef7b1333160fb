/*
 * Creates the communication manager, the Anybus state machine and the lifetime manager as new
 * concrete instances behind their interfaces, so each caller gets its collaborators from one
 * replaceable factory.
 */
using Cynerix.iM2.Hardware.Anybus.StateMachine;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal class CommunicationFactory : ICommunicationFactory
    {
        public IOperatableCommunicationManager CreateCommunicationManager(string port, IAnybusStateMachine stateMachine)
        {
            return new CommunicationManager(port, stateMachine);
        }

        public IAnybusStateMachine CreateStateMachine()
        {
            return new AnybusStateMachine();
        }

        public ICommunicationLifetimeManager CreateLifeTimeManager(string port)
        {
            return new CommunicationLifetimeManager(port);
        }
    }
}
