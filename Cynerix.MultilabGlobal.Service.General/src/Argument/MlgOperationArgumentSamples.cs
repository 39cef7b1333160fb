using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Operation Argument with information about the received samples. This samples are not checked
    /// for plausibility (yet). The plausibilization will be made during the evaluation.
    /// The samples are within the <see cref="MlgOperationArgumentSamples.ChannelSamplelist"/> structure.
    /// Unit type is defined in <see cref="MlgOperationArgumentCalibration.UnitType"/>.
    /// </summary>
    public class MlgOperationArgumentSamples : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Samples are stored unchecked. Plausibility is judged later, so this list may hold
        /// implausible values.
        /// </summary>
        public List<ChannelSample> ChannelSamplelist { get; set; }
    }
}
