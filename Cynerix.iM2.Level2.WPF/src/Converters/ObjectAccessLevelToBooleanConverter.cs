/*
 * Decides whether an input is enabled for an ObjectAccessLevel. Add enables and View disables.
 * Edit enables unless the parameter text is "key" in any case.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class ObjectAccessLevelToBooleanConverter : ConverterBase
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isEnabled = false;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) && (value is ObjectAccessLevel) )
            {
                bool forKey = false;
                if ( (parameter != null) && parameter.ToString().ToLower().Equals("key") )
                {
                    forKey = true;
                }

                // Levels not listed here, and any input that is not an ObjectAccessLevel, leave
                // isEnabled false. Example: Edit with parameter "Key" sets forKey and returns
                // false, while Edit with no parameter returns true.
                switch ( (ObjectAccessLevel)value )
                {
                    case ObjectAccessLevel.Add:
                        isEnabled = true;
                        break;
                    case ObjectAccessLevel.Edit:
                        isEnabled = !forKey;
                        break;
                    case ObjectAccessLevel.View:
                        isEnabled = false;
                        break;
                }
            }

            return isEnabled;
        }

        #endregion
    }
}
