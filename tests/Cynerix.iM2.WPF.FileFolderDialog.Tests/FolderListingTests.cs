using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Cynerix.iM2.WPF.FileFolderDialog.Classes;
using Cynerix.iM2.WPF.FileFolderDialog.Enums;
using Cynerix.iM2.WPF.FileFolderDialog.Wrapper;
using Xunit;

namespace Cynerix.iM2.WPF.FileFolderDialog.Tests
{
    /// <summary>
    /// Each test gets its own instance and so its own temp folder, which Dispose removes with all
    /// its contents.
    /// </summary>
    public class FolderListingTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each test's folder apart from every other test's.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "ffd-" + Guid.NewGuid().ToString("N"));

        public FolderListingTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "sub"));
            // Marked Hidden by attribute. It must not appear in the listing.
            DirectoryInfo hidden = Directory.CreateDirectory(Path.Combine(_root, ".hidden"));
            hidden.Attributes |= FileAttributes.Hidden;
            File.WriteAllText(Path.Combine(_root, "b.csv"), "");
            File.WriteAllText(Path.Combine(_root, "a.txt"), "");
            // Upper-case extension. It is kept because the filter is given both "csv" and "CSV".
            File.WriteAllText(Path.Combine(_root, "c.CSV"), "");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        // What the window lists for a folder with the csv filter chosen, sorted as its grid sorts after each load.
        [Fact]
        public void ListsParentThenVisibleFoldersThenMatchingFiles()
        {
            // The path is given with a trailing separator. The ".." entry's full path below is the
            // same folder without it.
            var entries = new FolderChildWrapper(_root + Path.DirectorySeparatorChar)
                .LoadChildEntries(Filters.DenyHiddenFolderEntriesFilter(), new ExtensionFilterWrapper("csv", "CSV"))
                .ToList();
            // Expected order: "..", then folders, then files. a.txt and .hidden are filtered out.
            entries.Sort(new FolderChildWrapperComparer(FolderChildWrapperCompareMode.ChildEntry, ListSortDirection.Descending).Compare);

            Assert.Equal(new[] { "..", "sub", "b.csv", "c.CSV" }, entries.Select(e => e.DisplayPath));
            Assert.Equal(FolderChildType.Parent, entries[0].FolderChildType);
            // The ".." entry carries the folder it is listed in: opening it lists the parent and reselects this folder.
            Assert.Equal(_root, entries[0].FolderChildFullPath);
        }

        [Theory]
        [InlineData(true, "b.csv", true)]
        [InlineData(true, "a.txt", false)]
        [InlineData(false, "a.txt", true)]
        [InlineData(false, "b.csv", false)]
        [InlineData(true, "sub", true)]
        public void FormatFileFilterKeepsFoldersAndFilesByPattern(bool allow, string name, bool kept)
        {
            // allow=true keeps only files that match and allow=false only files that don't. The
            // folder "sub" is kept.
            Predicate<FolderChildWrapper> filter = Filters.FormatFileFilter(allow, "*.csv");
            Assert.Equal(kept, filter(new FolderChildWrapper(Path.Combine(_root, name))));
        }

        [Fact]
        public void DenySpecialFoldersFilterDropsOnlyTheSpecialFolder()
        {
            // Uses the real Personal folder of the user running the test.
            Predicate<FolderChildWrapper> filter = Filters.DenySpecialFoldersFilter(Environment.SpecialFolder.Personal);
            Assert.False(filter(new FolderChildWrapper(Environment.GetFolderPath(Environment.SpecialFolder.Personal))));
            Assert.True(filter(new FolderChildWrapper(Path.Combine(_root, "sub"))));
        }
    }
}
