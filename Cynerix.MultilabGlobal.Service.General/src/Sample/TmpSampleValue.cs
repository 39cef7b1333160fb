/*
 * Represents a temperature sample value that carries a measured voltage and a TmpSampleState. The
 * constructor tags the base sample with the Tmp channel type, and CalculateState sets the state
 * from sentinel temperature values. Save writes the voltage and the state as two separate
 * name/value rows in SampleValue, both keyed by a SampleId that the caller supplies.
 */
using System;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Constants;
using System.Runtime.Serialization;
using System.Diagnostics;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.CustomCollections;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    /// <summary>
    /// Temperature sample value, holding the measured voltage and a range/CJC state.
    /// </summary>
    [KnownType(typeof(TmpSampleState))]
    [KnownType(typeof(ChannelType))]
    [DebuggerDisplay("Temp {Value.ToString(\"0.000\")} in state {State}")]
    public class TmpSampleValue : SampleValue
    {
        #region Constructors
        public TmpSampleValue()
            : base()
        {
            // Tags the base value with the Tmp channel type.
            base.SetChannelType(ChannelType.Tmp);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Voltage is separate from the inherited Value, which the DebuggerDisplay shows as the
        /// temperature.
        /// </summary>
        private double _voltage;
        private TmpSampleState _state;

        public double Voltage
        {
            get { return _voltage; }
            set { _voltage = value; }
        }

        public TmpSampleState State
        {
            get { return _state; }
            set { _state = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares by exact equality against the sentinel values. A temperature matching none
        /// leaves State unchanged.
        /// </summary>
        public void CalculateState( double temperature )
        {
            // The three checks are separate ifs, not else-ifs, so each one is evaluated; if two
            // sentinels were equal, the later assignment would decide.
            if (temperature == DataAquisitionConstants.TemperatureOverflowValue)
                this.State = TmpSampleState.TemperatureOverrange;
            if (temperature == DataAquisitionConstants.TemperatureUnderflowValue)
                this.State = TmpSampleState.TemperatureUnderrange;
            if (temperature == DataAquisitionConstants.TemperatureNoCJC)
                this.State = TmpSampleState.NoCJC;
        }

        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.Append("INSERT INTO SampleValue (SampleId, ValueName, Value)");
            // One generic name/value INSERT serves both rows, and they are told apart by
            // ValueName, Voltage or State.
            sqlQuery.Append("VALUES (@SampleId, @ValueName, @Value)");

            SerializableDictionary<string, object> dictVoltage = new SerializableDictionary<string, object>();
            dictVoltage.Add("@SampleId", parameters["@SampleId"]);
            dictVoltage.Add("@ValueName", "Voltage");
            // A NaN voltage is stored as -9999 rather than as NaN.
            if (double.IsNaN(this.Voltage))
            {
                dictVoltage.Add("@Value", DataAquisitionConstants.NanValue);
            }
            else
            {
                dictVoltage.Add("@Value", this.Voltage);
            }


            SerializableDictionary<string, object> dictState = new SerializableDictionary<string, object>();
            dictState.Add("@SampleId", parameters["@SampleId"]);
            dictState.Add("@ValueName", "State");
            // The state shares the Value column with the voltage and is written as its enum
            // integer.
            dictState.Add("@Value", (int)this.State);

            // The voltage row is inserted before the state row.
            executer.ExecuteSave(sqlQuery.ToString(), dictVoltage);
            // Both inserts go through the same executer, so they share its transaction.
            executer.ExecuteSave(sqlQuery.ToString(), dictState);
        }
        #endregion
    }
}
