// Stand-in for Microsoft.WindowsAPICodePack.Shell's ShellObject, ShellFile and ShellThumbnail. Objects are made for
// paths that exist (as the real ones, which throw otherwise); there is no Windows shell thumbnail cache here, so
// asking for a thumbnail's bitmap throws and callers fall back to their own icons.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellObject
    {
        protected ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; private set; }

        public ShellThumbnail Thumbnail
        {
            get { return new ShellThumbnail(ParsingName); }
        }

        public static ShellObject FromParsingName(string parsingName)
        {
            if (!Directory.Exists(parsingName) && !File.Exists(parsingName))
                throw new ArgumentException("No shell item for " + parsingName, "parsingName");
            return new ShellObject(parsingName);
        }
    }

    public class ShellFile : ShellObject
    {
        private ShellFile(string path)
            : base(path)
        {
        }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found", path);
            return new ShellFile(path);
        }
    }

    public class ShellThumbnail
    {
        private readonly string _parsingName;

        internal ShellThumbnail(string parsingName)
        {
            _parsingName = parsingName;
        }

        public BitmapSource BitmapSource
        {
            get { throw new NotSupportedException("No shell thumbnail provider for " + _parsingName); }
        }
    }
}
