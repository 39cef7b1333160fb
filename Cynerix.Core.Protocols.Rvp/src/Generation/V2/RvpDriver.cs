/*
 * Builds and owns one RVP driver around a physical device: the constructor wires up input,
 * interaction-level and factory helpers, and Initialize assembles the connection-management
 * process, the workflow host and the output proxy in a fixed order. Decoded input comes back
 * through Process, which hands data to the command executor and then dispatches it as an event.
 * Two flags, one for the physical link and one for the RVP session, are set by the
 * connection-management callbacks and combined into ConnectionState; each change raises
 * ConnectionStatusChanged on a consumer. Dispose tears everything down and also disposes the
 * physical it was given.
 */
namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Cynerix.Core.Protocols.Rvp.Commands;
    using Cynerix.Core.Protocols.Rvp.Commands.V2;
    using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow;
    using Cynerix.Core.Protocols.Rvp.Utilities;
    using Cynerix.Core.Protocols.Rvp.Validation.V2;
    using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
    using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks.Events;
    using Cynerix.Core.Threading;
    using Cynerix.Core.Workflow;
    using Cynerix.Core.Workflow.Contracts;
    using Cynerix.iM2.Wireless.Common;

    public class RvpDriver : IRvpDriver, IUniversalRvpDriver, IRvpLogger, IRvpInputProcessor
    {
        //--------------------------------------------------------------------------------
        // Internal Variables

        private           bool                        _isDisposing;
        /// <summary>
        /// With _isDisposing, this makes Dispose return at once on any repeat call or a call made
        /// while teardown is running.
        /// </summary>
        private           bool                        _isDisposed;
        /// <summary>
        /// This flag and _isPhysicallyConnected are written only by the two connection-management
        /// handlers; ConnectionState reads both.
        /// </summary>
        private           bool                        _rvpConnectionActive;
        private           bool                        _isPhysicallyConnected;
        /// <summary>
        /// Its token goes with every queued ConnectionStatusChanged notification, and Dispose
        /// cancels it before disposing the consumer.
        /// </summary>
        private           CancellationTokenSource     _cts;
        /// <summary>
        /// The workflow host, dispatcher, connection-management process and command executor stay
        /// null until Initialize runs, so Dispose reaches them with null-conditional calls.
        /// </summary>
        private           IWorkflow                   _workflowHost;
        private           IAutoEventDispatcher        _eventDispatcher;
        private           IConsumer                   _eventConsumer;
        private           IConnectionManagementProcess _connectionManagement;
        private           ICommandExecutorProcessor   _commandExecutorProcessor;
        /// <summary>
        /// The driver owns this instance: Dispose disposes it last.
        /// </summary>
        private readonly  IPhysicalRvp                _physical;

        //--------------------------------------------------------------------------------
        // Construction

        public RvpDriver(IPhysicalRvp physical, RvpConfiguration rvpConfiguration)
        {
            if (physical == null)
            {
                throw new ArgumentNullException(nameof(physical), "The provided physical cannot be NULL.");
            }

            if (rvpConfiguration == null)
            {
                throw new ArgumentNullException(nameof(rvpConfiguration), "The provided RVP configuration cannot be NULL.");
            }

            _cts                 = new CancellationTokenSource();
            _physical            = physical;
            RvpConfiguration     = rvpConfiguration;
            // OnInstanceCreation runs only after both null checks, so it may use _physical freely.
            OnInstanceCreation();
        }
        
        private void OnInstanceCreation()
        {
            // A non-null physical is still rejected here if it is already disposed.
            if (_physical.IsDisposed)
            {
                throw new ArgumentException("The provided physical is disposed. The driver cannot work with a disposed physical.", nameof(_physical));
            }
            
            // The key prefixes every log line and names the event consumer.
            LoggingKey               = "RVP (" + _physical.Identifier + ")";
            _eventConsumer           = new Consumer(LoggingKey + " event consumer");
            NativeCommandsLibrary    = new NativeCommandsLibrary();
            // The driver passes itself as both the input sink and the logger, so decoded commands
            // come back through IRvpInputProcessor.Process.
            InputProcessor           = new InputProcessor(_physical, new CommandFactory(), this, this);
            InteractionLevelManager  = new InteractionLevelManager(NativeCommandsLibrary);
            // The manager is initialized before the process factory and, later, the physical proxy
            // receive it.
            InteractionLevelManager.Initialize();
            ProcessFactory           = new ConnectionManagementProcessFactory(this, InteractionLevelManager);
            WorkflowFactory          = new WorkflowFactory();
            ElementsFactory          = new ElementsFactory(this);
        }


        //--------------------------------------------------------------------------------
        // Public Interfaces

        public event EventHandler ConnectionStatusChanged;

        //--------------------------------------------------------------------------------
        // Properties

        public  string                                          LoggingKey              { get; set; }
        internal IInputProcessor                                InputProcessor          { get; set; }
        internal IConnectionManagementProcessFactory            ProcessFactory          { get; set; }
        internal IWorkflowFactory                               WorkflowFactory         { get; set; }
        internal IElementsFactory                               ElementsFactory         { get; set; }
        internal IOperatableInteractionLevelManager             InteractionLevelManager { get; set; }
        internal INativeCommandsLibrary                         NativeCommandsLibrary   { get; private set; }

        //--------------------------------------------------------------------------------
        // IUniversalRvpDriver
        
        
        IUniversalOutputProxy IUniversalRvpDriver.Output => Output;

        IRvpConfiguration IUniversalRvpDriver.RvpConfiguration => RvpConfiguration;

        //--------------------------------------------------------------------------------
        // IRvpDriver
        public RvpConfiguration  RvpConfiguration { get; }

        public RvpVersion        Version            => RvpConfiguration.RvpVersion;
        /// <summary>
        /// Both flags feed the result, so a physical link without an active RVP session gives a
        /// different state from a fully active one.
        /// </summary>
        public ConnectionState   ConnectionState    => ConnectionStateExtensions.FromBooleans(_isPhysicallyConnected, _rvpConnectionActive);
        public IDataTransmissionProxy Output        { get; private set; }

        public void Initialize()
        {
            // The guard keys on the process field, which is set only after validation and sealing
            // succeed; if Validate throws, a later call runs the whole sequence again.
            if (_connectionManagement != null)
            {
                // Already initialized
                return;
            }
            
            RvpConfiguration.Validate(new DataValidator());
            RvpConfiguration.Seal();
            
            var generalProcessDispatchBridge = ElementsFactory.CreateDispatchBridge();
            _eventDispatcher                 = generalProcessDispatchBridge;
            
            var physicalProxy       = ElementsFactory.Create(_physical, InteractionLevelManager);
            _commandExecutorProcessor = ElementsFactory.Create(physicalProxy);
            
            _connectionManagement   = ProcessFactory.Create(generalProcessDispatchBridge, _physical, _commandExecutorProcessor, RvpConfiguration);
            // Handlers are attached before the process initializes, so status changes raised
            // during initialization reach the driver.
            _connectionManagement.ConnectionStatusChanged   += ConnectionManagement_ConnectionStatusChanged;
            _connectionManagement.RvpInitializedChanged     += ConnectionManagement_RvpInitializedChanged;
           
            InputProcessor.Attach();
            _workflowHost           = WorkflowFactory.CreateActiveWorkflow(_connectionManagement);
            
            generalProcessDispatchBridge.AssignEventDispatcher(_workflowHost);
            
            _connectionManagement.Initialize();
            
            // Output is assigned only after the process and its place drivers are initialized.
            var transmissionProxy = ElementsFactory.Create(physicalProxy, _eventDispatcher, NativeCommandsLibrary);
            Output                = transmissionProxy;
            ((IRvpLogger)this).LogData(TraceEventType.Information, "Driver initialized");
        }
        
        
        internal void ConnectionManagement_ConnectionStatusChanged(bool isConnected)
        {
            // Repeated reports of the same state are ignored, so subscribers see only real
            // changes.
            if (_isPhysicallyConnected != isConnected)
            {
                ((IRvpLogger)this).LogData(TraceEventType.Information, $"Physical connection state changed. IsConnected = {isConnected}");
                
                _isPhysicallyConnected = isConnected;
                // The event runs on the consumer rather than inline on the reporting thread, and
                // is skipped once the token is cancelled.
                _eventConsumer.ExecuteAsync(_ => ConnectionStatusChanged?.Invoke(this, EventArgs.Empty), _cts.Token);
                
                if (isConnected == false)
                {
                    // Buffered input is dropped when the link goes down.
                    InputProcessor.ClearBuffer();
                }
            }
        }
        
        /// <summary>
        /// This raises the same event as the physical handler because ConnectionState combines both
        /// flags: physical up then session up gives two notifications.
        /// </summary>
        internal void ConnectionManagement_RvpInitializedChanged(bool rvpConnectionIsInitialized)
        {
            if (_rvpConnectionActive != rvpConnectionIsInitialized)
            {
                ((IRvpLogger)this).LogData(TraceEventType.Information, $"RVP state changed. IsInitialized = {rvpConnectionIsInitialized}");
                
                _rvpConnectionActive  = rvpConnectionIsInitialized;
                _eventConsumer.ExecuteAsync(_ => ConnectionStatusChanged?.Invoke(this, EventArgs.Empty), _cts.Token);
            }
        }

        //--------------------------------------------------------------------------------
        // IRvpLogger

        void IRvpLogger.LogData(TraceEventType eventType, string message)
        {
            // The event type is not used; every message goes out with the same logger call.
            WirelessLogger.LogMessage(LoggingKey + ": " + message);
        }

        //--------------------------------------------------------------------------------
        // IRvpInputProcessor
        
        void IRvpInputProcessor.Process(IRvpDeserializableCommand command)
        {
            // Carries all input except of ascii commands
            ((IRvpLogger)this).LogData(TraceEventType.Information, "Received " + command.RetrievePayloadInformation());
            
            // Commands that are not IRvpInputData are only logged.
            if (command is IRvpInputData data)
            {
                // The executor handles the data before the workflow receives the matching event.
                _commandExecutorProcessor.Handle(data);

                IRvpEvent ev = RvpEvent.Create(data);
                _eventDispatcher.Dispatch(ev);
            }
        }

        //--------------------------------------------------------------------------------
        // Destruction

        public void Dispose()
        {
            if (_isDisposing || _isDisposed)
            {
                return;
            }

            _isDisposing = true;

            // The configuration is released before the token is cancelled and the components are
            // torn down.
            RvpConfiguration.Release();
            
            _cts.Cancel();
            _cts.Dispose();
            
            // The input processor is disposed before the process and executor that Process calls
            // into.
            InputProcessor.Dispose();
            _eventConsumer.Dispose();
            // The process is stopped before its handlers are detached and before it is disposed.
            _connectionManagement?.Stop();
            
            if (_connectionManagement != null)
            {
                _connectionManagement.ConnectionStatusChanged -= ConnectionManagement_ConnectionStatusChanged;
                _connectionManagement.RvpInitializedChanged   -= ConnectionManagement_RvpInitializedChanged;
            }

            // The place drivers (disposed with the process) go first: their pingers still report to
            // the workflow while they stop, so the workflow host is disposed after them.
            _connectionManagement?.Dispose();
            _workflowHost?.Dispose();
            _commandExecutorProcessor?.Dispose();
            // The physical goes last, after every component built on top of it.
            _physical.Dispose();

            ((IRvpLogger)this).LogData(TraceEventType.Verbose, "Driver disposed");
            
            // _isDisposed stays set, so later calls return early even though _isDisposing is
            // cleared.
            _isDisposed  = true;
            _isDisposing = false;
        }
    }
}
