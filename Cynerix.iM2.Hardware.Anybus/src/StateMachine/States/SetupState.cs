/*
 * Runs the one-time module configuration on entering SETUP, in a fixed order. It sets the watchdog
 * timeout, identifies and validates the module, and creates and sets up the network strategy. It
 * then maps the output and then the input process data areas, verifies the mapped sizes and
 * finally reports setup complete. A failed size check throws AnybusSetupException, so Enter stops
 * before setup complete is sent. Exit re-enables the command acceptance that ExceptionState turns
 * off.
 */
using System.Diagnostics;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine.States
{
    [RelatedModuleState(AnybusState.SETUP)]
    internal class SetupState : IState
    {
        private readonly Stopwatch _timingComponent;

        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;
        internal IStrategyFactory StrategyFactory { private get; set; } = new StrategyFactory();
        internal IModuleIdentificator Identificator { private get; set; } = new ModuleIdentificator();
        internal IModuleValidator Validator { private get; set; } = new ModuleValidator();

        public SetupState()
        {
            _timingComponent = new Stopwatch();
        }

        public void Enter()
        {
            _timingComponent.Start();

            // Needs to wait for a while, so that the driver thread can handle pending commands.
            Provider.CommunicationManager.SetCommunicationSpeed(120);

            // A watchdog timeout of 1s means that the host must receive valid process data within 1000ms. Otherwise the module will be forced to the ERROR state.
            var window = Provider.ModuleObjects.AnybusObject.GetInstance();
            // The timeout is set to 2000 and then read back; the value read back is only logged,
            // not compared.
            var setWatchDogMessage = window.SetApplicationWatchDogTimeout(2000);
            Provider.CommunicationManager.SendCommand(setWatchDogMessage);
            ObjectMessageDataParserWrapper<ushort> timer = window.GetApplicationWatchDogTimeout();
            ushort currentTimeout = Provider.CommunicationManager.GetResponse(timer);
            AnybusLogger.Trace("Set watchdog timeout to {0} ms.", currentTimeout);

            var connectedModule = Identificator.Identify();

            AnybusLogger.Info($"Identification complete -> {connectedModule}");
            Validator.Validate(connectedModule, Provider.Driver.Settings);
            // Strategy must be assigned before ValidateConfiguration and Setup, which both run on
            // it; ActiveState and ExceptionState later read this same Strategy.
            Provider.Driver.Strategy = StrategyFactory.Create(Provider.Driver.Settings, connectedModule);
            Provider.Driver.Strategy.ValidateConfiguration();

            // Set user defined configurations.
            Provider.Driver.Strategy.Setup();

            // Mapping of APDU objects for communication.
            AnybusLogger.Trace("Mapping input and output buffers.");
            // One counter serves both mapping loops and is post-incremented on each call, so the
            // output areas take the first instance numbers and the input areas follow them.
            // Arguments are evaluated left to right, so 0x00FF + instanceId uses the value from
            // before the increment.
            ushort instanceId = 0x0001;
            var networkInstance = Provider.ModuleObjects.NetworkObject.GetInstance(instanceId);

            int size = Provider.Driver.Settings.OutputBufferSize;
            do
            {
                // Each area holds at most 128 ADIs: a size of 300 gives 128, 128, then 44, and a
                // size of 128 gives one area. The do-while sends at least one mapping even for a
                // size of 0.
                var numberOfAdis = size / 128 > 0 ? 128 : size;
                ObjectMessage adiWriteAreaMessage = networkInstance.MapAdiWriteArea((ushort)(0x00FF + instanceId), (byte)numberOfAdis, instanceId++);
                Provider.CommunicationManager.SendCommand(adiWriteAreaMessage);
                size -= 128;
            } while (size > 0);

            // Input numbering continues from output: after three output areas (instances 1 to 3),
            // the first input area uses instance 4 and 0x0103.
            size = Provider.Driver.Settings.InputBufferSize;
            do
            {
                var numberOfAdis = size / 128 > 0 ? 128 : size;
                ObjectMessage adiReadAreaMessage = networkInstance.MapAdiReadArea((ushort)(0x00FF + instanceId), (byte)numberOfAdis, instanceId++);
                Provider.CommunicationManager.SendCommand(adiReadAreaMessage);
                size -= 128;
            } while (size > 0);

            // Verification of object mappings.
            ObjectMessageDataParserWrapper<ushort> getOutputSizeMessage = networkInstance.GetWriteProcessDataSize();
            var responseOutputSize = Provider.CommunicationManager.GetResponse(getOutputSizeMessage);
            var configuredOutputSize = Provider.Driver.Settings.OutputBufferSize;
            // The module reports its total mapped size; a mismatch with the configured buffer size
            // aborts setup.
            if (configuredOutputSize != responseOutputSize)
            {
                throw new AnybusSetupException($"Output mapping error: Output size not correct. Tried to configure to {configuredOutputSize} bytes, but was {responseOutputSize} bytes.");
            }
            AnybusLogger.Info($"Mapped output buffer ({configuredOutputSize} bytes).");

            ObjectMessageDataParserWrapper<ushort> getInputSizeMessage = networkInstance.GetReadProcessDataSize();
            var responseInputSize = Provider.CommunicationManager.GetResponse(getInputSizeMessage);
            var configuredInputSize = Provider.Driver.Settings.InputBufferSize;
            if (configuredInputSize != responseInputSize)
            {
                throw new AnybusSetupException($"Input mapping error: Input size not correct. Tried to configure to {configuredInputSize} bytes, but was {responseInputSize} bytes.");
            }
            AnybusLogger.Info($"Mapped input buffer ({configuredInputSize} bytes).");


            var setSetupCompleteMessage = window.SetSetupComplete();
            // SetupComplete is set by the callback given to SendCommand, not directly by this
            // method.
            Provider.CommunicationManager.SendCommand(setSetupCompleteMessage,
                () => { Provider.StateMachine.SetupComplete = true; });
            _timingComponent.Stop();

            AnybusLogger.Info($"Setup complete in {_timingComponent.Elapsed:hh\\:mm\\:ss\\.ff}");
        }

        public void Exit()
        {
            // Re-enables the commands that ExceptionState disables on entry.
            Provider.CommunicationManager.AcceptCommands = true;
        }

        public void HandleReceivedData(byte[] receivedData)
        {
        }
    }
}
