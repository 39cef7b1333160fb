/*
 * Puts incoming commands on a worker queue instead of handling them directly. Commands reach the
 * base Module request handler when the queue raises WorkItemReceived. Disposal detaches that
 * handler and disposes the queue.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using System;
using System.Collections.Generic;
using System.Threading;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Driver.Modules.State;


namespace Cynerix.iM2.Wireless.Driver.Modules
{
    /// <summary>
    /// Encapsulates command queuing for wireless modules.
    /// </summary>
    internal abstract class CommandQueueingModule : Module
    {
        private WorkerQueue<WirelessCommand> _commandQueue;

        public CommandQueueingModule(uint mac, WirelessDriver driver, ModuleStateFactory stateFactory, IFirmwareUpdateCommandFactory firmwareUpdateFactory)
            : base(mac, driver, stateFactory, firmwareUpdateFactory)
        {
            // The queue name combines the runtime type name and the MAC in hex; a BlueModule with
            // MAC 0x1A2B gives "BlueModule 1A2B Request Queue Thread."
            _commandQueue = new WorkerQueue<WirelessCommand>(String.Format("{0} {1:X} Request Queue Thread.", GetType().Name, mac));
            // Binds to base.HandleRequest rather than the override, so dequeued commands run the
            // Module logic instead of being queued again.
            _commandQueue.WorkItemReceived += base.HandleRequest;
        }

        /// <summary>
        /// see IModuleBase.
        /// </summary>
        public override void HandleRequest(WirelessCommand command)
        {
            _commandQueue.Enqueue(command, true);
        }

        protected override void CleanUp(bool dispose)
        {
            // Base cleanup runs first, and the queue is torn down only when dispose is true.
            base.CleanUp(dispose);

            if (dispose)
            {
                _commandQueue.WorkItemReceived -= base.HandleRequest;

                if (_commandQueue != null)
                {
                    _commandQueue.Dispose();
                }
            }
        }
    }
}
