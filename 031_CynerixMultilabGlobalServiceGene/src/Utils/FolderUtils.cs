using System.IO;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Folder helpers of the installers (033, 038).
    /// </summary>
    public static class FolderUtils
    {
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
