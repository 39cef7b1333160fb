#region - Using Directives -

using System.Linq;
using Cynerix.iM2.Level2.Entities;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
	/// <summary>
	/// Design-time option chooser over the sample model from BindingsListViewModelDesigner. It
	/// overrides the base's first-option preselection with the first option type that is or derives
	/// from SerialConfiguration, or null.
	/// </summary>
	public class PhysicalOptionViewModelDesigner
		: PhysicalOptionViewModel
	{
        #region - Constructor -
		public PhysicalOptionViewModelDesigner()
			: base(new BindingsListViewModelDesigner().Model)
		{
            this.Selected = this.Model.PhysicalOptions.FirstOrDefault(t => typeof(SerialConfiguration).IsAssignableFrom(t));
		} 
        #endregion - Constructor -
	}
}
