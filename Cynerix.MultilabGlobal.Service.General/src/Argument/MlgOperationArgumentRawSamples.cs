using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// LancePosition defaults to NaN rather than 0, so an unset position can't be mistaken for a
    /// real 0 percent.
    /// </summary>
    [KnownType(typeof(Places))]
    [KnownType(typeof(InstrumentSampleValue))]
    public class MlgOperationArgumentRawSamples : MlgOperationArgumentBase
    {
        public MlgOperationArgumentRawSamples()
            : base()
        {
            // The summary below names -1 as invalid, but the default is NaN; check for both.
            LancePosition = double.NaN;
        }

        /// <summary>
        /// Describes the place Place1 or Place2 at second column and for iV5 the channel list at first column
        /// </summary>
        public Places Place { get; set; }

        /// <summary>
        /// Contains the time on the instruments business logic PC for the sample number
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// contains the samples the probe has sent e.g. temperature, voltage, etc.
        /// </summary>
        public List<InstrumentSampleValue> InstrumentSampleValueList { get; set; }

        /// <summary>
        /// Gets or sets the sublance position in percentage (-1 == invalid).
        /// </summary>
        public double LancePosition { get; set; }
    }
}
