namespace Cynerix.iM2.WPF.FileFolderDialog.Utils {
    using System.Text.RegularExpressions;

    public static class StringExtensions {
        /// <summary>
        /// True when the whole string matches the pattern, where "*" stands for any run of
        /// characters and "?" for one character.
        /// </summary>
        public static bool WildcardMatch(this string s, string pattern, bool caseSensitive) {
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(s, regex, caseSensitive ? RegexOptions.Singleline : RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }
    }
}
