/*
 * Converts an integer preset mode into a TelegramApplicationType. Modes 1 to 5 and 8 each map to
 * one named type. Every other integer, including 0, 6, 7 and negative values, gives
 * UnknownApplicationType.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Application
{
    public static class CeloxApplicationTypeHelper
    {
        public static TelegramApplicationType ConvertToTelegramApplicationType(int celoxParameterPresetMode)
        {
            // Starting from UnknownApplicationType is what makes unmatched modes return it, since
            // the switch has no default branch.
            TelegramApplicationType app = TelegramApplicationType.UnknownApplicationType;

            switch (celoxParameterPresetMode)
            {
                case 1:
                    app = TelegramApplicationType.ApplicationTypeTemperatureOxygen;
                    break;
                case 2:
                    app = TelegramApplicationType.ApplicationTypeHotMetalSulphur;
                    break;
                case 3:
                    app = TelegramApplicationType.ApplicationTypeHotMetalSilicon;
                    break;
                case 4:
                    app = TelegramApplicationType.ApplicationTypeCopper;
                    break;
                case 5:
                    app = TelegramApplicationType.ApplicationTypeMultilanceTSO;
                    break;
                case 8:
                    app = TelegramApplicationType.ApplicationTypeQuikTapTO;
                    break;
            }

            return app;
        }

    }
}
