using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Converters
{
    /// <summary>Shared lookups of the converters below.</summary>
    internal static class ConverterText
    {
        /// <summary>
        /// The text of an enum member: the resource Enum_{Type}_{Member}, else the member name.
        /// </summary>
        public static string ForEnum(object member)
        {
            if (member == null) return string.Empty;
            string key = string.Format("Enum_{0}_{1}", member.GetType().Name, member);
            string text = LocalizationManager.GetTranslatedText(key);
            return text == key ? member.ToString() : text;
        }

        /// <summary>The int value (or enum/string holding a number) or null.</summary>
        public static int? ToInt(object value)
        {
            if (value == null) return null;
            if (value is Enum) return System.Convert.ToInt32(value);
            int result;
            if (value is IConvertible && int.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture), out result))
                return result;
            return null;
        }

        /// <summary>The text of the enum member with this number; unknown numbers are shown as they are.</summary>
        public static object IntToEnumText<TEnum>(object value)
        {
            int? number = ToInt(value);
            if (number == null) return value;
            if (!Enum.IsDefined(typeof(TEnum), number.Value)) return number.Value.ToString(CultureInfo.CurrentCulture);
            return ForEnum(Enum.ToObject(typeof(TEnum), number.Value));
        }
    }

    /// <summary>Base of the one-way converters: ConvertBack is not supported.</summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>HardwareComponentType → its translated name (Enum_HardwareComponentType_{Member}).</summary>
    public class HardwareComponentTypeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType) return ConverterText.ForEnum(value);
            return ConverterText.IntToEnumText<Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponentType>(value);
        }
    }

    /// <summary>A string with the resource key → its translated text.</summary>
    public class LocalizationConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (value is Enum) return ConverterText.ForEnum(value);
            return LocalizationManager.GetTranslatedText(value.ToString());
        }
    }

    /// <summary>bool (or "True"/"False") → the translated Yes / No.</summary>
    public class BooleanToStringConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag;
            if (value is bool) flag = (bool)value;
            else if (value == null || !bool.TryParse(value.ToString(), out flag)) return value;
            return LocalizationManager.GetTranslatedText(flag ? "Yes" : "No");
        }
    }

    /// <summary>TemperatureScale id → its name (from the cached entities, else the enum).</summary>
    public class IntToTemperatureScaleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? id = ConverterText.ToInt(value);
            var entity = id == null || ServiceCache.TemperatureScaleEntities == null ? null
                : ServiceCache.TemperatureScaleEntities.FirstOrDefault(e => e.TemperatureScaleId == id.Value);
            return entity != null ? entity.Name : ConverterText.IntToEnumText<TemperatureScale>(value);
        }
    }

    /// <summary>ThermoCoupleType id → its name (from the cached entities, else the enum).</summary>
    public class IntToThermoCoupleTypeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? id = ConverterText.ToInt(value);
            var entity = id == null || ServiceCache.ThermoCoupleTypeEntities == null ? null
                : ServiceCache.ThermoCoupleTypeEntities.FirstOrDefault(e => e.ThermoCoupleTypeId == id.Value);
            return entity != null ? entity.Name : ConverterText.IntToEnumText<ThermoCoupleType>(value);
        }
    }

    /// <summary>Burnout id → its name (from the cached entities, else the enum).</summary>
    public class IntToBurnoutConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? id = ConverterText.ToInt(value);
            var entity = id == null || ServiceCache.BurnoutEntities == null ? null
                : ServiceCache.BurnoutEntities.FirstOrDefault(e => e.BurnoutId == id.Value);
            return entity != null ? entity.Name : ConverterText.IntToEnumText<Burnout>(value);
        }
    }

    /// <summary>EvaluationType number → its translated name.</summary>
    public class IntToEvaluationTypeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConverterText.IntToEnumText<EvaluationType>(value);
        }
    }

    /// <summary>HeatNumberMode number → its translated name.</summary>
    public class IntToHeatNumberModeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConverterText.IntToEnumText<HeatNumberMode>(value);
        }
    }

    /// <summary>SlacMode number → its translated name.</summary>
    public class IntToSlacModeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConverterText.IntToEnumText<SlacMode>(value);
        }
    }

    /// <summary>EvaluationTypeEntity id → its name (from the cached evaluation types).</summary>
    public class IntToEvaluationTypeEntityConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? id = ConverterText.ToInt(value);
            var entity = id == null || ServiceCache.EvaluationTypes == null ? null
                : ServiceCache.EvaluationTypes.FirstOrDefault(e => e.EvaluationTypeId == id.Value);
            return entity != null ? LocalizationManager.GetTranslatedText(entity.Name) : value;
        }
    }

    /// <summary>Unit id → its abbreviation (from the cached units).</summary>
    public class IntToUnitConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? id = ConverterText.ToInt(value);
            var unit = id == null || ServiceCache.Units == null ? null : ServiceCache.Units.FirstOrDefault(u => u.Id == id.Value);
            return unit != null ? unit.Abbreviation : value;
        }
    }

    /// <summary>The visual states of the next-heat-number button (UserControlMeasurement).</summary>
    public enum NextHeatNumberState
    {
        HeatNumberUnChanged,
        HeatNumberChanged
    }

    /// <summary>HeatNumberWillChange (bool) → NextHeatNumberState.</summary>
    public class BoolToNextHeatNumberStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? NextHeatNumberState.HeatNumberChanged : NextHeatNumberState.HeatNumberUnChanged;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is NextHeatNumberState && (NextHeatNumberState)value == NextHeatNumberState.HeatNumberChanged;
        }
    }

    /// <summary>
    /// Telegram characters: string → char (one character as is, else a control-character
    /// identifier such as CR); ConvertBack char → string (control characters by identifier).
    /// </summary>
    public class StringToCharacterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is char) return value;
            string text = value as string;
            if (string.IsNullOrEmpty(text)) return '\0';
            if (text.Length == 1) return text[0];
            return ControlChar.FromIdentifier(text).Char;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is char)) return value == null ? string.Empty : value.ToString();
            char ch = (char)value;
            return ControlChar.IsControlChar(ch) ? new ControlChar(ch).Identifier : ch.ToString();
        }
    }

    /// <summary>DateTime → the short date in the current culture.</summary>
    public class DateConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime)) return value;
            return ((DateTime)value).ToString("d", culture ?? LocalizationManager.Culture ?? CultureInfo.CurrentCulture);
        }
    }

    /// <summary>DateTime → the long time (with seconds) in the current culture.</summary>
    public class TimeConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime)) return value;
            return ((DateTime)value).ToString("T", culture ?? LocalizationManager.Culture ?? CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// {value, numberOfDecimals[, unitId]} → the value with that many decimals (two when the
    /// count is missing). A single value (IValueConverter use) gets two decimals.
    /// </summary>
    public class DoubleWithTwoDecimalsConverter : IMultiValueConverter, IValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0) return string.Empty;
            int decimals = 2;
            if (values.Length > 1)
            {
                int? d = ConverterText.ToInt(values[1]);
                if (d != null && d.Value >= 0 && d.Value <= 15) decimals = d.Value;
            }
            return Format(values[0], decimals, culture);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Format(value, 2, culture);
        }

        private static string Format(object value, int decimals, CultureInfo culture)
        {
            if (value == null) return string.Empty;
            double number;
            try { number = System.Convert.ToDouble(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return value.ToString(); }
            if (double.IsNaN(number)) return "-";
            return number.ToString("F" + decimals, culture ?? LocalizationManager.Culture ?? CultureInfo.CurrentCulture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            return double.TryParse(value as string, NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out number) ? (object)number : Binding.DoNothing;
        }
    }
}

