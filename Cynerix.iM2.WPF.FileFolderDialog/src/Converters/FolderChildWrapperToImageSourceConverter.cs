/*
 * Turns a directory entry into an image for display. Folders and files first try the Windows shell
 * thumbnail; files then try their small icon; anything that fails falls back to a packed image
 * inside this assembly. Parent entries and unknown kinds always get the packed arrow image, and
 * values that are not entries produce null.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Converters {
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Microsoft.WindowsAPICodePack.Shell;

    using Cynerix.iM2.WPF.FileFolderDialog.Enums;
    using Cynerix.iM2.WPF.FileFolderDialog.Utils;
    using Cynerix.iM2.WPF.FileFolderDialog.Wrapper;

    public class FolderChildWrapperToImageSourceConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            ImageSource imageSource = null;
            Uri imageUri = null;

            if (value != null && value is FolderChildWrapper) {
                FolderChildWrapper folderChildWrapper = (FolderChildWrapper)value;

                switch (folderChildWrapper.FolderChildType) {
                    case FolderChildType.Folder:
                        try {
                            // Returns immediately on success; any exception from the shell lookup
                            // is swallowed and the packed folder image is used.
                            return ShellObject.FromParsingName(folderChildWrapper.FolderChildFullPath).Thumbnail.BitmapSource;
                        }
                        catch {
                            imageUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/folder.png", UriKind.RelativeOrAbsolute);
                        }
                        break;
                    case FolderChildType.File:
                        try {
                            return ShellFile.FromFilePath(folderChildWrapper.FolderChildFullPath).Thumbnail.BitmapSource;
                        }
                        catch {
                            try {
                                // The icon is saved into a memory stream and rewound to position 0
                                // so BitmapFrame reads from the start of the icon data.
                                System.Drawing.Icon fileIcon = FileIcon.GetSmallIcon(folderChildWrapper.FolderChildFullPath);
                                MemoryStream memStreamIcon = new MemoryStream();
                                fileIcon.Save(memStreamIcon);
                                memStreamIcon.Seek(0, System.IO.SeekOrigin.Begin);

                                return BitmapFrame.Create(memStreamIcon);
                            }
                            catch {
                                // Reached only when both the thumbnail and the icon attempts
                                // throw.
                                imageUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/page_white.png", UriKind.RelativeOrAbsolute);
                            }
                        }
                        break;
                    case FolderChildType.Parent:
                    default:
                        imageUri = new Uri("pack://application:,,,/Cynerix.iM2.WPF.FileFolderDialog;component/Images/bullet_arrow_up.png", UriKind.RelativeOrAbsolute);
                        break;
                }

                // imageUri is set only on fallback paths, since successful thumbnail or icon
                // lookups have already returned.
                if (imageUri != null) {
                    imageSource = BitmapFrame.Create(imageUri);
                }
            }

            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Conversion is one-way; binding back to the source is not supported.
            throw new NotSupportedException();
        }
    }
}
