using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// Writes each place's bath-level parameters one PLC variable at a time; parameter IDs not
    /// listed in the switch are skipped.
    /// </summary>
    public class BathLevelConfigurator
    {
        /// <summary>
        /// Sets the bath level parameters.
        /// </summary>
        public static void SetBathLevelParameters()
        {
            // A missing ConnectDAQ setting leaves DAQ off, so nothing is written; a value that is
            // not "true" or "false" makes bool.Parse throw.
            bool isDAQAvailable = false;

            if (ConfigurationManager.AppSettings["ConnectDAQ"] != null)
            {
                isDAQAvailable = bool.Parse(ConfigurationManager.AppSettings["ConnectDAQ"].ToString());
            }

            if (isDAQAvailable == true)
            {
                foreach (KeyValuePair<Places, CustomCollections.SerializableDictionary<int, UsedParameter>> placeValues in SystemConfigurator.Instance.GetCurrentParameterValues)
                {
                    // Only the IDs present for a place are written, so a missing ID leaves the PLC
                    // value unchanged instead of failing.
                    foreach (KeyValuePair<int, UsedParameter> values in placeValues.Value)
                    {
                        string varName = string.Empty;
                        object finalValue = null;
                        // Each ID reads one typed field (bit, decimal or integer); if that field
                        // has no value, .Value throws and the remaining parameters are not
                        // written.
                        switch (values.Key)
                        {
                            case 74://Bath State Bath Level is Enable
                                varName = string.Format(".IN_Bath_Level_Enabled[{0}]", (int)placeValues.Key);
                                finalValue = values.Value.ParamBitValue.Value;
                                break;
                            case 75://Bath State Bath Level Temp rise
                                varName = string.Format(".IN_Bath_Level_Temp_Rise[{0}]", (int)placeValues.Key);
                                // Temperatures are sent multiplied by 1000 as a decimal, e.g. 1.25
                                // is sent as 1250; the boxed decimal goes to WriteAny as is.
                                finalValue = values.Value.ParamDecimalValue.Value * 1000;
                                break;
                            case 76://Bath State Bath Level Max temperature drop
                                varName = string.Format(".IN_Bath_Level_Temp_Max_Drop[{0}]", (int)placeValues.Key);
                                finalValue = values.Value.ParamDecimalValue.Value * 1000;
                                break;
                            case 77://Bath State Bath Level Temp Rise Max
                                varName = string.Format(".IN_Bath_Level_Temp_Max_Temp[{0}]", (int)placeValues.Key);
                                finalValue = values.Value.ParamDecimalValue.Value * 1000;
                                break;
                            case 78://Bath State Bath Level Temp Delay time
                                varName = string.Format(".IN_Bath_Level_Temp_Delay[{0}]", (int)placeValues.Key);
                                // The delay is sent unscaled, unlike the temperature values.
                                finalValue = values.Value.ParamDecimalValue.Value;
                                break;
                            case 79://Bath State Bath Level Temp Rise Max window length
                                varName = string.Format(".IN_Bath_Level_Temp_Window_Length[{0}]", (int)placeValues.Key);
                                // Window length is an integer count and is sent as an int, not a
                                // decimal.
                                finalValue = values.Value.ParamIntegerValue.Value;
                                break;
                            case 80://Bath State Bath Level Temp Rise Min Temp
                                varName = string.Format(".IN_Bath_Level_Temp_Min_Temp[{0}]", (int)placeValues.Key);
                                finalValue = values.Value.ParamDecimalValue.Value * 1000;
                                break;
                            default:
                                varName = string.Empty;
                                break;
                        }

                        // An empty name means an unrecognised ID, and finalValue is still null
                        // then, so the write is skipped.
                        if (string.IsNullOrEmpty(varName) == false)
                        {
                            AdsManager.WriteAny(801, varName, finalValue);
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------------------------------------------------

        /// <summary>
        /// Links the place channels to the current instrument's place. This is needed for the NOS ventilation to search in the right place.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public static void LinkPlaceChannels(DataSourceConfiguration configuration)
        {
            // Channels take column indexes 0, 1, ... in enumeration order, so that order decides
            // which sub-place each channel fills; with more than two entries the index passes the
            // two columns that InitializePlaceConfig clears.
            int i = 0;
            foreach (PlcChannelConfig placeChannelConfigEntity in configuration.DetailConfiguration)
            {
                PlcChannelConfig localInstancePlaceChannelConfigEntity = placeChannelConfigEntity;
                AdsManager.WriteAny(
                    801,
                    string.Format(".IN_Place_Config[{0},{1}]", (int)configuration.PlaceConfiguration.PlaceEnumValue, i++),
                    (ushort)localInstancePlaceChannelConfigEntity.ChannelNumber);
            }
        }

        //-------------------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes the place configuration array.
        /// Initialize the Place and Sub Place configuration array with "-1" since,
        /// NOS ventilation state  is using Place and SubPlace to calculate the activte channel ID.
        /// This is needed because the ventilation will be activated from the start.
        /// </summary>
        public static void InitializePlaceConfig()
        {

            // These bounds must match the .IN_Place_Config dimensions; -1 marks a slot with no
            // channel, so this must run before LinkPlaceChannels or it will erase the linked
            // channels.
            int numberOfRows = 2,
            numberOfColumns = 2;

            for (int p = 0; p < numberOfRows; p++)
            {
                for (int s = 0; s < numberOfColumns; s++)
                {
                    AdsManager.WriteAny(
                            801,
                            string.Format(".IN_Place_Config[{0},{1}]", p, s),
                            (short)-1);

                }
            }
        }

        //-------------------------------------------------------------------------------------------------
    }
}
