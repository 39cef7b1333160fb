using System;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Place matters only for measurement actions.
    /// </summary>
    public class MlgOperationArgumentPlaceStatusChanged : MlgOperationArgumentBase
    {
        /// <summary>
        /// The Place where the Status is changed << Not Applicable for Application Status Change.
        /// Applicable for Measurement Active Action
        /// </summary>
        public Places Place { get; set; }

        /// <summary>
        /// Manual mode was enabled from GUI, Automations are ignored
        /// </summary>
        public Boolean IsManuallyOvertaken { get; set; }
    }
}
