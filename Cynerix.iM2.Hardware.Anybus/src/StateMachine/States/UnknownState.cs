/*
 * Fallback state used at startup and for any reported state without a tagged class; each method
 * does nothing.
 */
namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    internal class UnknownState : IState
    {
        public void Enter()
        {
        }

        public void Exit()
        {
        }

        public void HandleReceivedData(byte[] receivedData)
        {
        }
    }
}
