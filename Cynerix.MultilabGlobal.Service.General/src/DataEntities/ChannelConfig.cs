using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This class represents configuration parameters (e.g. sample speed) for a specific channel.
    /// One <see cref="ChannelConfig"/> consists of Beckhoff variable name, Beckhoff index group, Beckhoff index offset, channel number and sample speed.
    /// </summary>
    public class ChannelConfig : DataEntityBase
    {
        #region Members

        /// <summary>
        /// Plain holder. No Save or select method is defined in this class, so persistence happens
        /// elsewhere.
        /// </summary>
        private int _channelConfigId;

        private int _channelNumber;
        private string _channelBeckhoffVariableName;
        private int _sampleSpeed;
        #endregion
        
        #region Properties

        /// <summary>
        /// Sps id of a channel configuration. 
        /// </summary>
        public int ChannelConfigId { get { return _channelConfigId; } set { _channelConfigId = value; } }

        /// <summary>
        /// The number / address of a channel.
        /// </summary>
        public int ChannelNumber { get { return _channelNumber; } set { _channelNumber = value; } }

        /// <summary>
        /// The variable name to read / write data on the Beckhoff subsystem.
        /// </summary>
        public string ChannelBeckhoffVariableName { get { return _channelBeckhoffVariableName; } set { _channelBeckhoffVariableName = value; } }

        /// <summary>
        /// The Beckhoff variable index group (not in use at the moment)
        /// </summary>
        public Int64 ChannelBeckhoffIndexGroup { get; set; }

        /// <summary>
        /// The Beckhoff variable index offset (not in use at the moment)
        /// </summary>
        public Int64 ChannelBeckhoffIndexOffset { get; set; }

        /// <summary>
        /// SampleSpeed id of a channel configuration. <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleSpeed"/> 
        /// </summary> 
        public int SampleSpeed { get { return _sampleSpeed; } set { _sampleSpeed = value; } }
        
        #endregion
    }
}
