using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramEditCharacter.xaml
    /// </summary>
    public partial class WindowTelegramEditCharacter : WindowBase
    {

        #region Private, protected

        #region Properties

        private Wpf.Client.ViewModel.ViewModelTelegramEditCharacter ViewModel { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Number of binding errors currently outstanding across child controls. Each Added raises
        /// it by one and each removal lowers it by one.
        /// </summary>
        int _numberOfValidationErrors = 0;

        #endregion

        #region Constructors


        #endregion


        #region Methods


        #endregion


        #region Eventhandling

        /// <summary> 
        /// Handles the event contained in the ValidationError
        /// routed event.
        /// </summary> 
        private void Validation_Error(object Sender, ValidationErrorEventArgs e)
        {
            // If a child element has raised a ValidationError event
            // with the Action property set to Added, the thrown event 
            // is an error event.
            // 
            // Otherwise, the event signifies that an error has been 
            // resolved. 
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            // The flag stays true while any error remains, so fixing one field of two keeps it
            // set.
            this.ViewModel.HasValidationErrors = _numberOfValidationErrors > 0;
        }

        private void ComboBoxControlCharacter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is read. The ViewModel receives its Identifier,
            // not the ControlChar itself.
            this.ViewModel.Character = ((Assets.Helpers.ControlChar)e.AddedItems[0]).Identifier;
        }

        #endregion

        #endregion


        #region Public

        #region Constructors

        public WindowTelegramEditCharacter()
        {
            InitializeComponent();
        }

        public WindowTelegramEditCharacter(char charToEdit, string title, TextBox textBox)
            : this()
        {
            // The TextBox goes to the ViewModel along with the title, and charToEdit is the
            // initial value.
            this.ViewModel = new ViewModel.ViewModelTelegramEditCharacter(charToEdit) { ViewTitle = title, TextBox = textBox };
            this.DataContext = this.ViewModel;

            // The first result reported through Closed becomes DialogResult and closes the dialog.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };
        }

        #endregion

        #endregion
    }
}
