using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// An editable combo box: the user types a text (SuggestedText, two-way) or picks one of the
    /// suggestions (SuggestedItemsSource).
    /// </summary>
    public class SuggestionEditableComboBox : ComboBox
    {
        public static readonly DependencyProperty SuggestedTextProperty =
            DependencyProperty.Register("SuggestedText", typeof(string), typeof(SuggestionEditableComboBox),
                                        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      (d, e) => ((ComboBox)d).Text = (string)e.NewValue));

        public static readonly DependencyProperty SuggestedItemsSourceProperty =
            DependencyProperty.Register("SuggestedItemsSource", typeof(IEnumerable), typeof(SuggestionEditableComboBox),
                                        new PropertyMetadata(null, (d, e) => ((ComboBox)d).ItemsSource = (IEnumerable)e.NewValue));

        public SuggestionEditableComboBox()
        {
            IsEditable = true;
            AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent,
                       new TextChangedEventHandler((s, e) => SuggestedText = Text));
        }

        public string SuggestedText
        {
            get { return (string)GetValue(SuggestedTextProperty); }
            set { SetValue(SuggestedTextProperty, value); }
        }

        public IEnumerable SuggestedItemsSource
        {
            get { return (IEnumerable)GetValue(SuggestedItemsSourceProperty); }
            set { SetValue(SuggestedItemsSourceProperty, value); }
        }
    }
}
