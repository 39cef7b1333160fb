/*
 * Declares a color picker control and the item type it lists. The picker takes a list of color
 * items and an integer selected color. Each item pairs an integer with a System.Drawing color and
 * converts that color on read into a WPF color.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für UserControlRemoteDisplayColorPicker.xaml
    /// </summary>
    public partial class UserControlRemoteDisplayColorPicker : UserControl
    {

        #region Dependency Properties

        public static readonly DependencyProperty AvailableColorsProperty =
            DependencyProperty.Register("AvailableColors", typeof(List<RemoteDisplayColorItem>), typeof(UserControlRemoteDisplayColorPicker), new PropertyMetadata(null));

        public List<RemoteDisplayColorItem> AvailableColors
        {
            get
            {
                return (List<RemoteDisplayColorItem>)GetValue(AvailableColorsProperty);
            }
            set
            {
                SetValue(AvailableColorsProperty, value);
            }
        }

        /// <summary>
        /// The selection is an int rather than a color, and its default metadata makes it read 1
        /// until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
           DependencyProperty.Register("SelectedColor", typeof(int), typeof(UserControlRemoteDisplayColorPicker), new PropertyMetadata(1));

        public int SelectedColor
        {
            get
            {
                return (int)GetValue(SelectedColorProperty);
            }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }

        #endregion
        public UserControlRemoteDisplayColorPicker()
        {
            InitializeComponent();
        }
    }
    public class RemoteDisplayColorItem
    {
        public int ScoreboardResultColor { get; set; }
        public System.Drawing.Color Color { get; set; }
        public System.Windows.Media.Color BackgroundColor
        {
            get
            {
                // Builds a new WPF color from the four stored channels each time it is read; with
                // an unset System.Drawing.Color all four channels are 0, giving transparent black.
                return System.Windows.Media.Color.FromArgb(Color.A, Color.R, Color.G, Color.B);
            }
        }
    }
}
