/*
 * View model whose Model property holds another instance of this same view model type, assigned in
 * InitializeViewModel.
 */
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelValuePropertyEditor : ViewModelBase
    {
        public ViewModelValuePropertyEditor Model { get; set; }

        protected override void InitializeViewModel()
        {
            Model = new ViewModelValuePropertyEditor();
        }
    }
}
