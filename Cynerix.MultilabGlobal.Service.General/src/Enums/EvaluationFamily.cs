/*
 * Families of evaluation numbered from 1, so 0 is no member.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum EvaluationFamily
    {
        Evaluated = 1,
        Calculated = 2,
        UserDefined = 3
    }
}
