#region - Using Directives -

using System.Linq;
using Cynerix.iM2.Level2.Entities;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
	/// <summary>
	/// Design-time HMS Profibus editor: the base is built on a designer physicals list with no
	/// configuration in View access, so no snapshot is taken, and Physical is then set to the
	/// sample model's first HmsProfibusConfiguration, or null.
	/// </summary>
	public class HmsProfibusDetailsViewModelDesigner
		: HmsProfibusDetailsViewModel
	{
        #region - Constructor -
		public HmsProfibusDetailsViewModelDesigner()
            : base(new PhysicalsListViewModelDesigner(), null, Common.ObjectAccessLevel.View)
		{
            this.Physical = (HmsProfibusConfiguration) this.ParentViewModel.Model.PhysicalConfigurations.FirstOrDefault(a => a is HmsProfibusConfiguration);
		} 
        #endregion - Constructor -
	}
}
