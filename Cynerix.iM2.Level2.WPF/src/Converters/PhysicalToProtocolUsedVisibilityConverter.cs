/*
 * Shows an element only for serial configurations, given either as an instance or as a Type. For
 * anything else, including null and UnsetValue, the element is collapsed, or hidden with the
 * "hidden" parameter.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;

    public class PhysicalToProtocolUsedVisibilityConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool hideElement = true;
            Visibility visibility = Visibility.Visible;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( (value is Type) || (value is PhysicalConfiguration) )
                {
                    if ( value is Type )
                    {
                        // As in PhysicalToDeviceTypeConverter, a SerialConfiguration Type is
                        // constructed as SerialNoProtocolConfiguration, and the is-test below then
                        // checks that new instance.
                        if ( value.Equals(typeof(SerialConfiguration)) )
                        {
                            value = typeof(SerialNoProtocolConfiguration);
                        }
                        value = (PhysicalConfiguration)Activator.CreateInstance((Type)value);
                    }

                    // Any instance of SerialConfiguration, or of a type derived from it, shows the
                    // element.
                    if ( (PhysicalConfiguration)value is SerialConfiguration )
                    {
                        hideElement = false;
                    }
                }
            }
            if ( hideElement )
            {
                visibility = Visibility.Collapsed;
                if ( (parameter != null) && (parameter.ToString().ToLower().Equals("hidden")) )
                {
                    visibility = Visibility.Hidden;
                }
            }

            return visibility;
        }

        #endregion
    }
}
