using System.IO;

namespace DeployAgent.Utils
{
    public static class Diskspace
    {
        /// <summary>
        /// The drive of a path without its separator, e.g. "C:" for C:\MLG\deploy. A system
        /// without drive letters gives "", as its SystemDrive variable does.
        /// </summary>
        public static string GetDrive(string path)
        {
            return Path.GetPathRoot(Path.GetFullPath(path)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
