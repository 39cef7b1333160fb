/*
 * Thin wrapper over System.IO file operations behind IFileSystemHelper, plus a helper that makes a
 * file name usable by substituting the characters the platform forbids.
 */
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
    using System.IO;

    public class FileSystemHelper : IFileSystemHelper
    {
        public void WriteTextToFile(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllTextFromFile(string path)
        {
            return File.ReadAllText(path);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public string ReplaceInvalidFilenameCharacters(string filename, char replacementChar = '^')
        {
            if (string.IsNullOrEmpty(filename))
            {
                return filename;
            }

            var invalidCharacters = Path.GetInvalidFileNameChars();
            // Returns the original string untouched when no forbidden character occurs, which
            // skips the per-character replacement pass.
            if (filename.IndexOfAny(invalidCharacters) < 0)
            {
                return filename;
            }

            // Each forbidden character is replaced everywhere, so on Windows "a/b:c" becomes
            // "a^b^c" with the default replacement character.
            foreach (var invalidChar in invalidCharacters)
            {
                filename = filename.Replace(invalidChar, replacementChar);
            }

            return filename;
        }

        public FileInfo[] GetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern).Select(f => new FileInfo(f)).ToArray();
        }
    }
}
