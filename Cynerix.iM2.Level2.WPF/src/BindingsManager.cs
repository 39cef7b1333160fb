/*
 * Pairs a new bindings list view with a view model holding the model and save callback, then shows
 * both in a non-resizable 800 by 600 dialog.
 */
using Cynerix.iM2.Level2.WPF.Views;

namespace Cynerix.iM2.Level2.WPF
{
	public class BindingsManager
	{
		public bool? Configure(BindingsModel model, System.Action<BindingsModel> saveAction)
		{
			var view = new BindingsListView();
			var viewModel = new BindingsListViewModel(model, saveAction);

			const string caption = "Level 2 Configuration";
			const int width = 800;
			const int height = 600;
			const bool isResizable = false;
			// The nullable result from Prompt.ShowDialog is passed back to the caller unchanged.
			return Prompt.ShowDialog(view, viewModel, caption, width, height, isResizable);
		}
	}
}
