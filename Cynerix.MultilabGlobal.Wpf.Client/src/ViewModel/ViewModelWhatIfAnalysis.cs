/*
 * Drives the what-if analysis page. It takes the measurements checked for export on the owning
 * history view model, lets the user pick a settings version, and re-evaluates those measurements
 * against that version on a background worker. The simulation results are renumbered and
 * relabelled, then placed in Model.SimulatedValues beside the actual values. The chart buttons are
 * lazily created relay commands that only forward to the axis commands of the single
 * ViewModelChart. Every command reads Model, so Model has to be built by the constructor or by
 * ReinitializeOwnerModel before any command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    class ViewModelWhatIfAnalysis : ViewModelBase
    {
        #region Private fields

        private ICommand _ColumnCollapseDGAV;
        private ICommand _ColumnCollapseDGS;
        private ICommand _Simulate;
        private ModelEvaluatedResult _modelEvaluatedResult = new ModelEvaluatedResult();
        MeasurementInfoView _selectedSimulatedMeasurementInfoView;
        private ViewModelChart _viewModelChart = new ViewModelChart();

        //Zoom in/Zoom out               
        private ICommand _zoomInCommand1;
        private ICommand _zoomOutCommand1;
        private ICommand _panLeftCommand1;
        private ICommand _panRightCommand1;

        private ICommand _zoomInCommand2;
        private ICommand _zoomOutCommand2;
        private ICommand _panLeftCommand2;
        private ICommand _panRightCommand2;

        private ICommand _overViewCommand;

        private int newSettingId;
        /// <summary>
        /// Holds the latest simulation worker. Each SimulateCommand call replaces it, and
        /// CancelSimulation reads it, so a cancellation request reaches only the most recent run.
        /// </summary>
        private BackgroundWorker bwSimulate;

        /// <summary>
        /// The simulation worker thread writes this list, and its completion handler reads it to
        /// build Model.SimulatedValues from each entry's MeasurementInfoViewData.
        /// </summary>
        public List<MeasurementSimulation> SimulatedData = new List<MeasurementSimulation>();

        #endregion
        #region Constructors

        public ViewModelWhatIfAnalysis(object ownerModel)
        {
            this.OwnerModel = ownerModel;
            // The owner must be a ViewModelHistory, otherwise the cast throws. Only measurements
            // whose IsCheckedForExport is true are passed to the model, so an empty list is passed
            // when none are checked.
            Model = new ModelWhatIfAnalysis(((ViewModelHistory)OwnerModel).ModelHistory.MeasurementInfoViews.Where(x => x.IsCheckedForExport == true).ToList());
        }

        /// <summary>
        /// reinitialize model with new owner view model, this happens, when the history filter is applied and a new hisotry model has been built
        /// </summary>
        /// <param name="ownerModel"></param>
        public void ReinitializeOwnerModel(object ownerModel)
        {
            this.OwnerModel = ownerModel;
            // Builds a fresh Model from the new owner's checked measurements. The previous Model
            // instance, and everything it held, is discarded.
            Model = new ModelWhatIfAnalysis(((ViewModelHistory)OwnerModel).ModelHistory.MeasurementInfoViews.Where(x => x.IsCheckedForExport == true).ToList());
        }
        #endregion

        #region Public properties
        /// <summary>
        /// View model of the chart control, 
        /// we only have one because the chart is to be identical to the charts in the result tables
        /// </summary>
        public ViewModelChart ViewModelChart
        {
            get
            {
                return _viewModelChart;
            }
            set
            {
                // Notifies only when a different chart instance is assigned.
                if (value != _viewModelChart)
                {
                    _viewModelChart = value;
                    this.OnPropertyChanged(() => this.ViewModelChart);
                }
            }
        }

        /// <summary>
        //  The ModelWhatIfAnalysis object providing the data that needs to be
        //  presented in the View.
        /// </summary>
        public ModelWhatIfAnalysis Model { get; set; }

        public ModelEvaluatedResult ModelEvaluatedResult
        {
            get { return _modelEvaluatedResult; }
            set
            {
                // Unlike the other setters here, this one raises PropertyChanged even when the
                // same instance is assigned again.
                _modelEvaluatedResult = value;
                this.OnPropertyChanged(() => ModelEvaluatedResult);
            }
        }

        /// <summary>
        /// List of columns which are to be shown with not more than 3 parameters
        /// </summary>
        public List<string> DefaultEvalResultColumns { get; set; }

        public MeasurementInfoView SelectedSimulatedMeasurementInfoView
        {
            get { return _selectedSimulatedMeasurementInfoView; }
            set
            {
                if (value != _selectedSimulatedMeasurementInfoView)
                {
                    _selectedSimulatedMeasurementInfoView = value;
                    OnPropertyChanged(() => SelectedSimulatedMeasurementInfoView);
                }
            }
        }
        #endregion

        #region Commands

        #region Chart Commands
        /// <summary>
        /// Zooming in the chart (x axis)
        /// </summary>
        public ICommand ZoomInCommand1
        {
            get
            {
                // The command is created on first read and then cached. Its CanExecute always
                // returns true, so this view model never disables the button, and the same applies
                // to the other chart commands below.
                if (_zoomInCommand1 == null)
                {
                    _zoomInCommand1 = new RelayCommand<object>(
                    o =>
                    {
                        ZoomInCommandLogic1(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _zoomInCommand1;
            }
        }
        private void ZoomInCommandLogic1(object o)
        {
            // Passes the command parameter unchanged to the chart's first-axis zoom.
            ViewModelChart.Ax1ZoomInCommand.Execute(o);
        }


        /// <summary>
        /// Zooming out the chart (x axis)
        /// </summary>
        public ICommand ZoomOutCommand1
        {
            get
            {
                if (_zoomOutCommand1 == null)
                {
                    _zoomOutCommand1 = new RelayCommand<object>(
                    o =>
                    {
                        ZoomOutCommandLogic1(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _zoomOutCommand1;
            }
        }
        private void ZoomOutCommandLogic1(object o)
        {
            ViewModelChart.Ax1ZoomOutCommand.Execute(o);
        }

        /// <summary>
        /// Panning left in the chart (x axis)
        /// </summary>
        public ICommand PanLeftCommand1
        {
            get
            {
                if (_panLeftCommand1 == null)
                {
                    _panLeftCommand1 = new RelayCommand<object>(
                    o =>
                    {
                        PanLeftCommandLogic1(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _panLeftCommand1;
            }
        }
        private void PanLeftCommandLogic1(object o)
        {
            // Left panning on the first axis is mapped to the chart's Ax1MoveUpCommand, and right
            // panning to Ax1MoveDownCommand.
            ViewModelChart.Ax1MoveUpCommand.Execute(o);
        }

        /// <summary>
        /// Panning right in the chart (x axis)
        /// </summary>
        public ICommand PanRightCommand1
        {
            get
            {
                if (_panRightCommand1 == null)
                {
                    _panRightCommand1 = new RelayCommand<object>(
                    o =>
                    {
                        PanRightCommandLogic1(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _panRightCommand1;
            }
        }
        private void PanRightCommandLogic1(object o)
        {
            ViewModelChart.Ax1MoveDownCommand.Execute(o);
        }

        /// <summary>
        /// Zooming in the chart (y axis)
        /// </summary>
        public ICommand ZoomInCommand2
        {
            get
            {
                if (_zoomInCommand2 == null)
                {
                    _zoomInCommand2 = new RelayCommand<object>(
                    o =>
                    {
                        ZoomInCommandLogic2(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _zoomInCommand2;
            }
        }
        private void ZoomInCommandLogic2(object o)
        {
            // The second-axis commands forward in the same way, to the chart's Ax2 commands.
            ViewModelChart.Ax2ZoomInCommand.Execute(o);
        }


        /// <summary>
        /// Zooming out the chart (y axis)
        /// </summary>
        public ICommand ZoomOutCommand2
        {
            get
            {
                if (_zoomOutCommand2 == null)
                {
                    _zoomOutCommand2 = new RelayCommand<object>(
                    o =>
                    {
                        ZoomOutCommandLogic2(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _zoomOutCommand2;
            }
        }
        private void ZoomOutCommandLogic2(object o)
        {
            ViewModelChart.Ax2ZoomOutCommand.Execute(o);
        }

        /// <summary>
        /// Panning left in the chart (y axis)
        /// </summary>
        public ICommand PanLeftCommand2
        {
            get
            {
                if (_panLeftCommand2 == null)
                {
                    _panLeftCommand2 = new RelayCommand<object>(
                    o =>
                    {
                        PanLeftCommandLogic2(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _panLeftCommand2;
            }
        }
        private void PanLeftCommandLogic2(object o)
        {
            ViewModelChart.Ax2MoveUpCommand.Execute(0);
        }


        /// <summary>
        /// Panning right in the chart (y axis)
        /// </summary>
        public ICommand PanRightCommand2
        {
            get
            {
                if (_panRightCommand2 == null)
                {
                    _panRightCommand2 = new RelayCommand<object>(
                    o =>
                    {
                        PanRightCommandLogic2(o);
                    },
                    o =>
                    {
                        return true;
                    });
                }
                return _panRightCommand2;
            }
        }
        private void PanRightCommandLogic2(object o)
        {
            ViewModelChart.Ax2MoveDownCommand.Execute(0);
        }
        #endregion

        #region Settings Command

        public ICommand OverViewCommand
        {
            get
            {
                // The button is enabled only when a settings version is selected, a security
                // manager exists, and the current user is authorized for the SettingsVersionsList
                // task. The SecurityManager null check comes first, so Current is never read from
                // a missing manager.
                if (_overViewCommand == null)
                    _overViewCommand = new RelayCommand<object>(OverView,
                    o =>

                        Model.SelectedVersion != null
                        &&
                        SecurityInstance.Instance.SecurityManager != null
                        &&
                        SecurityInstance.Instance.SecurityManager.Current.IsAuthorized(MultilabGlobal.Service.General.Enums.Tasks.SettingsVersionsList));
                return _overViewCommand;
            }
        }

        void OverView(object parameter)
        {

            // Does nothing unless the parameter is the PageWhatIfAnalysis page, because the
            // loading overlay is shown on that page and navigation uses its NavigationService.
            if (parameter != null && parameter is PageWhatIfAnalysis)
            {
                var page = (PageWhatIfAnalysis)parameter;
                if (Model.SelectedVersion != null)
                {
                    LightBoxUtils.ShowLoading(Resources.Loadingsetting, page);

                    // Hands the selected version to the settings editor and starts an edit on its
                    // details with HasChanges cleared, so the overview opens on an unmodified edit
                    // of that version.
                    SettingEditor.CurrentSettingsVersion = Model.SelectedVersion;
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BeginEdit();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.HasChanges = false;

                    // The what-if page URI is stored in PageSettingsOverview.PageToReturn before
                    // navigating away. The page's own NavigationService is passed as the
                    // navigation state.
                    PageSettingsOverview.PageToReturn = "pack://application:,,,/View/Mockup/PageWhatIfAnalysis.xaml";
                    page.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"), page.NavigationService);
                }

            }
        }

        public void RefreshSettings()
        {
            // DoWork only posts the loading overlay to Context. The settings are fetched in
            // RunWorkerCompleted, which BackgroundWorker raises on the synchronization context
            // that was current when RunWorkerAsync was called.
            var bw = new BackgroundWorker();
            bw.DoWork += (obj, Args) =>
                {
                    Context.Post(_ =>
                    {
                        LightBoxUtils.ShowLoading(Resources.Savingsettings);
                    }, null);
                };
            bw.RunWorkerCompleted += (obj, Args) =>
                {
                    LightBoxUtils.HideLoading();
                    Model.Settings = Utils.GetSettings();
                    // Picks the version with the highest VersionSetId, for example ids 3, 7 and 5
                    // give 7. An empty list leaves SelectedVersion null, which disables both the
                    // Simulate and OverView commands.
                    Model.SelectedVersion = Model.Settings.OrderByDescending(setting => setting.VersionSetId).FirstOrDefault();
                };
            bw.RunWorkerAsync();
        }
        #endregion

        #region Simulate Command
        public ICommand Simulate
        {
            get
            {
                if (_Simulate == null)
                {
                    _Simulate = new RelayCommand<object>(
                    o =>
                    {
                        SimulateCommand(o);
                    },
                    o =>
                    {
                        return (Model.SelectedVersion != null);
                    });
                }
                return _Simulate;
            }
        }

        void SimulateCommand(object o)
        {
            // A new worker is created for every run and stored in bwSimulate, so CancelSimulation
            // can request cancellation on it.
            bwSimulate = new BackgroundWorker();
            bwSimulate.WorkerSupportsCancellation = true;
            bwSimulate.DoWork += (obj, Args) =>
            {
                // The overlay is posted to Context because DoWork runs off the UI thread. When o
                // is not a Page, the as cast passes null as the owner of the overlay.
                Context.Post(_ =>
                {
                    LightBoxUtils.ShowLoading(Resources.Simulate, o as System.Windows.Controls.Page);

                }, null);

                // Sends the ids of all actual values and the selected version's VersionSetId to
                // the service, and keeps the returned simulations in SimulatedData.
                SimulatedData = Utils.SimulateMeasurements(Model.ActualValues.Select(x => x.MeasurementId).ToList(), Model.SelectedVersion.VersionSetId);

                // Every result name gets the translated "Simulated" text and a space as a prefix.
                // Every result, sample and channel number is raised by 10, so channel 2 becomes
                // channel 12 and its result named Peak is renamed to the translated text followed
                // by " Peak".
                SimulatedData.ForEach(x =>
                {
                    if (Args.Cancel)
                        return;
                    x.MeasurementData.Channels.ForEach(c =>
                    {
                        if (Args.Cancel)
                            return;
                        c.EvaluatedResults.ForEach(r =>
                        {
                            if (Args.Cancel)
                                return;
                            r.Name = Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText("Simulated") + " " + r.Name;
                            r.ChannelNumber += 10;
                        });
                        c.Samples.ForEach(s =>
                            {
                                s.ChannelNumber += 10;
                                if (Args.Cancel)
                                    return;
                            });
                        c.ChannelNumber += 10;
                    });
                });
            };
            bwSimulate.RunWorkerCompleted += (obj, Args) =>
            {
                // The overlay is hidden before the error check, so it does not stay up after a
                // failed simulation. On error the exception is prompted and the previous
                // SimulatedValues are left unchanged.
                LightBoxUtils.HideLoading();
                if (Args.Error != null)
                {
                    PromptHelper.PromptException(Args.Error);
                    return;
                }
                // Exposes only the MeasurementInfoViewData of each simulation. SimulatedValues is
                // replaced with a new collection built from SimulatedData rather than cleared and
                // refilled.
                Model.SimulatedValues = new ObservableCollection<MeasurementInfoView>(SimulatedData.Select(x => x.MeasurementInfoViewData));
            };
            bwSimulate.RunWorkerAsync();
        }
        #endregion
        internal void CancelSimulation()
        {
            // Does nothing if no simulation has been started yet.
            if (bwSimulate != null) bwSimulate.CancelAsync();
        }
        #endregion
    }
}
