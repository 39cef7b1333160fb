/*
 * Builds the state behind the station setup screen. The constructor wraps the basic setup and
 * scoreboard metadata in a ModelDualStationSetup, then derives sorted data source lists and the
 * communication place and area choices from it. In single station mode it also rewrites data
 * source outputs so they only point at choices that are offered. The view reads these properties,
 * and the save command's enabled state is computed from the model's change flags and validity
 * checks. The equation editor view model creates its model only when InitializeViewModel runs, so
 * its Model is null until then.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelDualStationSetup : ViewModelBase
    {
        #region Members

        private CancellationTokenSource _cts;
        private ICommand _saveCommand;

        #endregion Members

        #region Constructors

        public ViewModelDualStationSetup(object ownerModel, BasicSetup setup, SerializableDictionary<Places, System.Collections.Generic.List<ScoreboardMetadata>> scoreboardMetadataItems)
        {
            OwnerModel = ownerModel;
      
            Model = new ModelDualStationSetup(setup, scoreboardMetadataItems);

            // Only wireless sources are kept, ordered by preset description so the list order does
            // not depend on the order in the setup.
            WirelessDataSources = Model.InstrumentSetup.DataSources.Where(d => d.PlaceInputPreset.WiredWireless == PlaceType.Wireless).OrderBy(d => d.PlaceInputPreset.Description).ToArray();
            // A source that is enabled but not available on the system is still listed, as is any
            // available source even when disabled.
            DataSourcesAvailableOnSystem = Model.InstrumentSetup.DataSources.Where(d => d.AvailableOnSystem || d.Enabled).OrderBy(d => d.PlaceInputPreset.Description).ToArray();

            // None and Place A are always offered; their descriptions come from translated text
            // and the configured name of place 1.
            AvailableCommunicationPlaces = new ObservableCollection<CommunicationPlaceSelectionItem> {
          new CommunicationPlaceSelectionItem {
            CommunicationPlace = CommunicationPlace.UnknownCommunicationPlace,
            Description        = LocalizationManager.GetTranslatedText("None"),
          },
          new CommunicationPlaceSelectionItem {
            CommunicationPlace = CommunicationPlace.CommunicationPlaceA,
            Description        = Model.InstrumentSetup.PlaceInputSettings[Places.Place1].Name,
          }
        };

            // Place B and the combined AB choice are offered only in dual station mode.
            if (Model.InstrumentSetup.StationMode == InstrumentMode.DualStationMode)
            {
                AvailableCommunicationPlaces.Add(new CommunicationPlaceSelectionItem
                {
                    CommunicationPlace = CommunicationPlace.CommunicationPlaceB,
                    Description = Model.InstrumentSetup.PlaceInputSettings[Places.Place2].Name
                });
                AvailableCommunicationPlaces.Add(new CommunicationPlaceSelectionItem
                {
                    CommunicationPlace = CommunicationPlace.CommunicationPlaceAB,
                    Description = LocalizationManager.GetTranslatedText("AllStations")
                });
            }
            else
            {
                // In single station mode B and AB are not offered, so output C and D values are
                // mapped into the offered set: B becomes none and AB becomes A. For example, a
                // source with C = AB and D = B ends with C = A and D = none. The model's data
                // sources are changed in place.
                foreach (var dataSource in Model.InstrumentSetup.DataSources)
                {
                    if (dataSource.OutputStationsPlaceCharC == CommunicationPlace.CommunicationPlaceB)
                        dataSource.OutputStationsPlaceCharC = CommunicationPlace.UnknownCommunicationPlace;

                    if (dataSource.OutputStationsPlaceCharC == CommunicationPlace.CommunicationPlaceAB)
                        dataSource.OutputStationsPlaceCharC = CommunicationPlace.CommunicationPlaceA;

                    if (dataSource.OutputStationsPlaceCharD == CommunicationPlace.CommunicationPlaceB)
                        dataSource.OutputStationsPlaceCharD = CommunicationPlace.UnknownCommunicationPlace;

                    if (dataSource.OutputStationsPlaceCharD == CommunicationPlace.CommunicationPlaceAB)
                        dataSource.OutputStationsPlaceCharD = CommunicationPlace.CommunicationPlaceA;
                }
            }

            #region Areaitems

            var areaText = LocalizationManager.GetTranslatedText("Area");
            // Id -1 has an empty description; ids 0 and 1 are labelled with the translated word
            // for area followed by A or B.
            AreaItems = new AreaItem[]
      {
        new AreaItem { Id = -1, Description = ""},
        new AreaItem { Id = 0, Description = areaText + " A"},
        new AreaItem { Id = 1, Description = areaText + " B"}
      };

            #endregion
        }

        #endregion Constructors

        #region Public Properties
        public AreaItem[] AreaItems { get; set; }
    
    public ModelDualStationSetup Model {
      get;
      set;
    }

    public string BreadCrumbTitel
    {
      get
      {
        // Evaluated on every read, so the title follows the current station mode.
        return Model.InstrumentSetup.StationMode == InstrumentMode.DualStationMode
          ? LocalizationManager.GetTranslatedText("Dualstationsetup")
          : LocalizationManager.GetTranslatedText("Singlestationsetup");
      }
    }

    public ObservableCollection<CommunicationPlaceSelectionItem> AvailableCommunicationPlaces
    {
      get;
      set;
    }

    #endregion Public Properties

    #region Protected Methods

    /// <summary>
    /// Nothing to do here; all state is built in the constructor.
    /// </summary>
    protected override void InitializeViewModel()
    {
    }

    #endregion Protected Methods

    #region Public Properties
    public DataSource[] WirelessDataSources { get; set; }
    public DataSource[] DataSourcesAvailableOnSystem { get; set; }

    #endregion Public Properties

        public ICommand SaveCommand
        {
            get
            {
                // Created on first access and cached, so later reads return the same command
                // instance.
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand<object>
                        (o =>
                        {
                        },
                        o => Model.HasChanges || Model.InstrumentSetup.DetailHasChanges() ||
                        Model.InstrumentSetup.DataSources.Any(ds => ds.HasChanges) ||
                        Model.ScoreboardMetadataStationA.Any(c => c.HasChanges) || Model.ScoreboardMetadataStationB.Any(c => c.HasChanges) && Model.InstrumentSetup.PlaceInputSettings[Places.Place1].IsValid() && Model.InstrumentSetup.PlaceInputSettings[Places.Place2].IsValid() && !HasValidationErrors
                        );
                }
                return _saveCommand;

            }
        }

        #region IDispose

        public override void Dispose()
        {
      // Base cleanup runs first. Then a token source, when one exists, is cancelled before it is
      // disposed, so anything watching it gets the cancellation signal.
      base.Dispose();

      if (_cts != null)
      {
        _cts.Cancel();
        _cts.Dispose();
      }
    }

    #endregion
  }

    /// <summary>
    /// Encapsulates all necessary data for the equation editor view.
    /// </summary>
    public class ViewModelEquationEditor : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the main model for the equation editor
        /// </summary>
        public ModelEquationEditor Model
        {
            get;
            set;
        }

        /// <summary>
        /// Only stores the owner; the model is created later in InitializeViewModel.
        /// </summary>
        public ViewModelEquationEditor(object ownerModel)
        {
            OwnerModel = ownerModel;
        }

    protected override void InitializeViewModel()
    {
      Model = new ModelEquationEditor();
      // When there is no current application object, the view title is not set, but the model is
      // still created.
      if (App.Current != null)
        App.Current.ViewTitle = Assets.Enums.ViewTitle.EquationEditor;
    }
  }
}
