/*
 * Exposes one ModelCalculatedResult for binding. The base InitializeViewModel hook assigns a new
 * empty model, and because this is an auto-property, assigning another model later raises no
 * change notification.
 */
#region Imports

using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Winforms.Controls;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCalculatedResult : ViewModelBase
    {
        #region Properties

        public ModelCalculatedResult ModelCalculatedResult { get; set; }

        #endregion

        protected override void InitializeViewModel()
        {
            ModelCalculatedResult = new ModelCalculatedResult();
        }
    }
}
