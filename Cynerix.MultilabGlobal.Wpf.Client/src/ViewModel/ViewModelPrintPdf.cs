/*
 * Collects chart axis ranges and a target path for exporting the measurements selected by a search
 * model to PDF. The constructor creates the three commands. Browse fills FilePath from a save
 * dialog, export is enabled once FilePath is non-empty, and cancel raises Closed with false.
 * Export runs on a BackgroundWorker that queries measurement infos matching the search model's
 * selections, loads the full measurements and prints them with the current axis ranges. Completion
 * hides the loading box, reports an error or an empty result, and then raises Closed with true.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelPrintPdf : ViewModelBase
    {
        /// <summary>
        /// The X axis range defaults to 0 to 10. Like the other ranges, it is passed to the printer
        /// exactly as entered.
        /// </summary>
        int _xMin = 0;

        public int XMin
        {
            get
            {
                return this._xMin;
            }
            set
            {
                this._xMin = value;
                this.OnPropertyChanged(() => this.XMin);
            }
        }

        int _xMax = 10;

        public int XMax
        {
            get
            {
                return this._xMax;
            }
            set
            {
                this._xMax = value;
                this.OnPropertyChanged(() => this.XMax);
            }
        }

        /// <summary>
        /// The left Y axis range defaults to 1100 to 1800.
        /// </summary>
        int _yLeftMin = 1100;

        public int YLeftMin
        {
            get
            {
                return this._yLeftMin;
            }
            set
            {
                this._yLeftMin = value;
                this.OnPropertyChanged(() => this.YLeftMin);
            }
        }

        int _yLeftMax = 1800;

        public int YLeftMax
        {
            get
            {
                return this._yLeftMax;
            }
            set
            {
                this._yLeftMax = value;
                this.OnPropertyChanged(() => this.YLeftMax);
            }
        }

        /// <summary>
        /// The right Y axis range defaults to -300 to 300.
        /// </summary>
        int _yRightMin = -300;

        public int YRightMin
        {
            get
            {
                return this._yRightMin;
            }
            set
            {
                this._yRightMin = value;
                this.OnPropertyChanged(() => this.YRightMin);
            }
        }

        int _yRightMax = 300;

        public int YRightMax
        {
            get
            {
                return this._yRightMax;
            }
            set
            {
                this._yRightMax = value;
                this.OnPropertyChanged(() => this.YRightMax);
            }
        }

        /// <summary>
        /// The range for the axis named after the lance defaults to 0 to 1000.
        /// </summary>
        int _yLanceMin = 0;

        public int YLanceMin
        {
            get
            {
                return this._yLanceMin;
            }
            set
            {
                this._yLanceMin = value;
                this.OnPropertyChanged(() => this.YLanceMin);
            }
        }

        int _yLanceMax = 1000;

        public int YLanceMax
        {
            get
            {
                return this._yLanceMax;
            }
            set
            {
                this._yLanceMax = value;
                this.OnPropertyChanged(() => this.YLanceMax);
            }
        }

        /// <summary>
        /// Null or empty disables ExportCommand. Browse sets it when the user confirms the dialog.
        /// </summary>
        string _filePath;

        public string FilePath
        {
            get
            {
                return this._filePath;
            }
            set
            {
                this._filePath = value;
                this.OnPropertyChanged(() => this.FilePath);
            }
        }

        ICommand _cancelCommand;

        /// <summary>
        /// The constructor assigns the backing field directly, so this setter is not needed for the
        /// command to exist.
        /// </summary>
        public ICommand Cancelcommand
        {
            get
            {
                return this._cancelCommand;
            }
            set
            {
                this._cancelCommand = value;
                this.OnPropertyChanged(() => this.Cancelcommand);
            }
        }

        ICommand _exportCommand;

        public ICommand ExportCommand
        {
            get
            {
                return this._exportCommand;
            }
            set
            {
                this._exportCommand = value;
                this.OnPropertyChanged(() => this.ExportCommand);
            }
        }

        ICommand _browsecommand;

        public ICommand Browsecommand
        {
            get
            {
                return this._browsecommand;
            }
            set
            {
                this._browsecommand = value;
                this.OnPropertyChanged(() => this.Browsecommand);
            }
        }


        private ModelSearch _searchModel;

        public ViewModelPrintPdf(ModelSearch searchModel)
        {
            this._searchModel = searchModel;

            // Cancel raises Closed with false, while a finished export raises it with true.
            this._cancelCommand = new RelayCommand<object>(unused => this.Closed.Invoke(false));
            this._exportCommand = new RelayCommand<object>(unused => this.Export(), unused => !String.IsNullOrEmpty(this.FilePath));
            this._browsecommand = new RelayCommand<object>(unused => this.Browse(unused));
        }

        private void Export()
        {
            // BackgroundWorker keeps the query and PDF generation off the UI thread.
            // RunWorkerCompleted is raised on the context where RunWorkerAsync was called, so
            // HideLoading is called directly there.
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (o, e) =>
            {
                // DoWork runs on a pool thread, so showing the loading box is posted to the UI
                // context. Post does not wait, so the query starts at once.
                App.Current.Context.Post(_ => LightBoxUtils.ShowLoading(iM2.Localization.LocalizationManager.GetTranslatedText("ExportToPdf")), null); 

                // Filters by the selected measurement types, the checked application types, the
                // date range, heat number, the selected places and the errors-only flag.
                var measInfos = Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetMeasurementInfoViewsFiltered(int.MaxValue, int.MaxValue,
                        this._searchModel.MeasurementTypeList.Where(x => x.IsSelected).Select(x => x.MeasurementType).ToList(),
                        this._searchModel.ApplicationTypeList.Where(x => x.IsChecked).Select(x => x.ApplicationType).ToList(),
                        this._searchModel.DateFrom, this._searchModel.DateTill, this._searchModel.HeatNumber,
                        this._searchModel.PlaceInformationViewList.Where(x => x.Selected).Select(x => x.PlaceInformation.Place).ToList(),
                        this._searchModel.ErrorsOnly);

                // Result 0 means the PDF was printed and 1 means nothing matched. Both are read
                // back in RunWorkerCompleted.
                if (measInfos.Any())
                {
                    // Full measurements are loaded only for the ids returned by the filtered
                    // query.
                    var measurements = Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetFullMeasurementsById(measInfos.Select(m => m.MeasurementId).ToList());

                    View.Printing.MeasurementPrinter measurementPrinter = new View.Printing.MeasurementPrinter();
                    measurementPrinter.PrintMeasurementsToPdf(measurements,
                        this.FilePath, this.XMin, this.XMax, this.YLeftMin, this.YLeftMax, this.YRightMin, this.YRightMax, this.YLanceMin, this.YLanceMax);

                    e.Result = 0;
                }
                else
                {
                    e.Result = 1;
                }
            };
            worker.RunWorkerCompleted += (o, e) =>
            {
                LightBoxUtils.HideLoading();

                // An exception thrown in DoWork arrives as e.Error. In that case e.Result is not
                // read, because BackgroundWorker throws on Result access when Error is set.
                if (e.Error != null)
                {
                    Cynerix.iM2.Logging.MlgLogger.Instance.WriteLogEntryAssync(e.Error, "Error while generating PDF with measurements", 
                        Cynerix.iM2.Logging.CategorySource.Service, System.Diagnostics.TraceEventType.Error, Cynerix.iM2.Logging.PriorityFilter.Low | Cynerix.iM2.Logging.PriorityFilter.Medium);

                    View.Mockup.WindowGeneralConfirmation.Show(Properties.Resources.UnhandledException, 
                        Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                }
                else
                {
                    // e.Result is the boxed 0 or 1 set in DoWork.
                    var result = Convert.ToInt32(e.Result);
                    if (result == 1)
                    {
                        View.Mockup.WindowGeneralConfirmation.Show("No measurements that meet the filter criteria",
                        Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    }
                }

                // Reached after success, error or an empty result alike, so the export view closes
                // in every case.
                this.Closed.Invoke(true);
            };
            worker.RunWorkerAsync();
        }

        private void Browse(object o)
        {
            Cynerix.iM2.WPF.FileFolderDialog.WindowGeneralOpenSaveFileFolder dlg = null;
            // The proposed file name uses the default pattern with the pdf extension.
            Classes.FileNameBuilder fileNameBuilder = new Classes.FileNameBuilder(Classes.FileNameBuilder.Default, "pdf");
            dlg = WPFUtils.GetSaveDialog(new System.Collections.Generic.Dictionary<String, String> { { "pdf", "PDF" } }, fileNameBuilder);

            dlg.Owner = App.Current.MainWindow;
            dlg.ShowDialog();
            // DialogResult is nullable, so only an explicit true updates FilePath. Cancelling
            // keeps any earlier path.
            if (dlg.DialogResult == true)
            {
                FilePath = dlg.SelectedPath;
            }
        }
    }
}
