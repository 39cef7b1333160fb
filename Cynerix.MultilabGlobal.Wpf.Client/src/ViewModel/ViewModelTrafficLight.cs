/*
 * View model that exposes a traffic light model, created fresh in InitializeViewModel for views to
 * bind to.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTrafficLight : ViewModelBase
    {
        public ModelTrafficLight ModelTrafficLight { get; set; }

        protected override void InitializeViewModel()
        {
            ModelTrafficLight=new ModelTrafficLight();
        }
    }
}
