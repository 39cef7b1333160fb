using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl
{
    /// <summary>
    /// A titled group of two options (its two children, toggle buttons such as check boxes) of which
    /// exactly one is checked. ValueOfRadioButton1 is true while the first option is checked.
    /// </summary>
    public class RadioButtonGroup : HeaderedItemsControl
    {
        public static readonly DependencyProperty ValueOfRadioButton1Property =
            DependencyProperty.Register("ValueOfRadioButton1", typeof(bool), typeof(RadioButtonGroup),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      (d, e) => ((RadioButtonGroup)d).ShowValue()));

        public RadioButtonGroup()
        {
            AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OptionChecked));
            AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OptionChecked));
            Loaded += (s, e) => ShowValue();
        }

        public bool ValueOfRadioButton1
        {
            get { return (bool)GetValue(ValueOfRadioButton1Property); }
            set { SetValue(ValueOfRadioButton1Property, value); }
        }

        private void OptionChecked(object sender, RoutedEventArgs e)
        {
            var options = Items.OfType<ToggleButton>().ToList();
            int index = options.IndexOf(e.OriginalSource as ToggleButton);
            if (index < 0 || index > 1)
                return;
            // Checking one option selects it; unchecking the checked one selects the other.
            bool first = (index == 0) == (options[index].IsChecked == true);
            if (ValueOfRadioButton1 != first)
                ValueOfRadioButton1 = first;
            else
                ShowValue();
        }

        private void ShowValue()
        {
            var options = Items.OfType<ToggleButton>().ToList();
            if (options.Count < 2)
                return;
            options[0].IsChecked = ValueOfRadioButton1;
            options[1].IsChecked = !ValueOfRadioButton1;
        }
    }
}
