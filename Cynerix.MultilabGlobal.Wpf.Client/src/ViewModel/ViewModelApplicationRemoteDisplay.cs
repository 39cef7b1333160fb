/*
 * Backs the remote display editor for the application being edited, where the user places
 * scoreboard evaluation links into four areas, A to D, with at most five links per area. The
 * constructor takes the display model from the owning ModelSettingsOverview, keeps a backup of the
 * current links, and puts the model and each link into edit mode. Four lazily built collection
 * views filter the one shared link list by AreaId. The add, delete and save commands change that
 * list and decide when saving is allowed. SaveEditLogic closes the session, either merging and
 * ending the edit or cancelling it and restoring the links from the backup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using ComponentPlacement = Cynerix.MultilabGlobal.Service.General.Place.Places;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelApplicationRemoteDisplay : ViewModelBase
    {
        /// <summary>
        /// Placement key that SaveEditLogic uses to pick which entry of the settings'
        /// ScoreboardEvaluationLinks the display model is merged with.
        /// </summary>
        private readonly Places _place;

        private RelayCommand<AreaItem> _addItemCommand;
        private RelayCommand<object> _saveCommand;
        private readonly ModelSettingsOverview _modelSettingsOverview;
        private RelayCommand<object> _deleteItemCommand;
        /// <summary>
        /// Cap checked by the CanExecute of AddItemCommand: an area that already holds 5 links
        /// cannot take another, while an area with 4 can take one more.
        /// </summary>
        private const int MaxItemsPerArea = 5;
        /// <summary>
        /// Views are created on first access, one per area, all over
        /// Model.ScoreboardEvaluationLinks; see AreaAView.
        /// </summary>
        private System.ComponentModel.ICollectionView _areaItemsA;
        private System.ComponentModel.ICollectionView _areaItemsB;
        private System.ComponentModel.ICollectionView _areaItemsC;
        private System.ComponentModel.ICollectionView _areaItemsD;

        public string ViewModelEditedApplicationName
        {
            get
            {
                // Falls back to a generic label when no overview model is set. Otherwise it joins
                // the translated application description with the lower-cased Configuration
                // resource text.
                if (_modelSettingsOverview != null)
                    return LocalizationManager.GetTranslatedText(
                        _modelSettingsOverview.CurrentEditedApplication.Description) + " " +
                           Properties.Resources.Configuration.ToLower();
                return Properties.Resources.Unknownappconfiguration;
            }
        }

        public ModelApplicationRemoteDisplay Model { get; set; }

        public List<DisplayVariableType> AvailableDisplayValues { get; set; }

        public List<RemoteDisplayColorItem> AvailableColors { get; set; }
        public AreaItem[] AreaItems { get; set; }

        public ViewModelApplicationRemoteDisplay(object ownerModel, Places place)
            : base()
        {
            // The four areas get Ids 0 to 3. These Ids are the AreaId values the area views filter
            // on and the values AddItem stamps on new links.
            string areaText = LocalizationManager.GetTranslatedText("Area");
            AreaItems = new AreaItem[]
 {
      new AreaItem{Id = 0, Description = areaText +" A"},
      new AreaItem{Id = 1, Description = areaText+" B"},
      new AreaItem{Id = 2, Description = areaText +" C"},
      new AreaItem{Id = 3, Description = areaText +" D"},
 };

            // Lists every ScoreboardResultColor except the value 0, pairing its integer value with
            // the System.Drawing color looked up by the member's name.
            AvailableColors =
                (from ScoreboardResultColor c in Enum.GetValues(typeof(ScoreboardResultColor)) where c != 0 select new RemoteDisplayColorItem() { ScoreboardResultColor = (int)c, Color = System.Drawing.Color.FromName(c.ToString()) }).ToList();

            _place = place;
            OwnerModel = ownerModel;
            // The owner is cast to ModelSettingsOverview, so callers have to pass that type. The
            // edited application's remote display model then becomes Model.
            _modelSettingsOverview = (ModelSettingsOverview)OwnerModel;
            Model = _modelSettingsOverview.CurrentEditedApplication.ModelAppRemoteDisplay;

            // Runs after OwnerModel is set, because it reads the settings details and the
            // application type from it.
            FetchAvailableDisplayValues();

            // Snapshot of the links, built before editing starts; the cancel branch of
            // SaveEditLogic rebuilds the live list from it.
            Model.BackupScoreboardEvaluationLinks =
              new List<ScoreboardEvaluationLink>(Model.ScoreboardEvaluationLinks.Select(l => new ScoreboardEvaluationLink(l)));

            // Putting the model and each link into edit mode lets SaveEditLogic later end or
            // cancel the changes made through this editor.
            Model.BeginEdit();

            Model.ScoreboardEvaluationLinks.ToList().ForEach(v => v.BeginEdit());
        }


        /// <summary>
        /// Builds the selectable display values: a placeholder with ID -1 and empty names, plus
        /// whatever the utility returns for the settings details and the edited application's type,
        /// all sorted by DisplayName.
        /// </summary>
        private void FetchAvailableDisplayValues()
        {
            var results = new List<DisplayVariableType>{ new DisplayVariableType() {DisplayName = String.Empty,
                                                  ID = -1,UniqueName=String.Empty}};
            foreach (var result in Utils.GetAvailableDisplayValuesByApplicationTypeId(((ModelSettingsOverview)OwnerModel).SettingsDetails, ((ModelSettingsOverview)OwnerModel).CurrentEditedApplication.ApplicationTypeId))
            {
                results.Add(result);
            }
            // Sorting by name normally puts the empty-named placeholder first. This matters
            // because AddItem takes the first entry as the default evaluation type.
            AvailableDisplayValues = results.OrderBy(x => x.DisplayName).ToList();
        }

        public System.ComponentModel.ICollectionView AreaAView
        {
            get
            {
                // Created on first access only. Each getter wraps the shared link list in its own
                // CollectionViewSource so that it can carry its own filter, here AreaId 0 for area
                // A. The B, C and D views repeat this for AreaId 1, 2 and 3.
                if (_areaItemsA == null)
                {
                    _areaItemsA = new System.Windows.Data.CollectionViewSource { Source = Model.ScoreboardEvaluationLinks }.View;
                    _areaItemsA.Filter = p => ((ScoreboardEvaluationLink)p).AreaId == 0;
                }
                return _areaItemsA;
            }
        }

        public System.ComponentModel.ICollectionView AreaBView
        {
            get
            {
                if (_areaItemsB == null)
                {
                    _areaItemsB = new System.Windows.Data.CollectionViewSource { Source = Model.ScoreboardEvaluationLinks }.View;
                    _areaItemsB.Filter = p => ((ScoreboardEvaluationLink)p).AreaId == 1;
                }
                return _areaItemsB;
            }
        }

        public System.ComponentModel.ICollectionView AreaCView
        {
            get
            {
                if (_areaItemsC == null)
                {
                    _areaItemsC = new System.Windows.Data.CollectionViewSource { Source = Model.ScoreboardEvaluationLinks }.View;
                    _areaItemsC.Filter = p => ((ScoreboardEvaluationLink)p).AreaId == 2;
                }
                return _areaItemsC;
            }
        }

        public System.ComponentModel.ICollectionView AreaDView
        {
            get
            {
                if (_areaItemsD == null)
                {
                    _areaItemsD = new System.Windows.Data.CollectionViewSource { Source = Model.ScoreboardEvaluationLinks }.View;
                    _areaItemsD.Filter = p => ((ScoreboardEvaluationLink)p).AreaId == 3;
                }
                return _areaItemsD;
            }
        }


        public RelayCommand<AreaItem> AddItemCommand
        {
            get
            {
                // CanExecute counts the links already in the area passed as the parameter and
                // allows adding only while that count is below MaxItemsPerArea.
                if (_addItemCommand == null) _addItemCommand = new RelayCommand<AreaItem>
                    (o => AddItem(o), o => Model.ScoreboardEvaluationLinks.Count(l => l.AreaId == o.Id) < MaxItemsPerArea);
                return _addItemCommand;
            }
        }

        public RelayCommand<object> DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null) _deleteItemCommand = new RelayCommand<object>
                    (o => DeleteItem(o));
                return _deleteItemCommand;
            }
        }

        public RelayCommand<object> SaveCommand
        {
            get
            {
                if (_saveCommand == null) _saveCommand = new RelayCommand<object>(o => { }, o =>
                {
                    // Saving is enabled only when every link validates, no validation error is
                    // flagged, and something has changed on this view model, on the model or on at
                    // least one link. When nothing has changed the command stays disabled.
                    bool v = Model.ScoreboardEvaluationLinks.All(l => l.IsValid());

                    return v && !HasValidationErrors && (
                        HasChanges || Model.HasChanges ||
                        Model.ScoreboardEvaluationLinks.Any(e => e.HasChanges));
                });
                return _saveCommand;
            }

        }


        /// <summary>
        /// Appends a link to the area given by areaItem.Id, with the edited application's type, the
        /// color blue, one decimal and the first available display value. The area views pick it up
        /// through their filters.
        /// </summary>
        public void AddItem(AreaItem areaItem)
        {
            var newItem = new ScoreboardEvaluationLink
            {
                AreaId = areaItem.Id,
                ApplicationTypeId = _modelSettingsOverview.CurrentEditedApplication.ApplicationTypeId,
                EvaluationTypeId = AvailableDisplayValues.FirstOrDefault().ID,
                Color = ScoreboardResultColor.Blue,
                NumberOfDecimals = 1
            };

            Model.ScoreboardEvaluationLinks.Add(newItem);
        }

        public void DeleteItem(object item)
        {

            var itemToDelete = item as ScoreboardEvaluationLink;

            Model.ScoreboardEvaluationLinks.Remove(itemToDelete);

            // Validation state is recomputed from the remaining links, so deleting the only
            // invalid link clears HasValidationErrors and can enable saving again.
            HasValidationErrors = this.Model.ScoreboardEvaluationLinks.Any(l => !l.IsValid());
        }

        public string BackNavURI
        {
            get
            {
                // Maps the type of the application being edited, read through SettingEditor, to
                // the configuration page to return to. Any type not listed goes back to the
                // application display page.
                switch ((AppType)SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ApplicationTypeId)
                {
                    case AppType.TempCelox:
                        return "pack://application:,,,/View/Mockup/PageTempOxygenConfiguration.xaml";
                    case AppType.Slac:
                        return "pack://application:,,,/View/Mockup/PageSlagOxygenConfiguration.xaml";
                    case AppType.DDL:
                        return "pack://application:,,,/View/Mockup/PageSlagThickness.xaml";
                    case AppType.TapTip:
                        return "pack://application:,,,/View/Mockup/PageTempCarbonConfiguration.xaml";
                    case AppType.Carbon:
                        return "pack://application:,,,/View/Mockup/PageCarbonConfiguration.xaml";
                    default:
                        return "pack://application:,,,/View/Mockup/PageApplicationDisplay.xaml";
                }

            }
        }



        /// <summary>
        /// Ends the edit session: a true reply keeps the changes and a false reply discards them.
        /// </summary>
        public void SaveEditLogic(bool userReply)
        {
            if (userReply)
            {
                // Merges the edited display model with the links stored in the settings details
                // under this view model's place, passing the application type, and then ends the
                // model's edit.
                int appTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_place], appTypeId);
                Model.EndEdit();
            }
            else
            {

                // Cancels each link's edit and then the model's edit. It also cancels on the
                // display model reached through SettingEditor and refills that model's links with
                // new links built from each backup entry, so the backup objects themselves never
                // enter the live list.
                Model.ScoreboardEvaluationLinks.ToList().ForEach(v => v.CancelEdit());
                Model.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppRemoteDisplay.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.Clear();
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppRemoteDisplay.BackupScoreboardEvaluationLinks.ForEach(v =>
                {
                    SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.Add(new ScoreboardEvaluationLink(v));
                });
            }
        }
    }
    /// <summary>
    /// Describes one display area. Its Id is compared with ScoreboardEvaluationLink.AreaId by the
    /// add command's CanExecute and is copied onto new links by AddItem.
    /// </summary>
    public class AreaItem
    {

        public int Id { get; set; }

        public string Description { get; set; }
    }
}
