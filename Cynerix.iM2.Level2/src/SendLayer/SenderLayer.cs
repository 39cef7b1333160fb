namespace Cynerix.iM2.Level2.SendLayer
{
    using System;
    using System.Collections.Generic;

    using Cynerix.iM2.Instrument.Common;

    using DataLayer;

    using Entities;

    /// <summary>
    /// Represents an on-demand sender, intended to send a register telegram only
    /// via a single physical layer/channel.
    /// </summary>
    public class OnDemandSender : SenderBase
    {
        #region Fields

        /// <summary>
        /// The list of telegrams sent.
        /// </summary>
        private readonly List<RegisterTelegram> _telegrams = new List<RegisterTelegram>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnDemandSender" /> class.
        /// </summary>
        /// <param name="dataManager">
        /// An instance of <see cref="DataManager" />.
        /// </param>
        public OnDemandSender(DataManager dataManager) : base(dataManager, InstrumentOperation.OnDemand)
        {
        }

        #endregion

        /// <summary>
        /// Called when this instance initiates the sending operation
        /// </summary>
        /// <param name="evt">
        /// Type of instrument operation.
        /// </param>
        /// <param name="dataCacheIndex">
        /// Array position in the data cache which holds the rull register content
        /// of the instrument.
        /// </param>
        public override void SendData(InstrumentOperation evt, int dataCacheIndex)
        {
            // Every telegram compares itself against the same cache slot; dataCacheIndex must be a
            // valid index into dataManager. The loop does nothing while the list is empty, and no
            // code here adds to the list.
            foreach (var tele in _telegrams)
            {
                tele.CheckForChanges(dataManager[dataCacheIndex]);
            }
        }

        /// <summary>
        /// Connects the specified transmitter.
        /// </summary>
        /// <param name="channelConfiguration">The channel configuration.</param>
        /// <param name="connection">The connection (a channel instance).</param>
        protected override void OnConnect(
            ChannelConfiguration channelConfiguration,
            PhysicalLayer.IPhysicalClient connection)
        {
            // The base connection setup runs first, and only then is the telegram and data cache
            // wired up.
            base.OnConnect(channelConfiguration, connection);
            // Only connections that carry telegrams are given a telegram and cache and then
            // started; other clients keep just the base setup.
            var telegramConnection = connection as PhysicalLayer.ITelegramPhysical;
            if (telegramConnection != null)
            {
                // Telegram and DataCache are assigned before Start so the connection has both when
                // it begins.
                telegramConnection.Telegram = channelConfiguration.Telegram;
                telegramConnection.DataCache = dataManager.DataCache;
                telegramConnection.Start();
            }
        }
    }

    /// <summary>
    /// Represents an on property changed sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public class OnPropertyChangedSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnPropertyChangedSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnPropertyChangedSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnPropertyChanged)
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents an on result sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public class OnResultSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnResultSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnResultSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnNewResult)
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents an on new application sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public sealed class OnNewApplicationSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnNewApplicationSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnNewApplicationSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnNewApplication)
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents an on measurement end sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public sealed class OnMeasurementEndSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnMeasurementEndSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnMeasurementEndSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnMeasurementStopped)
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents an on measurement start sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public sealed class OnMeasurementStartedSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnMeasurementStartedSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnMeasurementStartedSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnMeasurementStarted)
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents an on sample sender, intended to send
    /// a register telegram via a single physical layer/channel.
    /// </summary>
    public sealed class OnSampleSender : SenderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnSampleSender"/> class.
        /// </summary>
        /// <param name="dataManager">An instance of <see cref="DataManager"/>.</param>
        public OnSampleSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnNewSample)
        {
        }

        #endregion
    }
}
