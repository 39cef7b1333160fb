/*
 * Maps a thermocouple type and temperature scale to a ThermoType by joining a scale prefix to the
 * thermocouple name and parsing the result as a ThermoType member name, throwing for any
 * unsupported input.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Utils.TempConversion;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public static class TemperatureScaleConverter
    {
        public static ThermoType ConvertToThermoType(ThermoCoupleType tcType, TemperatureScale scale)
        {
            string thermoTypeString = "";
            switch (tcType)
            {
                case ThermoCoupleType.None:
                    // None is rejected before the scale is looked at.
                    throw new Exception("No valid conversion is possible");
                default:
                    switch (scale)
                    {
                        case TemperatureScale.GS_IPTS_48:
                            thermoTypeString = "IPTS48";
                            break;
                        case TemperatureScale.GS_IPTS_68:
                            thermoTypeString = "IPTS68";
                            break;
                        case TemperatureScale.GS_ITS_90:
                            // ITS-90 is given the prefix IPTS90, not ITS90.
                            thermoTypeString = "IPTS90";
                            break;
                        default:
                            throw new Exception("No valid conversion is possible");
                    }
                    // With GS_IPTS_68, a thermocouple member named K would give "IPTS68K".
                    thermoTypeString += tcType.ToString();
                    ThermoType retVal;
                    // The overload used matches names case-sensitively, so only an exact
                    // ThermoType member name converts; any other combination reaches the throw
                    // below.
                    if (Enum.TryParse(thermoTypeString, out retVal))
                    {
                        return retVal;
                    }
                    else
                    {
                        throw new Exception("No valid conversion is possible");
                    }
            }
        }
    }
}
