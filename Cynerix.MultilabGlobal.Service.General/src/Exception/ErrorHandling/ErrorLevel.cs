/*
 * Error severity from VeryLow at 0 to VeryHigh at 4, rising with the value.
 */
namespace Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling
{
    using System;

    [Serializable]
    public enum ErrorLevel
    {
        VeryLow = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        VeryHigh = 4
    }
}
