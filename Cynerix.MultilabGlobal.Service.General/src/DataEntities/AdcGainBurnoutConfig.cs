/*
 * Holds one row of ADC gain and burnout settings and loads every row of the AdcGainBurnout table
 * into a list of these objects. SelectAll assembles a fixed SELECT statement and hands it to the
 * data manager's ExecuteSelect, which returns the typed list. The properties are plain get/set
 * wrappers with no checks, so any value read or assigned passes through unchanged.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Cynerix.MultilabGlobal.Service.General.Enums;

using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class AdcGainBurnoutConfig : DataEntityBase
    {
        /// <summary>
        /// These defaults hold only until a value is assigned; every other field starts at zero.
        /// </summary>
        AdcType _adcType = AdcType.ADC_TYPE_EMF_default;
        Gain _gain = Gain.GAIN_1;
        GainSetting _gainSetting;
        int _positiveBurnout;
        int _negativeBurnout;
        double _minValidVoltage;
        double _maxValidVoltage;
        double _positiveVoltage;
        double _negativeVoltage;
        double _positiveVoltageTier123;
        double _negativeVoltageTier123;

        public AdcType AdcType
        {
            get { return _adcType; }
            set { _adcType = value; }
        }

        public Gain Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        public GainSetting GainSetting
        {
            get { return _gainSetting; }
            set { _gainSetting = value; }
        }

        public int PositiveBurnout
        {
            get { return _positiveBurnout; }
            set { _positiveBurnout = value; }
        }

        public int NegativeBurnout
        {
            get { return _negativeBurnout; }
            set { _negativeBurnout = value; }
        }

        public double MaxValidVoltage
        {
            get { return _maxValidVoltage; }
            set { _maxValidVoltage = value; }
        }

        public double MinValidVoltage
        {
            get { return _minValidVoltage; }
            set { _minValidVoltage = value; }
        }

        /// <summary>
        /// DAC set values are kept as long, unlike the int burnout values.
        /// </summary>
        public long PositiveDacSet { get; set; }
        public long NegativeDacSet { get; set; }

        public double PositiveVoltage
        {
            get { return _positiveVoltage; }
            set { _positiveVoltage = value; }
        }

        public double NegativeVoltage
        {
            get { return _negativeVoltage; }
            set { _negativeVoltage = value; }
        }

        public double PositiveVoltageTier123
        {
            get { return _positiveVoltageTier123; }
            set { _positiveVoltageTier123 = value; }
        }

        public double NegativeVoltageTier123
        {
            get { return _negativeVoltageTier123; }
            set { _negativeVoltageTier123 = value; }
        }

        [System.CLSCompliant(false)]
        public static List<AdcGainBurnoutConfig> SelectAll(DataManager dm)
        {
            StringBuilder sb = new StringBuilder();

            // AdcTypeId is aliased to AdcType so the column name matches the property; the other
            // columns already share their property names.
            sb.Append("SELECT b.AdcTypeId AdcType, b.Gain, b.GainSetting, b.PositiveBurnout, b.NegativeBurnout, b.MaxValidVoltage, b.MinValidVoltage ");
            sb.Append(", b.PositiveDacSet, b.NegativeDacSet, b.PositiveVoltage, b.NegativeVoltage, b.PositiveVoltageTier123, b.NegativeVoltageTier123 ");
            sb.Append("FROM AdcGainBurnout b ");

            return dm.ExecuteSelect<AdcGainBurnoutConfig>(sb.ToString());
        }

    }
}
