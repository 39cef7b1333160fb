using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// mA output settings; CommunicationType names the output (MaOut1/MaOut2).
    /// </summary>
    public class MlgOperationArgumentOutputSettingsMaOut : MlgOperationArgumentOutputSettings
    {
        public MilliAmpOutSetting Settings { get; set; }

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
