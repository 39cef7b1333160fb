using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers.CsvUtils
{
    /// <summary>The cells of one CSV line.</summary>
    public class CsvRow : List<string>
    {
    }

    /// <summary>
    /// Writes CSV lines. Numbers are written with the user's decimal separator (FormatProvider);
    /// the cells are separated by ';' when that separator is a comma, by ',' otherwise. Cells holding
    /// the separator, a quote or a line break are quoted.
    /// </summary>
    public class CsvFileWriter : IDisposable
    {
        private readonly StreamWriter _writer;
        private readonly string _separator;

        public CsvFileWriter(string path, Encoding encoding)
        {
            bool decimalComma = ServiceCache.UserSettings != null && ServiceCache.UserSettings.Model.Separator == DecimalSeparator.Comma;
            FormatProvider = new CultureInfo(decimalComma ? "nl-BE" : "en-US", false);
            _separator = decimalComma ? ";" : ",";
            _writer = new StreamWriter(path, false, encoding);
        }

        public CultureInfo FormatProvider { get; private set; }

        public void WriteRow(CsvRow row)
        {
            _writer.WriteLine(string.Join(_separator, row.Select(Quote)));
        }

        private string Quote(string cell)
        {
            cell = cell ?? string.Empty;
            if (cell.Contains(_separator) || cell.Contains("\"") || cell.Contains("\n") || cell.Contains("\r"))
                return "\"" + cell.Replace("\"", "\"\"") + "\"";
            return cell;
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
