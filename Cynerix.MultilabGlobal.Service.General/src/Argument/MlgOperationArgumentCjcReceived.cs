using Cynerix.MultilabGlobal.Service.General.Place;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Carries the CJC both in degrees Celsius and in the configured scale.
    /// </summary>
    public class MlgOperationArgumentCjcReceived : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the Cold Junction Temperature in degree Celsius!
        /// This value is the same for every channel and corresponds
        /// to the current Broadcast CJC from the Instrument.Status.InstrumentDataUpdated
        /// </summary>
        public double CjcTemp { get; set; }

        /// <summary>
        /// Gets or sets the Cold Junction Temperature in the specific temperature scale for
        /// this instrument, refer to Unit.TemperatureScale, (The configured temperature scale for the application.)
        /// </summary>
        public double CjcTempInSpecificUnit { get; set; }

        /// <summary>
        /// Display text for the unit of CjcTempInSpecificUnit.
        /// </summary>
        public string CjcUnitDescription { get; set; }

        /// <summary>
        /// Defaults to true so that senders which never set it are read as valid.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Initializes a new instance of the MlgOperationArgumentCjcReceived class.
        /// </summary>
        public MlgOperationArgumentCjcReceived()
            : base()
        {
            // backwards compatiblity
            IsValid = true;
        }
    }
}
