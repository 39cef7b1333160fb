using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>One communication of the instrument as listed with its serial settings.</summary>
    public class ViewModelSerialSettings : ViewModelBase
    {
        public ViewModelSerialSettings(Communication communication)
        {
            Communication = communication;
        }

        public Communication Communication { get; private set; }

        public string Name
        {
            get { return Communication.Name; }
        }

        /// <summary>The serial port settings, for a serial communication.</summary>
        public SerialSetting SerialSetting
        {
            get { return Communication.DetailSettings as SerialSetting; }
        }
    }
}
