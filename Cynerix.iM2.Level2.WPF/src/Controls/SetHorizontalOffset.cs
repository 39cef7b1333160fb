/*
 * Attached double property that scrolls a ScrollViewer to the given horizontal offset, so a
 * binding can drive the offset.
 */
namespace Cynerix.iM2.Level2.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    public class SetHorizontalOffset
    {
        public static double GetOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(OffsetProperty);
        }
        public static void SetOffset(DependencyObject obj, double value)
        {
            obj.SetValue(OffsetProperty, value);
        }
        public static readonly DependencyProperty
        OffsetProperty = DependencyProperty.RegisterAttached("Offset",
            typeof(double), typeof(SetHorizontalOffset), new UIPropertyMetadata(0.0, OnOffsetChanged));
        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ScrollViewer;
            // On other elements the value is stored but has no effect. An equal repeated value
            // raises no change, so setting the same offset again does not re-scroll.
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }
    }
}
