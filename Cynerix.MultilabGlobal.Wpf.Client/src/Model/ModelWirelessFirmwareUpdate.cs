/*
 * Exposes the wireless modules for a firmware update view. Assigning a different collection
 * instance raises a Modules change, while adding or removing items is reported by the
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelWirelessFirmwareUpdate : ModelBase
    {
        private ObservableCollection<WirelessModule> _modules;

        public ObservableCollection<WirelessModule> Modules
        {
            get { return _modules; }
            set
            {
                if (_modules != value)
                {
                    _modules = value;
                    OnPropertyChanged("Modules");
                }
            }
        }
    }
}
