using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Export
{
    /// <summary>Extra values the export window offers beside the display values.</summary>
    public enum ExportOptionsEnumeration
    {
        ExportCjcTemperature,
        ExportInsulation
    }

    /// <summary>One measurement as written to an XML export file.</summary>
    public class MeasurementExport
    {
        public ExportMeasurement Measurement { get; set; }

        public List<EvaluatedResult> EvaluatedResults { get; set; } = new List<EvaluatedResult>();

        public List<CalculatedResult> CalculatedResults { get; set; } = new List<CalculatedResult>();

        public List<ExportChannelSample> ChannelSamples { get; set; } = new List<ExportChannelSample>();
    }

    /// <summary>The head data of an exported measurement, as text.</summary>
    public class ExportMeasurement
    {
        public string HeatNumber { get; set; }

        public string DateTime { get; set; }

        public string Error { get; set; }

        public string ApplicationType { get; set; }

        public string CjTemp { get; set; }
    }

    /// <summary>One sample of an exported measurement.</summary>
    public class ExportChannelSample
    {
        public int ChannelNumber { get; set; }

        public long SampleCounter { get; set; }

        public double SampleIndex { get; set; }

        public string ChannelType { get; set; }

        public double SampleValue { get; set; }
    }

    /// <summary>The troubleshooting sample log of one place as written to XML.</summary>
    public class TroubleShootExport
    {
        public string Place { get; set; }

        public List<SampleLog> SampleLogValueList { get; set; }
    }
}
