/*
 * Contracts for instrument notifications: IInstrumentEvents exposes application, measurement,
 * sample, result, property and restart events, each with its own argument type, while
 * IInstrumentCallback receives raw data reads and log messages by direct call.
 */
using System;

namespace Cynerix.iM2.Instrument.Common
{
    public interface IInstrumentEvents
    {
        event EventHandler<InstrumentEventArgs> NewApplication;
        event EventHandler<InstrumentEventArgs> MeasurementStarted;
        event EventHandler<InstrumentEventArgs> MeasurementStopped;
        event EventHandler<InstrumentSampleEventArgs> NewSample;
        event EventHandler<InstrumentResultEventArgs> NewResult;
        event EventHandler<InstrumentPropertyEventArgs> PropertyChanged;
        event EventHandler<DateTimeEventArgs> TwinCatRestarted;
    }

    public interface IInstrumentCallback
    {
        void DataRead(DataBufferEventArgs e);
        void LogMessageReceived(MessageEventArgs e);
    }
}
