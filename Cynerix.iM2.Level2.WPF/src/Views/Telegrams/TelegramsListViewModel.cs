/*
 * Edits the telegram collection of a shared BindingsModel. Adding first settles on a parser type:
 * it is taken directly when only one option exists, and otherwise chosen in a TelegramOptionView
 * dialog. TelegramDetailsViewSelector then opens the details dialog that fits that type, and edits
 * go through the same selector using the telegram's parser. Delete is refused for telegrams
 * flagged Used, meaning referenced by a channel configuration. A TelegramCollectionMemento, taken
 * when editing begins, lets cancel restore the collection.
 */
using System;

using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.DataLayer.Parsers;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using Cynerix.iM2.Level2.WPF.Views.Telegrams.Formatted;
using Cynerix.iM2.Level2.WPF.Views.Telegrams.Registers;

namespace Cynerix.iM2.Level2.WPF.Views.Telegrams
{
	public class TelegramsListViewModelDesigner : TelegramsListViewModel
	{
		#region Constructors

		public TelegramsListViewModelDesigner()
			: base(new BindingsListViewModelDesigner().Model)
		{

		}

		#endregion
	}

	public class TelegramsListViewModel : ListViewModelBase<Telegram>
	{
		#region Fields

		private BindingsModel model;

		private TelegramCollectionMemento telegramsMemento;

		#endregion


		#region Constructors

		public TelegramsListViewModel(BindingsModel model)
		{
			this.model = model;
	
			DataSource = model.Telegrams;

			// The Used flags are computed once, here, from the model's channel configurations.
			// They are compared by reference, and OnCanDelete relies on them.
			UpdateTelegramsUsed();

			BeginEdit();
		}

		private void UpdateTelegramsUsed()
		{
			foreach (var telegram in DataSource)
			{
				telegram.Used = model.ChannelConfigurations.Any(a => (a.Telegram == telegram));
			}
		}

		#endregion


		#region CrudListViewModelBase member overrides

		protected override void OnEdit(Telegram item)
		{
			TelegramDetailsViewSelector detailsViewSelector = new TelegramDetailsViewSelector();

			bool? dialogResult = detailsViewSelector.ResultDetailsViewEdit(this, item);

			if (dialogResult.HasValue && dialogResult.Value)
			{
				UpdateDataSourceBindings();
			}
		}

		protected override void OnAdd()
		{
			Type option = null;

			// With exactly one option, the chooser is skipped. With none, the chooser opens empty
			// and option stays null, so nothing is added.
			if (model.TelegramParserOptions.Count == 1)
			{
				option = model.TelegramParserOptions[0];
			}
			else
			{
				TelegramOptionViewModel viewModel = new TelegramOptionViewModel(model);

				bool? dialogResult = Prompt.ShowDialog(new TelegramOptionView(), viewModel, "Telegram Type options", 300, 300, false);

				if (dialogResult.HasValue && dialogResult.Value)
				{
					option = viewModel.Selected;
				}

				viewModel.Dispose();
			}

			if (option != null)
			{
				Telegram newTelegram = null;

				TelegramDetailsViewSelector detailsViewSelector = new TelegramDetailsViewSelector();

				bool? dialogResult = detailsViewSelector.ResultDetailsViewAdd(this, option, out newTelegram);

				if (dialogResult.HasValue && dialogResult.Value)
				{
					DataSource.Add(newTelegram);

					UpdateDataSourceBindings();
				}
			}
		}

		protected override bool OnCanDelete()
		{
			if (DataSource != null)
			{
				// Delete is enabled only if the selection holds at least one unused telegram and
				// no used one. For example, two unused telegrams plus one used telegram disables
				// it.
				return (DataSource.Count(i => (i.Selected && !i.Used)) > 0 && DataSource.Count(i => (i.Selected && i.Used)) == 0);
			}

			return false;
		}

		protected override void OnDelete(Telegram[] itemsToDelete)
		{
			// Telegrams still in the Added state are removed from the collection; the others are
			// marked Deleted and stay listed for the change tracker.
			foreach (Telegram contextItem in itemsToDelete)
			{
				contextItem.Selected = false;

				if (contextItem.ChangeTracker.State == ObjectState.Added)
				{
					DataSource.Remove(contextItem);
				}
				else
				{
					EntityHelper.MarkEntityAs(contextItem, ObjectState.Deleted);
				}
			}

			UpdateDataSourceBindings();
		}

