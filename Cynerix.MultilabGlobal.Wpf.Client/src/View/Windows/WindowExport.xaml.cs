/*
 * A two-step export wizard. The constructor takes the shared export view model, resets it with the
 * elements to export, and builds the tree of values the user can pick. The first step collects the
 * destination, heat number and search filters. The right-hand navigation button checks these, asks
 * before overwriting an existing file, stores the destination and shows the second step, where
 * saving is enabled. When the view model raises Closed, the window closes and drops its handler;
 * when the window closes, the view model's close command runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowExport.xaml
    /// </summary>
    public partial class WindowExport : WindowBase
    {
        public ViewModelExport ViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowExport" /> class.
        /// </summary>
        /// <param name="exportElements">Elements which should be exported</param>
        /// <param name="selectedElement">The element which is selected.</param>
        /// <param name="useSelectedOverSelection">bool to tell the export, that in the search, the selected element should have priority over the selection.</param>
        public WindowExport(List<MeasurementInfoView> exportElements = null, MeasurementInfoView selectedElement = null, bool useSelectedOverSelection = false)
        {
            InitializeComponent();
            // The view model is read from the application's Properties under "ViewModelExport", so
            // one instance serves every export window and keeps its state between them. It must be
            // stored there before this window is built. Reinitialize then loads the arguments of
            // this call into it.
            ViewModel = (ViewModelExport)App.Current.Properties["ViewModelExport"];
            ViewModel.Reinitialize(exportElements, selectedElement, useSelectedOverSelection);
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe. Because the view model outlives the window, a handler left attached
            // would act on this window again the next time Closed is raised.
            ViewModelBase.ClosedEventHandler handler = null;
            handler = r =>
            {
                try
                {
                    // A false result means the export did not finish, so the exporting flag is
                    // cleared; a true result leaves it as the view model set it.
                    if (!r)
                    {
                        ViewModel.IsExporting = r;
                    }
                    DialogResult = r;
                    Close();
                    // Unsubscribing comes after closing, so this handler runs once per window.
                    ViewModel.Closed -= handler;
                }
                catch (System.Exception)
                {
                }
            };
            ViewModel.Closed += handler;

            var values = Utils.GetAllDisplayValuesMeasurementsWithType();
            // The "Evaluated" group holds the display values whose mapped type is 1. An entry
            // mapped to 1 lands here, and one mapped to 2 lands in "Calculated" below. Each leaf's
            // name is the key's text.
            var measurement = new TreeViewItemWrapper()
            {
                Name = "Evaluated",
                Leafs =
                    Utils.GetAllDisplayValuesMeasurementsWithType()
                        .Where(x => x.Value ==1)
                        .Select(x => new TreeViewItemWrapper() { Name = x.Key.ToString() }).ToList()
            };
            // The "Calculated" group takes every display value whose type is not 1, so each value
            // sits in exactly one of the two groups.
            var type = new TreeViewItemWrapper()
            {
                Name = "Calculated",
                Leafs =
                    Utils.GetAllDisplayValuesMeasurementsWithType()
                        .Where(x => x.Value != 1)
                        .Select(x => new TreeViewItemWrapper() { Name = x.Key.ToString() }).ToList()
            };
            // The CJC temperature and insulation options are leaves that start selected. They
            // carry their export option in AttachedObject and have a localized name, unlike the
            // plain measurement leaves.
            var cjc = new TreeViewItemWrapper()
            {
                IsSelected = true,
                Name = LocalizationManager.GetTranslatedText(Classes.Export.ExportOptionsEnumeration.ExportCjcTemperature.ToString()),
                AttachedObject = Classes.Export.ExportOptionsEnumeration.ExportCjcTemperature
            };
            var insulation = new TreeViewItemWrapper()
            {
                IsSelected = true,
                Name = LocalizationManager.GetTranslatedText(Classes.Export.ExportOptionsEnumeration.ExportInsulation.ToString()),
                AttachedObject = Classes.Export.ExportOptionsEnumeration.ExportInsulation
            };
            // Both options go in at index 0, insulation first and then CJC. The evaluated group
            // therefore starts with CJC, then insulation, then the measurement leaves.
            measurement.Leafs.Insert(0, insulation);
            measurement.Leafs.Insert(0, cjc);
            ViewModel.ExportedValues = new List<TreeViewItemWrapper> { measurement, type };
            

            DataContext = ViewModel;
            // The heat number is cleared because the shared search model could still hold the
            // value from the last export.
            ViewModel.ViewModelSearch.Model.HeatNumber = string.Empty;
            GoToStep(1);
        }

        /// <summary>
        /// Raises the <see cref="E:Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase.Closed" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            ViewModel.CloseCommand.Execute(this);
        }

        /// <summary>
        /// Copies the heat number from the text box into the search model. It then gathers every
        /// failed check into one list, so the user sees all problems in a single message rather
        /// than one at a time.
        /// </summary>
        private void buttonNavigateRight_Click(object sender, RoutedEventArgs e)
        {
            string path = cmbDestination.Text;
            ViewModel.ViewModelSearch.Model.HeatNumber = TextBoxHeatNumber.Text;
            var errorMessages = new List<string>();
            if (string.IsNullOrEmpty(path))
            {
                errorMessages.Add(LocalizationManager.GetTranslatedText("ExportDestinationEmpty"));
            }
            if(ViewModel.ViewModelSearch.Model.ApplicationTypeList.Where(application => application.IsChecked).Count() == 0)
            {
                errorMessages.Add(LocalizationManager.GetTranslatedText("SelectApplication"));
            }
            if(ViewModel.ViewModelSearch.Model.PlaceInformationViewList.Where(place => place.Selected).Count() == 0)
            {
                errorMessages.Add(LocalizationManager.GetTranslatedText("SelectOneStation"));
            }
            if(ViewModel.ViewModelSearch.Model.MeasurementTypeList.Where(measurement => measurement.IsSelected).Count() == 0)
            {
                //hack: If just error elements are exported, no measurement type may be selected
                if (!ViewModel.ViewModelSearch.Model.ErrorsOnly)
                {
                    errorMessages.Add(LocalizationManager.GetTranslatedText("SelectTypeOrErrorExport"));
                }
            }

            // The wizard moves to step 2 only when no check failed.
            if (errorMessages.Count == 0)
            {
                // If the file already exists, Yes stores it as the destination and moves on. No
                // clears the selected destination and keeps the user on step 1 to choose another.
                if (File.Exists(path))
                {
                    // file exists, so it needs to be overwritten or another destination needs to be selected
                    if (WindowGeneralConfirmation.Show(
                        LocalizationManager.GetTranslatedText("OverwriteFileMessage"),
                        LocalizationManager.GetTranslatedText("OverwriteFileTitle"),
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        this.ViewModel.Model.SetDestination(path);
                        GoToStep(2);
                    }
                    else
                    {
                        this.ViewModel.Model.SelectedDestination = string.Empty;
                    }
                }
                else
                {
                    this.ViewModel.Model.SetDestination(path);
                    GoToStep(2);
                }
              
            }
            else
            {
                // Each error becomes one bullet line. Two errors A and B give "* A\r\n* B\r\n".
                string prompt = string.Empty;
                foreach(string mes in errorMessages)
                {
                    prompt += string.Format("* {0}\r\n",mes);
                }
              
                WindowGeneralConfirmation.Show(prompt, LocalizationManager.GetTranslatedText("Export"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

        }

        /// <summary>
        /// Toggles which step panel, navigation buttons and Save button are shown. Numbers other
        /// than 1 and 2 change nothing.
        /// </summary>
        private void GoToStep(int no)
        {
            switch (no)
            {
                case 1:
                    Step1.Visibility = Visibility.Visible;
                    Step2.Visibility = Visibility.Collapsed;
                    buttonNavigateLeft.Visibility = Visibility.Collapsed;
                    buttonNavigateRight.Visibility = Visibility.Visible;
                    ButtonSave.Visibility = Visibility.Collapsed;
                    // The step-2 breadcrumb is dimmed to 0.7 opacity and Save is disabled while on
                    // step 1.
                    BreadcrumbStep2.Opacity = .7;
                    ButtonSave.IsEnabled = false;
                    break;
                case 2:
                    
                    Step1.Visibility = Visibility.Collapsed;
                    Step2.Visibility = Visibility.Visible;
                    buttonNavigateLeft.Visibility = Visibility.Visible;
                    buttonNavigateRight.Visibility = Visibility.Collapsed;
                    ButtonSave.Visibility = Visibility.Visible;
                    ButtonSave.IsEnabled = true;
                    BreadcrumbStep2.Opacity = 1;
                    // If the current search cannot export samples, including samples is switched
                    // off. This stops a choice left from an earlier pass or export from being
                    // used.
                    if (!ViewModel.ViewModelSearch.CanExportSamples)
                    {
                        ViewModel.IncludeSamples = false;
                    }
                    break;
            }
        }

        private void buttonNavigateLeft_Click(object sender, RoutedEventArgs e)
        {
            GoToStep(1);
        }

        private void WindowBase_Loaded(object sender,RoutedEventArgs e)
        {
            // Station names are refreshed each time the window loads, so the station list reflects
            // current data rather than what the shared view model held before.
            ViewModel.ViewModelSearch.Model.RefreshStationNames();
        }
    }
}
