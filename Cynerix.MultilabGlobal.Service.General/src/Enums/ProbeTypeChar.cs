/*
 * Probe type letters with explicit codes; N and D equal their ASCII values.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum ProbeTypeChar
    {
        N = 78,
        T = 2,
        O = 1,
        C = 5,
        L = 4,
        E = 7,
        D = 68,
        S = 3
    }
}
