using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>Client-side views of 031 communication settings.</summary>
    public static class CommunicationExtensions
    {
        /// <summary>
        /// The communication writes registers instead of telegrams (the client's former
        /// UseForRegisters flag; 031 keeps this as OutputTelegramType Register/RegisterQuikTap).
        /// </summary>
        public static bool UsesRegisters(this Communication communication)
        {
            return communication.OutputTelegramType == TelegramOutputType.Register
                   || communication.OutputTelegramType == TelegramOutputType.RegisterQuikTap;
        }
    }
}
