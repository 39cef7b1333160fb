using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Button = System.Windows.Controls.Button;
using Orientation = System.Windows.Controls.Orientation;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// The client's message box: a message, a title and the buttons of a WinForms MessageBoxButtons
    /// value; DialogResult is the button pressed (None when the window was closed otherwise).
    /// </summary>
    public class WindowGeneralConfirmation : WindowBase
    {
        public WindowGeneralConfirmation(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, Window owner = null)
        {
            DataContext = new ViewModelGeneralConfirmation(message, title, buttons, icon);
            Title = title;
            if (owner != null)
                Owner = owner;
            DialogResult = System.Windows.Forms.DialogResult.None;

            var buttonRow = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            foreach (System.Windows.Forms.DialogResult result in ResultsOf(buttons))
            {
                var button = new Button { Content = LocalizationManager.GetTranslatedText(result.ToString()), MinWidth = 100, Margin = new Thickness(5) };
                System.Windows.Forms.DialogResult pressed = result;
                button.Click += (s, e) =>
                {
                    DialogResult = pressed;
                    Close();
                };
                buttonRow.Children.Add(button);
            }

            var panel = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttonRow, Dock.Bottom);
            panel.Children.Add(buttonRow);
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            Content = panel;
        }

        public new System.Windows.Forms.DialogResult DialogResult { get; private set; }

        /// <summary>Shows the message modally and returns the button pressed.</summary>
        /// Without title, buttons and icon it is a plain OK message.
        public static System.Windows.Forms.DialogResult Show(string message, string caption = "", MessageBoxButtons messageBoxButton = MessageBoxButtons.OK, MessageBoxIcon messageBoxIcon = MessageBoxIcon.None, Window owner = null)
        {
            var window = new WindowGeneralConfirmation(message, caption, messageBoxButton, messageBoxIcon, owner ?? System.Windows.Application.Current.MainWindow);
            window.ShowDialog();
            return window.DialogResult;
        }

        private static System.Windows.Forms.DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { System.Windows.Forms.DialogResult.OK, System.Windows.Forms.DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { System.Windows.Forms.DialogResult.Abort, System.Windows.Forms.DialogResult.Retry, System.Windows.Forms.DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { System.Windows.Forms.DialogResult.Yes, System.Windows.Forms.DialogResult.No, System.Windows.Forms.DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { System.Windows.Forms.DialogResult.Yes, System.Windows.Forms.DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { System.Windows.Forms.DialogResult.Retry, System.Windows.Forms.DialogResult.Cancel };
                default: return new[] { System.Windows.Forms.DialogResult.OK };
            }
        }
    }
}
