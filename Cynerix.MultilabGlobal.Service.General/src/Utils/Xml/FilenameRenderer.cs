/*
 * Builds output file names from a template and finds a free numbered variant of an existing file
 * name. RenderFilename replaces %OPTION% or %OPTION:format% tokens with values from
 * FilenamePlaceholders and leaves unknown tokens in place. AddSuffixToFilename scans the target
 * directory for files sharing the base name and extension and returns a path whose _N suffix is
 * one above the highest number found.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
    internal class FilenameRenderer : IFilenameRenderer
    {
        public string RenderFilename(string format, FilenamePlaceholders filenamePlaceholders)
        {
            var renderedFilename = format;
            // The lazy match pairs each % with the next one, so "%A%B%C%" yields the tokens %A%
            // and %C%, leaving B as literal text.
            var regex = new Regex(@"%(.*?)%", RegexOptions.Compiled);
            var matches = regex.Matches(format);
            if (matches.Count == 0)
            {
                return renderedFilename;
            }

            foreach (Match match in matches)
            {
                // Token text is split on colons with empty pieces dropped: "%DATE:yyyy-MM-dd%"
                // gives option DATE and format yyyy-MM-dd, while a format containing a colon, such
                // as "%TIME:HH:mm%", keeps only HH. A bare "%%" leaves no pieces, so indexing the
                // first one throws.
                var parameters = match.Value
                                      .Trim('%')
                                      .Split(':')
                                      .Where(v => !string.IsNullOrEmpty(v))
                                      .ToArray();

                // Upper-casing makes option names case-insensitive; options not listed in the
                // switch fall through and their token stays in the result.
                var option = parameters[0].ToUpper();
                var customParameters = parameters.Length > 1 ? parameters[1] : null;

                string replaceValue;
                string timestampFormat;
                switch (option)
                {
                    case "STATION":
                        // Null placeholder values render as empty text; Replace swaps every
                        // occurrence of the token, so a repeated token is fully handled by its
                        // first match.
                        replaceValue = match.Result(filenamePlaceholders.Station ?? "");
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    case "HEATNUMBER":
                        replaceValue = match.Result(filenamePlaceholders.Heatnumber ?? "");
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    case "CUSTOMER":
                        replaceValue = match.Result(filenamePlaceholders.Customer ?? "");
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    case "CITY":
                        replaceValue = match.Result(filenamePlaceholders.City ?? "");
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    case "LOCATION":
                        replaceValue = match.Result(filenamePlaceholders.Location ?? "");
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    // Date and time tokens format the same Timestamp with the invariant culture,
                    // defaulting to yyyyMMdd and HHmmss when no format follows the colon.
                    case "DATE":
                        timestampFormat = customParameters ?? "yyyyMMdd";
                        replaceValue = match.Result(filenamePlaceholders.Timestamp.ToString(timestampFormat, CultureInfo.InvariantCulture));
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                    case "TIME":
                        timestampFormat = customParameters ?? "HHmmss";
                        replaceValue = match.Result(filenamePlaceholders.Timestamp.ToString(timestampFormat, CultureInfo.InvariantCulture));
                        renderedFilename = renderedFilename.Replace(match.Value, replaceValue);
                        break;
                }
            }

            return renderedFilename;
        }

        public FileInfo AddSuffixToFilename(FileInfo file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            if (file.Directory == null)
            {
                throw new ArgumentNullException("file", "Directory of FileInfo cannot be null");
            }

            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(file.Name);
            var extension = Path.GetExtension(file.Name);
            // The wildcard pattern collects the file itself and its variants, for example
            // report.xml, report_1.xml and report_2.xml for report.xml.
            var searchPattern = filenameWithoutExtension + "*" + Path.GetExtension(file.Name);
            var filesWithNamePattern = GetFiles(file.Directory.FullName, searchPattern).OrderBy(f => f.Name).ToArray();

            // When nothing matching exists on disk, the requested file is returned unchanged.
            if (!filesWithNamePattern.Any())
            {
                return file;
            }

            // Stripping the base name, underscore and extension reduces report_2.xml to "2" and
            // report.xml to empty, which is dropped; leftovers that are not integers, such as
            // "old" from reportold.xml, count as 0.
            var filenameSuffixes = filesWithNamePattern.Select(f => f.Name.Replace(filenameWithoutExtension + "_", "")
                                                                          .Replace(filenameWithoutExtension, "")
                                                                          .Replace(extension ?? "", ""))
                                                                          .Where(f => !string.IsNullOrEmpty(f))
                                                                          .Select(s => { int number; return int.TryParse(s, out number) ? number : 0; })
                                                                          .Select(s => s)
                                                                          .OrderBy(s => s).ToArray();

            // With suffixes 1 and 2 this yields 3, giving report_3.xml; if only report.xml exists,
            // the list is empty and report_1.xml is returned.
            var maxSuffix = filenameSuffixes.Any() ? filenameSuffixes.Max() + 1 : 1;
            return new FileInfo(Path.Combine(file.Directory.FullName, string.Format("{0}_{1}{2}", filenameWithoutExtension, maxSuffix, extension)));
        }

         private static FileInfo[] GetFiles(string path, string searchPattern)
         {
             return Directory.GetFiles(path, searchPattern).Select(f => new FileInfo(f)).ToArray();
         }
    }
}
