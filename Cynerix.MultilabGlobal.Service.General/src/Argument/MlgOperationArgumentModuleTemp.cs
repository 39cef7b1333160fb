using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Not tied to a place.
    /// </summary>
    public class MlgOperationArgumentModuleTemp : MlgOperationArgumentBase
    {
        /// <summary>
        /// Time of the last sample.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Temperature value in degree celsius.
        /// Contains the average over last measurement values (only during measurement).
        /// </summary>
        public double Temperature { get; set; }
    }
}
