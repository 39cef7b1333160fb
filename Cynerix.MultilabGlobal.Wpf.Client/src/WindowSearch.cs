using System.Windows;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class WindowSearch : WindowBase
	{

        /// <summary>
        /// The undo snapshot is taken before the DataContext is set, so it holds the model as
        /// passed in, before any binding writes to it.
        /// </summary>
        public WindowSearch(ModelSearch searchModel)
        {
            ViewModelSearch = new ViewModelSearch(searchModel);
            ViewModelSearch.SaveUndoInformation();
            InitializeComponent();
            ViewModelSearch.Closed += r =>
            {
                //Only close Window as yes, when it have not been cancelled earlier by Realtime advanced
                if (!DialogResult.HasValue)
                    DialogResult = r;
            };
        
            DataContext = ViewModelSearch;
        }

        /// <summary>
        /// Same as the other constructor, but the view model also gets the navigation service.
        /// </summary>
        public WindowSearch(ModelSearch searchModel, NavigationService navService)
        {
            ViewModelSearch = new ViewModelSearch(searchModel, navService);
            ViewModelSearch.SaveUndoInformation();
            InitializeComponent();
            ViewModelSearch.Closed += r =>
            {
                //Only close Window as yes, when it have not been cancelled earlier by Realtime advanced
                if (!DialogResult.HasValue)
                    DialogResult = r;
            };

            DataContext = ViewModelSearch;
        }
    public ViewModelSearch ViewModelSearch { get; set; }

	    /// <summary>
	    /// Station names are refreshed each time the window loads, so the lists show the current
	    /// names.
	    /// </summary>
	    private void Search_Loaded(object sender, RoutedEventArgs e)
	    {
            ViewModelSearch.Model.RefreshStationNames(); 
	    }
}
}
