/*
 * Displays and edits offset values for two measurement channels. On load it creates a fresh view
 * model and subscribes to offset-adjust notifications from the callback handler for the Undefined
 * place. On unload it removes that subscription from the handler fetched the same way. Each
 * notification is posted through the application's context, where it copies voltage and
 * temperature offsets for the channels in the received list and marks those channels active. If
 * nothing was received, it clears all four values and tells the user.
 */
using System.Windows;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows {
    /// <summary>
    /// Interaction logic for WindowOffsetAdjust.xaml
    /// </summary>
    public partial class WindowOffsetAdjust : Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase {
        #region Fields

        private Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelOffsetAdjust _viewModel;

        #endregion

        #region Ctor

        public WindowOffsetAdjust() {
            this.InitializeComponent();

            Loaded += WindowOffsetAdjust_Loaded;
            Unloaded += WindowOffsetAdjust_Unloaded;
        }

        #endregion

        #region Properties

        public Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelOffsetAdjust ViewModel {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        #endregion

        #region Events

        private void WindowOffsetAdjust_Unloaded(object sender, RoutedEventArgs e) {
            // Mirrors the subscription made on load, so notifications stop updating this window's
            // view model after it unloads.
            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(Cynerix.MultilabGlobal.Service.General.Place.Places.Undefined, true).OffsetAdjustReceivedEventHandler -= WindowOffsetAdjust_OffsetAdjustReceivedEventHandler;
        }

        private void WindowOffsetAdjust_OffsetAdjustReceivedEventHandler(Cynerix.MultilabGlobal.Service.General.Place.Places place, System.Collections.Generic.List<Cynerix.MultilabGlobal.Service.General.Argument.MlgOperationArgumentOffsetAdjustReceived.Offset> offset) {
            App.Current.Context.Post(_ => {
                // Both channels start inactive, so a channel missing from the list stays inactive;
                // a list holding only channel 1 leaves Ch0 inactive and its old values untouched.
                this.ViewModel.Ch0Active = false;
                this.ViewModel.Ch1Active = false;
                if(offset != null && offset.Count > 0) {
                    offset.ForEach(o => {
                        // Entries for channel numbers other than 0 and 1 are ignored, and a later
                        // entry for the same channel overwrites an earlier one.
                        if(o.ChannelNumber == 0) {
                            this.ViewModel.Ch0MvOffset = o.VoltageOffset;
                            this.ViewModel.Ch0TempOffset = o.TempOffset;
                            this.ViewModel.Ch0Active = true;
                        }
                        else if(o.ChannelNumber == 1) {
                            this.ViewModel.Ch1MvOffset = o.VoltageOffset;
                            this.ViewModel.Ch1TempOffset = o.TempOffset;
                            this.ViewModel.Ch1Active = true;
                        }
                    });
                }
                else {   //nulls as input and a message so that the input fields are cleared
                    this.ViewModel.Ch0MvOffset = null;
                    this.ViewModel.Ch0TempOffset = null;
                    this.ViewModel.Ch1MvOffset = null;
                    this.ViewModel.Ch1TempOffset = null;

                    var result = Mockup.WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("GetNoOffsetReadMessage"), LocalizationManager.GetTranslatedText("GetNoOffsetReadTitle"),
                                                                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }, null);
        }


        private void WindowOffsetAdjust_Loaded(object sender, RoutedEventArgs e) {
            // The view model and DataContext are set here rather than in the constructor, so every
            // Loaded event replaces them with a new instance.
            this.ViewModel = new Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelOffsetAdjust();
            this.DataContext = this.ViewModel;

            Service.MeasurementCallbackHandlerFactory.Instance.GetHandler(Cynerix.MultilabGlobal.Service.General.Place.Places.Undefined, true).OffsetAdjustReceivedEventHandler += WindowOffsetAdjust_OffsetAdjustReceivedEventHandler;
        }


        #endregion
    }
}
