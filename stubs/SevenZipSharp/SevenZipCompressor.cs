// Stand-in for SevenZipSharp's SevenZipCompressor. The native 7z library it drives is not here, so CompressDirectory
// writes a zip archive (stored for CompressionLevel.None) with the framework's zip writer.
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public enum CompressionLevel
    {
        None,
        Fast,
        Low,
        Normal,
        High,
        Ultra,
    }

    public class SevenZipCompressor
    {
        /// <summary>Where the native 7z library lies; the stand-in needs none and only keeps it.</summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }

        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;

        /// <summary>Leave out files that are read-only.</summary>
        public bool ScanOnlyWritable { get; set; }

        public void CompressDirectory(string directory, string archiveName)
        {
            var level = CompressionLevel == CompressionLevel.None ? System.IO.Compression.CompressionLevel.NoCompression
                : CompressionLevel <= CompressionLevel.Low ? System.IO.Compression.CompressionLevel.Fastest
                : System.IO.Compression.CompressionLevel.Optimal;
            using (var archive = ZipFile.Open(archiveName, ZipArchiveMode.Create))
            {
                foreach (var file in new DirectoryInfo(directory).GetFiles("*", SearchOption.AllDirectories))
                {
                    if (!ScanOnlyWritable || !file.IsReadOnly)
                    {
                        archive.CreateEntryFromFile(file.FullName, file.FullName.Substring(directory.TrimEnd('/', '\\').Length + 1), level);
                    }
                }
            }
        }
    }
}
