namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using Cynerix.iM2.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// The SQL Valid String Validation Class.
    /// </summary>
    public class SQLValidStringValidationRule : ValidationRule
    {
        /// <summary>
        /// The validate.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="cultureInfo">
        /// The culture info.
        /// </param>
        /// <returns>
        /// The <see cref="ValidationResult"/>.
        /// </returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Any semicolon, single quote or double quote fails. The first one in this list order
            // is reported, even if another appears earlier in the text.
            var forbiddenChars = new List<string> { ";", "'", "\"" };

            foreach (string fc in forbiddenChars)
            {
                if ((value as string).Contains(fc))
                    return new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidCharacterSequence") + ": " + ConvertToDisplayString(fc));
            }

            return new ValidationResult(true, null);
        }

        /// <summary>
        /// A space is shown as &lt;space&gt; so that a reported sequence containing one stays
        /// visible.
        /// </summary>
        private static string ConvertToDisplayString(string charSequence)
        {
            if (charSequence == null) return "<null>";
            if (charSequence.Length == 0) return "<empty>";
            else return charSequence.Replace(" ", "<space>");
        }
    }
}
