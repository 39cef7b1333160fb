/*
 * Holds the binding list editor: a list of channel configurations that the user edits against a
 * shared BindingsModel, and that is saved or rolled back as one unit. The constructor validates
 * the model and starts an edit session; OnBeginEdit snapshots the channel configuration, physical
 * configuration and telegram collections in mementos. The physical and telegram child dialogs work
 * on the same model, so the snapshots cover their changes too. Save runs the supplied save action
 * in a ProgressWindow, and the close handler ends the edit and closes the view only when that task
 * succeeded; cancelling rolls all three collections back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using Cynerix.iM2.Level2.WPF.Controls;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Views.Physicals;
using Cynerix.iM2.Level2.WPF.Views.Telegrams;

namespace Cynerix.iM2.Level2.WPF.Views
{
	public class BindingsListViewModel: ListViewModelBase<ChannelConfiguration>
	{
		#region Fields

		private BindingsModel model;

		private System.Windows.Input.ICommand physicalListViewCommand;
		private System.Windows.Input.ICommand telegramListViewCommand;

		private Action<BindingsModel> saveAction;

		private ChannelConfigurationCollectionMemento channelConfigurationsMemento;
		private PhysicalConfigurationCollectionMemento physicalConfigurationsMemento;
		private TelegramCollectionMemento telegramsMemento;

		#endregion


		#region Public Properties

		public override Visibility EditCommandVisibility
		{
			get { return Visibility.Collapsed; }
		}

		#endregion


		#region Constructors

		public BindingsListViewModel(BindingsModel model, Action<BindingsModel> saveAction)
		{
			this.model = model;

			// The list edits the model's own collection, so adds and removals go straight into the
			// model.
			DataSource = model.ChannelConfigurations;

			this.model.Validate();

			this.saveAction = saveAction;

			// Starts the edit session whose snapshots are built in OnBeginEdit, so that a later
			// cancel can restore the state the model had at this point.
			BeginEdit();
		}

		#endregion


		#region Child ViewModel Logic

		private void OnPhysicalListView()
		{
			// The child view model gets this same model instance, so anything it changes shows up
			// here without copying.
			PhysicalsListViewModel viewModel = new PhysicalsListViewModel(Model);
				
			Prompt.ShowDialog(new PhysicalsListView(), viewModel, "Physical Devices", 800, 600, true);

			// Refreshes after the dialog closes, whatever its result, because the child may have
			// changed physicals that bindings refer to.
			UpdateDataSourceBindings();
		}

		private void OnTelegramListView()
		{
			TelegramsListViewModel viewModel = new TelegramsListViewModel(Model);

			Prompt.ShowDialog(new TelegramsListView(), viewModel, "Telegrams", 800, 600, true);

			UpdateDataSourceBindings();
		}

		#endregion


		#region CrudListViewModelBase member overrides

		protected override void OnSave()
		{
			// The task is handed to the ProgressWindow unstarted, and the save action runs with
			// the shared model.
			ProgressWindow window = new ProgressWindow(new Task(() => saveAction(model))) { Title = "Performing save operation ..." };

			window.Closed += ProgressWindowClosedHandler;
			
			window.Show();
		}

		/// <summary>
		/// Runs when the progress window closes. Nothing happens unless the task has completed. A
		/// faulted or cancelled task only shows a message and returns, so the edit session and its
		/// snapshots stay open. Only on success is EndEdit called, a success message shown and the
		/// view closed.
		/// </summary>
		private void ProgressWindowClosedHandler(object sender, EventArgs e)
		{
			ProgressWindow window = sender as ProgressWindow;

			// Detaches at once so this window can't trigger the handler a second time.
			window.Closed -= ProgressWindowClosedHandler;

			if (window.Task.IsCompleted)
			{
				if (window.Task.IsFaulted)
				{
					MessageBox.Show(
						"The operation failed!\r\n\r\nDetails: " + ExceptionHelper.GetDisplayString(window.Task.Exception),
						"User Alert", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}

				if (window.Task.IsCanceled)
				{
					MessageBox.Show(
						"The operation has been cancelled!",
						"User Alert", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}

				// Ends the session before notifying, so the snapshots are disposed without
				// rollback and the saved state is kept.
				EndEdit();

				MessageBox.Show(
					"The operation completed with success.",
					"User Notification", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				
				OnClosed(new CancelEventArgs(false));
			}
		}

		protected override bool OnCanAdd()
		{
			// Add is enabled only when at least one telegram and at least one physical
			// configuration are not marked Deleted. For example, two telegrams that are both
			// Deleted disable Add even if physicals exist.
			return (Model.Telegrams.Any(t => (t.ChangeTracker.State != ObjectState.Deleted))
				&& Model.PhysicalConfigurations.Any(p => (p.ChangeTracker.State != ObjectState.Deleted)));
		}

		protected override void OnAdd()
		{
			BindingDetailsViewModel viewModel = new BindingDetailsViewModel(this);

			bool? dialogResult = Prompt.ShowDialog(new BindingDetailsView(), viewModel, "Add a new binding", 300, 300, false);

			// A null result (dialog dismissed) counts the same as false, and the new binding is
			// not added.
			if (dialogResult.HasValue && dialogResult.Value)
			{
				DataSource.Add(viewModel.Binding);

				UpdateDataSourceBindings();
			}

			// The detail view model is disposed on every path, after its Binding has been read.
			viewModel.Dispose();
		}

		protected override void OnEdit(ChannelConfiguration item)
		{
			BindingDetailsViewModel viewModel = new BindingDetailsViewModel(this, item, ObjectAccessLevel.Edit);

			bool? dialogResult = Prompt.ShowDialog(new BindingDetailsView(), viewModel, "Edit " + item.Name, 300, 300, true);

			if (dialogResult.HasValue && dialogResult.Value)
			{
				UpdateDataSourceBindings();
			}
		}

		protected override void OnDelete(ChannelConfiguration[] itemsToDelete)
		{
			// Bindings still in the Added state are taken out of the collection outright; any
			// others stay in it marked Deleted, so that the change tracker records the deletion.
			foreach (ChannelConfiguration channelConfiguration in itemsToDelete)
			{
				channelConfiguration.Selected = false;
				if (channelConfiguration.ChangeTracker.State == ObjectState.Added)
				{
					DataSource.Remove(channelConfiguration);
				}
				else
				{
					EntityHelper.MarkEntityAs(channelConfiguration, ObjectState.Deleted);
				}
			}

			UpdateDataSourceBindings();
		}

		protected override void UpdateDataSourceBindings()
		{
			// Also raises a change for Model, so that view bindings that go through Model re-read
			// it.
			base.UpdateDataSourceBindings();

			OnPropertyChanged("Model");
		}

		protected override void OnBeginEdit()
		{
			// One memento is taken per collection, because the child dialogs may change physicals
			// and telegrams as well as the bindings.
			channelConfigurationsMemento = new ChannelConfigurationCollectionMemento(model.ChannelConfigurations);

			physicalConfigurationsMemento = new PhysicalConfigurationCollectionMemento(model.PhysicalConfigurations);

			telegramsMemento = new TelegramCollectionMemento(model.Telegrams);
		}

		protected override void OnCancelEdit()
		{
			// The null checks let cancel run safely when no session is open, for instance after
			// EndEdit or an earlier cancel.
			if (channelConfigurationsMemento != null)
			{
				channelConfigurationsMemento.RollbackChanges();
			}

			if (physicalConfigurationsMemento != null)
			{
				physicalConfigurationsMemento.RollbackChanges();
			}

			if (telegramsMemento != null)
			{
				telegramsMemento.RollbackChanges();
			}

			DisposeMementos();
		}

		protected override void OnEndEdit()
		{
			DisposeMementos();
		}

		/// <summary>
		/// Disposes each memento and clears its field, so that a second call does nothing.
		/// </summary>
		private void DisposeMementos()
		{
			if (channelConfigurationsMemento != null)
			{
				channelConfigurationsMemento.Dispose();
				channelConfigurationsMemento = null;
			}

			if (physicalConfigurationsMemento != null)
			{
				physicalConfigurationsMemento.Dispose();
				physicalConfigurationsMemento = null;
			}

			if (telegramsMemento != null)
			{
				telegramsMemento.Dispose();
				telegramsMemento = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				// Mementos are disposed without rollback, and the model itself is disposed here
				// because this view model is treated as its owner.
				DisposeMementos();

				if (model != null)
				{
					model.Dispose();
				}

				model = null;

				physicalListViewCommand = null;
				telegramListViewCommand = null;

				saveAction = null;
			}
		}

		#endregion


		#region Public Properties

		public System.Windows.Input.ICommand TelegramListViewCommand
		{
			get
			{
				if (telegramListViewCommand == null)
				{
					// Built lazily on first access, and always executable.
					telegramListViewCommand = new RelayCommand(() => OnTelegramListView(), () => true);
				}

				return telegramListViewCommand;
			}
		}

		public System.Windows.Input.ICommand PhysicalListViewCommand
		{
			get
			{
				if (physicalListViewCommand == null)
				{
					physicalListViewCommand = new RelayCommand(() => OnPhysicalListView(), () => true);
				}

				return physicalListViewCommand;
			}
		}

		public BindingsModel Model
		{
			get { return model; }
		}

		#endregion

	}
}