		protected override void UpdateDataSourceBindings()
		{
			base.UpdateDataSourceBindings();

			// Raises Model as well, so that bindings which read through Model refresh.
			OnPropertyChanged("Model");
		}

		protected override void OnBeginEdit()
		{
			telegramsMemento = new TelegramCollectionMemento(model.Telegrams);
		}

		protected override void OnCancelEdit()
		{
			// Rolls back to the snapshot taken in OnBeginEdit, then drops it, so a second cancel
			// does nothing.
			if (telegramsMemento != null)
			{
				telegramsMemento.RollbackChanges();
			}

			DisposeMemento();
		}

		protected override void OnEndEdit()
		{
			DisposeMemento();
		}

		private void DisposeMemento()
		{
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
				DisposeMemento();

				// Unlike the bindings list, this view model does not dispose the model it was
				// given; it only releases its reference.
				model = null;
			}
		}

		#endregion


		#region Public Properties

		public BindingsModel Model
		{
			get { return model; }
		}

		#endregion

	}

	public class TelegramDetailsViewSelector
	{
		/// <summary>
		/// Returns the dialog result for the formatted and register parsers. It sets telegram only
		/// when that result is true, reading it before the view model is disposed. The basic parser
		/// shows a message and returns false, as does any other type.
		/// </summary>
		public bool? ResultDetailsViewAdd(TelegramsListViewModel parentViewModel, Type option, out Telegram telegram)
		{
			telegram = null;

			if (option == typeof(FormattedValueTelegramParser))
			{
				FormattedValueTelegramDetailsViewModel viewModel = new FormattedValueTelegramDetailsViewModel(parentViewModel);

				bool? dialogResult = Prompt.ShowDialog(new FormattedValueTelegramDetailsView(), viewModel, "Add a new telegram", 800, 600, false);

				if (dialogResult.HasValue && dialogResult.Value)
				{
					telegram = viewModel.Telegram;
					viewModel.Dispose();
				}

				return dialogResult;
			}

			if (option == typeof(BasicValueTelegramParser))
			{
				System.Windows.MessageBox.Show("The basic telegram parser is strictly available for development purposes!");
			}
			else if (option == typeof(RegisterTelegramParser))
			{
				RegisterTelegramDetailsViewModel viewModel = new RegisterTelegramDetailsViewModel(parentViewModel);

				bool? dialogResult = Prompt.ShowDialog(new RegisterTelegramDetailsView(), viewModel, "Add a new register-based telegram", 800, 500, false);

				if (dialogResult.HasValue && dialogResult.Value)
				{
					telegram = viewModel.Telegram;
					viewModel.Dispose();
				}

				return dialogResult;
			}

			return false;
		}

		public bool? ResultDetailsViewEdit(TelegramsListViewModel parentViewModel, Telegram telegram)
		{
			// Picks the dialog by the runtime type of telegram.Parser. A register parser casts the
			// telegram to RegisterTelegram, and an unmatched parser returns false.
			if (telegram.Parser is FormattedValueTelegramParser)
			{
				FormattedValueTelegramDetailsViewModel viewModel = new FormattedValueTelegramDetailsViewModel(parentViewModel, telegram, ObjectAccessLevel.Edit);

				return Prompt.ShowDialog(new FormattedValueTelegramDetailsView(), viewModel, "Edit " + telegram.Name, 800, 600, true);
			}

			if (telegram.Parser is BasicValueTelegramParser)
			{
				System.Windows.MessageBox.Show("The basic telegram parser is strictly available for development purposes!");
			}
			else if (telegram.Parser is RegisterTelegramParser)
			{
				RegisterTelegramDetailsViewModel viewModel = new RegisterTelegramDetailsViewModel(parentViewModel, (RegisterTelegram)telegram, ObjectAccessLevel.Edit);

				return Prompt.ShowDialog(new RegisterTelegramDetailsView(), viewModel, "Edit " + telegram.Name, 800, 500, true);
			}

			return false;
		}
	}
}
