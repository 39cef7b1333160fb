using System.Data;
using System.IO;
using Microsoft.Reporting.WinForms;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>The history report: its data sources and its output as a PDF file.</summary>
    public static class ReportUtils
    {
        public static ReportDataSource GetReportDataSource(string name, DataTable table)
        {
            return new ReportDataSource(name, table);
        }

        /// <summary>Renders the report as PDF into the file (created or appended to per fileMode).</summary>
        public static void RenderPdfReport(LocalReport report, string filePath, FileMode fileMode)
        {
            byte[] pdf = report.Render("PDF");
            using (var file = new FileStream(filePath, fileMode, FileAccess.Write))
                file.Write(pdf, 0, pdf.Length);
        }
    }
}
