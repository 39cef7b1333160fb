/*
 * Design-time view model that uses a designer parent list with View access and shows the first
 * HmsEtherNetIpConfiguration in its model, or null when there is none.
 */
using System.Linq;

using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class HmsEtherNetIpDetailsViewModelDesigner : HmsEtherNetIpDetailsViewModel
    {
        public HmsEtherNetIpDetailsViewModelDesigner()
            : base(new PhysicalsListViewModelDesigner(), null, ObjectAccessLevel.View)
        {
            Physical = ParentViewModel.Model.PhysicalConfigurations.FirstOrDefault(a => a is HmsEtherNetIpConfiguration) as HmsEtherNetIpConfiguration;
        }
    }
}
