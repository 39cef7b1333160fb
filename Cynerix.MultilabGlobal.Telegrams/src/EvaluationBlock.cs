using Cynerix.iM2.Localization;
using System;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// A block  which holds the evaluation byte for the Qube dispatch items.
    /// </summary>
    [Serializable]
    public class EvaluationBlock : TelegramBlockBase
    {
        /// <summary>
        /// The possible variable evaluation channels.
        /// </summary>
        public enum EvaluationChannels
        {
            /// <summary>
            /// Channel 1
            /// </summary>
            Channel0,
            /// <summary>
            /// Channel 2
            /// </summary>
            Channel1 
        }

        /// <summary>
        /// The default value of the enum is Channel0, so the constructor's assignment of Channel0
        /// leaves it unchanged and raises no notification.
        /// </summary>
        private EvaluationChannels _channel;

        /// <summary>
        /// Creates a new version of the EvaluationBlock
        /// </summary>
        public EvaluationBlock() : this(EvaluationChannels.Channel0){	}

        /// <summary>
        /// Creates a new version of the EvaluationBlock
        /// </summary>
        /// <param name="channel">The channel for which the eveluation byte will be return.</param>
        public EvaluationBlock(EvaluationChannels channel)
        {
            Channel = channel;
        }

        /// <summary>
        /// Converts the specified object to a <see cref="byte[]" /> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            // Any value other than Channel0, including an undefined cast value, selects channel 1.
            if (Channel == EvaluationChannels.Channel0)
            {
                return new[] {data.EvaluationByteChannel0};
            }
            return new[] {data.EvaluationByteChannel1};
        }

        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            return null;
        }


        /// <summary>
        /// Gets the channel for which evaluation byte will be returned.
        /// </summary>
        public EvaluationChannels Channel
        {
            get { return _channel; }
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }

        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public override Enums.TelegramBlockTypes TypeId
        {
            get { return Enums.TelegramBlockTypes.EvaluationByte; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("EvaluationByte");
        }
    }
}
