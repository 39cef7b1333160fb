namespace Cynerix.iM2.WPF.FileFolderDialog.Wrapper {
    using System.IO;

    /// <summary>
    /// One entry of the drive list: its name (e.g. "C:\", also the prefix folder paths are checked
    /// against) and its root folder.
    /// </summary>
    public class DriveInfoWrapper {
        public DriveInfoWrapper(DriveInfo driveInfo) {
            DriveName = driveInfo.Name;
            DriveRoot = driveInfo.RootDirectory;
        }

        public string DriveName { get; private set; }

        public DirectoryInfo DriveRoot { get; private set; }
    }
}
