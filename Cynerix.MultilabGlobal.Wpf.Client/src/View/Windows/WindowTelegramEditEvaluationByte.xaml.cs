/*
 * Shows ViewModelTelegramEditEvaluationByte as a dialog for one channel of a
 * ModelTelegramEditTestData. The view model is bound as DataContext, and its Closed result is
 * passed on as the DialogResult.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramEditEvaluationByte.xaml
    /// </summary>
    public partial class WindowTelegramEditEvaluationByte : WindowBase
    {

        #region Private, protected

        #region Properties

        /// <summary>
        /// Assigned only by the channel and model constructor; it is null after the parameterless
        /// constructor.
        /// </summary>
        private Wpf.Client.ViewModel.ViewModelTelegramEditEvaluationByte ViewModel { get; set; }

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

        public WindowTelegramEditEvaluationByte()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The channel goes to the view model unchanged with the model; chaining to this() builds
        /// the XAML controls before binding.
        /// </summary>
        public WindowTelegramEditEvaluationByte(int channel, ModelTelegramEditTestData model)
            : this()
        {
            this.ViewModel = new ViewModel.ViewModelTelegramEditEvaluationByte(channel, model);
            this.DataContext = this.ViewModel;

            // The first Closed result fills DialogResult and later ones are ignored; setting it
            // closes a window opened with ShowDialog.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };
        }

        #endregion

        #endregion
    }
}
