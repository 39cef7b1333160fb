/*
 * Lets the user pick one telegram parser type from the model's TelegramParserOptions. The options
 * are copied into a new ObservableCollection, and the first one is preselected. NextCommand closes
 * the view model with a non-cancelled result, and it is enabled only while a type is selected. The
 * caller reads Selected after the dialog returns.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cynerix.iM2.Dal;

using Cynerix.iM2.Level2.DataLayer.Parsers;

using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.Views.Telegrams
{
	public class TelegramOptionViewModel: ListViewModelBase<Type>
	{
		#region Fields

		private BindingsModel model;

		private Type selected;

		private System.Windows.Input.ICommand nextCommand;

		#endregion


		#region Constructors

		public TelegramOptionViewModel(BindingsModel model)
		{
			this.model = model;
			
			DataSource = new ObservableCollection<Type>(model.TelegramParserOptions);

			// With an empty options list, Selected stays null, so NextCommand remains disabled.
			Selected = DataSource.FirstOrDefault();
		}

		#endregion


		#region CrudListViewModelBase member overrides

		private void OnNext()
		{
			OnClosed(new CancelEventArgs(false));
		}

		private bool OnCanNext()
		{
			return (Selected != null);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				model = null;
				selected = null;

				nextCommand = null;
			}
		}

		#endregion


		#region Public Properties
		public System.Windows.Input.ICommand NextCommand
		{
			get
			{
				if (nextCommand == null)
				{
					// Its can-execute delegate re-checks Selected each time it is evaluated.
					nextCommand = new RelayCommand(() => OnNext(), () => OnCanNext());
				}

				return nextCommand;
			}
		}

		public Type Selected
		{
			get { return selected; }
			set
			{
				// Raises PropertyChanged only on an actual change, so setting the same type twice
				// notifies once.
				if (selected != value)
				{
					selected = value;

					OnPropertyChanged("Selected");
				}
			}
		}

		public BindingsModel Model
		{
			get { return model; }
		}

		#endregion
	}

	public class TelegramOptionViewModelDesigner : TelegramOptionViewModel
	{
		#region Constructors

		public TelegramOptionViewModelDesigner()
			: base(new BindingsListViewModelDesigner().Model)
		{
			// Preselects the first option that is not BasicValueTelegramParser, or null if every
			// option is that type.
			Selected = Model.TelegramParserOptions.FirstOrDefault(t => t != typeof(BasicValueTelegramParser));
		}

		#endregion

	}
}
