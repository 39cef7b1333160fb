/*
 * Design-time physicals list built on the sample model from BindingsListViewModelDesigner, with no
 * further setup.
 */
#region - Using Directives -
#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
	public class PhysicalsListViewModelDesigner
		: PhysicalsListViewModel
	{
        #region - Constructor -
		public PhysicalsListViewModelDesigner()
			: base(new BindingsListViewModelDesigner().Model)
		{
		} 
        #endregion - Constructor -
	}
}
