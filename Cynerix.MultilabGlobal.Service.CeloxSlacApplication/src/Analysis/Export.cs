/*
 * Turns a Flow into semicolon-separated text and can write that text to a file. The text has one
 * header row, then one row per frame in timestamp order. A single composite format string built
 * from HEADER is used for the header and for every row, so the argument list in ConvertToCsvString
 * must match HEADER in count and order. Numbers use en-US formatting, so the decimal separator is
 * always a dot.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal static class Export
    {
        #region Fields

        internal const char DLM = ';';
        internal readonly static IFormatProvider FPDR = new CultureInfo("en-US", false);
        internal readonly static String NEWLINE = Environment.NewLine;
        internal const String NODATA = "-";
        /// <summary>
        /// The last entry is the line break, which fills the format's final slot and ends each row;
        /// a new column goes before NEWLINE here and in the row arguments.
        /// </summary>
        private readonly static String[] HEADER =
        {
            "TimeIndex",            // #0

                "RawValue",         // #1

                "Value",            // #2

                "MaxSlope",         // #3

                "BestPoint",        // #4

                "MinShape",         // #5

                "MaxShape",         // #6

                "Noise",            // #7

                "BestMaxSlopeFound",// #8
                                    
                "BestPointFound",   // #9

                "StartDetected",    // #10

                "MinShapeFlag",     // #11

                "MaxShapeFlag",     // #12

                "NoiseFlag",        // #13

                NEWLINE
        };
        /// <summary>
        /// Rounds to one decimal place, e.g. 2.96 becomes "3.0".
        /// </summary>
        internal readonly static String FLPFMT = "0.0";
        internal readonly static String MARK = "x";

        #endregion

        #region Methods

        public static string ConvertToCsvString(Flow flow)
        {
            var format = BuildCsvFormat();
            var builder = new StringBuilder();
            // The string array is taken as the params argument list, so each header name fills its
            // own slot.
            builder.AppendFormat(
                format,
                HEADER
            );
            foreach (var frame in flow.Frames)
            {
                builder.AppendFormat(
                    format,
                    GetInt(frame.TimeIndex),
                    GetDouble(frame.RawValue),
                    GetDouble(frame.Value),
                    GetDouble(frame.Status.BestMaxSlope),
                    GetDouble(frame.Status.BestPoint),
                    GetDouble(frame.Status.MinShape),
                    GetDouble(frame.Status.MaxShape),
                    GetDouble(frame.Status.Noise),
                    GetBool(frame.FlagBestMaxSlope),
                    GetBool(frame.FlagBestPoint),
                    GetBool(frame.FlagStarted),
                    GetBool(frame.Status.FlagMinShape),
                    GetBool(frame.Status.FlagMaxShape),
                    GetBool(frame.Status.FlagNoise),
                    NEWLINE
                );
            }

            return builder.ToString();
        }

        /// <summary>
        /// A missing value prints as NODATA; otherwise e.g. 12.34 gives "12.3".
        /// </summary>
        private static string GetDouble(double? value)
        {
            if (!value.HasValue || null == value)
            {
                return NODATA;
            }

            return value.Value.ToString(FLPFMT, FPDR);
        }

        private static string GetInt(int? value)
        {
            if (!value.HasValue || null == value)
            {
                return NODATA;
            }

            return value.Value.ToString(FPDR);
        }

        /// <summary>
        /// A set flag prints as the mark and a cleared one as the dash, so a false flag looks the
        /// same as a missing number.
        /// </summary>
        private static string GetBool(bool value)
        {
            if (!value)
            {
                return NODATA;
            }

            return MARK;
        }

        private static string BuildCsvFormat()
        {
            var format = new StringBuilder();
            for (int i = 0; i < HEADER.Length; i++)
            {
                format.Append("{" + i + "};");
            }

            // For 15 entries this yields "{0};{1};...;{14}". Because {14} is the line break, every
            // row ends with a semicolon followed by the break.
            return format.ToString()
                .TrimEnd(DLM);
        }

        /// <summary>
        /// An existing file is replaced only when delete is true and the file is not read-only;
        /// otherwise UnauthorizedAccessException is thrown and nothing is written.
        /// </summary>
        public static void ExportToCsv(Flow flow, string filePath, bool delete)
        {
            var file = new FileInfo(filePath);
            if (file.Exists)
            {
                if (!delete || file.IsReadOnly)
                {
                    throw new UnauthorizedAccessException("unauthorized attempt to delete " + filePath);
                }

                file.Delete();
            }

            var text = ConvertToCsvString(flow);
            // CreateNew throws IOException if a file exists at the path again after the delete.
            using (var stream = new FileStream(file.FullName, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(text);
                }
            }
        }

        #endregion
    }
}
