using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using SevenZip;
using System.Reflection;

namespace DeployAgent.Utils {
    public static class ZipHelper {

        /// <summary>
        /// Zip the file to the target
        /// </summary>
        /// <param name="inputFilePath">Input file</param>
        /// <param name="outputPathAndFile">Output path and zipped file name</param>
        /// <param name="password">Password to lock the file</param>
        public static void ZipFile(string inputFilePath, string outputPathAndFile, string password) {
            byte[] buffer = null;
            // The +1 skips the separator, so the entry is just the file name: C:\data\a.txt has
            // parent C:\data (7 chars), giving i = 8 and the entry "a.txt".
            int i = System.IO.Directory.GetParent(inputFilePath).ToString().Length + 1;

            FolderHelper.TryCreateFolder(Path.GetDirectoryName(outputPathAndFile));
            ZipOutputStream s = new ZipOutputStream(File.Create(outputPathAndFile));

            // An empty password is treated as no password.
            if (password != null && password != string.Empty)
            {
                s.Password = password;
            }

            s.SetLevel(9); // 0-9, 9 being the highest level of compression

            ZipEntry entry = null;

            entry = new ZipEntry(Path.GetFullPath(inputFilePath).Remove(0, i));

            s.PutNextEntry(entry);

            // A name ending in "/" gets an entry with no data.
            if (!inputFilePath.EndsWith("/"))
            {
                using (FileStream fs = File.OpenRead(inputFilePath))
                {
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    s.Write(buffer, 0, buffer.Length);
                }
            }

            // Finish writes the zip central directory; the archive is unreadable without it.
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// Zip using 7z.dll compression
        /// </summary>
        public static void SevenZip(string inputFolderPath, string outputPathAndFile) {
            global::SevenZip.SevenZipCompressor compressor = new global::SevenZip.SevenZipCompressor();
            // SetLibraryPath is static, so the 7z.dll in the References folder next to the
            // assembly holding Program is used by all later compressors.
            global::SevenZip.SevenZipCompressor.SetLibraryPath(
                Path.Combine(
                Path.Combine(
                Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location),
                "References"),
                "7z.dll"));

            // None stores files without compression.
            compressor.CompressionLevel = global::SevenZip.CompressionLevel.None;
            compressor.ScanOnlyWritable = true;

            compressor.CompressDirectory(inputFolderPath, outputPathAndFile);
        }

        /// <summary>
        /// Zipping the files in the path to the target, with the filter method to filter out some files
        /// </summary>
        /// <param name="inputFolderPath">Target folder</param>
        /// <param name="outputPathAndFile">output path and zipped file name</param>
        /// <param name="password">password to lock the zip file</param>
        /// <param name="filterOut">method to filter some files out</param>
        /// <param name="compressionLevel">0 to 9 compression level value</param>
        public static void ZipFiles(string inputFolderPath, string outputPathAndFile, string password, Predicate<string> filterOut, int compressionLevel = 1) {
            String[] filenames = GenerateFileList(Path.GetFullPath(inputFolderPath));
            // i drops the parent path and its separator, so entry names start with the folder's
            // own name: C:\data\pkg\x.txt gives pkg\x.txt. With a trailing separator, GetParent
            // returns the folder itself and names start below it.
            int i = System.IO.Directory.GetParent(inputFolderPath).ToString().Length;
            byte[] buffer = null;
            i++;

            FolderHelper.TryCreateFolder(Path.GetDirectoryName(outputPathAndFile));
            ZipOutputStream s = new ZipOutputStream(File.Create(outputPathAndFile));

            if (password != null && password != string.Empty)
                s.Password = password;

            s.SetLevel(compressionLevel); // 0-9, 9 being the highest level of compression

            ZipEntry entry = null;
            foreach (string file in filenames)
            {
                // filterOut returning true excludes the path. Empty-folder markers from
                // GenerateFileList are filtered too, and a null predicate throws on the first
                // path.
                if (!filterOut(file))
                {
                    entry = new ZipEntry(file.Remove(0, i));

                    // Crc and size are handled by the library for seakable streams
                    // so no need to do them here.
                    s.PutNextEntry(entry);

                    if (!file.EndsWith("/"))
                    {
                        using (FileStream fs = File.OpenRead(file))
                        {
                            buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, buffer.Length);
                        }
                    }
                }
            }
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// Zipping all the files in the path to the target.
        /// </summary>
        /// <param name="inputFolderPath">Target folder</param>
        /// <param name="outputPathAndFile">output path and zipped file name</param>
        /// <param name="password">password to lock the zip file</param>
        public static void ZipFiles(string inputFolderPath, string outputPathAndFile, string password) {
            ZipFiles(
                inputFolderPath,
                outputPathAndFile,
                password,
                delegate (string path) { return false; },
                1);
        }

