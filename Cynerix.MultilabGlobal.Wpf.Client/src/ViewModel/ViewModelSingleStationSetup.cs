using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>The single station set-up: the edited set's basic instrument set-up (inputs of the station).</summary>
    public class ViewModelSingleStationSetup : ViewModelBase
    {
        public ViewModelSingleStationSetup(object ownerModel)
        {
            OwnerModel = ownerModel;
            Model = ((ModelSettingsOverview)ownerModel).SettingsDetails.BasicInstrumentSetup;
        }

        public BasicSetup Model { get; private set; }
    }
}
