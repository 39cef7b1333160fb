/*
 * Builds the output-communication configuration for each place and sends it to the instrument
 * client through MlgClientManager. The parameterless DispatchSettings sends a "configuring"
 * operation, dispatches Place1 and then Place2, and finishes with a "configured" operation. The
 * per-place overload filters the active communications and asks GetOutputSettingsArgument to load
 * the stored settings row for each communication's type and map it into a typed operation
 * argument. StopAll sends one Level2 stop operation. AreEqual compares two communication snapshots
 * regardless of their order. The class keeps no state, so every call reads the current
 * configuration again from SystemConfigurator and the static lookups.
 */
namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;

    using Cynerix.MultilabGlobal.Service.General;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.MultilabGlobal.Clients.Classes;

    /// <summary>
    /// Has no fields; every method works from the configuration and database lookups as they are at
    /// the time of the call.
    /// </summary>
    public static class LevelTwoManager
    {
        /// <summary>
        /// Runs the steps strictly in order: configuring, Place1, Place2, configured. Nothing
        /// catches exceptions around the two place dispatches, so if either one throws, the
        /// configured operation is never sent.
        /// </summary>
        public static void DispatchSettings()
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSettingsConfiguring());
            DispatchSettings(Places.Place1);
            DispatchSettings(Places.Place2);
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSettingsConfigured());
        }

        public static void DispatchSettings(Places place)
        {
            // Only communications that are active and whose type is not Unknown are dispatched.
            // FindAll returns a new list, so ForEach walks that filtered copy rather than the live
            // settings list.
            SystemConfigurator.Instance.CurrentCommunicationSettings.FindAll(c => c.IsActive && c.CommunicationType != CommunicationType.Unknown).ForEach(
                c =>
                    {
                        var sendOrder = true;
                        // BCD outputs are dispatched for Place1 only. For example, with an active
                        // BCD2 and an active Serial communication, Place1 sends two arguments and
                        // Place2 sends only the Serial one.
                        if (c.CommunicationType == CommunicationType.BCD1 || c.CommunicationType == CommunicationType.BCD2)
                        {
                            if (place != Places.Place1)
                            {
                                sendOrder = false;
                            }
                        }

                        if (sendOrder)
                        {
                            // The result is executed exactly as returned. This includes null when
                            // no settings row exists for the communication or its type has no case
                            // below.
                            MlgClientManager.Instance.Execute(GetOutputSettingsArgument(place, c.CommunicationId));
                        }
                    });
        }

        /// <summary>
        /// Reloads the communication by id instead of using the filtered object, attaches its
        /// register, then chooses the argument class from CommunicationType. Each branch leaves the
        /// result null when its settings lookup returns null, and any type without a case also
        /// returns null. After the switch, results that derive from
        /// MlgOperationArgumentOutputSettings also get OnCheckMate and InputType.
        /// </summary>
        private static MlgOperationArgumentBase GetOutputSettingsArgument(Places place, int communicationId)
        {
            MlgOperationArgumentBase argument = null;
            var communication = Communication.SelectById(communicationId);
            // The register is attached here so that the Profibus, Profinet, ProfinetLN, EthernetIp
            // and ModbusTcp branches can pass it on. The Serial, Ethernet, mA, BCD and Modbus RTU
            // branches set Register to null instead.
            communication.Register = Register.GetRegisterByCommunicationId(communicationId);
            switch (communication.CommunicationType)
            {
                case CommunicationType.Serial:
                    // Serial settings are fetched with SelectById using the communication id. Most
                    // other types use SelectByCommunicationId.
                    var serialSettings = SerialSetting.SelectById(communication.CommunicationId);
                    if (serialSettings != null)
                    {
                        // Stored integer ids are cast directly to the System.IO.Ports Handshake
                        // and Parity enums and to Protocol and SerialModes, so the stored values
                        // must match those enum values. Stop bits go through a lookup helper
                        // instead of a cast. OutputTelegramType is fixed to Telegrams whatever the
                        // communication record says.
                        argument = new MlgOperationArgumentOutputSettingsSerial
                                       {
                                           AfterCalculation = serialSettings.AfterCalculation,
                                           AfterEvaluation = serialSettings.AfterEvaluation,
                                           BaudRate = serialSettings.BaudRateId,
                                           Checksum = serialSettings.Checksum,
                                           COMPort = serialSettings.COMPort,
                                           CtsActive = serialSettings.CtsActive,
                                           DataBit = serialSettings.DataBit,
                                           Handshake = (Handshake)serialSettings.HandshakeId,
                                           LinkXOnOff = serialSettings.LinkXOnOff,
                                           OnStatusChange = serialSettings.OnStatusChange,
                                           OnSample = serialSettings.OnSample,
                                           Parity = (Parity)serialSettings.ParityId,
                                           Place = place,
                                           Protocol = (Protocol)serialSettings.Protocol,
                                           RtsActive = serialSettings.RtsActive,
                                           RxActive = serialSettings.RxActive,
                                           StopBits = SerialStopBit.GetStopBitsFromSerialStopBitId(serialSettings.StopBitId),
                                           TxActive = serialSettings.TxActive,
                                           SerialMode = (MlgOperationArgumentOutputSettingsSerial.SerialModes)serialSettings.SerialModeId,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           HighPriority = serialSettings.HighPriority,
                                           SendDBNr = serialSettings.SendDBNr,
                                           RemoteDBNr = serialSettings.RemoteDBNr,
                                           OutputTelegramType = TelegramOutputType.Telegrams,
                                           Register = null
                                       };
                    }

                    break;
                case CommunicationType.Ethernet:
                    var ethernetSettings = EthernetSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (ethernetSettings != null)
                    {
                        // Creating the IPEndPoint throws if the stored port is outside the valid
                        // port range, and that exception ends the whole dispatch. Here
                        // OutputTelegramType is fixed to Telegrams, as in the serial branch.
                        argument = new MlgOperationArgumentOutputSettingsTCP
                                       {
                                           AfterCalculation = ethernetSettings.AfterCalculation,
                                           AfterEvaluation = ethernetSettings.AfterEvaluation,
                                           IP = new IPEndPoint(ethernetSettings.IPAddress, ethernetSettings.Port),        
                                           LinkXOnOff = ethernetSettings.LinkXOnOff,
                                           Mode = (MlgOperationArgumentOutputSettingsTCP.TCPMode)ethernetSettings.Mode,
                                           OnStatusChange = ethernetSettings.OnStatusChange,
                                           OnSample = ethernetSettings.OnSample,
                                           Place = place,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           OutputTelegramType = TelegramOutputType.Telegrams,
                                           Register = null
                                       };
                    }

                    break;
                // Both Profibus slots share one mapping. RequiredCommunicationType records which
                // slot (Profibus1 or Profibus2) the argument belongs to.
                case CommunicationType.Profibus1:
                case CommunicationType.Profibus2:
                    var profibusSettings = ProfibusSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (profibusSettings != null)
                    {
                        // Telegram output type, register and input byte order come from the
                        // communication record, not from the Profibus settings row.
                        argument = new MlgOperationArgumentOutputSettingsProfibus
                                       {
                                           AfterCalculation = profibusSettings.AfterCalculation,
                                           AfterEvaluation = profibusSettings.AfterEvaluation,
                                           LinkXOnOff = profibusSettings.LinkXOnOff,
                                           OnStatusChange = profibusSettings.OnStatusChange,
                                           OnSample = profibusSettings.OnSample,
                                           Place = place,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           RequiredCommunicationType = communication.CommunicationType,
                                           OutputTelegramType = communication.OutputTelegramType,
                                           Register = communication.Register,
                                           InputRegisterByteOrder = communication.InputRegisterByteOrder
                                       };
                    }

                    break;
                // Profinet1 and Profinet2 share one mapping. As with Profibus, the slot travels in
                // RequiredCommunicationType and the register data comes from the communication
                // record.
                case CommunicationType.Profinet1:
                case CommunicationType.Profinet2:
                    var profinetSettings = ProfinetSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (profinetSettings != null)
                    {
                        argument = new MlgOperationArgumentOutputSettingProfinet
                                       {
                                           AfterCalculation = profinetSettings.AfterCalculation,
                                           AfterEvaluation = profinetSettings.AfterEvaluation,
                                           LinkXOnOff = profinetSettings.LinkXOnOff,
                                           OnStatusChange = profinetSettings.OnStatusChange,
                                           OnSample = profinetSettings.OnSample,
                                           Place = place,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           RequiredCommunicationType = communication.CommunicationType,
                                           OutputTelegramType = communication.OutputTelegramType,
                                           Register = communication.Register,
                                           InputRegisterByteOrder = communication.InputRegisterByteOrder
                                       };
                    }
                    
                    break;
                case CommunicationType.ProfinetLN:
                    // ProfinetLN reads the same ProfinetSetting lookup as Profinet1/2 but builds a
                    // different argument class, MlgOperationArgumentOutputSettingProfinetL.
                    var profinetlnSettings = ProfinetSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (profinetlnSettings != null)
                    {
                        argument = new MlgOperationArgumentOutputSettingProfinetL
                                   {
                                       AfterCalculation = profinetlnSettings.AfterCalculation,
                                       AfterEvaluation = profinetlnSettings.AfterEvaluation,
                                       LinkXOnOff = profinetlnSettings.LinkXOnOff,
                                       OnStatusChange = profinetlnSettings.OnStatusChange,
                                       OnSample = profinetlnSettings.OnSample,
                                       Place = place,
                                       Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                       RequiredCommunicationType = communication.CommunicationType,
                                       OutputTelegramType = communication.OutputTelegramType,
                                       Register = communication.Register,
                                       InputRegisterByteOrder = communication.InputRegisterByteOrder
                                   };
                    }

                    break;
                case CommunicationType.EthernetIp:
                    var ethernetIpSettings = EthernetIpSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (ethernetIpSettings != null)
                    {
                        // EthernetIp, like ModbusTcp below, carries no RequiredCommunicationType,
                        // because each of them has only one enum value.
                        argument = new MlgOperationArgumentOutputSettingsEthernetIp
                                       {
                                           AfterCalculation = ethernetIpSettings.AfterCalculation,
                                           AfterEvaluation = ethernetIpSettings.AfterEvaluation,
                                           LinkXOnOff = ethernetIpSettings.LinkXOnOff,
                                           OnStatusChange = ethernetIpSettings.OnStatusChange,
                                           OnSample = ethernetIpSettings.OnSample,
                                           Place = place,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           OutputTelegramType = communication.OutputTelegramType,
                                           Register = communication.Register,
                                           InputRegisterByteOrder = communication.InputRegisterByteOrder
                                       };
                    }

                    break;
                case CommunicationType.ModbusTcp:
                    var modbusTCPSettings = ModbusTcpSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (modbusTCPSettings != null)
                    {
                        argument = new MlgOperationArgumentOutputSettingsModbusTcp
                                       {
                                           AfterCalculation = modbusTCPSettings.AfterCalculation,
                                           AfterEvaluation = modbusTCPSettings.AfterEvaluation,
                                           LinkXOnOff = modbusTCPSettings.LinkXOnOff,
                                           OnStatusChange = modbusTCPSettings.OnStatusChange,
                                           OnSample = modbusTCPSettings.OnSample,
                                           Place = place,
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           OutputTelegramType = communication.OutputTelegramType,
                                           Register = communication.Register,
                                           InputRegisterByteOrder = communication.InputRegisterByteOrder
                                       };
                    }

                    break;
                case CommunicationType.MaOut1:
                case CommunicationType.MaOut2:
                    var maOutputSettings = MilliAmpOutSetting.SelectByCommunicationId(communication.CommunicationId);
                    if (maOutputSettings != null)
                    {
                        // mA outputs pass the whole settings object instead of copying fields. All
                        // four trigger flags are false, no Place is assigned, and telegram output
                        // is marked NotSupported.
                        argument = new MlgOperationArgumentOutputSettingsMaOut
                                       {
                                           Settings = maOutputSettings,
                                           CommunicationType = communication.CommunicationType,
                                           OnSample = false,
                                           OnStatusChange = false,
                                           AfterEvaluation = false,
                                           AfterCalculation = false,
                                           OutputTelegramType = TelegramOutputType.NotSupported,
                                           Register = null
                                       };
                    }

                    break;
                case CommunicationType.BCD1:
                case CommunicationType.BCD2:
                    var bcdSettings = BcdOutputSettings.SelectByCommunicationId(communication.CommunicationId);
                    if (bcdSettings != null)
                    {
                        // For BCD, AfterCalculation is the only trigger set to true. Because
                        // DispatchSettings sends BCD only for Place1, BCD settings are sent once
                        // per full dispatch. No Place is assigned.
                        argument = new MlgOperationArgumentOutputSettingsBcd
                                       {
                                           Settings = bcdSettings,
                                           OnSample = false,
                                           OnStatusChange = false,
                                           AfterEvaluation = false,
                                           AfterCalculation = true,
                                           OutputTelegramType = TelegramOutputType.NotSupported,
                                           Register = null,
                                           CommunicationType = communication.CommunicationType
                                       };
                    }

                    break;
                case CommunicationType.ModbusRtu1:
                    // Only ModbusRtu1 has a case, and it fetches its settings with SelectById. The
                    // telegram string is still filled in, even though OutputTelegramType is
                    // NotSupported.
                    var modbusRTUSettings = ModbusRtuSetting.SelectById(communication.CommunicationId);
                    if (modbusRTUSettings != null)
                    {
                        argument = new MlgOperationArgumentOutputSettingsModbusRtu
                                       {
                                           AfterCalculation = modbusRTUSettings.AfterCalculation,
                                           AfterEvaluation = modbusRTUSettings.AfterEvaluation,
                                           BaudRate = modbusRTUSettings.BaudRateId,
                                           COMPort = modbusRTUSettings.COMPort,
                                           DataBit = modbusRTUSettings.DataBit,
                                           Handshake = (Handshake)modbusRTUSettings.HandshakeId,
                                           OnStatusChange = modbusRTUSettings.OnStatusChange,
                                           OnSample = modbusRTUSettings.OnSample,
                                           Parity = (Parity)modbusRTUSettings.ParityId,
                                           Place = place,
                                           StopBits = SerialStopBit.GetStopBitsFromSerialStopBitId(modbusRTUSettings.StopBitId),
                                           Telegrams = ApplicationTelegram.GetTelegramString(communicationId),
                                           CommunicationType = communication.CommunicationType,
                                           SlaveId = modbusRTUSettings.SlaveId,
                                           OutputTelegramType = TelegramOutputType.NotSupported,
                                           Register = null
                                       };
                    }

                    break;
                case CommunicationType.DigitalIn:
                    // DigitalIn needs no settings lookup, so this branch never returns null.
                    // ProcessDivarInput is the opposite of UseForLanceInput.
                    argument = new MlgOperationArgumentOutputSettingsDigitalIn
                               {
                                   ProcessDivarInput = !communication.UseForLanceInput
                               };
                    break;
            }

            // The as cast gives null both for a null argument and for argument classes that do not
            // derive from MlgOperationArgumentOutputSettings, and both cases skip the assignments
            // below.
            var outputSettings = argument as MlgOperationArgumentOutputSettings;
            if (outputSettings != null)
            {
                // OnCheckMate is the negation of this place's OnlyOnCorrectCalibrationValue
                // parameter. When that parameter is true for Place2, Place2 arguments get
                // OnCheckMate false. The value is read per place, so Place1 and Place2 arguments
                // can differ.
                outputSettings.OnCheckMate = !SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.OnlyOnCorrectCalibrationValue);
                outputSettings.InputType = communication.InputType;
            }

            return argument;
        }

        /// <summary>
        /// Sends a single stop operation that carries no place, unlike the settings dispatch.
        /// </summary>
        public static void StopAll()
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
        }

        /// <summary>
        /// Returns true when both snapshots are null and false when only one is null. Otherwise it
        /// sorts copies by Name and compares items at the same index with CustomEquals. For
        /// example, [A, B] against [B, A] compares A with A and B with B, and is equal when both
        /// pairs pass CustomEquals.
        /// </summary>
        public static bool AreEqual(IEnumerable<Communication> snapshot1, IEnumerable<Communication> snapshot2)
        {
            if (snapshot1 == null)
            {
                return snapshot2 == null;
            }

            // snapshot1 is known to be non-null here, so this returns false whenever snapshot2 is
            // null.
            if (snapshot2 == null)
            {
                return snapshot1 == null;
            }

            // Count() may enumerate each sequence. A difference in length ends the comparison
            // before any copying or sorting.
            if (snapshot1.Count() != snapshot2.Count())
            {
                return false;
            }

            // Sorting works on these copies, so the callers' collections keep their order.
            var config1 = new List<Communication>(snapshot1);
            var config2 = new List<Communication>(snapshot2);

            // string.CompareTo compares using the current culture, and it throws if the left
            // item's Name is null. List.Sort is not stable, so items that share a Name can end up
            // paired in either order.
            Comparison<Communication> compCommunications = (x, y) => x.Name.CompareTo(y.Name);

            config1.Sort(compCommunications);
            config2.Sort(compCommunications);

            // After sorting, items are paired by position. The first pair that fails CustomEquals
            // makes the result false.
            for (var i = 0; i < config1.Count; i++)
            {
                var comm1 = config1[i];
                var comm2 = config2[i];

                if (!comm1.CustomEquals(comm2))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
