/*
 * Creates and deletes Windows shortcut (.lnk) files through the WSH COM library. Every member
 * builds its path through GetFullLinkPath. CreateLink replaces an existing link, while
 * CreateNewLink refuses to overwrite one.
 */
using System;
using System.IO;

using IWshRuntimeLibrary;

namespace Cynerix.iM2.General.Utils
{
    public static class LinkHelper
    {
        public const String EXT = ".lnk";

        public static Boolean LinkExists(String directory, String link)
        {
            var fullLink = GetFullLinkPath(directory, link);
            return new FileInfo(fullLink).Exists;
        }


        /// <summary>
        /// FileInfo.Delete fails on a read-only file, so the flag is cleared first.
        /// </summary>
        public static void DeleteLink(String directory, String link)
        {
            var fullLink = GetFullLinkPath(directory, link);
            var file = new FileInfo(fullLink);
            if (file.IsReadOnly)
            {
                file.IsReadOnly = false;
            }
            file.Delete();
        }


        /// <summary>
        /// Deletes any link already at the path, then CreateNewLink writes the new one.
        /// </summary>
        public static void CreateLink(String directory, String link, String targetPath, String args, String desc, String iconPath)
        {
            if (LinkExists(directory, link))
            {
                DeleteLink(directory, link);
            }
            CreateNewLink(directory, link, targetPath, args, desc, iconPath);
        }


        public static void CreateNewLink(String directory, String link, String targetPath, String args, String desc, String iconPath)
        {
            var fullLink = GetFullLinkPath(directory, link);
            var info = new FileInfo(fullLink);
            if (info.Exists)
            {
                throw new IOException("Another link exists: " + info.FullName);
            }

            // CreateShortcut only prepares the shortcut object; nothing is written until Save.
            // Arguments, description and icon left null keep their defaults.
            var shell = new WshShellClass();
            var shortcut = (IWshShortcut)shell.CreateShortcut(info.FullName);
            shortcut.TargetPath = targetPath;
            if (args != null)
            {
                shortcut.Arguments = args;
            }
            if (desc != null)
            {
                shortcut.Description = desc;
            }
            if (iconPath != null)
            {
                shortcut.IconLocation = iconPath;
            }
            shortcut.Save();
        }


		/// <summary>
		/// Only the file-name part of link is kept, so ("C:\Links", "sub\App") gives
		/// "C:\Links\App.lnk". The suffix check is case-sensitive, so "App.LNK" becomes
		/// "App.LNK.lnk".
		/// </summary>
		public static String GetFullLinkPath(String directory, String link)
		{
			var directoryInfo = new DirectoryInfo(directory);
			var fileInfo = new FileInfo(link);
			var fullLink = Path.Combine(directoryInfo.FullName, fileInfo.Name);
			if (!fullLink.EndsWith(EXT))
			{
				fullLink += EXT;
			}
			return fullLink;
		}
	}
}
