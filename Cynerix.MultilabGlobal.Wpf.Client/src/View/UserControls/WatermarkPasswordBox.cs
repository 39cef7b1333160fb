using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>A PIN entry that shows a hint (Watermark) while empty; Password is the entered text.</summary>
    public class WatermarkPasswordBox : UserControl
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(WatermarkPasswordBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(WatermarkPasswordBox),
                                        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      (d, e) => ((WatermarkPasswordBox)d).ShowPassword((string)e.NewValue)));

        private readonly PasswordBox _passwordBox = new PasswordBox();
        private readonly TextBlock _watermark = new TextBlock { IsHitTestVisible = false, Foreground = Brushes.Gray, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        public WatermarkPasswordBox()
        {
            _watermark.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Watermark") { Source = this });
            _passwordBox.PasswordChanged += (s, e) =>
            {
                _watermark.Visibility = _passwordBox.Password.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
                if (Password != _passwordBox.Password)
                    Password = _passwordBox.Password;
            };
            var grid = new Grid();
            grid.Children.Add(_passwordBox);
            grid.Children.Add(_watermark);
            Content = grid;
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        private void ShowPassword(string password)
        {
            if (_passwordBox.Password != (password ?? string.Empty))
                _passwordBox.Password = password ?? string.Empty;
        }
    }
}
