using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// BCD output settings; CommunicationType names the output (BCD1/BCD2).
    /// </summary>
    public class MlgOperationArgumentOutputSettingsBcd : MlgOperationArgumentOutputSettings
    {
        public BcdOutputSettings Settings { get; set; }

        /// <summary>
        /// Both names read and write the base's RequiredCommunicationType, so setting either one
        /// sets the other.
        /// </summary>
        public CommunicationType CommunicationType
        {
            get { return RequiredCommunicationType; }
            set { RequiredCommunicationType = value; }
        }
    }
}
