/*
 * Code-behind for a WPF page that edits the application formulas of the setting held in
 * SettingEditor.CurrentEditedSetViewModel; the constructor binds a view model built on that
 * object. Every exit (the two back buttons, Save, Undo, or Navigating when the host leaves the
 * page) first stops on validation errors, then asks about saving if there are changes. Committing
 * turns each ApplicationFormula into a Formula, writes the list into SettingsDetails.Formulas and
 * ends the edit. Rolling back cancels the edit and rebuilds the formula model. PageDialogResult
 * carries the user's answer from the confirmation into SaveChangesLogic and the navigation choice.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
	/// <summary>
	///     Interaction logic for PageApplicationFormulas.xaml
	/// </summary>
	public partial class PageApplicationFormulas : IPageBase, INavigating
	{
		#region Constructors

		/// <summary>
		/// Passes the CancelNavigationEventArgs in the sender slot, so the handler can recognise it
		/// by type and set CancelNavigation when validation fails, the user cancels, or saving the
		/// settings version fails.
		/// </summary>
		public void Navigating(CancelNavigationEventArgs e)
		{
			ButtonBackSettingsList_Click(e, null);
		}

		public PageApplicationFormulas()
		{
			InitializeComponent();
			// The view model wraps the same edited-set object that SaveChangesLogic and
			// ButtonSave_Click later read, so edits made through the grid are the ones converted
			// on save.
			_viewModelApplicationFormulas = new ViewModelApplicationFormulas(SettingEditor.CurrentEditedSetViewModel);
			this.DataContext = _viewModelApplicationFormulas;
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Selecting the row first makes the edit command act on the row that was clicked; the
		/// command runs only when ClickCount is above 1 and CanExecute allows it.
		/// </summary>
		private void RowDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(sender as DataGridRow).IsSelected = true;
			if(e.ClickCount > 1)
			{
				if(_viewModelApplicationFormulas.EditFormulaCommand.CanExecute(null))
				{
					_viewModelApplicationFormulas.EditFormulaCommand.Execute(null);
				}
			}
		}

		/// <summary>
		/// Spreads the grid's unused width evenly over the visible columns that have a header,
		/// after holding back a fixed 45 units. Example: a grid 845 wide whose visible columns
		/// total 600 gives extra 200; with 4 headed columns, each grows by 50. A negative extra
		/// shrinks them. Nothing happens while the rendered width is 0.
		/// </summary>
		public void RecalculateColumnSizes(DataGrid sender)
		{
			if(sender.RenderSize.Width != 0)
			{
				var totalWidth = 0.0;
				foreach(var column in sender.Columns.Where(x => x.Visibility == Visibility.Visible))
				{
					totalWidth += column.ActualWidth;
				}

				var extraWidth = sender.RenderSize.Width - totalWidth - 45;
				foreach(var column in sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null))
				{
					column.Width = new DataGridLength(column.ActualWidth + extraWidth / sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null).Count());
				}
			}
		}

		/// <summary>
		/// True commits the edited formulas into SettingsDetails and ends the edit; false discards
		/// them.
		/// </summary>
		private void SaveChangesLogic(bool userReply)
		{
			if(userReply)
			{
				var formulas = new List<Formula>();
				foreach(ApplicationFormula currentFormula in SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.ApplicationFormulas)
				{
					// The unit text fills both the abbreviation and the description, and the
					// display name fills both EvaluationType.Description and DisplayName.
					var newFormula = new Formula();

					newFormula.Unit.Abbreviation = currentFormula.Unit;
					newFormula.Unit.Description = currentFormula.Unit;
					newFormula.EvaluationType.Description = currentFormula.DisplayName;
					newFormula.EvaluationType.Name = currentFormula.Name;
					// An id of 0 is looked up from name and display name and written back onto the
					// source formula, so a later save reuses it.
					if(currentFormula.EvaluationTypeId == 0)
					{
						currentFormula.EvaluationTypeId = MultilabGlobal.Service.General.Utils.Utils.GetEvaluationTypeId(currentFormula.Name, currentFormula.DisplayName);
					}

					newFormula.EvaluationType.EvaluationTypeId = currentFormula.EvaluationTypeId;
					newFormula.NumberOfDecimals = currentFormula.Precision;
					// 031's Formula names its application by ApplicationFormulaTypeId only (next line).
					newFormula.ApplicationFormulaTypeId = currentFormula.Application.ApplicationFormulaTypeId;
					newFormula.FormulaString = currentFormula.Expression;
					// Every formula saved here is marked with the Evaluated family, whatever it
					// held before.
					newFormula.EvaluationType.Family = MultilabGlobal.Service.General.Enums.EvaluationFamily.Evaluated;
					newFormula.DisplayName = currentFormula.DisplayName;
					formulas.Add(newFormula);
				}

				// Replaces the whole list, so formulas removed in the editor disappear from
				// SettingsDetails.
				SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Formulas = formulas;
				// The OR keeps an earlier pending change on the set from being cleared when the
				// formula model itself is unchanged.
				SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.HasChanges || SettingEditor.CurrentEditedSetViewModel.Model.HasChanges;
				// EndEdit comes after HasChanges has been read, because the formula model's change
				// flag is consulted just above.
				SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.EndEdit();

				// recalculate results for this settingsDetails
				var tp = (App.Current.Properties["TelegramData"] as Telegrams.Data.TelegramDataPlace);
				// Results are recomputed only when telegram data is present in the application
				// properties; they are stored under "EvaluatedResultsInMemory" as an
				// ObservableCollection of wrappers.
				if(tp != null)
				{
					var mdl = new ModelTelegramEditTestData(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails);
					mdl.LoadDefaultData();
					App.Current.Properties["EvaluatedResultsInMemory"] = EvaluatedResultWrapper.Cast<System.Collections.ObjectModel.ObservableCollection<EvaluatedResultWrapper>>(mdl.EvaluatedResults);
				}
			}
			else
			{
				SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.CancelEdit();
				// forcing evaluated results to display right values
				SettingEditor.CurrentEditedSetViewModel.Model.ReinitializeApplicationFormulaModel();
			}
		}

		/// <summary>
		/// Also reached through Navigating, where sender is the CancelNavigationEventArgs. On Yes
		/// it saves the settings version and leaves for the settings list only if that save
		/// succeeds; otherwise it stays and cancels any pending navigation. On No, or when nothing
		/// changed, it discards and leaves.
		/// </summary>
		public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
		{
			// check modificatiosns
			if(_viewModelApplicationFormulas.HasValidationErrors)
			{
				LightBoxUtils.GetValidationErrorsWarning();
				if(sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
				{
					var cnea = (sender as CancelNavigationEventArgs);
					cnea.CancelNavigation = true;
				}
				return;
			}

			var success = true;
			var ownerModel = _viewModelApplicationFormulas.OwnerModel;
			var editedApplicationModified = _viewModelApplicationFormulas.EditedApplication != null && _viewModelApplicationFormulas.EditedApplication.HasChanges;
			var modified = _viewModelApplicationFormulas.Model.HasChanges || editedApplicationModified;

			// This check is wider than on the overview button: it also asks when the edited set or
			// its settings version has unsaved changes.
			if(modified || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
			{
				var result = LightBoxUtils.GetSaveConfirmation();
				switch(result)
				{
					// None, a dialog closed without an answer, is handled like Cancel and keeps
					// the user on the page.
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
					{
						success = false;
						if(sender.GetType() == typeof(CancelNavigationEventArgs))
						{
							var cnea = (sender as CancelNavigationEventArgs);
							cnea.CancelNavigation = true;
						}
						break;
					}

					case MessageBoxResult.No:
					{
						PageDialogResult = false;
						break;
					}

					case MessageBoxResult.Yes:
					{
						PageDialogResult = true;
						break;
					}
				}
			}
			else
			{
				PageDialogResult = false;
			}

			if(success)
			{
				// Formula changes are committed or discarded only when the view model has an owner
				// model; navigation still follows in either case.
				if(ownerModel != null) SaveChangesLogic(PageDialogResult);

				if(PageDialogResult)
				{
					if(SettingEditor.SaveSettingsVersion())
					{
						NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
					}
					else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
					{
						(sender as CancelNavigationEventArgs).CancelNavigation = true;
					}
				}
				else
				{
					NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
				}
			}
		}

		/// <summary>
		/// Same validation and confirmation as the settings-list button, but only formula changes
		/// trigger the question, and it saves and navigates to the overview only when an owner
		/// model exists.
		/// </summary>
		private void ButtonBackSettingsOverview_Click(object sender, RoutedEventArgs e)
		{
			// check modificatiosns
			if(_viewModelApplicationFormulas.HasValidationErrors)
			{
				LightBoxUtils.GetValidationErrorsWarning();
				return;
			}

			var success = true;
			var ownerModel = _viewModelApplicationFormulas.OwnerModel;
			if(_viewModelApplicationFormulas.Model.HasChanges || (_viewModelApplicationFormulas.EditedApplication != null && _viewModelApplicationFormulas.EditedApplication.HasChanges))
			{
				var result = LightBoxUtils.GetSaveConfirmation();
				switch(result)
				{
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
					{
						success = false;
						break;
					}

					case MessageBoxResult.No:
					{
						PageDialogResult = false;
						break;
					}

					case MessageBoxResult.Yes:
					{
						PageDialogResult = true;
						break;
					}
				}
			}
			else
			{
				PageDialogResult = false;
			}

			if(success && ownerModel != null)
			{
				SaveChangesLogic(PageDialogResult);

				NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

			}
		}

		/// <summary>
		/// Re-spreads the column widths each time the grid is resized.
		/// </summary>
		private void DataGridFormulas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			RecalculateColumnSizes(sender as DataGrid);
		}

		#endregion

		#region IPageBase implementation

		public event OnPageClosed On_PageClose;

		/// <summary>
		/// Records the result before raising On_PageClose, so listeners read the new
		/// PageDialogResult.
		/// </summary>
		public void ClosePage(bool pageDialogResult)
		{
			PageDialogResult = pageDialogResult;
			On_PageClose(this);
		}

		public bool PageDialogResult { get; set; }

		/// <summary>
		/// Commits like SaveChangesLogic(true), without a confirmation and without saving the
		/// settings version, then returns to the overview.
		/// </summary>
		private void ButtonSave_Click(object sender, RoutedEventArgs e)
		{
			if(_viewModelApplicationFormulas.HasValidationErrors)
			{
				LightBoxUtils.GetValidationErrorsWarning();
				return;
			}
			var formulas = new List<Formula>();
			foreach(ApplicationFormula currentFormula in SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.ApplicationFormulas)
			{
				var newFormula = new Formula();

				newFormula.Unit.Abbreviation = currentFormula.Unit;
				newFormula.Unit.Description = currentFormula.Unit;
				newFormula.EvaluationType.Description = currentFormula.DisplayName;
				newFormula.EvaluationType.Name = currentFormula.Name;
				if(currentFormula.EvaluationTypeId == 0)
				{
					currentFormula.EvaluationTypeId = MultilabGlobal.Service.General.Utils.Utils.GetEvaluationTypeId(currentFormula.Name, currentFormula.DisplayName);
				}
				newFormula.EvaluationType.EvaluationTypeId = currentFormula.EvaluationTypeId;
				newFormula.NumberOfDecimals = currentFormula.Precision;
				// 031's Formula names its application by ApplicationFormulaTypeId only (next line).
				newFormula.ApplicationFormulaTypeId = currentFormula.Application.ApplicationFormulaTypeId;
				newFormula.FormulaString = currentFormula.Expression;
				newFormula.EvaluationType.Family = MultilabGlobal.Service.General.Enums.EvaluationFamily.Evaluated;
				newFormula.DisplayName = currentFormula.DisplayName;
				formulas.Add(newFormula);
			}

			SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Formulas = formulas;
			SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.HasChanges || SettingEditor.CurrentEditedSetViewModel.Model.HasChanges;
			SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.EndEdit();

			// recalculate results for this settingsDetails
			var tp = (App.Current.Properties["TelegramData"] as Telegrams.Data.TelegramDataPlace);
			if(tp != null)
			{
				var mdl = new ModelTelegramEditTestData(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails);
				mdl.LoadDefaultData();
				App.Current.Properties["EvaluatedResultsInMemory"] = EvaluatedResultWrapper.Cast<System.Collections.ObjectModel.ObservableCollection<EvaluatedResultWrapper>>(mdl.EvaluatedResults);
			}
			NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
		}

		/// <summary>
		/// Discards the formula edits without asking and returns to the overview.
		/// </summary>
		private void ButtonUndo_Click(object sender, RoutedEventArgs e)
		{
			SettingEditor.CurrentEditedSetViewModel.Model.ApplicationFormulasModel.CancelEdit();
			// forcing evaluated results to display right values
			SettingEditor.CurrentEditedSetViewModel.Model.ReinitializeApplicationFormulaModel();

			NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
		}

		#endregion

		#region Fields

		private ViewModelApplicationFormulas _viewModelApplicationFormulas;

		#endregion

		/// <summary>
		/// Clears the selection at once, so list items never stay highlighted; resetting to -1
		/// raises the event again, but the index is then already -1.
		/// </summary>
		private void ListBoxFormulas_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var lb = sender as ListBox;
			lb.SelectedIndex = -1;
		}
	}
}
