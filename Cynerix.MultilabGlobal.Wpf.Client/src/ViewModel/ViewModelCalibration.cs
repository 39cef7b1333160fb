using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>The calibration page of the edited set: the channel offsets are read and written in WindowOffsetAdjust.</summary>
    public class ViewModelCalibration : ViewModelBase
    {
        private ICommand _offsetAdjustCommand;

        public ViewModelCalibration(object ownerModel)
        {
            OwnerModel = ownerModel;
        }

        public ICommand OffsetAdjustCommand
        {
            get { return _offsetAdjustCommand ?? (_offsetAdjustCommand = new RelayCommand<object>(o => LightBoxUtils.ShowWindow(new WindowOffsetAdjust(), null))); }
        }
    }
}
