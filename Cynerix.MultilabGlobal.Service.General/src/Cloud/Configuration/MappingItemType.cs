/*
 * Declares how a mapping treats units and whether a mapped item is evaluated or calculated.
 */
namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration
{
    public enum UnitBehavior
    {
        Default = 0,
        Empty = 1,
        CustomUnitAndValueConverter = 2
    }

    public enum MappingType
    {
        Evaluation = 0,
        Calculation = 1
    }    
}
