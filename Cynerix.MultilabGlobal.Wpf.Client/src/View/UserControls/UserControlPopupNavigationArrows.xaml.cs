/*
 * Code-behind for an on-screen pad that edits the TextBox held in Target: the arrow buttons move
 * its caret, the delete button removes text, and the keyboard button opens an entry window that
 * edits the whole text. Each action refocuses the TextBox first, because the editing commands act
 * on that element. ShowControl makes the pad visible and starts a one-second timer that counts
 * upTime down. The pad hides after three seconds without input, and arrow and delete presses reset
 * that count.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlPopupNavigationArrows.xaml
    /// </summary>
    public partial class UserControlPopupNavigationArrows
    {

        private object _target;
        private readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before the pad hides. ShowControl, the arrow buttons and the delete button
        /// set it back to 3.
        /// </summary>
        private int upTime = 3;

        public UserControlPopupNavigationArrows()
        {
            InitializeComponent();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new System.TimeSpan(0, 0, 1);
        }

        public object Target
        {
            get => this._target;
            set => this._target = value;
        }

        /// <summary>
        /// After ShowControl sets upTime to 3, the ticks at 1, 2 and 3 seconds bring it to 2, 1 and
        /// 0. On the third tick the pad hides and the timer stops until ShowControl starts it
        /// again.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            --upTime;

            if (upTime == 0)
            {
                this.Visibility = Visibility.Hidden;
                dispatcherTimer.Stop();
            }
        }

        private void ButtonLeft_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Navigate(Key.Left);
        }

        private void ButtonRight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Navigate(Key.Right);
        }

        private void ButtonUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Navigate(Key.Up);
        }

        private void ButtonDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Navigate(Key.Down);
        }

        private void Navigate(Key key)
        {
            // This is an exact type check: a subclass of TextBox or any other target makes the
            // buttons do nothing.
            if (this._target.GetType() == typeof(TextBox))
            {
                TextBox textBox = this._target as TextBox;
                textBox.Focus();
                switch (key)
                {
                    case Key.Left:
                        // Passing the TextBox as the command target performs the same caret move
                        // as the matching arrow key pressed inside it.
                        EditingCommands.MoveLeftByCharacter.Execute(null, textBox);
                        break;
                    case Key.Right:
                        EditingCommands.MoveRightByCharacter.Execute(null, textBox);
                        break;
                    case Key.Up:
                        EditingCommands.MoveUpByLine.Execute(null, textBox);
                        break;
                    case Key.Down:
                        EditingCommands.MoveDownByLine.Execute(null, textBox);
                        break;
                }

                this.upTime = 3;
            }
        }

        public void ShowControl()
        {
            this.Visibility = Visibility.Visible;
            upTime = 3;
            dispatcherTimer.Start();
        }

        private void ButtonVK_Click(object sender, RoutedEventArgs e)
        {
            if (this._target.GetType() == typeof(TextBox))
            {
                // The caret position is saved before the entry window opens so that it can be put
                // back if the window is not confirmed.
                int index = (this.Target as TextBox).CaretIndex;
                WindowFormEntry wf = new WindowFormEntry(this.Target, false);
                LightBoxUtils.ShowWindow(wf);
                (this.Target as TextBox).Text = wf.InputText;
	            (this.Target as TextBox).Focus();
                // The entry window's text has already been copied back, whatever the outcome. Only
                // a confirmed window moves the caret to the position it reports; otherwise the
                // caret saved earlier is restored.
                if (wf.DialogResult == true)
                    (this.Target as TextBox).CaretIndex = wf.NewCaretPosition;
                else
                    (this.Target as TextBox).CaretIndex = index;
            }

        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this._target.GetType() == typeof(TextBox))
            {
                TextBox textBox = this._target as TextBox;
                textBox.Focus();
                // Acts like the Delete key, removing the selection or the character after the
                // caret.
                EditingCommands.Delete.Execute(null, textBox);
                this.upTime = 3;
            }
        }
    }
}
