using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Adds an AutoResetEvent that is not serialized, so a deserialized copy can't signal the
    /// original sender.
    /// </summary>
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentBathLevelDetected : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether true if a bath level has been detected
        /// </summary>
        public bool Detected { get; set; }

        /// <summary>
        /// Gets or sets the detection temperature
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Gets or sets the temperature mode (e.g. TC, PT100, ...)
        /// </summary>
        public string TemperatureMode { get; set; }

        /// <summary>
        /// Gets or sets the timestamp when data was written on DIO (triggers resetting of the AutoResetEvent)
        /// </summary>
        public DateTime TimestampDataWrittenOnDIO { get; set; }

        /// <summary>
        /// Signaling from the application that the DIO date has been written
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public AutoResetEvent TimestampSetOnDio { get; set; }

        /// <summary>
        /// The event starts unsignaled. A waiter blocks until Set is called, and each Set releases
        /// one waiter.
        /// </summary>
        public MlgOperationArgumentBathLevelDetected()
            : base()
        {
            // Created per instance; the handle is never disposed here.
            this.TimestampSetOnDio = new AutoResetEvent(false);
        }
    }
}
