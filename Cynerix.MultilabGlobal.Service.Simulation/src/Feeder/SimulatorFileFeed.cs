/*
 * Replays measurements read from semicolon-separated CSV files. ParseCsvToDataTable turns the
 * header line into columns and every later line into a string row. ReadSamplesFromFile takes the
 * probe type from the first row's ProbeChar and builds one Sample per row, using GetSampleValue to
 * read the Temperature and Voltage columns. SimulateSingleFile runs the result at Places.Place1
 * with 100 ms between samples and stores it. SimulateDirectory repeats this for every .csv file in
 * a folder.
 */
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.Simulation.Simulation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.State;
using System.Diagnostics;

namespace Cynerix.MultilabGlobal.Service.Simulation.Feeder
{
    public class SimulatorFileFeed : SimulatorFeedBase
    {

        /// <summary>
        /// Returns true once a file with samples has been simulated. Any exception, including the
        /// one raised for an empty sample list, is logged as a warning and turns into false.
        /// </summary>
        public bool SimulateSingleFile(string fileName)
        {
            try
            {

                var simulationResult = ReadSamplesFromFile(fileName);
                // A file with no data rows makes ReadSamplesFromFile return null; the exception
                // that follows is caught below like any other.
                if (simulationResult.Samples.Count != 0)
                {
                    Simulate(simulationResult.Probe, simulationResult.Samples, Places.Place1, 100, true);
                    return true;
                }
                else
                {
                    throw new FormatException("file does not contain any samples");
                }
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "failure simulating with file " + fileName, CategorySource.Other, System.Diagnostics.TraceEventType.Warning);
                return false;
            }


        }

        /// <summary>
        /// The file list is read again on every pass, so files added between passes are included.
        /// The 10 s pause follows only successful files. With repeatEnabled set, the loop never
        /// ends.
        /// </summary>
        public void SimulateDirectory(string directoryName, bool repeatEnabled = false)
        {
            do
            {
                foreach (var file in System.IO.Directory.GetFiles(directoryName, "*.csv"))
                {
                    if (SimulateSingleFile(file))
                    {
                        System.Threading.Thread.Sleep(10000);
                    }
                }
            }
            while (repeatEnabled);
        }

        /// <summary>
        /// Pairs the probe type parsed from a file with the samples read for it.
        /// </summary>
        public class Simulation
        {
            public ProbeType Probe { get; set; }
            public List<Sample> Samples { get; set; }
        }

        /// <summary>
        /// The first row must carry a ProbeChar, or retType is still null at the switch. Reading
        /// stops at the next row with a ProbeChar, so only the first measurement in a file is used.
        /// </summary>
        public static Simulation ReadSamplesFromFile(string fileName)
        {
            var dataTable = ParseCsvToDataTable(fileName);
            Simulation retType = null;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                if (!string.IsNullOrEmpty(dataRow["ProbeChar"].ToString()))
                {
                    if (retType != null)
                    {
                        break;
                    }
                    // ProbeChar is parsed by name as a ProbeTypeChar and cast through its integer
                    // to ProbeType, so the two enums must share numeric values.
                    retType = new Simulation() { Probe = (ProbeType)(int)Enum.Parse(typeof(ProbeTypeChar), dataRow["ProbeChar"].ToString()), Samples = new List<Sample>() };
                }
                var sample = new Sample();
                sample.Timestamp = Int64.Parse(dataRow["TimeStamp"].ToString());
                // The value order depends on the probe. CeloxSlac puts the EMF from channel 2
                // first, and EconOCarb reads channel 2 before channel 1. Probe types without a
                // case get no values.
                switch (retType.Probe)
                {
                    case ProbeType.Celox:
                    case ProbeType.Temperature:
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 1));
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Emf, dataRow, 2));
                        break;
                    case ProbeType.CeloxSlac:
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Emf, dataRow, 2));
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 1));
                        break;
                    case ProbeType.Taptip:
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 1));
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 2));
                        break;
                    case ProbeType.EconOCarb:
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 2));
                        sample.Values.Add(GetSampleValue(General.Channel.ChannelType.Tmp, dataRow, 1));
                        break;
                }
                retType.Samples.Add(sample);
            }
            return retType;
        }

        /// <summary>
        /// Returns null for channel numbers other than 1 or 2, and for channel types other than Tmp
        /// and Emf. Column names are built from the number, so channel 2 reads Temperature2 and
        /// Voltage2.
        /// </summary>
        public static SampleValue GetSampleValue(General.Channel.ChannelType type, DataRow row, int channelNumber)
        {
            if (channelNumber != 1 && channelNumber != 2)
            {
                return null;
            }

            switch (type)
            {
                case General.Channel.ChannelType.Tmp:
                    var retVal = (TmpSampleValue)SampleValue.NewInstance(General.Channel.ChannelType.Tmp);
                    retVal.ChannelIsValid = true;
                    retVal.State = TmpSampleState.Valid;
                    // Parsing uses the invariant culture, so the file must use '.' as its decimal
                    // separator.
                    retVal.Value = double.Parse(row[String.Format("Temperature{0}", channelNumber)].ToString(), CultureInfo.InvariantCulture);
                    retVal.Voltage = retVal.VoltageValue = double.Parse(row[String.Format("Voltage{0}", channelNumber)].ToString(), CultureInfo.InvariantCulture);
                    return retVal;
                case General.Channel.ChannelType.Emf:
                    var retVal2 = (EmfSampleValue)SampleValue.NewInstance(General.Channel.ChannelType.Emf);
                    retVal2.ChannelIsValid = true;
                    // EMF values are kept in thousandths of the voltage column, so "0.25" gives a
                    // Value of 250 and a VoltageValue of 0.25.
                    retVal2.Value = double.Parse(row[String.Format("Voltage{0}", channelNumber)].ToString(), CultureInfo.InvariantCulture) * 1000;
                    retVal2.VoltageValue = double.Parse(row[String.Format("Voltage{0}", channelNumber)].ToString(), CultureInfo.InvariantCulture); ;
                    return retVal2;
            }
            return null;
        }

        /// <summary>
        /// Every column is created with the default string type. Fields are split on ';' with no
        /// quote handling. A duplicate header name makes Columns.Add throw, and a line with more
        /// fields than headers makes the ItemArray assignment throw.
        /// </summary>
        public static DataTable ParseCsvToDataTable(string fileName)
        {
            var csvData = File.ReadAllLines(fileName);
            var retVal = new DataTable();
            bool firstRow = false;
            foreach (var row in csvData)
            {
                var fields = row.Split(';');
                if (!firstRow)
                {
                    foreach (var field in fields)
                    {
                        retVal.Columns.Add(new DataColumn(field));
                    }
                    firstRow = true;
                }
                else
                {
                    var newRow = retVal.NewRow();
                    newRow.ItemArray = fields;
                    retVal.Rows.Add(newRow);
                }
            }
            return retVal;
        }
    }

}
