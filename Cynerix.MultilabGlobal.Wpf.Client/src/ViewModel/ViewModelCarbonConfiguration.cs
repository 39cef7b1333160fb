/*
 * Backs the carbon configuration page. It wraps the owner model and the CarbonConfiguration in a
 * ModelCarbonConfiguration and offers commands that move to the application display page and the
 * remote display page. Both navigation commands expect the command parameter to be the current
 * page. Saving is enabled only while the configuration validates and no validation error is
 * flagged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCarbonConfiguration : ViewModelBase
    {
        private ICommand _saveCommand;
        private ICommand _appDisplay;
        private ICommand _appRemoteDisplay;

        public ViewModelCarbonConfiguration(object ownerModel, CarbonConfiguration configuration)
            : base()
        {
            Model = new ModelCarbonConfiguration(ownerModel, configuration);
            OwnerModel = ownerModel;
        }

        public ICommand ApplicationDisplayCommand
        {
            get
            {
                if (_appDisplay == null) { _appDisplay = new RelayCommand<object>(o => AppDisplayConfig(o)); }
                return _appDisplay;
            }
        }
        private void AppDisplayConfig(object o)
        {
            // The parameter must implement IPageBase. It is then treated as a WPF Page, whose
            // NavigationService performs the navigation; any other parameter is ignored.
            if (o != null && o is IPageBase)
            {
                ((Page)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageApplicationDisplay.xaml"));
            }
        }

        public ICommand ApplicationRemoteDisplayCommand
        {
            get
            {
                if (_appRemoteDisplay == null) { _appRemoteDisplay = new RelayCommand<object>(o => AppRemoteDisplayConfig(o)); }
                return _appRemoteDisplay;
            }
        }

        private void AppRemoteDisplayConfig(object o)
        {

            // The is check also rejects null, so a missing parameter leads to no navigation.
            if (o is IPageBase)
            {
                ((Page)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageApplicationRemoteDisplay.xaml"));
            }
        }


        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null) _saveCommand = new RelayCommand<object>
                    (o => { }, o => Model.Configuration.IsValid() && !HasValidationErrors);
                return _saveCommand;
            }
        }


        public ModelCarbonConfiguration Model { get; set; }
    }
}
