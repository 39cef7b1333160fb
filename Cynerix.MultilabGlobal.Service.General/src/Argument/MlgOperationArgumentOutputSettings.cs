using Cynerix.iM2.Level2.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Base class for the Tx Setup
    /// </summary>
    public abstract class MlgOperationArgumentOutputSettings : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// OnCheckMate starts true; every other trigger flag starts false.
        /// </summary>
        public MlgOperationArgumentOutputSettings()
            : base()
        {
            // default
            OnCheckMate = true;
        }
        /// <summary>
        /// Required Communication type. Other types may be simulated
        /// </summary>
        public Enums.CommunicationType RequiredCommunicationType { get; set; }

        /// <summary>
        /// Value format (Simplified full or iM²)
        /// </summary>
        public TelegramOutputType OutputTelegramType { get; set; }

        /// <summary>
        /// Telegram text per place and application type. It is not created here, so it stays null
        /// until it is assigned.
        /// </summary>
        public Dictionary<Places, Dictionary<TelegramApplicationType, string>> Telegrams { get; set; }

        /// <summary>
        /// Register Configuration
        /// </summary>
        public Register Register { get; set; }

        /// <summary>
        /// For Modbus read this is the order of how to add the 16-bit bytes:
        /// Example is a 32-bit variable: 1-2-3-4
        /// - BigEndian: 1-2-3-4
        /// - LittleEndian: 4-3-2-1
        /// - PartiallyBigEndian: 2-1-4-3
        /// - PartiallyLittleEndian: 3-4-1-2
        /// </summary>
        public ByteOrder InputRegisterByteOrder { get; set; }

        /// <summary>
        /// If True an output telegram will be send on each status change
        /// </summary>
        public bool OnStatusChange { get; set; }
        

        /// <summary>
        /// If True an output telegram will be send after final evaluation
        /// </summary>
        public bool AfterEvaluation { get; set; }

        /// <summary>
        /// If True an output telegram will be send after slope/offset calculation
        /// </summary>
        public bool AfterCalculation { get; set; }

        /// <summary>
        /// If True an output telegram will be send on each sample received from probe
        /// </summary>
        public bool OnSample { get; set; }

        /// <summary>
        /// If True an output telegram will be send on check mate
        /// </summary>
        public bool OnCheckMate { get; set; }

        public bool LinkXOnOff { get; set; }

        /// <summary>
        /// reflects the shared setting of the input telegram evaluation as required for the output
        /// </summary>
        public TelegramInputType InputType { get; set; }
    }
}
