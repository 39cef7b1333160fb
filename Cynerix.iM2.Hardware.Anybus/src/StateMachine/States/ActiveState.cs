/*
 * Handles the PROCESS_ACTIVE state: on entry it sets the communication speed to 20, and it passes
 * each received block through the current module strategy before handing the result to the
 * driver's input fields.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    [RelatedModuleState(AnybusState.PROCESS_ACTIVE)]
    internal class ActiveState : IState
    {
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Enter()
        {
            Provider.CommunicationManager.SetCommunicationSpeed(20);
        }

        public void Exit()
        {
        }

        public void HandleReceivedData(byte[] receivedData)
        {
            byte[] result = Provider.Driver.Strategy.ProcessIncomingData(receivedData);
            Provider.Driver.InputFields.HandleNewData(result);
        }
    }
}
