/*
 * Parameterless design-time subclasses that build the binding view models from
 * BindingsModelDesigner data and a mock save action.
 */
using System.Linq;

namespace Cynerix.iM2.Level2.WPF.Views
{
	public class BindingDetailsViewModelDesigner : BindingDetailsViewModel
	{
		#region Constructors

		public BindingDetailsViewModelDesigner()
			: base(new BindingsListViewModelDesigner(), null, Common.ObjectAccessLevel.View)
		{
			// Shows the first channel configuration, or null if the designer model has none.
			Binding = ParentViewModel.Model.ChannelConfigurations.FirstOrDefault();
		}

		#endregion

	}

	public class BindingsListViewModelDesigner : BindingsListViewModel
	{
		#region Constructors

		public BindingsListViewModelDesigner()
			: base(new BindingsModelDesigner(), BindingsModelDesigner.MockSaveAction())
		{
		}
		#endregion
	}
}
