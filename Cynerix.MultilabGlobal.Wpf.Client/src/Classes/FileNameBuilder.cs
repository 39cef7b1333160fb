using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>
    /// The file name a save dialog proposes: the pattern is a date/time format (the time of the
    /// call), followed by the extension.
    /// </summary>
    public class FileNameBuilder
    {
        public const string Default = "yyyyMMdd_HHmmss";

        public FileNameBuilder(string pattern, string extension)
        {
            Pattern = pattern;
            Extension = extension;
        }

        public string Pattern { get; private set; }

        public string Extension { get; private set; }

        public string Build()
        {
            return DateTime.Now.ToString(Pattern) + "." + Extension;
        }
    }
}
