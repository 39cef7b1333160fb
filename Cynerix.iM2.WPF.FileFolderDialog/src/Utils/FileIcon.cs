namespace Cynerix.iM2.WPF.FileFolderDialog.Utils {
    using System.Drawing;

    public static class FileIcon {
        /// <summary>
        /// The 16x16 icon the system associates with the file.
        /// </summary>
        public static Icon GetSmallIcon(string path) {
            using (Icon icon = Icon.ExtractAssociatedIcon(path)) {
                return new Icon(icon, 16, 16);
            }
        }
    }
}
