/*
 * Sends V2 commands by queuing them rather than writing them. Every Send overload, the
 * IUniversalOutputProxy one included, hands its command to PassOnToProtocolLogic. That method asks
 * the native commands library about the command, wraps it in the matching send event and
 * dispatches it to the auto event dispatcher. Nothing here touches the connection directly.
 * LogSamples is not stored in this class; it is forwarded to the physical proxy, which reads it
 * when writing.
 */
using System;
using System.Threading;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal class DataTransmissionProxy : IDataTransmissionProxy
    {
        private readonly IPhysicalProxy _physicalProxy;
        private readonly IAutoEventDispatcher _connectionProcess;
        private readonly INativeCommandsLibrary _nativeCommandsLibrary;

        public DataTransmissionProxy(IPhysicalProxy physicalProxy, IAutoEventDispatcher connectionProcess,
            INativeCommandsLibrary nativeCommandsLibrary)
        {
            _physicalProxy = physicalProxy;
            _connectionProcess = connectionProcess;
            _nativeCommandsLibrary = nativeCommandsLibrary;
        }

        #region V 2.-- and greater
        public void Send(SetHeatNumberCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(SampleCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(SignalizationCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        /// <summary>
        /// Dispatches the first command, then blocks the calling thread for waitDuration. The
        /// second command is dispatched only if ct is not cancelled once the sleep ends.
        /// Cancellation does not cut the sleep short, and the first command goes out even if ct is
        /// already cancelled.
        /// </summary>
        public void Send(SignalizationCommand command, TimeSpan waitDuration, SignalizationCommand secondCommand, CancellationToken ct)
        {
            PassOnToProtocolLogic(command);
            System.Threading.Thread.Sleep(waitDuration);
            if (!ct.IsCancellationRequested)
            {
                PassOnToProtocolLogic(secondCommand);
            }
        }

        public void Send(SignalizationAdvancedCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(StartMeasurementCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(EndMeasurementCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(ResultCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(ProbeTypeCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(SampleRateCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(WarningCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(IgnoreSamplesCommand command)
        {
            PassOnToProtocolLogic(command);
        }

        public void Send(ChartResultAnnotationCommand command)
        {
            PassOnToProtocolLogic(command);
        }
        #endregion

        /// <summary>
        /// Passes straight through to the physical proxy, so a value set here is the one
        /// PhysicalProxy.Send checks before logging sample commands.
        /// </summary>
        public bool LogSamples {
            get { return _physicalProxy.LogSamples; }
            set { _physicalProxy.LogSamples = value; }
        }

        /// <summary>
        /// IsNative is evaluated for each command, so the choice between a typed event and a
        /// non-native event follows the library's answer at the moment of sending.
        /// </summary>
        private void PassOnToProtocolLogic(IRvpSerializableCommand command)
        {
            _connectionProcess.Dispatch(
                DataToSendEvent.Create(command, _nativeCommandsLibrary.IsNative(command)));
        }

        /// <summary>
        /// Reached only through the IUniversalOutputProxy interface. It accepts any serializable
        /// command and takes the same dispatch path as the typed overloads.
        /// </summary>
        void IUniversalOutputProxy.Send(IRvpSerializableCommand command)
        {
            PassOnToProtocolLogic(command);
        }
    }
}
