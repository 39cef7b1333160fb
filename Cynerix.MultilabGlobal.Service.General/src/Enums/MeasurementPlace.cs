/*
 * Measurement places A and B, as 0 and 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MeasurementPlace
    {
        A = 0,
        B = 1
    }
}