        /// <summary>
        /// Unzipping the file to target folder
        /// </summary>
        /// <param name="zipFile">The zip file</param>
        /// <param name="outputFolder">Output folder</param>
        /// <param name="password">password to unlock the file</param>
        public static void UnzipFile(string zipFile, string outputFolder, string password) {
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFile)))
            {
                // An empty password is still applied; only null skips it.
                if (password != null)
                {
                    s.Password = password;
                }
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    if (theEntry.IsDirectory)
                    {
                        FolderHelper.TryCreateFolder(GetEntryPath(outputFolder, theEntry.Name));
                    }
                    else if (theEntry.IsFile)
                    {
                        // Entry names like ..\x or rooted paths that resolve outside outputFolder
                        // are rejected here.
                        String fileFullName = GetEntryPath(outputFolder, theEntry.Name);

                        // Creates a directory out of a file string e.g. translate.bin/__properties__
                        // returns "translate.bin"
                        FolderHelper.TryCreateFolder(
                            Path.Combine(outputFolder, Path.GetDirectoryName(theEntry.Name)));

                        // Existing files are never overwritten. The unzip stops with an exception,
                        // and files already extracted stay on disk.
                        if (new FileInfo(fileFullName).Exists)
                        {
                            throw new IOException("Unable to unzip file, file path in use: " + fileFullName);
                        }

                        using (FileStream streamWriter = File.Create(fileFullName))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry's data, not at
                                // the end of the archive.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combines the output folder with an entry name, making sure the result lies inside the output folder
        /// </summary>
        private static string GetEntryPath(string outputFolder, string entryName) {
            string combined = Path.Combine(outputFolder, entryName);
            // Both paths are made full and trimmed of trailing separators, so C:\out\ and C:\out
            // compare equal. An empty string stands for the current folder.
            string basePath = Path.GetFullPath(outputFolder.Length == 0 ? "." : outputFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(combined.Length == 0 ? "." : combined)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Unable to unzip file, entry is outside of the output folder: " + entryName);
            }
            return combined;
        }

        /// <summary>
        /// Generate all the file path in the target directory
        /// </summary>
        private static String[] GenerateFileList(String Dir) {
            // Files come first, then each subfolder's list, recursively.
            List<String> fList = new List<String>();
            bool Empty = true;
            foreach (String file in Directory.GetFiles(Dir)) // add each file in the target directory into the list
            {
                fList.Add(file);
                Empty = false;
            }
            if (Empty)
            {
                // Only a folder with no files and no subfolders gets its own "/" entry, so empty
                // folders survive zipping. A folder holding only subfolders gets none.
                if (Directory.GetDirectories(Dir).Length == 0)
                    fList.Add(Dir + "/");
            }

            // for each directory in the target directory, A recursion calls this method and puts it into the list
            foreach (String dirs in Directory.GetDirectories(Dir))
            {
                foreach (String file in GenerateFileList(dirs))
                {
                    fList.Add(file);
                }
            }
            return fList.ToArray();
        }
    }
}
