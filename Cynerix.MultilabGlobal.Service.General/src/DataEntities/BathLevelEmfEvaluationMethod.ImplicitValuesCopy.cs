/*
 * Implicit values apply: Quality1AndQuality2 is 0, Quality1 is 1, Quality2 is 2.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public enum BathLevelEmfEvaluationMethod
    {
        Quality1AndQuality2,
        Quality1,
        Quality2
    }
}
