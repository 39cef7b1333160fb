/*
 * Conditions an assertion can check: true, false, null or not null.
 */
namespace Cynerix.MultilabGlobal.Service.General.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
