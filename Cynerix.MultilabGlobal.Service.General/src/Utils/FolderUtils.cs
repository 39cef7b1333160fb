using System.IO;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Folder helpers of the installers (033, 038).
    /// </summary>
    public static class FolderUtils
    {
        /// <summary>
        /// The path of a folder shared by all users (for the installers' shortcuts).
        /// </summary>
        public static string GetFolderPath(SpecialFolders folder)
        {
            switch (folder)
            {
                case SpecialFolders.CommonStartup:
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartup);
                case SpecialFolders.CommonPrograms:
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms);
                default:
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory);
            }
        }

        /// <summary>
        /// Creates the folder and its missing parents; false when it cannot be created (the
        /// installers go on and log what they could not do).
        /// </summary>
        public static bool TryCreatePath(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
