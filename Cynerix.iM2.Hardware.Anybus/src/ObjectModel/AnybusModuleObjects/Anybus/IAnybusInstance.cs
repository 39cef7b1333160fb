/*
 * Declares the requests to the Anybus object instance. Each getter returns an
 * ObjectMessageDataParserWrapper typed by the value it reads, while the two setters return a plain
 * ObjectMessage.
 */
using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus
{
    /// <summary>
    /// Provides access to the instance of the Anybus object.
    /// </summary>
    internal interface IAnybusInstance : IInstanceBase
    {
        ObjectMessageDataParserWrapper<ModuleType> GetModuleType();

        ObjectMessageDataParserWrapper<string> GetSerialNumber();

        ObjectMessageDataParserWrapper<ExceptionCode> GetExceptionCode();

        ObjectMessage SetSetupComplete();

        /// <summary>
        /// Takes a ushort timeout from 0 to 65535, the same type that GetApplicationWatchDogTimeout
        /// returns.
        /// </summary>
        ObjectMessage SetApplicationWatchDogTimeout(ushort timeout);

        ObjectMessageDataParserWrapper<ushort> GetApplicationWatchDogTimeout();

        ObjectMessageDataParserWrapper<string> GetFirmwareVersion();
    }
}
