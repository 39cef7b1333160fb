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
    /// <summary>
    /// The slag oxygen configuration page (the page itself stores or undoes the edit); the display
    /// commands open the application's screen and remote display settings.
    /// </summary>
    public class ViewModelSlagOxygenConfiguration : ViewModelBase
    {
        private ICommand _saveCommand;
        private ICommand _appDisplay;
        private ICommand _appRemoteDisplay;

        public ViewModelSlagOxygenConfiguration(object ownerModel, SlagOxygenConfiguration configuration)
        {
            Model = new ModelSlagOxygenConfiguration(ownerModel, configuration);
            OwnerModel = ownerModel;
        }

        public ModelSlagOxygenConfiguration Model { get; set; }

        public ICommand ApplicationDisplayCommand
        {
            get { return _appDisplay ?? (_appDisplay = new RelayCommand<object>(o => Navigate(o, "PageApplicationDisplay.xaml"))); }
        }

        public ICommand ApplicationRemoteDisplayCommand
        {
            get { return _appRemoteDisplay ?? (_appRemoteDisplay = new RelayCommand<object>(o => Navigate(o, "PageApplicationRemoteDisplay.xaml"))); }
        }

        private static void Navigate(object page, string target)
        {
            if (page is IPageBase)
                ((Page)page).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/" + target));
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand<object>(o => { }, o => Model.Configuration.IsValid() && !HasValidationErrors));
            }
        }
    }
}
