/*
 * Handles the WAIT_PROCESS state by setting the communication speed to 5 on entry; received data
 * is ignored while this state is current.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    [RelatedModuleState(AnybusState.WAIT_PROCESS)]
    internal class WaitForConnectionState : IState
    {
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Enter()
        {
            Provider.CommunicationManager.SetCommunicationSpeed(5);
        }

        public void Exit()
        {
        }

        public void HandleReceivedData(byte[] receivedData)
        {
        }
    }
}
