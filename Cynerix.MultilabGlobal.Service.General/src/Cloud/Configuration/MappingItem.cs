/*
 * Describes how one measurement result is carried to the cloud and how its value is converted. A
 * mapping class builds MappingItem entries through the static Create factories and can chain
 * OverrideUnit or ConvertValue, which change the item and return it. Later the instance Create
 * method turns a ConverterInputModel into a ConverterOutputModel, either through the attached
 * converter or through NumericResultHelper, attaching a unit according to UnitBehavior.
 */
using System;
using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration
{
    /// <summary>
    /// Raw result handed to a conversion: the numeric value, the source unit text and the number of
    /// decimals.
    /// </summary>
    public class ConverterInputModel
    {
        public double Value { get; }

        public string Unit { get; }

        public int NrOfDecimals { get; }

        public ConverterInputModel(double value, string unit, int nrOfDecimals)
        {
            Value = value;
            Unit = unit;
            NrOfDecimals = nrOfDecimals;
        }
    }


    /// <summary>
    /// Converted result; Unit and NumberOfDecimals may be null, e.g. for timestamps or results
    /// without a unit.
    /// </summary>
    public class ConverterOutputModel
    {
        public object Value { get; }
        public Unit Unit { get; }
        public int? NumberOfDecimals { get; }

        public ValueDataType ValueType { get; }

        public ConverterOutputModel(object value, Unit unit, int? numberOfDecimals, ValueDataType valueType)
        {
            Value = value;
            Unit = unit;
            NumberOfDecimals = numberOfDecimals;
            ValueType = valueType;
        }
    }


    public class MappingItem
    {
        public MappingType SourceType { get; }
        public string SourceName { get; }
        public MappingType TargetType { get; }
        public string TargetName { get; }

        /// <summary>
        /// Keeps the enum's zero value unless OverrideUnit or ConvertValue sets it.
        /// </summary>
        private UnitBehavior UnitBehavior { get; set; }
        /// <summary>
        /// Optional custom converter; when it is set, Create uses it and ignores UnitBehavior.
        /// </summary>
        private Func<ConverterInputModel, ConverterOutputModel> _converter;

        private MappingItem(MappingType sourceType, string sourceName, MappingType targetType, string targetName)
        {
            SourceType = sourceType;
            SourceName = sourceName;
            TargetType = targetType;
            TargetName = targetName;
        }

        public static MappingItem Create(MappingType sourceType, string sourceName, MappingType targetType)
        {
            // The target name equals the source name, so Create(Evaluation, "TMP", Evaluation) is
            // published as TMP.
            return new MappingItem(sourceType, sourceName, targetType, sourceName);
        }
        public static MappingItem Create(MappingType sourceType, string sourceName, MappingType targetType, string targetName)
        {
            return new MappingItem(sourceType, sourceName, targetType, targetName);
        }

        /// <summary>
        /// Changes this item and returns it for chaining. Calling it after ConvertValue changes
        /// UnitBehavior, but Create still uses the converter.
        /// </summary>
        public MappingItem OverrideUnit(UnitBehavior unitBehavior)
        {
            UnitBehavior = unitBehavior;
            return this;
        }

        public MappingItem ConvertValue(Func<ConverterInputModel, ConverterOutputModel> converter)
        {
            // The switch below has no case for this behavior, so converter must not be null: with
            // a null converter, Create reaches the switch and throws ArgumentOutOfRangeException.
            UnitBehavior = UnitBehavior.CustomUnitAndValueConverter;
            _converter = converter;
            return this;
        }

        public ConverterOutputModel Create(ConverterInputModel input)
        {
            if (_converter != null)
            {
                return _converter(input);
            }

            // Default path: NumericResultHelper supplies the value, decimal count and data type
            // from the raw value and its decimals.
            var numericValue = NumericResultHelper.Create(input.Value, input.NrOfDecimals);

            Unit unit;
            switch (UnitBehavior)
            {
                // Default wraps the input unit text, which may be null, in a new Unit as its
                // ShortName.
                case UnitBehavior.Default:
                    unit = new Unit
                    {
                        ShortName = input.Unit
                    };
                    break;
                // Empty sends the result with no unit object at all.
                case UnitBehavior.Empty:
                    unit = null;
                    break;
                // Any other behavior, such as CustomUnitAndValueConverter reached without a
                // converter, throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ConverterOutputModel(numericValue.Value, unit, numericValue.NumberOfDecimals, numericValue.ValueDataType);
        }
    }
}
