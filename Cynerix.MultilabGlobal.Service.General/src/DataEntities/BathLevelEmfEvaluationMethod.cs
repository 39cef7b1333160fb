/*
 * Evaluation choices derived from, and written back to, two quality flags.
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
