/*
 * Measurement kind: CheckMate is 0 and so the default, Normal 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MeasurementType
    {
        CheckMate = 0,
        Normal = 1
    }
}
