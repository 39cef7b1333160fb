using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The basic set-up being edited, the instrument information and the customer information.</summary>
    public class ModelBasicInstrumentSetup : ModelBase
    {
        /// <summary>
        /// The three objects are held as passed. The properties are set only here, so the model
        /// always shows the objects it was built with.
        /// </summary>
        public ModelBasicInstrumentSetup(BasicSetup instrumentSetup, InstrumentInformation instrumentInformation, CustomerInfo customerInfo)
        {
            InstrumentSetup = instrumentSetup;
            InstrumentInformation = instrumentInformation;
            CustomerInfo = customerInfo;
        }

        public BasicSetup InstrumentSetup { get; private set; }

        public InstrumentInformation InstrumentInformation { get; private set; }

        public CustomerInfo CustomerInfo { get; private set; }
    }
}
