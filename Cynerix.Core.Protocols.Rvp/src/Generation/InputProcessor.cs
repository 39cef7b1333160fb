using Cynerix.Core.Protocols.Rvp.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cynerix.Core.Protocols.Rvp.Generation
{
    internal class InputProcessor : IInputProcessor
    {
        private readonly IPhysicalRvp _physical;
        private readonly IRvpInputProcessor _dataProcessor;
        private readonly IRvpLogger _logger;
        /// <summary>
        /// Keeps partial bytes across DataReceived calls so a command split over packets can be
        /// completed later.
        /// </summary>
        private readonly List<byte> _inputBuffer;

        public InputProcessor(IPhysicalRvp physical, ICommandFactory commandFactory, IRvpInputProcessor dataProcessor, IRvpLogger logger)
        {
            CommandFactory = commandFactory;
            _physical = physical;
            _dataProcessor = dataProcessor;
            _logger = logger;

            _inputBuffer = new List<byte>();
        }

        public ICommandFactory CommandFactory { get; }

        /// <summary>
        /// Attach more than once and each chunk is handled repeatedly; Dispose detaches only one
        /// subscription.
        /// </summary>
        public void Attach()
        {
            _physical.DataReceived += _physical_DataReceived;
        }

        public void ClearBuffer()
        {
            _inputBuffer.Clear();
        }

        /// <summary>
        /// Exceptions are logged and swallowed so one bad chunk does not break the physical receive
        /// event. A malformed frame is dropped in ParseNext, so it does not block later input.
        /// </summary>
        private void _physical_DataReceived(byte[] data)
        {
            try
            {
                _inputBuffer.AddRange(data);
                HandleInput(_inputBuffer);
            }
            catch (Exception ex)
            {
                _logger.LogData(TraceEventType.Error, $"{ex.ToString()}");
            }
        }

        private void HandleInput(List<byte> networkData)
        {
            var go = true;
            // Parses as many complete commands as the buffer holds, stopping when the factory
            // cannot build another.
            while (go)
            {
                go = ParseNext(networkData, out IRvpDeserializableCommand command);

                if (command != null)
                {
                    _dataProcessor.Process(command);
                }
            }
        }

        private bool ParseNext(List<byte> networkData, out IRvpDeserializableCommand command)
        {
            command = null;

            if (!networkData.Any())
            {
                return false;
            }

            // The first buffered byte selects the command type; the factory is expected to remove
            // consumed bytes, or the loop would not end.
            var reply = networkData[0];
            try
            {
                return CommandFactory.TryCreate(reply, networkData, _logger, out command);
            }
            catch (Exception ex)
            {
                // A frame that breaks the protocol is skipped by its length byte, as unknown
                // commands are, so the frames after it can still be read.
                _logger.LogData(TraceEventType.Warning, $"Dropped malformed frame 0x{reply:X2}: {ex.Message}");
                networkData.RemoveRange(0, Math.Min(networkData.Count, 2 + networkData[1]));
                return true;
            }
        }

        public void Dispose()
        {
            _physical.DataReceived -= _physical_DataReceived;
        }
    }
}
