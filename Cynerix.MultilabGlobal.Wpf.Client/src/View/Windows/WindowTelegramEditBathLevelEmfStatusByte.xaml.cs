/*
 * Shows ViewModelTelegramEditBathLevelEmfStatusByte as a dialog over a ModelTelegramEditTestData.
 * The view model is the DataContext for the XAML bindings, and its Closed result becomes the
 * window's DialogResult.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramEditBathLevelEmfStatusByte.xaml
    /// </summary>
    public partial class WindowTelegramEditBathLevelEmfStatusByte : WindowBase
    {

        #region Private, protected

        #region Properties

        /// <summary>
        /// Assigned only by the model constructor; it stays null when the window is built with the
        /// parameterless constructor.
        /// </summary>
        private Wpf.Client.ViewModel.ViewModelTelegramEditBathLevelEmfStatusByte ViewModel { get; set; }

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

        public WindowTelegramEditBathLevelEmfStatusByte()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent has built the controls
        /// before DataContext is set.
        /// </summary>
        public WindowTelegramEditBathLevelEmfStatusByte(ModelTelegramEditTestData model)
            : this()
        {
            this.ViewModel = new ViewModel.ViewModelTelegramEditBathLevelEmfStatusByte(model);
            this.DataContext = this.ViewModel;

            // Only the first Closed result is kept, since later ones arrive while DialogResult is
            // non-null; assigning it closes a window shown with ShowDialog.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };
        }

        #endregion

        #endregion
    }
}
