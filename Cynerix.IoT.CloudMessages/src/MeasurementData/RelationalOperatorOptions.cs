/*
 * Defines the relational operators as symbol strings, with Different written as "!=". The record
 * holds only these constants and no instance data.
 */
namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    public record RelationalOperatorOptions
    {
        public const string Equal = "=";
        public const string Less = "<";
        public const string LessOrEqual = "<=";
        public const string Greater = ">";
        public const string GreaterOrEqual = ">=";
        public const string Different = "!=";
    }
}
