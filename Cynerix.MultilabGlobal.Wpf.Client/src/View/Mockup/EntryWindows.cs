using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>Layout helpers shared by the entry windows below (laid out in code).</summary>
    internal static class EntryLayout
    {
        public static Button Button(string resourceKey, RoutedEventHandler click, bool isDefault = false, bool isCancel = false)
        {
            var button = new Button
            {
                Content = LocalizationManager.GetTranslatedText(resourceKey),
                MinWidth = 100,
                Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(10, 4, 10, 4),
                IsDefault = isDefault,
                IsCancel = isCancel
            };
            button.Click += click;
            return button;
        }

        public static FrameworkElement Dialog(Window window, string titleKey, UIElement input, params Button[] buttons)
        {
            window.Title = LocalizationManager.GetTranslatedText(titleKey);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.MinWidth = 420;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = window.Title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(input);
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            foreach (var b in buttons) row.Children.Add(b);
            panel.Children.Add(row);
            return panel;
        }
    }

    /// <summary>
    /// Text entry for touch devices without a keyboard: edits a copy of the target text box's
    /// text. The caller writes InputText back in any case, so cancelling returns the original text.
    /// </summary>
    public class WindowFormEntry : Window
    {
        private readonly string _originalText;
        private readonly TextBox _input;

        /// <param name="target">The TextBox (or PasswordBox) being edited.</param>
        /// <param name="caretAtEnd">True: the caret starts at the end of the text; false: at the target's caret.</param>
        public WindowFormEntry(object target, bool caretAtEnd)
        {
            var textBox = target as TextBox;
            var passwordBox = target as PasswordBox;
            _originalText = textBox != null ? textBox.Text : passwordBox != null ? passwordBox.Password : string.Empty;
            InputText = _originalText;

            _input = new TextBox { Text = _originalText ?? string.Empty, FontSize = 20, MinWidth = 380 };
            if (textBox != null)
            {
                _input.MaxLength = textBox.MaxLength;
                _input.AcceptsReturn = textBox.AcceptsReturn;
            }
            else if (passwordBox != null)
            {
                _input.MaxLength = passwordBox.MaxLength;
            }
            NewCaretPosition = caretAtEnd || textBox == null ? _input.Text.Length : Math.Min(textBox.CaretIndex, _input.Text.Length);

            Content = EntryLayout.Dialog(this, "Input", _input,
                EntryLayout.Button("Ok", (s, e) => Accept(), isDefault: true),
                EntryLayout.Button("Cancel", (s, e) => DialogResult = false, isCancel: true));
            Loaded += (s, e) =>
            {
                _input.Focus();
                _input.CaretIndex = NewCaretPosition;
            };
        }

        /// <summary>The entered text (the original text unless OK was pressed).</summary>
        public string InputText { get; private set; }

        /// <summary>Where the caret was in the entry box when OK was pressed.</summary>
        public int NewCaretPosition { get; private set; }

        private void Accept()
        {
            InputText = _input.Text;
            NewCaretPosition = _input.CaretIndex;
            DialogResult = true;
        }
    }

    /// <summary>Entry of the next heat number of a place (the caller sends it to the service).</summary>
    public class WindowHeatNumberEntry : Window
    {
        private readonly TextBox _input = new TextBox { FontSize = 20, MinWidth = 300 };

        public WindowHeatNumberEntry(Places place)
        {
            Place = place;
            Content = EntryLayout.Dialog(this, "NextHeatNumber", _input,
                EntryLayout.Button("Ok", (s, e) => { NewHeatNumber = _input.Text.Trim(); DialogResult = true; }, isDefault: true),
                EntryLayout.Button("Cancel", (s, e) => DialogResult = false, isCancel: true));
            Loaded += (s, e) => _input.Focus();
        }

        public Places Place { get; private set; }

        public string NewHeatNumber { get; private set; }
    }

    /// <summary>
    /// The PIN prompt of the main window (a dialog despite its name): OK sets model.Pin, logs in
    /// at the PIN's security level (an unknown PIN changes nothing) and sets DialogResult true; the
    /// caller checks the PIN against the reset PINs.
    /// </summary>
    public class PageLogin : Window
    {
        private readonly PasswordBox _pin = new PasswordBox { FontSize = 20, MinWidth = 300 };

        public PageLogin(ModelLogin model)
        {
            Model = model;
            var ok = EntryLayout.Button("Ok", (s, e) =>
            {
                Model.Pin = _pin.Password;
                SecurityInstance.Instance.SecurityManager?.Login(Model.Pin);
                DialogResult = true;
            }, isDefault: true);
            ok.IsEnabled = false;
            _pin.PasswordChanged += (s, e) => ok.IsEnabled = _pin.Password.Length >= Model.MinimumPinLength;
            Content = EntryLayout.Dialog(this, "EnterPin", _pin, ok,
                EntryLayout.Button("Cancel", (s, e) => DialogResult = false, isCancel: true));
            Loaded += (s, e) => Keyboard.Focus(_pin);
        }

        public ModelLogin Model { get; private set; }
    }
}
