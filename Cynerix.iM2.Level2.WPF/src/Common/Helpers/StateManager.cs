/*
 * Provides an attached string property for XAML. Setting it on a FrameworkElement moves that
 * element through VisualStateManager to the state with that name, using transitions. The Get and
 * Set methods are the standard attached-property accessors.
 */
using System;
using System.Windows;

namespace Cynerix.iM2.Level2.WPF.Common.Helpers
{
    public class StateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStatePropertyProperty =
        DependencyProperty.RegisterAttached("VisualStateProperty", typeof(String), typeof(StateManager), new PropertyMetadata(
            new PropertyChangedCallback((s, e) =>
                {
                    var newValue = (String)e.NewValue;
                    FrameworkElement dependencyObject = s as FrameworkElement;
                    // A cleared (null) value is passed on as an empty state name; the
                    // non-short-circuit & evaluates both checks.
                    VisualStateManager.GoToState(dependencyObject, s is FrameworkElement & e.NewValue != null ? (String)e.NewValue : String.Empty, true);
                })));

        /// <summary>
        /// Returns null until the property has been set on the object.
        /// </summary>
        public static string GetVisualStateProperty(DependencyObject obj)
        {
            return (string)obj.GetValue(VisualStatePropertyProperty);
        }

        public static void SetVisualStateProperty(DependencyObject obj, string value)
        {
            obj.SetValue(VisualStatePropertyProperty, value);
        }
    }
}
