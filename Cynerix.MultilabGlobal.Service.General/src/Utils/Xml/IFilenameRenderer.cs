using System;
using System.IO;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
  /// <summary>
  /// Abstraction of the filename renderer.
  /// </summary>
  public interface IFilenameRenderer
  {
    /// <summary>
    /// Renders a filename pattern with the given information.
    /// </summary>
    /// <param name="format">The filename pattern.</param>
    /// <param name="filenamePlaceholders">The filename placeholders.</param>
    /// <returns>Rendered filename.</returns>
    String RenderFilename(String format, FilenamePlaceholders filenamePlaceholders);

    /// <summary>
    /// Returns a new FileInfo with a suffix added to the name.
    /// </summary>
    FileInfo AddSuffixToFilename(FileInfo file);
  }
}
