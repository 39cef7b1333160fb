using System;
using System.Threading;
using Cynerix.Core.Protocols.Rvp.Commands.V2;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    public interface IDataTransmissionProxy : IUniversalOutputProxy
    {
        bool LogSamples { get; set; }

        /// <summary>
        /// One overload per command type, so each command is sent through its own typed call.
        /// </summary>
        void Send(SetHeatNumberCommand command);
        void Send(SampleCommand command);
        void Send(SignalizationCommand command);
        /// <summary>
        /// Sends a pair of signalization commands separated by waitDuration; ct can cancel the
        /// wait.
        /// </summary>
        void Send(SignalizationCommand command, TimeSpan waitDuration, SignalizationCommand secondCommand, CancellationToken ct);
        void Send(SignalizationAdvancedCommand command);
        void Send(StartMeasurementCommand command);
        void Send(EndMeasurementCommand command);
        void Send(ResultCommand command);
        void Send(ProbeTypeCommand command);
        void Send(SampleRateCommand command);
        void Send(WarningCommand command);
        void Send(IgnoreSamplesCommand command);
        void Send(ChartResultAnnotationCommand command);
    }
}
