using System;
using System.IO;

namespace DeployAgent.Utils
{
    /// <summary>
    /// Folder and file operations that the deployment steps share.
    /// </summary>
    public static class FolderHelper
    {
        /// <summary>
        /// Copies the files of source into destination, creating it; recursive copies the
        /// subfolders too, and without overwrite a file already at the destination is kept.
        /// </summary>
        public static void CopyFolder(string source, string destination, bool recursive, bool overwrite)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                string target = Path.Combine(destination, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }
            if (recursive)
            {
                foreach (string folder in Directory.GetDirectories(source))
                {
                    CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)), true, overwrite);
                }
            }
        }

        /// <summary>
        /// Searches folder and its subfolders for a file of that name; null when there is none.
        /// Folders that cannot be read are passed over.
        /// </summary>
        public static string GetFilePath(string folder, string fileName)
        {
            try
            {
                if (!Directory.Exists(folder))
                {
                    return null;
                }
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                {
                    return path;
                }
                foreach (string subFolder in Directory.GetDirectories(folder))
                {
                    string found = GetFilePath(subFolder, fileName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            return null;
        }

        /// <summary>
        /// A shell folder by its CSIDL, which for file-system folders is also its
        /// Environment.SpecialFolder value; a virtual folder throws ArgumentException.
        /// </summary>
        public static string GetFolder(SpecialFolders folder)
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)folder);
        }

        public static string GetFolder(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        public static bool TryCreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when the file is gone afterwards; a read-only file is made writable first.
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            try
            {
                var file = new FileInfo(path);
                if (file.Exists)
                {
                    file.IsReadOnly = false;
                    file.Delete();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the read-only flag of a file, or of the files in a folder (and its subfolders when
        /// recursive), e.g. files copied from a CD.
        /// </summary>
        public static bool TryMakeReadWritable(string path, bool recursive)
        {
            try
            {
                if (File.Exists(path))
                {
                    new FileInfo(path).IsReadOnly = false;
                    return true;
                }
                var folder = new DirectoryInfo(path);
                folder.Attributes &= ~FileAttributes.ReadOnly;
                foreach (var file in folder.GetFiles("*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    file.IsReadOnly = false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
