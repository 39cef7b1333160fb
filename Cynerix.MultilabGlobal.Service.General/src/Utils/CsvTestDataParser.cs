/*
 * Builds ConvertMeasurement objects from a results CSV and a samples CSV, both split on
 * semicolons, and either may be null. Each parse method first validates both files: the sample
 * header width, an integer id on each result row, and matching measurement counts. It then creates
 * one measurement per results row, holding its fixed fields and any extra columns as string
 * entries. Finally it walks the sample rows and attaches time/value pairs for five channels to the
 * measurement with the same number, or to a new placeholder. The 040300 and 040501 variants differ
 * only in where place and heat number sit in the results header and in how repeated extra column
 * names are handled.
 */
namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Globalization;
  using CustomCollections;

  /// <summary>
  /// Converts the result defined in the 040300 line test protocol into a general measurement
  /// </summary>
  public class CsvTestDataParser : IDisposable
  {

    /// <summary>
    /// The FormatProvider
    /// </summary>
    private static readonly IFormatProvider FormatProvider = new CultureInfo("en-US");

    /// <summary>
    /// The line breaks a file may use: CRLF, LF or CR
    /// </summary>
    private static readonly string[] LineBreaks = { "\r\n", "\n", "\r" };

    /// <summary>
    /// The Delimiter
    /// </summary>
    private const char Delimiter = ';';

    /// <summary>
    /// The DefaultDatetimeFormat
    /// </summary>
    private static readonly string DefaultDatetimeFormat = "dd/MM/yyyy HH:mm:ss";

    /// <summary>
    /// The ParseMeasurementsFromConvert040300Csv
    /// </summary>
    /// <param name="samplesCsvContent">The samplesCsvContent<see cref="string"/></param>
    /// <param name="resultsCsvContent">The resultsCsvContent<see cref="string"/></param>
    /// <param name="datetimeFormat">The datetimeFormat<see cref="string"/></param>
    /// <returns>The <see cref="IEnumerable{ConvertMeasurement}"/></returns>
    public IEnumerable<ConvertMeasurement> ParseMeasurementsFromConvert040300Csv(string samplesCsvContent, string resultsCsvContent, string datetimeFormat = null)
    {
      // Everything below runs inside this try, so the mismatch ArgumentException, index errors
      // from short rows and parse errors all reach the caller as a FormatException with the cause
      // as its inner exception.
      try
      {
        var result = new List<ConvertMeasurement>();
        // A null argument means that file is absent. An empty string counts as present and then
        // fails the line-count check below.
        var samplesDefined = samplesCsvContent != null;
        var resultsDefined = resultsCsvContent != null;
        datetimeFormat = datetimeFormat ?? DefaultDatetimeFormat;

        // With neither file given, the result is an empty list rather than an error.
        if (!samplesDefined && !resultsDefined)
        {
          return result;
        }

        // Lines are split on any of the line breaks and blank lines are dropped.
        var rawSamplesLines = samplesCsvContent != null ? samplesCsvContent.Split(LineBreaks, StringSplitOptions.RemoveEmptyEntries) : null;
        var rawResultsLines = resultsCsvContent != null ? resultsCsvContent.Split(LineBreaks, StringSplitOptions.RemoveEmptyEntries) : null;

        // -1 marks a file that was not supplied, so the mismatch check below only applies when
        // both files are present.
        var samplesCollumnCount = -1;
        var resultCollumnCount = -1;

        if (samplesDefined)
        {
          // Because blank lines were dropped, content made only of line breaks also fails here.
          if (rawSamplesLines.Length < 1)
          {
            throw new FormatException("insufficient amount of sample lines");
          }

          var parts = rawSamplesLines[0].Split(Delimiter);
          // Sample measurements take blocks of 12 columns, with the last block one column short,
          // so the header must have 12n - 1 parts. For two measurements, 23 parts give (23 + 1) /
          // 12 = 2.
          if ((parts.Length + 1) % 12 != 0)
          {
            throw new FormatException("invalid sample header delimited parts");
          }

          samplesCollumnCount = (parts.Length + 1) / 12;
        }

        if (resultsDefined)
        {
          // This counts result data rows, not columns: each line after the header is one
          // measurement.
          resultCollumnCount = 0;
          if (rawResultsLines.Length < 1)
          {
            throw new FormatException("insufficient amount of result lines");
          }

          for (var i = 1; i < rawResultsLines.Length; i++)
          {
            var parts = rawResultsLines[i].Split(Delimiter);
            if (parts.Length < 1)
            {
              throw new FormatException("insufficient amount of result line delimited parts");
            }

            var tmpMeasurementId = 0;
            // Only the first field is checked here; the full column checks happen when the rows
            // are parsed below.
            if (!int.TryParse(parts[0], out tmpMeasurementId))
            {
              throw new FormatException("invalid result measurement id");
            }

            resultCollumnCount++;
          }
        }

        // For example, samples with 2 blocks against a results file with 3 data rows are rejected.
        // A results file holding only a header counts as 0 rows and so mismatches any samples
        // file.
        if (samplesCollumnCount != -1 && resultCollumnCount != -1 && samplesCollumnCount != resultCollumnCount)
        {
          throw new ArgumentException("csv files mismatch");
        }

        if (resultCollumnCount > 0)
        {
          // Header names are compared ignoring case. Column 0 must start with "n" and column 1
          // with "heatn", and columns 2 to 5 must be exactly place, date, time and pt.
          var headerLine = rawResultsLines[0].Split(Delimiter);

          if (headerLine.Length < 6)
          {
            throw new FormatException("insufficient results");
          }

          if (!headerLine[0].ToLowerInvariant().StartsWith("n"))
          {
            throw new FormatException("invalid measurement number key");
          }

          if (!headerLine[1].ToLowerInvariant().StartsWith("heatn"))
          {
            throw new FormatException("invalid heat number key");
          }

          if (!headerLine[2].ToLowerInvariant().Equals("place"))
          {
            throw new FormatException("invalid place key");
          }

          if (!headerLine[3].ToLowerInvariant().Equals("date"))
          {
            throw new FormatException("invalid date key");
          }

          if (!headerLine[4].ToLowerInvariant().Equals("time"))
          {
            throw new FormatException("invalid time key");
          }

          if (!headerLine[5].ToLowerInvariant().Equals("pt"))
          {
            throw new FormatException("invalid probe type key");
          }

          // Columns after the sixth are free-form results, keyed by their header name.
          var extendedHeaderResultCount = headerLine.Length - 6;
          for (var line = 1; line < rawResultsLines.Length; line++)
          {
            var resultsLineParts = rawResultsLines[line].Split(Delimiter);
            if (resultsLineParts.Length < 6)
            {
              throw new FormatException("insufficient mandatory results on line " + line.ToString());
            }

            // Every data row must have exactly as many columns as the header, so an extra column
            // is rejected as well as a missing one.
            if (resultsLineParts.Length != headerLine.Length)
            {
              throw new FormatException("insufficient results on line " + line.ToString());
            }

            // The id already passed TryParse above, so int.Parse here succeeds. Place and heat
            // number are kept as raw, untrimmed strings. A date or time that does not match the
            // format becomes DateTime.MinValue instead of an error.
            var measurement = new ConvertMeasurement
                          {
                            MeasurementNumber = int.Parse(resultsLineParts[0]),
                            Place = resultsLineParts[2],
                            HeatNumber = resultsLineParts[1],
                            DateTime = ParseDatetime(resultsLineParts, datetimeFormat, FormatProvider),
                            ProbeType = resultsLineParts[5]
                          };

            if (extendedHeaderResultCount > 0)
            {
              for (var i = 6; i < resultsLineParts.Length; i++)
              {
                // ConvertMeasurement is a StringDictionary, so keys ignore case. A header that
                // repeats an extra column name makes Add throw, which fails the whole parse.
                measurement.Add(headerLine[i], resultsLineParts[i]);
              }
            }

            result.Add(measurement);
          }
        }

        // Samples are handled after results so that blocks can attach to measurements already
        // built from the results file.
        if (samplesCollumnCount > 0)
        {
          var headerLine = rawSamplesLines[0].Split(Delimiter);
          for (var fileContentLine = 1; fileContentLine < rawSamplesLines.Length; fileContentLine++)
          {
            var resultsLineParts = rawSamplesLines[fileContentLine].Split(Delimiter);
            // The block loop follows the header width, so with 23 header parts the blocks start at
            // columns 0 and 12. Each row after the header adds the next sample, in file order, to
            // every block's measurement.
            for (var measurementsColumnId = 0; measurementsColumnId < headerLine.Length; measurementsColumnId += 12)
            {
              // The first header cell of a block must have the form "label:number". The text after
              // the first colon is the measurement number, and a cell without a colon throws.
              var measurementNumberHeader = headerLine[measurementsColumnId].Split(':');
              var measurementNumber = int.Parse(measurementNumberHeader[1].Trim());
              ConvertMeasurement toFillMeasurement = null;
              var foundExistingMeasurement = false;
              // This is a linear search in which the first measurement with that number wins,
              // whether it came from the results file or was created by an earlier block or row.
              foreach (var r in result)
              {
                if (r.MeasurementNumber != measurementNumber)
                {
                  continue;
                }

                foundExistingMeasurement = true;
                toFillMeasurement = r;
                break;
              }

              // A number absent from the results file gets a placeholder. It is added to the
              // result, so later rows with the same number fill the same object.
              if (!foundExistingMeasurement)
              {
                toFillMeasurement = new ConvertMeasurement
                {
                  MeasurementNumber = measurementNumber,
                  HeatNumber = "<UNKNOWN>",
                  Place = "<UNKNOWN>",
                  DateTime = DateTime.MinValue,
                  ProbeType = "?"
                };
                result.Add(toFillMeasurement);
              }

              // Channels 0 to 4 are created before any sample is added, so the indexer below
              // always finds its channel. A block whose cells are all empty still leaves five
              // empty channels.
              if (toFillMeasurement.Channels == null)
              {
                toFillMeasurement.Channels = new SerializableDictionary<int, ConvertChannel>();
              }

              if (!toFillMeasurement.Channels.ContainsKey(0))
              {
                toFillMeasurement.Channels.Add(0, new ConvertChannel { ChannelNumber = 0 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(1))
              {
                toFillMeasurement.Channels.Add(1, new ConvertChannel { ChannelNumber = 1 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(2))
              {
                toFillMeasurement.Channels.Add(2, new ConvertChannel { ChannelNumber = 2 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(3))
              {
                toFillMeasurement.Channels.Add(3, new ConvertChannel { ChannelNumber = 3 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(4))
              {
                toFillMeasurement.Channels.Add(4, new ConvertChannel { ChannelNumber = 4 });
              }

              for (int currentChannelId = 0; currentChannelId < 5; currentChannelId++)
              {
                // Channel c takes its time from block offset 1 + 2c and its value from 2 + 2c, so
                // channel 0 uses offsets 1 and 2 and channel 4 uses 9 and 10; offset 11 is never
                // read. A row shorter than the header throws here.
                var toParseSampleTime = resultsLineParts[measurementsColumnId + 1 + (2 * currentChannelId)];
                var toParseSampleTemperature = resultsLineParts[measurementsColumnId + 2 + (2 * currentChannelId)];
                // A pair is skipped unless both cells hold text, so the channels can end up with
                // different sample counts.
                if (!string.IsNullOrEmpty(toParseSampleTime) && !string.IsNullOrEmpty(toParseSampleTemperature))
                {
                  // Commas become points before parsing with en-US, so "21,5" and "21.5" both give
                  // 21.5.
                  toFillMeasurement.Channels[currentChannelId].Add(new ConvertSample
                  {
                    SampleTime = int.Parse(toParseSampleTime),
                    Value = double.Parse(toParseSampleTemperature.Replace(',', '.'), FormatProvider)
                  });
                }
              }
            }
          }
        }

        // Measurements from the results file come first, in file order, followed by placeholders
        // in the order their blocks were met.
        return result;
      }
      catch (Exception e)
      {
        throw new FormatException("failure parsing Convert040300 curve: " + e.Message, e);
      }
    }

    /// <summary>
    /// Converts the result defined in the 040501 line test protocol into a general measurement
    /// </summary>
    public IEnumerable<ConvertMeasurement> ParseMeasurementsFromConvert040501Csv(string samplesCsvContent, string resultsCsvContent, string datetimeFormat = null)
    {
      try
      {
        var result = new List<ConvertMeasurement>();
        var samplesDefined = samplesCsvContent != null;
        var resultsDefined = resultsCsvContent != null;
        datetimeFormat = datetimeFormat ?? DefaultDatetimeFormat;

        if (!samplesDefined && !resultsDefined)
        {
          return result;
        }

        var rawSamplesLines = samplesCsvContent != null ? samplesCsvContent.Split(LineBreaks, StringSplitOptions.RemoveEmptyEntries) : null;
        var rawResultsLines = resultsCsvContent != null ? resultsCsvContent.Split(LineBreaks, StringSplitOptions.RemoveEmptyEntries) : null;

        var samplesCollumnCount = -1;
        var resultCollumnCount = -1;

        if (samplesDefined)
        {
          if (rawSamplesLines.Length < 1)
          {
            throw new FormatException("insufficient amount of sample lines");
          }

          var parts = rawSamplesLines[0].Split(Delimiter);
          if ((parts.Length + 1) % 12 != 0)
          {
            throw new FormatException("invalid sample header delimited parts");
          }

          samplesCollumnCount = (parts.Length + 1) / 12;
        }

        if (resultsDefined)
        {
          resultCollumnCount = 0;
          if (rawResultsLines.Length < 1)
          {
            throw new FormatException("insufficient amount of result lines");
          }

          for (var i = 1; i < rawResultsLines.Length; i++)
          {
            var parts = rawResultsLines[i].Split(Delimiter);
            if (parts.Length < 1)
            {
              throw new FormatException("insufficient amount of result line delimited parts");
            }

            var tmpMeasurementId = 0;
            if (!int.TryParse(parts[0], out tmpMeasurementId))
            {
              throw new FormatException("invalid result measurement id");
            }

            resultCollumnCount++;
          }
        }

        // Like the other checks, this ArgumentException reaches the caller as a FormatException
        // through the catch below.
        if (samplesCollumnCount != -1 && resultCollumnCount != -1 && samplesCollumnCount != resultCollumnCount)
        {
          throw new ArgumentException("csv files mismatch");
        }

        if (resultCollumnCount > 0)
        {
          var headerLine = rawResultsLines[0].Split(Delimiter);

          if (headerLine.Length < 6)
          {
            throw new FormatException("insufficient results");
          }

          if (!headerLine[0].ToLowerInvariant().StartsWith("n"))
          {
            throw new FormatException("invalid measurement number key");
          }

          // In this layout place is column 1 and the heat number is column 2, the reverse of the
          // 040300 header.
          if (!headerLine[1].ToLowerInvariant().Equals("place"))
          {
            throw new FormatException("invalid place key");
          }

          if (!headerLine[2].ToLowerInvariant().StartsWith("heatn"))
          {
            throw new FormatException("invalid heat number key");
          }

          if (!headerLine[3].ToLowerInvariant().Equals("date"))
          {
            throw new FormatException("invalid date key");
          }

          if (!headerLine[4].ToLowerInvariant().Equals("time"))
          {
            throw new FormatException("invalid time key");
          }

          if (!headerLine[5].ToLowerInvariant().Equals("pt"))
          {
            throw new FormatException("invalid probe type key");
          }

          var extendedHeaderResultCount = headerLine.Length - 6;
          for (var line = 1; line < rawResultsLines.Length; line++)
          {
            var resultsLineParts = rawResultsLines[line].Split(Delimiter);
            if (resultsLineParts.Length < 6)
            {
              throw new FormatException("insufficient mandatory results on line " + line.ToString());
            }

            if (resultsLineParts.Length != headerLine.Length)
            {
              throw new FormatException("insufficient results on line " + line.ToString());
            }

            // Place and heat number are read from columns 1 and 2 to match this header order.
            var measurement = new ConvertMeasurement
            {
                MeasurementNumber = int.Parse(resultsLineParts[0]),
                Place = resultsLineParts[1],
                HeatNumber = resultsLineParts[2],
                DateTime = ParseDatetime(resultsLineParts, datetimeFormat, FormatProvider),
                ProbeType = resultsLineParts[5]
            };

            if (extendedHeaderResultCount > 0)
            {
              for (var i = 6; i < resultsLineParts.Length; i++)
              {
                  // A repeated extra column name keeps its first value, and later ones are ignored
                  // instead of failing as in the 040300 parser.
                  if (!measurement.ContainsKey(headerLine[i]))
                  {
                      measurement.Add(headerLine[i], resultsLineParts[i]);
                  }
              }
            }

            result.Add(measurement);
          }
        }

        if (samplesCollumnCount > 0)
        {
          var headerLine = rawSamplesLines[0].Split(Delimiter);
          for (var fileContentLine = 1; fileContentLine < rawSamplesLines.Length; fileContentLine++)
          {
            var resultsLineParts = rawSamplesLines[fileContentLine].Split(Delimiter);
            for (var measurementsColumnId = 0; measurementsColumnId < headerLine.Length; measurementsColumnId += 12)
            {
              var measurementNumberHeader = headerLine[measurementsColumnId].Split(':');
              var measurementNumber = int.Parse(measurementNumberHeader[1].Trim());
              ConvertMeasurement toFillMeasurement = null;
              var foundExistingMeasurement = false;
              foreach (var r in result)
              {
                if (r.MeasurementNumber != measurementNumber)
                {
                  continue;
                }

                foundExistingMeasurement = true;
                toFillMeasurement = r;
                break;
              }

              if (!foundExistingMeasurement)
              {
                toFillMeasurement = new ConvertMeasurement
                {
                  MeasurementNumber = measurementNumber,
                  HeatNumber = "<UNKNOWN>",
                  Place = "<UNKNOWN>",
                  DateTime = DateTime.MinValue,
                  ProbeType = "?"
                };
                result.Add(toFillMeasurement);
              }

              if (toFillMeasurement.Channels == null)
              {
                toFillMeasurement.Channels = new SerializableDictionary<int, ConvertChannel>();
              }

              if (!toFillMeasurement.Channels.ContainsKey(0))
              {
                toFillMeasurement.Channels.Add(0, new ConvertChannel { ChannelNumber = 0 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(1))
              {
                toFillMeasurement.Channels.Add(1, new ConvertChannel { ChannelNumber = 1 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(2))
              {
                toFillMeasurement.Channels.Add(2, new ConvertChannel { ChannelNumber = 2 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(3))
              {
                toFillMeasurement.Channels.Add(3, new ConvertChannel { ChannelNumber = 3 });
              }

              if (!toFillMeasurement.Channels.ContainsKey(4))
              {
                toFillMeasurement.Channels.Add(4, new ConvertChannel { ChannelNumber = 4 });
              }

              for (int currentChannelId = 0; currentChannelId < 5; currentChannelId++)
              {
                var toParseSampleTime = resultsLineParts[measurementsColumnId + 1 + (2 * currentChannelId)];
                var toParseSampleTemperature = resultsLineParts[measurementsColumnId + 2 + (2 * currentChannelId)];
                if (!string.IsNullOrEmpty(toParseSampleTime) && !string.IsNullOrEmpty(toParseSampleTemperature))
                {
                  toFillMeasurement.Channels[currentChannelId].Add(new ConvertSample
                  {
                    SampleTime = int.Parse(toParseSampleTime),
                    Value = double.Parse(toParseSampleTemperature.Replace(',', '.'), FormatProvider)
                  });
                }
              }
            }
          }
        }

        return result;
      }
      catch (Exception e)
      {
        throw new FormatException("failure parsing Convert040501 curve: " + e.Message, e);
      }
    }

    /// <summary>
    /// The ParseDatetime
    /// </summary>
    /// <param name="lines">The lines<see cref="string[]"/></param>
    /// <param name="datetimeFormat">The datetimeFormat<see cref="string"/></param>
    /// <param name="formatProvider">The formatProvider<see cref="IFormatProvider"/></param>
    /// <returns>The <see cref="DateTime"/></returns>
    private static DateTime ParseDatetime(string[] lines, string datetimeFormat, IFormatProvider formatProvider)
    {
      try
      {
        // Date is column 3 and time is column 4; they are trimmed and joined with one space. With
        // the default format, a date cell like dd/MM/yyyy and a time cell like HH:mm:ss form a
        // single exact-match string.
        return DateTime.ParseExact(lines[3].Trim() + " " + lines[4].Trim(), datetimeFormat, formatProvider);
      }
      catch
      {
        // Any parse failure gives DateTime.MinValue rather than an error, the same value that
        // placeholder measurements carry.
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// The Dispose
    /// </summary>
    public void Dispose()
    {
    }

    ///<summary>
    /// Internal sample
    ///</summary>
    public class ConvertSample
    {

      /// <summary>
      /// Gets or sets the SampleTime
      /// </summary>
      public int SampleTime { get; set; }

      /// <summary>
      /// Gets or sets the Value
      /// </summary>
      public double Value { get; set; }
    }

    ///<summary>
    /// Internal channel
    ///</summary>
    public class ConvertChannel : List<ConvertSample>
    {

      /// <summary>
      /// Gets or sets the ChannelNumber
      /// </summary>
      public int ChannelNumber { get; set; }
    }

    ///<summary>
    /// Internal measurement
    ///</summary>
    public class ConvertMeasurement : StringDictionary
    {

      /// <summary>
      /// Gets or sets the MeasurementNumber
      /// </summary>
      public int MeasurementNumber { get; set; }

      /// <summary>
      /// Gets or sets the HeatNumber
      /// </summary>
      public string HeatNumber { get; set; }

      /// <summary>
      /// Gets or sets the Place
      /// </summary>
      public string Place { get; set; }

      /// <summary>
      /// Gets or sets the DateTime
      /// </summary>
      public DateTime DateTime { get; set; }

      /// <summary>
      /// Gets or sets the ProbeType
      /// </summary>
      public string ProbeType { get; set; }

      /// <summary>
      /// Gets or sets the Channels
      /// </summary>
      public SerializableDictionary<int, ConvertChannel> Channels { get; set; }
    }
  }
}