namespace Cynerix.MultilabGlobal.Wpf.Client.Converters
{
    /// <summary>
    /// The "Translate" resource: the translated text of the ConverterParameter key, else of the
    /// bound string (or enum member). With neither, the binding's FallbackValue is shown.
    /// </summary>
    public class TranslateConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var key = parameter as string;
            if (!string.IsNullOrEmpty(key))
                return Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText(key);
            if (value is System.Enum)
                return ConverterText.ForEnum(value);
            var text = value as string;
            if (!string.IsNullOrEmpty(text))
                return Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText(text);
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// The "StatefullTranslate" resource: {anything, isEnabled, hasValidationErrors} and a key →
    /// the text of "key.ValidationErrors" / "key.Disabled" / "key" for that state, falling back
    /// to the key's text and then to "Apply".
    /// </summary>
    public class StatefulTranslateConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key = parameter as string ?? "Apply";
            bool enabled = values != null && values.Length > 1 && values[1] is bool ? (bool)values[1] : true;
            bool invalid = values != null && values.Length > 2 && values[2] is bool && (bool)values[2];
            string state = invalid ? key + ".ValidationErrors" : !enabled ? key + ".Disabled" : null;
            foreach (string candidate in new[] { state, key, "Apply" })
            {
                if (candidate == null) continue;
                string text = Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText(candidate);
                if (text != candidate) return text;
            }
            return key;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
