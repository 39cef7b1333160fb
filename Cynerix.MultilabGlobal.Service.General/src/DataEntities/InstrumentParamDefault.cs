/*
 * Holds one default parameter value per InstrumentParamDefault row, tied to a parameter name id
 * and a temperature mode. The value sits in four nullable columns by type: bit, int, decimal and
 * alphanumeric. GetDefaults reads every row and groups the rows into a dictionary keyed by
 * temperature mode. Each setter raises change notification only when the new value differs from
 * the stored one.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Registers the enum type with data contract serialization, so TempMode values can be
    /// serialized together with the entity.
    /// </summary>
    [KnownType(typeof(TemperatureModeEnum))]
    public class InstrumentParamDefault : DataEntityBase
    {
        #region Properties

        private int _paramNameId;
        public int ParamNameId
        {
            get { return _paramNameId; }
            set
            {
                // Compare-first: assigning the current value leaves the field untouched and raises
                // no notification; the other setters follow the same pattern.
                if (_paramNameId != value)
                {
                    _paramNameId = value;
                    OnPropertyChanged("ParamNameId");
                }
            }
        }
        private TemperatureModeEnum _tempMode;
        public TemperatureModeEnum TempMode
        {
            get { return _tempMode; }
            set
            {
                if (_tempMode != value)
                {
                    _tempMode = value;
                    OnPropertyChanged("TempMode");
                }
            }
        }
        private bool? _paramValueDefaultBit;
        public bool? ParamValueDefaultBit
        {
            get { return _paramValueDefaultBit; }
            set
            {
                if (_paramValueDefaultBit != value)
                {
                    _paramValueDefaultBit = value;
                    OnPropertyChanged("ParamValueDefaultBit");
                }
            }
        }
        private int? _paramValueDefaultInt;
        public int? ParamValueDefaultInt
        {
            get { return _paramValueDefaultInt; }
            set
            {
                if (_paramValueDefaultInt != value)
                {
                    _paramValueDefaultInt = value;
                    OnPropertyChanged("ParamValueDefaultInt");
                }
            }
        }
        /// <summary>
        /// The decimal-type default is kept as a nullable double.
        /// </summary>
        private double? _paramValueDefaultDecimal;
        public double? ParamValueDefaultDecimal
        {
            get { return _paramValueDefaultDecimal; }
            set
            {
                if (_paramValueDefaultDecimal != value)
                {
                    _paramValueDefaultDecimal = value;
                    OnPropertyChanged("ParamValueDefaultDecimal");
                }
            }
        }
        private string _paramValueDefaultAlphanumeric;
        public string ParamValueDefaultAlphanumeric
        {
            get { return _paramValueDefaultAlphanumeric; }
            set
            {
                if (_paramValueDefaultAlphanumeric != value)
                {
                    _paramValueDefaultAlphanumeric = value;
                    OnPropertyChanged("ParamValueDefaultAlphanumeric");
                }
            }
        }
        #endregion

        #region Selects
        public static SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> GetDefaults()
        {
            SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>> result = new SerializableDictionary<TemperatureModeEnum, List<InstrumentParamDefault>>();
            StringBuilder sqlExec = new StringBuilder();
            // TemperatureModeId is aliased to TempMode so that it fills that property by name.
            sqlExec.Append("SELECT  ParamNameId, TemperatureModeId TempMode, ParamValueDefaultBit, ParamValueDefaultInt, ParamValueDefaultDecimal, ParamValueDefaultAlphanumeric ");
            sqlExec.Append(" FROM InstrumentParamDefault "); // Where TemperatureModeId not relevant, because every instrument has to support HIGH TEMP MODE, and so has settings specific to it

            // The manager is disposed once the rows are read; grouping runs over the returned list
            // inside the using block.
            using (var dataManager = new DataManager())
            {
                var entities = dataManager.ExecuteSelect<InstrumentParamDefault>(sqlExec.ToString());
                // GroupBy yields each mode once, so Add never meets a duplicate key, and a mode
                // without rows gets no entry at all. For example, rows with modes A, A, B give two
                // keys, holding lists of two items and one item.
                foreach(var e in entities.GroupBy(p => p.TempMode))
                {
                    result.Add(e.Key, e.ToList());
                }
            }
            return result;
        }
        #endregion
    }
}
