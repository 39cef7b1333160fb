#region - Using Directives -

using System.Linq;
using Cynerix.iM2.Level2.Entities;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    /// <summary>
    /// Design-time serial editor: the base gets a designer physicals list, no configuration and
    /// View access. Physical is then set to the sample model's first SerialConfiguration, or null
    /// when there is none.
    /// </summary>
    public class SerialDetailsViewModelDesigner
        : SerialDetailsViewModel
    {
        #region - Constructor -
        public SerialDetailsViewModelDesigner()
            : base(new PhysicalsListViewModelDesigner(), null, Common.ObjectAccessLevel.View)
        {
            this.Physical = (SerialConfiguration)this.ParentViewModel.Model.PhysicalConfigurations.FirstOrDefault(a => a is SerialConfiguration);
        } 
        #endregion - Constructor -
    }
}
