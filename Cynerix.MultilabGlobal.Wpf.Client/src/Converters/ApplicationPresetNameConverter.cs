/*
 * Maps the PresetId of a bound IApplicationConfigurationWithPreset to a translated application
 * type name for display in WPF bindings. Ids 1 through 7 each look up one fixed localization key.
 * Ids without a case fall back to the preset name in brackets, and converting back always throws.
 */
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.iM2.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Cynerix.MultilabGlobal.Wpf.Client.Converters
{
    /// <summary>
    /// Turns a preset id into a localized application type name for display. Only one-way
    /// conversion is supported.
    /// </summary>
    public class ApplicationPresetNameConverter : System.Windows.Data.IValueConverter
    {
        
        /// <summary>
        /// The targetType, parameter and culture arguments are never read, so the text depends only
        /// on the key passed to LocalizationManager.GetTranslatedText.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast yields null both for a null value and for an object of another type, so
            // neither case throws here.
            IApplicationConfigurationWithPreset ApplicationConfiguration = value as IApplicationConfigurationWithPreset;
            // A value that does not implement IApplicationConfigurationWithPreset gives no text.
            if (ApplicationConfiguration == null)
                return null;

            // For example, PresetId 4 returns the translation of "ApplicationTypeCopper", and
            // PresetId 0 reaches the bracketed fallback below.
            switch (ApplicationConfiguration.PresetId)
            {
                case 1:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeTemperatureOxygen");
                case 2:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeHotMetalSulphur");
                case 3:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeHotMetalSilicon");
                case 4:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeCopper");
                case 5:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeMultilanceTSO");
                case 6:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeTempCarbon");
                case 7:
                    return LocalizationManager.GetTranslatedText("ApplicationTypeMultilanceTSC");
                case 8:
                    return "TODO: Change ApplicationPresetNameConverter";
            }
            // Any id not listed shows the preset name in brackets, for example "Custom" becomes
            // "[Custom]".
            return string.Format("[{0}]", ApplicationConfiguration.PresetName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter can only serve one-way bindings, because any call back from the target
            // ends in this exception.
            throw new NotSupportedException();
        }
    }
}
