using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The basic instrument set-up of the edited set (station mode, temperature mode, inputs),
    /// with the instrument's customer information.
    /// </summary>
    public class ViewModelBasicInstrumentSetup : ViewModelBase
    {
        private ICommand _customerInfoCommand;

        public ViewModelBasicInstrumentSetup(ModelSettingsOverview ownerModel, BasicSetup basicSetup, CustomerInfo customerInfo)
        {
            OwnerModel = ownerModel;
            // The model combines the set's basic setup with the owner's instrument information.
            Model = new ModelBasicInstrumentSetup(basicSetup, ownerModel.InstrumentInformation, customerInfo);
        }

        public ModelBasicInstrumentSetup Model { get; private set; }

        public ICommand CustomerInfoCommand
        {
            get
            {
                return _customerInfoCommand ?? (_customerInfoCommand = new RelayCommand<object>(o =>
                {
                    // Only a true dialog result sends the customer information to the service. The
                    // command is disabled while the instrument has none.
                    if (LightBoxUtils.ShowWindow(new WindowCustomerInfo(Model.CustomerInfo), null) == true)
                        MultilabGlobal.Service.General.Utils.Utils.UpdateCustomerInfo(Model.CustomerInfo);
                }, o => Model.CustomerInfo != null));
            }
        }
    }
}
