using System;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams
{
    /// <summary>
    /// A block that is associated with a measurement channel.
    /// </summary>
    [Serializable]
    public abstract class RegisterTelegramChannelBlock : RegisterTelegramPlaceBlock
    {
        #region fields

        /// <summary>
        /// -1 marks a block not yet bound to a channel.
        /// </summary>
        private int _channelId = -1;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the channel id that this block is associated with.
        /// </summary>
        public int ChannelId
        {
            get { return _channelId; }
            set
            {
                if (_channelId != value)
                {
                    _channelId = value;
                    // Raised only on a real change, so setting the same id again sends no
                    // notification.
                    OnPropertyChanged("ChannelId");
                }
            }
        }

        #endregion
    }
}
