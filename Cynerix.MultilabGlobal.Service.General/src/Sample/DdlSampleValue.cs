/*
 * Holds a voltage reading as a sample value and writes it as one row of the SampleValue table. The
 * row is keyed by the sample id the caller supplies and stored under the value name "Voltage".
 */
#pragma warning disable 1591

namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Channel;
    using Cynerix.MultilabGlobal.Service.General.Constants;
    using System;
    using System.Runtime.Serialization;
    using System.Text;

    [KnownType(typeof(ChannelType))]
    public class DdlSampleValue : SampleValue
    {
        double _voltage;

        public double Voltage
        {
            get
            {
                return _voltage;
            }

            set
            {
                _voltage = value;
            }
        }

        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, CustomCollections.SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO SampleValue (SampleId, ValueName, Value)");
            sb.Append("VALUES (@SampleId, @ValueName, @Value)");

            CustomCollections.SerializableDictionary<string, object> parameter = new CustomCollections.SerializableDictionary<string, object>();
            // The caller must pass a dictionary that contains "@SampleId". With the default null
            // argument, this indexer lookup throws before any SQL runs.
            parameter.Add("@SampleId", parameters["@SampleId"]);
            parameter.Add("@ValueName", "Voltage");

            // A NaN voltage is stored as DataAquisitionConstants.NanValue instead of the double
            // itself. Every other value, including infinities, is written unchanged.
            if (double.IsNaN(this.Voltage))
            {
                parameter.Add("@Value", DataAquisitionConstants.NanValue);
            }
            else
            {
                parameter.Add("@Value", this.Voltage);
            }

            executer.ExecuteSave(sb.ToString(), parameter);
        }
    }
}
#pragma warning restore 1591
