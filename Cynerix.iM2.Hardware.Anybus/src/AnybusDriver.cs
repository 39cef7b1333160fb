/*
 * Runs process-data exchange with a module over a serial port for the application. Construction
 * stores the settings and logger and creates the communication lifetime manager. It then registers
 * the driver and that manager with a shared provider and starts with zero-length input and output
 * containers; InitializeInputFields and InitializeOutputFields later replace these with buffers of
 * real size. Each output read first lets DataRequest subscribers supply fresh bytes, then passes
 * the buffer through the optional Strategy. Bytes the input container receives are raised as
 * DataReceived events, Start opens communication, and Dispose releases the manager and logs the
 * analytics report.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Exceptions;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Structural;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus
{
    internal class AnybusDriver : IOperatableAnybusDriver
    {
        private readonly ICommunicationLifetimeManager _lifetimeManager;
        private ProcessDataContainer _outputData;
        /// <summary>
        /// Set only for the span of Dispose, so IsDisposed already reads true while the lifetime
        /// manager is being torn down.
        /// </summary>
        private bool _disposing;
        private bool _disposed;

        /// <summary>
        /// The initializer runs before either constructor body, so Initialize always registers with
        /// the shared instance; assigning another provider afterwards does not re-register the
        /// driver or the lifetime manager.
        /// </summary>
        public IAssignableProvider Provider { private get; set; } = AnybusProvider.Instance;

        public AnybusDriver(string portName, IAnybusModuleConfiguration moduleSettings, IAnybusLogger logger)
        {
            Settings = moduleSettings;
            // The logger goes into a static holder, so every driver shares it and the most
            // recently constructed driver's logger wins.
            AnybusLogger.AssignInstance(logger);

            _lifetimeManager = new CommunicationLifetimeManager(portName);

            Initialize();
        }

        /// <summary>
        /// Takes a ready-made lifetime manager and leaves Settings null and the static logger
        /// untouched.
        /// </summary>
        internal AnybusDriver(ICommunicationLifetimeManager lifetimeManager)
        {
            _lifetimeManager = lifetimeManager;

            Initialize();
        }

        /// <summary>
        /// True from the moment Dispose starts, which makes a second or nested Dispose call return
        /// at once.
        /// </summary>
        public bool IsDisposed => _disposing || _disposed;

        public IModuleStrategy Strategy { get; set; }

        public IAnybusModuleConfiguration Settings { get; }

        public IProcessDataContainer InputFields { get; private set; }

        public event EventHandler<DataArgs> DataReceived;
        public event EventHandler<DataArgs> DataRequest;

        public byte[] GetOutputData()
        {
            // Until the provider's state machine reports setup complete, an empty array is
            // returned and neither DataRequest nor Strategy is invoked.
            if (!Provider.StateMachine.SetupComplete)
            {
                return new byte[] { };
            }

            // Runs before the buffer is read, so bytes a subscriber supplies now are part of this
            // same call's result.
            HandleRequest();

            var outgoingData = _outputData.GetData();

            if (Strategy != null)
            {
                // A Modbus strategy may byte-swap here when its configuration enables it; the
                // PROFIBUS and PROFINET IO strategies return the array unchanged.
                outgoingData = Strategy.ProcessOutgoingData(outgoingData);
            }

            return outgoingData;
        }

        public void SetOutputData(byte[] data)
        {
            // Only an array of exactly the buffer's length is taken; for example, an 8-byte buffer
            // given 6 bytes logs a warning and keeps its old contents.
            if (data.Length == _outputData.Length)
            {
                _outputData.HandleNewData(data);
                return;
            }

            AnybusLogger.Warning(
                $"Data size mismatch: You a trying to write data to the module of which the size does not match the buffer size. (buffer size = {_outputData.Length}, data size = {data.Length})");
        }

        private void Initialize()
        {
            // Both containers start at length zero, so any non-empty SetOutputData before
            // InitializeOutputFields only logs a size warning.
            InputFields = new ProcessDataContainer(0);
            _outputData = new ProcessDataContainer(0);

            Provider.AssignDriver(this);
            Provider.AssignLifetimeManager(_lifetimeManager);

            AnybusLogger.Info("Driver created.");
            // Restarts the static analytics clock, so the report's start time reflects the latest
            // driver creation.
            AnybusAnalytics.ApplicationStarted();
        }

        public void InitializeInputFields(ushort bufferSize)
        {
            // Sizes 0 through 256 are accepted; 257 or more throws although a ushort could hold up
            // to 65535.
            if (bufferSize > 256)
            {
                throw new AnybusSetupException(
                    "Input buffer size cannot be greater than 256 bytes.");
            }

            var inputFields = new ProcessDataContainer(bufferSize);
            // Each container's received bytes are re-raised with this driver as sender; a replaced
            // container keeps its subscription but is no longer exposed through InputFields.
            inputFields.DataReceived += (data) => DataReceived?.Invoke(this, new DataArgs { Value = data });

            InputFields = inputFields;
        }

        public void InitializeOutputFields(ushort bufferSize)
        {
            if (bufferSize > 256)
            {
                throw new AnybusSetupException(
                    "Output buffer size cannot be greater than 256 bytes.");
            }

            // A new container replaces the old one, so output bytes written before this call are
            // no longer used.
            _outputData = new ProcessDataContainer(bufferSize);
        }

        private void HandleRequest()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            var handler = DataRequest;

            if (handler == null)
            {
                return;
            }

            var requestArgs = new DataArgs();
            handler(this, requestArgs);

            // A subscriber's array whose length differs from the output buffer is dropped
            // silently, unlike SetOutputData, which logs a warning.
            if (requestArgs.Value.Length != _outputData.Length)
            {
                return;
            }

            _outputData.HandleNewData(requestArgs.Value);
        }

        public void Start()
        {
            // Communication starts only here, not in the constructor.
            _lifetimeManager.StartCommunication();
            AnybusLogger.Info("Started communication with module.");
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;
            _lifetimeManager?.Dispose();
            AnybusLogger.Trace("{0} disposed.", GetType().Name);
            AnybusLogger.Trace(AnybusAnalytics.GetReport());
            // The disposed flag is set before the disposing flag is cleared, so IsDisposed never
            // reads false in between.
            _disposed = true;
            _disposing = false;
        }
    }
}
