namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
    using System.Timers;
    using Cynerix.MultilabGlobal.Service.General.Utils;

    /// <summary>
    /// Interaction logic for WindowChangeServerDate.xaml
    /// </summary>
    public partial class WindowChangeServerDate : WindowBase
    {
        public WindowChangeServerDate()
        {
            this.InitializeComponent();
            // Matches the one-second step in the Elapsed handler, so the shown clock advances in
            // real time.
            ticks.Interval = 1000;
            ViewModel = new ViewModelChangeServerDate(Utils.GetServerDateTime(), Utils.GetServerTimeZoneInfo());
            ViewModel.DateChanged += ViewModel_DateChanged;

            // Elapsed is raised on a thread-pool thread, not the UI thread.
            ticks.Elapsed += (s, e) =>
                {
                    ViewModel.AddTimeSeconds(1);
                };

            Loaded += (s, e) =>
                {
                    ticks.Start();
                };

            Unloaded += (s, e) =>
                {
                    ticks.Stop();
                    ticks.Dispose();
                };

            DataContext = ViewModel;
        }

        ViewModelChangeServerDate ViewModel;

        private Timer ticks = new Timer();

        /// <summary>
        /// Once the view model reports a date change, live ticking ends for good. Unsubscribing
        /// makes this run only once.
        /// </summary>
        private void ViewModel_DateChanged(object sender, EventArgs e)
        {
            ticks.Stop();
            ViewModel.DateChanged -= ViewModel_DateChanged;
        }

        /// <summary>
        /// Only allow certain input in the date time editor textboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typing stops the clock so a tick does not alter the value being edited.
            ticks.Stop();
            int number;
            try
            {
                // Builds the text as it would read after the input, with the selection replaced.
                // For example, "12" plus "5" typed at the end gives 125, which is rejected as an
                // hour. Non-digits or an overflowing value fail to parse, and the input is
                // dropped.
                number = Int32.Parse((sender as TextBox).Text.Remove((sender as TextBox).SelectionStart, (sender as TextBox).SelectionLength) + e.Text);
            }
            catch (Exception)
            {
                e.Handled = true;
                return;
            }
            // These strings must match the Tag values in the XAML. A box with any other Tag
            // accepts every integer.
            if ((sender as TextBox).Tag.ToString() == "Hour")
            {
                if (number > 23 || number < 0)
                {
                    e.Handled = true;
                }
            }
            else if ((sender as TextBox).Tag.ToString() == "Minute")
            {
                if (number > 59 || number < 0)
                {
                    e.Handled = true;
                }
            }
            else if ((sender as TextBox).Tag.ToString() == "Second")
            {
                if (number > 59 || number < 0)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Executes when the user pushes the up button of one of the datetime editors.
        /// Tries to get the last stored textbox object, i.e. the one that had focus before and increases 
        /// the value of it by one unit.
        /// <see cref="LastFocused"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Increase_Click(object sender, RoutedEventArgs e)
        {
            if (LastFocused != null)
            {
                // Values stop at 23 or 59 and do not wrap, so the click is ignored at the limit.
                if (LastFocused.Tag.ToString() == "Hour" && this.ViewModel.Hour < 23)
                {
                    this.ViewModel.Hour++;
                }
                else if (LastFocused.Tag.ToString() == "Minute" && this.ViewModel.Minute < 59)
                {
                    this.ViewModel.Minute++;
                }
                else if (LastFocused.Tag.ToString() == "Second" && this.ViewModel.Second < 59)
                {
                    this.ViewModel.Second++;
                }
                else
                {
                    //In the Case of any other Tag value, which shouldnt happen.
                }
            }
        }

        /// <summary>
        /// Executes when the user pushes the down button of one of the datetime editors.
        /// Tries to get the last stored textbox object, i.e. the one that had focus before and decreases 
        /// the value of it by one unit.
        /// <see cref="LastFocused"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Decrease_Click(object sender, RoutedEventArgs e)
        {
            if (LastFocused != null)
            {
                // Values stop at 0 without wrapping.
                if (LastFocused.Tag.ToString() == "Hour" && this.ViewModel.Hour > 0)
                {
                    this.ViewModel.Hour--;
                }
                if (LastFocused.Tag.ToString() == "Minute" && this.ViewModel.Minute > 0)
                {
                    this.ViewModel.Minute--;
                }
                if (LastFocused.Tag.ToString() == "Second" && this.ViewModel.Second > 0)
                {
                    this.ViewModel.Second--;
                }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Null until one of the time boxes first gets focus, so the step buttons do nothing before
        /// that.
        /// </summary>
        TextBox LastFocused;

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.LastFocused = sender as TextBox;
        }

    }
}
