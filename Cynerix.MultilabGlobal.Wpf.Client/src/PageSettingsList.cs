/*
 * Lists settings versions through a ViewModelSettingsList that is also the page's DataContext. The
 * constructor subscribes to SettingEditor.NewSetSaved and removes that handler when the page
 * unloads. On load, if SettingEditor is still saving a set, only a loading overlay is shown. The
 * NewSetSaved handler then hides the overlay and fills the list. List selection changes are copied
 * into the view model's CheckedVersions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class PageSettingsList: Page
    {

        ViewModelSettingsList _viewModel;

        public PageSettingsList()
        {
            InitializeComponent();

            _viewModel = new ViewModelSettingsList();
            this.DataContext = _viewModel;

            // Declared as null first so the lambda can refer to itself and detach from Unloaded.
            // Removing the NewSetSaved handler on unload stops SettingEditor from calling back
            // into a page that is no longer shown.
            RoutedEventHandler unLoad = null;
	        unLoad = (s, e) =>
	        {
		        SettingEditor.NewSetSaved -= SettingEditor_NewSetSaved;
		        Unloaded -= unLoad;
	        };
	        Unloaded += unLoad;
	        SettingEditor.NewSetSaved += SettingEditor_NewSetSaved;            
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // NavigationService is read here rather than in the constructor because the page only
            // gets it from its hosting frame.
            _viewModel.NavService = NavigationService;


            /**
           * The _viewModel is reloaded if we created a new config set.
           **/
            if(!SettingEditor.IsSavingSet)
                _viewModel.PopulateData(this);
            else
                LightBoxUtils.ShowLoading(Properties.Resources.Savingsettings, this);
        }

        /// <summary>
        /// Recreates the modellist when SettingEditor raises the NewSetSaved event. 
        /// </summary>
        private void SettingEditor_NewSetSaved(object sender, EventArgs e)
        {
            // Closes the overlay that Page_Loaded showed while a save was still running.
            LightBoxUtils.HideLoading();
            _viewModel.PopulateData(this);
        }

        /// <summary>The selected versions are the ones ticked for compare and export.</summary>
        private void ListBoxConfigSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removed items are dropped and added items are appended, so CheckedVersions follows
            // the list selection. The Cast throws if an added item is not a SettingsVersion.
            _viewModel.CheckedVersions.RemoveAll(v => e.RemovedItems.Contains(v));
            _viewModel.CheckedVersions.AddRange(e.AddedItems.Cast<SettingsVersion>());
        }

    }
}
