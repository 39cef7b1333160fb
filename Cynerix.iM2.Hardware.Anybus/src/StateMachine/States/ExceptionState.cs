/*
 * Handles the EXCEPTION state by refusing new commands, querying the module's exception code,
 * logging it with any strategy-specific detail, and asking the lifetime manager to reboot
 * communication.
 */
using System.Text;
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    [RelatedModuleState(AnybusState.EXCEPTION)]
    internal class ExceptionState : IState
    {
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Enter()
        {
            Provider.CommunicationManager.AcceptCommands = false;

            // Needs to wait for a while, so that the driver thread can handle pending commands.
            Provider.CommunicationManager.SetCommunicationSpeed(50);

            var message = Provider.ModuleObjects.AnybusObject.GetInstance().GetExceptionCode();
            var exceptionCode = Provider.CommunicationManager.GetResponse(message);

            var sb = new StringBuilder();
            // Prints the code both by name and as its underlying number, which ChangeType obtains
            // from the enum's type code.
            sb.AppendLine($"Exception signature: {exceptionCode} (code:{System.Convert.ChangeType(exceptionCode, exceptionCode.GetTypeCode())})");

            // Strategy is null if the exception arrives before SetupState assigned one; the
            // null-conditional then yields null and the detail line is skipped.
            var detail = Provider.Driver.Strategy?.GetExceptionStateInformation();
            if (!string.IsNullOrWhiteSpace(detail)) sb.AppendLine(detail);

            AnybusLogger.Warning(sb.ToString());

            Provider.LifetimeManager.RebootCommunication(CommunicationLifetimeManager.RebootReason.ExceptionState);
        }

        public void Exit()
        {
        }

        public void HandleReceivedData(byte[] receivedData)
        {
        }
    }
}
