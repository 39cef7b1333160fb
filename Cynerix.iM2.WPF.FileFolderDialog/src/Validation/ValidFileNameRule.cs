namespace Cynerix.iM2.WPF.FileFolderDialog.Validation {
    using System.Globalization;
    using System.IO;
    using System.Windows.Controls;

    /// <summary>
    /// A file name (no folder part) that is not blank and holds no character invalid in file names.
    /// </summary>
    public class ValidFileNameRule : ValidationRule {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            string fileName = value as string;
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                return new ValidationResult(false, "Invalid file name");
            }
            return ValidationResult.ValidResult;
        }
    }
}
