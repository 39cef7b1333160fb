/*
 * Serializable application types for telegrams, from 0 for unknown through 14, with 9 standing for
 * all applications.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum TelegramApplicationType
    {
        UnknownApplicationType = 0,
        ApplicationTypeTemperature = 1,
        ApplicationTypeTemperatureOxygen = 2,
        ApplicationTypeSlagOxygen = 3,
        ApplicationTypeSteelSlagLevel = 4,
        ApplicationTypeTempCarbon = 5,
        ApplicationTypeCarbon = 6,
        ApplicationTypeHotMetalSulphur = 7,
        ApplicationTypeHotMetalSilicon = 8,
        ApplicationTypeAllApplications = 9,
        ApplicationTypeCopper = 10,
        /// <summary>
        /// Multilance and QuikTap types take 11 to 14, after copper at 10.
        /// </summary>
        ApplicationTypeMultilanceTSO = 11,
        ApplicationTypeMultilanceTSC = 12,
        ApplicationTypeQuikTapTO = 13,
        ApplicationTypeQuikTapTC = 14,
    }
}
