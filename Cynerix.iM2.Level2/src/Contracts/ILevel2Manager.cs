/*
 * Contract for a disposable manager that is set up with lists of physical, telegram and channel
 * configurations, and that raises events for data read and for log messages.
 */
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Entities;
using System;
using System.Collections.Generic;

namespace Cynerix.iM2.Level2.Contracts
{
    public interface ILevel2Manager : IDisposable
    {
        event EventHandler<DataBufferEventArgs> DataRead;

        event EventHandler<MessageEventArgs> LogMessageReceived;

        void Configure(List<PhysicalConfiguration> physicalConfigurations,
                   List<Telegram> telegrams,
                   List<ChannelConfiguration> channelConfigurations);
    }
}
