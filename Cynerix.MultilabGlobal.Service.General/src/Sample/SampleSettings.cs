/*
 * Keeps the acquisition settings for each channel of each place, packs them into a 12-byte block,
 * and stores the CRC of that block as a checksum. IsSampleValid compares an incoming checksum with
 * the stored one, so StoreNewSettings or ResetSettings must run for a place and channel before any
 * sample from it can pass. Every entry lives in one static dictionary keyed by place and then by
 * channel number. Writers and GetSettings lock that dictionary; IsSampleValid reads it without a
 * lock. GetSettings unpacks ThSetting and Gain into an immutable ConfiguredSettings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Cryptography;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;



namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    public class SampleSettings
    {
        public int ChannelNumber { get; set; }
        public UInt16 CalculatedChecksum { get; set; }
        public bool IsTier123 { get; set; }
        public byte ThSetting { get; set; }
        public byte Gain { get; set; }
        public byte SampleRate { get; set; }
        public byte BurnoutEnabled { get; set; }
        public UInt16 BurnoutVoltage { get; set; }
        public Int16 BurnoutVoltageSinged { get; set; }
        public byte DdlEnabled { get; set; }

        /// <summary>
        /// Builds the block that the checksum is computed over. Both branches return 12 bytes with
        /// bytes 7 to 11 zero, so only the fields copied in below affect the checksum.
        /// </summary>
        public byte[] GetSettingBytes()
        {
            byte[] bytes = null;

            // In tier mode ThSetting and SampleRate are left out as zeros and the signed burnout
            // voltage is used. Changing those two fields then leaves the checksum the same.
            if (this.IsTier123)
            {
                bytes = new byte[12];

                bytes[0] = 0x00;
                bytes[1] = Gain;
                bytes[2] = 0x00;
                bytes[3] = BurnoutEnabled;
                // BitConverter uses the machine's byte order, so on a little-endian host byte 4 is
                // the low byte and byte 5 the high byte. For example, -2 (0xFFFE) gives 0xFE and
                // then 0xFF.
                bytes[4] = BitConverter.GetBytes(BurnoutVoltageSinged)[0];
                bytes[5] = BitConverter.GetBytes(BurnoutVoltageSinged)[1];
                bytes[6] = DdlEnabled;
                bytes[7] = 0x00;
                bytes[8] = 0x00;
                bytes[9] = 0x00;
                bytes[10] = 0x00;
                bytes[11] = 0x00;
            }
            else
            {
                bytes = new byte[12];

                bytes[0] = ThSetting;
                bytes[1] = Gain;
                bytes[2] = SampleRate;
                bytes[3] = BurnoutEnabled;
                // Same layout as the tier branch, but with the unsigned voltage. For example, 1000
                // (0x03E8) gives 0xE8 and then 0x03 on a little-endian host.
                bytes[4] = BitConverter.GetBytes(BurnoutVoltage)[0];
                bytes[5] = BitConverter.GetBytes(BurnoutVoltage)[1];
                bytes[6] = DdlEnabled;
                bytes[7] = 0x00;
                bytes[8] = 0x00;
                bytes[9] = 0x00;
                bytes[10] = 0x00;
                bytes[11] = 0x00;
            }

            return bytes;
        }
    }

    public static class SampleSettingsManager
    {
        /// <summary>
        /// Outer key is the place and inner key the channel number. Each value is the live
        /// SampleSettings object, which StoreNewSettings changes in place.
        /// </summary>
        private static ConcurrentDictionary<Places, ConcurrentDictionary<int, SampleSettings>> _currentSampleSettings = new ConcurrentDictionary<Places, ConcurrentDictionary<int, SampleSettings>>();

        
        /// <summary>
        /// Hashes the packed bytes and reads the first two bytes of the hash as a UInt16 in machine
        /// byte order.
        /// </summary>
        private static UInt16 CalculateChecksum(SampleSettings setting)
        {
            SampleCrc sampleCrc = new SampleCrc();
            return BitConverter.ToUInt16(sampleCrc.ComputeHash(setting.GetSettingBytes()), 0);
        }


        /// <summary>
        /// Returns false when nothing is stored for the place or channel, or when the checksums
        /// differ. A channel that has never been reset or configured therefore rejects every
        /// sample.
        /// </summary>
        public static bool IsSampleValid(Places place, int channelNumber, UInt16 receivedChecksum)
        {
            // Is there a setting for this sample?
            if (!_currentSampleSettings.ContainsKey(place)
                || !_currentSampleSettings[place].ContainsKey(channelNumber)
                || _currentSampleSettings[place][channelNumber].CalculatedChecksum != receivedChecksum)
                return false;
            return true;
        }

        /// <summary>
        /// Replaces any stored entry with an all-default one: numeric fields zero and IsTier123
        /// false. Its checksum is the CRC of the non-tier block, which is all zeros.
        /// </summary>
        public static void ResetSettings(Places place, int channelNumber)
        {
            lock (_currentSampleSettings)
            {
                SampleSettings settings = new SampleSettings();

                settings.ChannelNumber = channelNumber;
                // The checksum has to be computed before the entry is published, so that
                // IsSampleValid never compares against the default value 0.
                settings.CalculatedChecksum = CalculateChecksum(settings);

                // The lock makes this check and the add run as one step with respect to other
                // writers. Without it, two writers could each add their own inner dictionary.
                if (!_currentSampleSettings.ContainsKey(place))
                    _currentSampleSettings.TryAdd(place, new ConcurrentDictionary<int, SampleSettings>());

                if (!_currentSampleSettings[place].ContainsKey(channelNumber))
                    _currentSampleSettings[place].TryAdd(channelNumber, settings);
                else
                    _currentSampleSettings[place][channelNumber] = settings;
            }
        }

        /// <summary>
        /// Merges the given pairs into the stored settings, or into new defaults if none are
        /// stored. It then recomputes the checksum and stores the result.
        /// </summary>
        public static void StoreNewSettings(Places place, int channelNumber, params KeyValuePair<SettingVariableName, object>[] settings)
        {
            lock (_currentSampleSettings)
            {
                SampleSettings currentSettings = null;

                // An existing entry is taken by reference, so the fields set below change the
                // object that IsSampleValid and GetSettings already see.
                if (_currentSampleSettings.ContainsKey(place)
                    && _currentSampleSettings[place].ContainsKey(channelNumber))
                    currentSettings = _currentSampleSettings[place][channelNumber];
                else
                    currentSettings = new SampleSettings();

                currentSettings.ChannelNumber = channelNumber;

                // Pairs apply in order, so a key that appears twice keeps its last value. Keys not
                // listed in the switch are ignored.
                foreach (KeyValuePair<SettingVariableName, object> pair in settings)
                {
                    switch (pair.Key)
                    {
                        case SettingVariableName.BurnoutEnabled:
                            // These casts unbox, so each value must be boxed as exactly the
                            // field's type: byte, ushort, Int16 or bool. For example, a boxed int
                            // 5 for Gain throws InvalidCastException.
                            currentSettings.BurnoutEnabled = (byte)pair.Value;
                            break;
                        case SettingVariableName.BurnoutVoltage:
                            currentSettings.BurnoutVoltage = (ushort)pair.Value;
                            break;
                        case SettingVariableName.DDLEnabled:
                            currentSettings.DdlEnabled = (byte)pair.Value;
                            break;
                        case SettingVariableName.Gain:
                            currentSettings.Gain = (byte)pair.Value;
                            break;
                        case SettingVariableName.SampleRate:
                            currentSettings.SampleRate = (byte)pair.Value;
                            break;
                        case SettingVariableName.TempTable:
                            currentSettings.ThSetting = (byte)pair.Value;
                            break;
                        case SettingVariableName.BurnoutVoltageSinged:
                            currentSettings.BurnoutVoltageSinged = (Int16)pair.Value;
                            break;
                        case SettingVariableName.IsTier123:
                            currentSettings.IsTier123 = (bool)pair.Value;
                            break;
                        default:
                            break;
                    }
                }
                // Runs after every pair is applied, so the stored checksum matches the final field
                // values.
                currentSettings.CalculatedChecksum = CalculateChecksum(currentSettings);

                if (!_currentSampleSettings.ContainsKey(place))
                    _currentSampleSettings.TryAdd(place, new ConcurrentDictionary<int, SampleSettings>());

                if (!_currentSampleSettings[place].ContainsKey(channelNumber))
                    _currentSampleSettings[place].TryAdd(channelNumber, currentSettings);
                else
                    _currentSampleSettings[place][channelNumber] = currentSettings;
            }
        }

        /// <summary>
        /// Decodes the stored settings under the lock. When no entry exists it decodes defaults:
        /// ThSetting 0 gives type B, scale IPTS_48, Celsius and no cold junction, and Gain 0 gives
        /// no temperature conversion.
        /// </summary>
        public static ConfiguredSettings GetSettings(Places place, int channelNumber)
        {
            lock (_currentSampleSettings)
            {
                SampleSettings settings = null;
                if (_currentSampleSettings.ContainsKey(place)
                    && _currentSampleSettings[place].ContainsKey(channelNumber))
                {
                    settings = _currentSampleSettings[place][channelNumber];
                }
                else
                    settings = new SampleSettings();

                // The sections split the byte into bits 0-3 (thermocouple code), bits 4-5 (scale),
                // bit 6 (unit) and bit 7 (cold junction). For example, ThSetting 0x93 gives code 3
                // (K), scale 1 (IPTS_68), unit 0 (Celsius) and cold junction 1 (enabled).
                BitVector32.Section sectionData1 = BitVector32.CreateSection(15);
                BitVector32.Section sectionData2 = BitVector32.CreateSection(2, sectionData1);
                BitVector32.Section sectionData3 = BitVector32.CreateSection(1, sectionData2);
                BitVector32.Section sectionData5 = BitVector32.CreateSection(1, sectionData3);

                BitVector32 vect = new BitVector32(settings.ThSetting);

                ThermoCoupleType thermoCoupleType = ThermoCoupleType.None;
                // Only codes 0, 3, 5 and 6 are mapped; any other code in 0-15 stays None.
                switch (vect[sectionData1])
                {
                    case 0:
                        thermoCoupleType = ThermoCoupleType.B;
                        break;
                    case 3:
                        thermoCoupleType = ThermoCoupleType.K;
                        break;
                    case 5:
                        thermoCoupleType = ThermoCoupleType.R;
                        break;
                    case 6:
                        thermoCoupleType = ThermoCoupleType.S;
                        break;
                    default:
                        break;
                }

                TemperatureScale scale = TemperatureScale.GS_NOSCALE;
                // The two bits allow values 0 to 3; 3 has no case and stays GS_NOSCALE.
                switch (vect[sectionData2])
                {
                    case 0:
                        scale = TemperatureScale.GS_IPTS_48;
                        break;
                    case 1:
                        scale = TemperatureScale.GS_IPTS_68;
                        break;
                    case 2:
                        scale = TemperatureScale.GS_ITS_90;
                        break;
                    default:
                        break;
                }

                // Any nonzero Gain counts as needing temperature conversion. The unit bit picks
                // Celsius for 0 and Fahrenheit for 1.
                ConfiguredSettings configSettings = new ConfiguredSettings(
                    needsTempConversion: (settings.Gain == 0)? false : true,
                    cjEnabled: (vect[sectionData5] == 1)? true : false,
                    tempUnit: (vect[sectionData3] == 0) ? TemperatureModeEnum.Celsius : TemperatureModeEnum.Fahrenheit, 
                    thermoCoupleType: thermoCoupleType,
                    tempScale: scale);

                return configSettings;
            }
        }
    }

    /// <summary>
    /// The setters are private, so values are fixed once the constructor has run.
    /// </summary>
    public class ConfiguredSettings
    {
        public bool NeedsTempConversion { get; private set; }
        public bool CjEnabled { get; private set; }
        public TemperatureModeEnum TempUnit { get; private set; }
        public ThermoCoupleType ThermoCoupleType { get; private set; }
        public TemperatureScale TemperatureScale { get; private set; }

        public ConfiguredSettings(
            bool needsTempConversion,
            bool cjEnabled,
            TemperatureModeEnum tempUnit,
            ThermoCoupleType thermoCoupleType,
            TemperatureScale tempScale
            )
        {
            this.NeedsTempConversion = needsTempConversion;
            this.CjEnabled = cjEnabled;
            this.TempUnit = tempUnit;
            this.ThermoCoupleType = thermoCoupleType;
            this.TemperatureScale = tempScale;
        }
    }

}
