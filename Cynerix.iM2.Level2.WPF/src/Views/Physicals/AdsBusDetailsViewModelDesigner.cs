/*
 * Design-time view model that uses a designer parent list with View access and shows its model's
 * first AdsBusConfiguration, or null if there is none.
 */
using System.Linq;

using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class AdsBusDetailsViewModelDesigner : AdsBusDetailsViewModel
    {
        public AdsBusDetailsViewModelDesigner()
            : base(new PhysicalsListViewModelDesigner(), null, ObjectAccessLevel.View)
        {
            Physical = ParentViewModel.Model.PhysicalConfigurations.FirstOrDefault(a => a is AdsBusConfiguration) as AdsBusConfiguration;
        }
    }
}
