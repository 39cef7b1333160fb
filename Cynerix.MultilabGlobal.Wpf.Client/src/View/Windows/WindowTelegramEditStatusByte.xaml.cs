/*
 * Shows ViewModelTelegramEditStatusByte as a dialog for the status given by statusNumber within a
 * ModelTelegramEditTestData. The view model is bound as DataContext, and the result it raises
 * through Closed sets DialogResult.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramEditStatusByte.xaml
    /// </summary>
    public partial class WindowTelegramEditStatusByte : WindowBase
    {

        #region Private, protected

        #region Properties

        /// <summary>
        /// Set only by the status constructor; it stays null when the parameterless one is used.
        /// </summary>
        private Wpf.Client.ViewModel.ViewModelTelegramEditStatusByte ViewModel { get; set; }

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

        public WindowTelegramEditStatusByte()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The statusNumber string goes unchanged to the view model; this() runs
        /// InitializeComponent before DataContext is set.
        /// </summary>
        public WindowTelegramEditStatusByte(string statusNumber, ModelTelegramEditTestData model)
            : this()
        {
            this.ViewModel = new ViewModel.ViewModelTelegramEditStatusByte(statusNumber, model);
            this.DataContext = this.ViewModel;

            // DialogResult takes only the first Closed result, as later ones find it non-null;
            // assigning it closes a window shown with ShowDialog.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };
        }

        #endregion

        #endregion
    }
}
