// Stand-in for Microsoft.Reporting.WinForms.LocalReport (ReportViewer). The RDLC layout in ReportPath
// is not interpreted: Render("PDF") lays the data sources out one after the other (name, then one line
// per row with the column values; byte[] cells holding an image are drawn as the image).
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>A named data table of a report.</summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class LocalReport
    {
        private const double Margin = 40;
        private const double LineHeight = 14;

        public string ReportPath { get; set; }

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>The report as a file of the format; only "PDF" is supported.</summary>
        public byte[] Render(string format)
        {
            // Only PDF renders in this stub. ReportViewer's LocalReport also renders Excel, Word
            // and Image.
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Render format " + format);

            var document = new PdfDocument();
            PdfPage page = document.AddPage();
            XGraphics graphics = XGraphics.FromPdfPage(page);
            var titleFont = new XFont("Arial", 12, XFontStyleEx.Bold);
            var font = new XFont("Arial", 9, XFontStyleEx.Regular);
            double y = Margin;

            Action<double> need = height =>
            {
                if (y + height <= page.Height.Point - Margin)
                    return;
                graphics.Dispose();
                page = document.AddPage();
                graphics = XGraphics.FromPdfPage(page);
                y = Margin;
            };

            foreach (ReportDataSource source in DataSources)
            {
                var table = source.Value as DataTable;
                need(LineHeight * 2);
                graphics.DrawString(source.Name, titleFont, XBrushes.Black, Margin, y);
                y += LineHeight * 1.5;
                // A value that is not a DataTable gets only its name here. ReportViewer also binds
                // other collections of objects.
                if (table == null)
                    continue;

                foreach (DataRow row in table.Rows)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        var image = row[column] as byte[];
                        if (image == null)
                            continue;
                        using (XImage picture = XImage.FromStream(new MemoryStream(image)))
                        {
                            double width = Math.Min(picture.PointWidth, page.Width.Point - 2 * Margin);
                            double height = picture.PointHeight * width / picture.PointWidth;
                            need(height);
                            graphics.DrawImage(picture, Margin, y, width, height);
                            y += height + LineHeight;
                        }
                    }

                    string line = string.Join("   ", table.Columns.Cast<DataColumn>()
                                                        .Where(c => c.DataType != typeof(byte[]))
                                                        .Select(c => c.ColumnName + ": " + Convert.ToString(row[c], CultureInfo.CurrentCulture)));
                    if (line.Length == 0)
                        continue;
                    need(LineHeight);
                    graphics.DrawString(line, font, XBrushes.Black, Margin, y);
                    y += LineHeight;
                }
                y += LineHeight;
            }

            graphics.Dispose();
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }
    }
}
