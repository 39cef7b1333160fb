/*
 * Lists the exception codes a module reports, numbered 0 to 12 without gaps. Unlike the byte-based
 * enums here, it uses the default int base type.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus
{
    /// <summary>
    /// Exception codes reported by the module.
    /// </summary>
    internal enum ExceptionCode
    {
        /// <summary>
        /// Zero, so an unset ExceptionCode reads as no exception.
        /// </summary>
        NoException = 0,
        ApplicationTimeout = 1,
        InvalidDeviceAddress = 2,
        InvalidCommunicationSettings = 3,
        MajorUnrecoverableAppEvent = 4,
        WaitForReset = 5,
        InvalidProcessDataConfig = 6,
        InvalidApplicationResponse = 7,
        NonVolatileMemoryCheckSumError = 8,
        AsmCommunicationError = 9,
        InsufficientApplicationImplementation = 10,
        MissingSerialNumber = 11,
        CorruptFileSystem = 12
    }
}
