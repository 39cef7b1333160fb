/*
 * Error codes: the first four take 0 to 3, and NoEval jumps to 6.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum MlgIIIError
    {
        NoCJC,
        TCBreak,     
        OOR,
        HWERR,
        NoEval = 6
    }
}
