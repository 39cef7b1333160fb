using System.Globalization;
using System.Resources;

namespace Cynerix.iM2.Localization
{
    /// <summary>
    /// Looks texts up by key in the Strings resources, then in the client's text table, in the culture last set through
    /// UpdateValues (the thread's UI culture until then). A key without a text comes back as is.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly ResourceManager Texts =
            new ResourceManager("Cynerix.iM2.Localization.Resources.Strings", typeof(LocalizationManager).Assembly);

        /// <summary>The product's text table (the client's Properties/Resources.resx), read after Strings.</summary>
        private static readonly ResourceManager ClientTexts =
            new ResourceManager("Cynerix.iM2.Localization.Resources.Texts", typeof(LocalizationManager).Assembly);

        private static CultureInfo _culture;

        public static CultureInfo Culture
        {
            get { return _culture ?? CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// The text for the key; with arguments, the text is a format string they are put into.
        /// </summary>
        public static string GetTranslatedText(string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            string text = Texts.GetString(key, Culture) ?? ClientTexts.GetString(key, Culture) ?? key;
            return args == null || args.Length == 0 ? text : string.Format(Culture, text, args);
        }

        /// <summary>
        /// Switches to the culture and renews the texts shown through KeyExtension.
        /// </summary>
        /// <returns>A line for the log naming the new culture.</returns>
        public static string UpdateValues(CultureInfo culture)
        {
            _culture = culture;
            KeyExtension.UpdateTargets();
            return string.Format("Language changed to {0}", culture.Name);
        }
    }
}
