using System;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Used for Output Telegram -> Probe Data Telegram.
    /// Indicates the Measurement Status for the different Output-Protocols.
    /// 
    /// Inherited from MlgOperationArgumentAutomationData
    /// </summary>
    public class MlgOperationArgumentMultilabIII : MlgOperationArgumentAutomationData
    {
        /// <summary>
        /// if true -> the carbon measurement is done
        /// </summary>
        public Boolean CarbonMeasurement { get; set; }

        /// <summary>
        /// if true -> the bath level measurement is done
        /// </summary>
        public Boolean BathLevel { get; set; }

        /// <summary>
        /// if true -> the emf measurement is done
        /// </summary>
        public Boolean EmfMeasurement { get; set; }

        /// <summary>
        /// Boolean is true as long as the data transmission to the MES system is still active.
        /// </summary>
        public Boolean TxdCompleted { get; set; }

        /// <summary>
        /// in case of errors unset and set the flag again on next sample in a measurement
        /// </summary>
        public Boolean Error { get; set; }
    }
}
