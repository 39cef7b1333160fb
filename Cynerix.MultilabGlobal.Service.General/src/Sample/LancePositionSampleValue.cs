namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Channel;
    using Cynerix.MultilabGlobal.Service.General.State;
    using System;
    using System.Runtime.Serialization;
    using Cynerix.MultilabGlobal.CustomCollections;

    /// <summary>
    /// Represent the lance position in mm measured at a certain time
    /// </summary>
    [KnownType(typeof(ChannelType))]
    public class LancePositionSampleValue : SampleValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LancePositionSampleValue"/> class.
        /// </summary>
        public LancePositionSampleValue()
        {
            // The channel type is set at construction so every instance is tagged as a lance
            // position without the caller doing it.
            this.SetChannelType(ChannelType.LancePosition);
        }

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the State.
        /// </summary>
        public LancePositionState State { get; set; }

        /// <summary>
        /// Save Method
        /// </summary>
        /// <param name="executer">Data base connector</param>
        /// <param name="parameters">Table field values</param>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
        }
    }
}
