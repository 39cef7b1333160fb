using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This class holds configuration settings for a <see cref="Cynerix.MultilabGlobal.Service.DataEngine.Device1"/>[] 
    /// </summary>
    public class ConfigBase
    {
        /// <summary>
        /// Primary key of the configuration row. Unlike the other entities this class has no Save
        /// or select method of its own.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The port number of the device.
        /// </summary>
        public int PortNumber { get; set; }
        /// <summary>
        /// A textual description of the device.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The amount of bytes.
        /// </summary>
        public Int16 Bytes { get; set; }
        /// <summary>
        ///  ASSIGNMENT OF THE SAMPLE SPEEDS TO CORRESPONDING SAMPLING INTERVAL TIMES, EVERYTHING IN US:
        ///     - eManu : 120 Us ;
        ///     - eAuto : Not Used for this Multilab Generation;
        ///     - eNormal : 600 Us;
        ///     - eFast : 56000 Us; (MultiVIT v3.07 and higher)
        /// </summary>
        public int SampleSpeed { get; set; }
    }
}
