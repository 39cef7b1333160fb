namespace Cynerix.iM2.WPF.FileFolderDialog.Validation {
    using System.Globalization;
    using System.IO;
    using System.Windows.Controls;

    /// <summary>
    /// A rooted folder path that holds no character invalid in paths.
    /// </summary>
    public class ValidFolderRule : ValidationRule {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            string folder = value as string;
            if (string.IsNullOrWhiteSpace(folder) || folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(folder)) {
                return new ValidationResult(false, "Invalid folder");
            }
            return ValidationResult.ValidResult;
        }
    }
}
