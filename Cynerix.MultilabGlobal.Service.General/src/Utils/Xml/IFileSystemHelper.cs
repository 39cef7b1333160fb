/*
 * Puts file reads, writes, deletes, existence checks and listings behind an interface, so the file
 * system can be swapped out.
 */
using System;
using System.IO;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
  /// <summary>
  /// Abstraction of the filesystem.
  /// </summary>
  public interface IFileSystemHelper
  {
    void WriteTextToFile(String path, String contents);
    bool FileExists(String path);
    String ReadAllTextFromFile(String path);
    void DeleteFile(String path);
    /// <summary>
    /// The replacement character is '^' when the caller passes none.
    /// </summary>
    String ReplaceInvalidFilenameCharacters(String filename, Char replacementChar = '^');

    FileInfo[] GetFiles(String path, String searchPattern);
  }
}
