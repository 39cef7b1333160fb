/*
 * Shows ViewModelTelegramEditErrorByte as a dialog over a ModelTelegramEditTestData. The window
 * binds to the view model through DataContext and takes its DialogResult from the view model's
 * Closed event.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramEditErrorByte.xaml
    /// </summary>
    public partial class WindowTelegramEditErrorByte : WindowBase
    {

        #region Private, protected

        #region Properties

        /// <summary>
        /// Set only by the model constructor; it remains null after the parameterless one.
        /// </summary>
        private Wpf.Client.ViewModel.ViewModelTelegramEditErrorByte ViewModel { get; set; }

        #endregion

        #region Fields


        #endregion

        #region Constructors


        #endregion


        #region Methods


        #endregion


        #region Eventhandling


        #endregion

        #endregion


        #region Public

        #region Constructors

        public WindowTelegramEditErrorByte()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs InitializeComponent first through this(), so the XAML controls exist before they
        /// are bound to the new view model.
        /// </summary>
        public WindowTelegramEditErrorByte(ModelTelegramEditTestData model)
            : this()
        {
            this.ViewModel = new ViewModel.ViewModelTelegramEditErrorByte(model);
            this.DataContext = this.ViewModel;

            // DialogResult is assigned only while it is still null, so a result set earlier wins;
            // in WPF, assigning it closes a modal window.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };
        }

        #endregion

        #endregion
    }
}
