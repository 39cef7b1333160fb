/*
 * Dialog for editing an instrument's LAN settings through ViewModelInstrumentLanSetting. The view
 * model's Closed event sets DialogResult, but only when no result has been set yet. A count of
 * binding validation errors drives the view model's HasValidationErrors flag.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class WindowInstrumentLANSettings : WindowBase
	{
	    private ViewModelInstrumentLanSetting _viewModel;

	    public ViewModelInstrumentLanSetting ViewModel
	    {
	        get { return _viewModel; }
	        set { _viewModel = value; }
	    }
		
		/// <summary>
		/// Number of validation errors active now. An Added action raises it; any other action
		/// lowers it.
		/// </summary>
		int _numberOfValidationErrors = 0;

		public WindowInstrumentLANSettings()
		{
		}


       public WindowInstrumentLANSettings(LANSettings settings, string instrumentName, bool hmi = false)
       {
           InitializeComponent();
           ViewModel = new ViewModelInstrumentLanSetting(settings, instrumentName);
           DataContext = ViewModel;
           ViewModel.HMI = hmi;
           // In HMI mode, the middle grid column is collapsed to zero width.
           if (hmi)
               ColumnMiddle.Width = new GridLength(0);
           ((ViewModelInstrumentLanSetting) DataContext).Closed += r =>
           {
               //Only close Window as yes, when it have not been cancelled earlier by Realtime advanced
               if (!DialogResult.HasValue)
                   DialogResult = r;
           };
       }

		/// <summary>
		/// For example, two errors added then one removed leaves 1, so the flag stays set. Removing
		/// the second brings the count to 0 and clears the flag.
		/// </summary>
		private void Validation_Error(object sender, ValidationErrorEventArgs e)
		{
			if (e.Action == ValidationErrorEventAction.Added)
				_numberOfValidationErrors++;
			else
				_numberOfValidationErrors--;
			
			((ViewModelInstrumentLanSetting)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
		}
	}
} 
