using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The list may be null; nothing here creates it.
    /// </summary>
    public class MlgOperationArgumentCalculatedResult : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// This contains the results from the DataEvaluation for each channel.
        /// </summary>
        public List<CalculatedResult> CalculatedResultList { get; set; }
    }
}
