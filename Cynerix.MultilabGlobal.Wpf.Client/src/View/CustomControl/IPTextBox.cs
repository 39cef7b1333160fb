/*
 * A text box for one IP address segment that accepts only numeric characters and selects its whole
 * text when it gets keyboard focus or mouse capture. Once a focused box holds three characters,
 * focus moves to the next TextBox in the nearest enclosing StackPanel. The handlers are attached
 * on Loaded rather than in the constructor.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl
{
    /// <summary>
    /// Eine TextBox für die eingabe von IP-Adressen
    /// Man gibt hier eine IP-Dresse von Links nach Rechts ein
    /// Hat man ein 3-Stellige Ziffer angegeben springt der Focuss auf die nächste Textbox
    /// Nach links gibt es keinen Focussrücksprung
    /// </summary>
    public class IPTextBox : TextBox
    {
        public IPTextBox()
        {
            this.Loaded += IPTextBox_Loaded;
        }

        private void IPTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.PreviewTextInput += IPTextBox_PreviewTextInput;
            this.TextChanged += IPTextBox_TextChanged;
            this.GotKeyboardFocus += IPTextBox_GotKeyboardFocus;
            this.GotMouseCapture += IPTextBox_GotMouseCapture;
            // Because they are assigned at load time, these values replace any FontSize or
            // VerticalContentAlignment given in XAML.
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.FontSize = 20;

        }

        private void IPTextBox_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void IPTextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void IPTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The IsFocused check keeps text set by code or binding on an unfocused box from
            // moving focus.
            if ((sender as TextBox).IsFocused && (sender as TextBox).Text.Length == 3)
            {
                var textBoxes = WPFUtils.FindParent<StackPanel>(sender as TextBox).FindVisualChildren<TextBox>().ToList();
                // Boxes are taken in visual tree order: with four boxes, typing a third digit in
                // the second focuses the third, while the last box keeps focus.
                for (int i = 0; i < textBoxes.Count; i++)
                {
                    if (textBoxes[i] == (sender as TextBox) && i < textBoxes.Count - 1)
                    {
                        textBoxes[i + 1].Focus();
                        return;
                    }
                }
            }
        }

        private void IPTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the input as handled drops it. Char.IsNumber also accepts non-ASCII numeric
            // characters, not only 0 to 9.
            e.Handled = !(AreAllValidNumericChars(e.Text));
            base.OnPreviewTextInput(e);
        }

        private bool AreAllValidNumericChars(string str)
        {
            foreach (char c in str)
            {
                if (!Char.IsNumber(c)) return false;
            }
            return true;
        }
    }
}
