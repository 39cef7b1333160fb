/*
 * Drives the state machine of one place by wrapping a PlaceProcess in a passive workflow host and
 * passing events into it. Initialize must run before HandleInputEvent, Start or Stop, because
 * those use the process and host without null checks. Start and Stop record the intended running
 * state in _isStarted and forward to the process. When handling an event fails, the driver
 * rebuilds the process and host and starts the new process only if the driver was running. Dispose
 * stops and releases the pair once; later calls return immediately.
 */
using System;
using System.Diagnostics;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place
{
    [DebuggerDisplay("{GetDebuggerInfo()}")]
    internal class RvpPlaceDriver : IRvpPlaceDriver, IDisposable
    {
        private readonly IAutoEventDispatcher _generalProcessDispatchBridge;
        private readonly ICommandExecutor _physical;

        private bool _isDisposing;
        private bool _isDisposed;
        /// <summary>
        /// Holds whether Start or Stop was called last, so a rebuild after an error can restore the
        /// same running state.
        /// </summary>
        private bool _isStarted;

        private IPassiveWorkflow _workflowHost;
        private IPlaceProcess _placeProcess;

        public RvpPlaceDriver(RvpConfiguration.Place placeConfiguration, IAutoEventDispatcher generalProcessDispatchBridge, ICommandExecutor physical, IRvpLogger rvpLogger)
        {
            PlaceConfiguration = placeConfiguration;
            _generalProcessDispatchBridge = generalProcessDispatchBridge;
            _physical = physical;
            RvpLogger = rvpLogger;

            // Initialize reads this property each time it runs, so a replacement factory only
            // takes effect if it is set before Initialize.
            WorkflowFactory = new WorkflowFactory();
        }

        public IRvpLogger RvpLogger { get; }
        public RvpConfiguration.Place PlaceConfiguration { get; }

        /// <summary>
        /// Reports false until Initialize has created a process.
        /// </summary>
        public bool PlaceConnectionActive => _placeProcess?.PlaceConnectionActive ?? false;

        internal IWorkflowFactory WorkflowFactory { get; set; }

        public void Initialize()
        {
            _placeProcess = new PlaceProcess(PlaceConfiguration, _generalProcessDispatchBridge, _physical, RvpLogger);
            _workflowHost = WorkflowFactory.CreatePassiveWorkflow(_placeProcess);
        }

        /// <summary>
        /// Any exception discards the workflow and process and builds fresh ones. The new process
        /// is started again when the driver was started before the failure.
        /// </summary>
        public void HandleInputEvent(IEvent data)
        {
            try
            {
                // Dispatch and Run are called together for every event, and an exception from
                // either one leads to the rebuild path below.
                _workflowHost.Dispatch(data);
                _workflowHost.Run();
            }
            catch (Exception e)
            {
                RvpLogger.LogData(TraceEventType.Error, $"An error occurred while processing data in the place process. Place process will be restarted. {e}");

                // The old host is disposed before the process it wraps, and Initialize then
                // replaces both fields with new instances.
                _workflowHost.Dispose();
                _placeProcess.Dispose();
                Initialize();
                if (_isStarted)
                {
                    _placeProcess.Start();
                }
            }
        }

        public void Start()
        {
            _isStarted = true;
            _placeProcess.Start();
        }

        public void Stop()
        {
            _isStarted = false;
            _placeProcess.Stop();
        }

        public void Dispose()
        {
            // Repeated or reentrant calls return at once, so the pair is never stopped or disposed
            // twice.
            if (_isDisposing || _isDisposed)
            {
                return;
            }

            _isDisposing = true;
            // The host is null only if Initialize never ran, in which case there is nothing to
            // stop or dispose.
            if (_workflowHost != null)
            {
                // The process is stopped first, which deactivates its components, and only then
                // are the host and process disposed.
                _placeProcess.Stop();
                _workflowHost.Dispose();
                _placeProcess.Dispose();
            }

            _isDisposed = true;
            _isDisposing = false;
        }

        private string GetDebuggerInfo()
        {
            // Null-conditional access keeps the debugger display working when the configuration or
            // its Information is missing.
            return $"RVP place driver (name: {PlaceConfiguration?.Information?.Name})";
        }
    }
}
