/*
 * Reads the per-place bath level EMF parameters from the system configuration and writes them to
 * the controller over ADS port 801, one struct per place, but only when the ConnectDAQ app setting
 * is true. It also fills a shared place/channel array: InitializePlaceConfig sets every slot in a
 * 2-by-2 grid to -1, and LinkPlaceChannels then writes the channel numbers for one place. Both
 * methods write to the same array, so initialising after linking would erase the links.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class BathLevelEmfConfigurator
    {
        /// <summary>
        /// Sets the bath level emf parameters.
        /// </summary>
        public static void SetBathLevelParameters()
        {
            // If the ConnectDAQ setting is missing, this stays false and nothing is written; a
            // value that is not "true" or "false" (case-insensitive) makes bool.Parse throw.
            bool isDAQAvailable = false;

            if (ConfigurationManager.AppSettings["ConnectDAQ"] != null)
            {
                isDAQAvailable = bool.Parse(ConfigurationManager.AppSettings["ConnectDAQ"].ToString());
            }

            if (isDAQAvailable == true)
            {
                foreach (KeyValuePair<Places, CustomCollections.SerializableDictionary<int, UsedParameter>> placeValues in SystemConfigurator.Instance.GetCurrentParameterValues)
                {
                    Places place = placeValues.Key;
                    // Each place must hold parameter 265 with an integer value set; if the key is
                    // absent, SingleOrDefault returns a default pair whose Value is null, so this
                    // line throws.
                    int rampUpTempBath = placeValues.Value.SingleOrDefault(p => p.Key == 265).Value.ParamIntegerValue.Value;
                    int rampUpTempBathStove;

                    //Bath State Stove
                    if (SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId == 2)
                    {
                        // With temperature mode 2 the ramp-up temperature is scaled by 5/9 and
                        // rounded to a whole number, for example 27 becomes 15 and 18 becomes 10;
                        // any other mode passes it through unchanged.
                        rampUpTempBathStove = (int)Math.Round(rampUpTempBath * 0.5555555555555556, 0);
                    }
                    else
                    {
                        rampUpTempBathStove = rampUpTempBath;
                    }

                    // Parameters 266 to 271 and 277 follow the same rule as 265: each must be
                    // present with an integer value.
                    int rampUpTimeSec = placeValues.Value.SingleOrDefault(p => p.Key == 266).Value.ParamIntegerValue.Value;
                    int minLiftTempBath = placeValues.Value.SingleOrDefault(p => p.Key == 267).Value.ParamIntegerValue.Value;
                    int lowerElectrodesTempBath = placeValues.Value.SingleOrDefault(p => p.Key == 268).Value.ParamIntegerValue.Value;
                    int continuousDropTimeSec = placeValues.Value.SingleOrDefault(p => p.Key == 269).Value.ParamIntegerValue.Value;
                    int lowerElectrodesTempBathTimeSec = placeValues.Value.SingleOrDefault(p => p.Key == 270).Value.ParamIntegerValue.Value;
                    int rampUpCurrentBath = placeValues.Value.SingleOrDefault(p => p.Key == 271).Value.ParamIntegerValue.Value;
                    int minControlTime = placeValues.Value.SingleOrDefault(p => p.Key == 277).Value.ParamIntegerValue.Value;

                    // The struct array is indexed by the integer value of the place enum.
                    string strStructInstance = string.Format(".IN_BATHLEVEL_EMF_CONFIGURATION[{0}]", (int)place);

                    AdsManager.WriteBathLevelEmfStruct(801,
                                            strStructInstance,
                                            rampUpTempBathStove,
                                            rampUpTimeSec,
                                            minLiftTempBath,
                                            lowerElectrodesTempBath,
                                            continuousDropTimeSec,
                                            lowerElectrodesTempBathTimeSec,
                                            rampUpCurrentBath,
                                            minControlTime);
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
            // The index i is the position of the channel within the place's detail configuration,
            // so the first channel goes to column 0, the second to column 1, and so on.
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

            // Only indices 0 and 1 in each dimension are reset, so the grid has four slots in all,
            // each set to -1.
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
