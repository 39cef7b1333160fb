using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.State;
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    #region EventArgument

    /// <summary>
    /// Lamp and horn states for a place. TimestampSetOnDio is a local signal that is not
    /// serialized.
    /// </summary>
    public class MlgOperationArgumentAutomationData : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether the red light state
        /// </summary>
        public OnOffState Red { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the green light state
        /// </summary>
        public OnOffState Green { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the blue light state
        /// </summary>
        public OnOffState Blue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the yellow light state
        /// </summary>
        public OnOffState Yellow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether te signal horn 
        /// </summary>
        public OnOffState Horn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether te signal horn 
        /// </summary>
        public bool BlueLampOnAcOutActive { get; set; }

        /// <summary>
        /// Gets or sets the mode of the automation data (API or Automation)
        /// Used to determine for performances of API update
        /// </summary>
        public AutomationDataMode Mode { get; set; }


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
        /// Initializes a new instance of the MlgOperationArgumentAutomationData class.
        /// </summary>
        public MlgOperationArgumentAutomationData()
            : base()
        {
            // Starts unsignaled and is not carried by either serializer, so it is rebuilt on every
            // new instance, including derived ones.
            this.TimestampSetOnDio = new AutoResetEvent(false);
        }
    }

    #endregion EventArgument
}
