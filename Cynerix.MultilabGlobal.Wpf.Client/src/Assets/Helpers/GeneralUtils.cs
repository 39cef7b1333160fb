/*
 * Formatting and conversion helpers. DoubleToText picks a culture from the user's
 * decimal-separator setting and, when a precision is given, builds a fixed-decimals pattern
 * through GetFormat. GetViewTitle maps view identifiers to fixed title strings,
 * GetListOfEnumeration lists an enum type's values, and Convert is an extension method turning a
 * Register into a RegisterTelegram. The class keeps no state; DoubleToText reads ServiceCache and
 * the "UserSettings" application property on every call.
 */
using Cynerix.iM2.Level2.Entities;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Media;
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    public static class GeneralUtils
    {
        public static string DoubleToText(double value, int? precision = null)
        {
            CultureInfo formattingCulture = null;

            // check if the display settings are selected and the decimal separator is defined
            if (ServiceCache.CurrentDisplaySetting != null && Enum.IsDefined(typeof(DecimalSeparator), (App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator))
            {
                // comma separator
                if ((App.Current.Properties["UserSettings"] as ViewModelUserSettings).Model.Separator == DecimalSeparator.Comma)
                {
                    // "nl-BE" formats with a comma decimal separator and "en-US" with a dot;
                    // passing false ignores any Windows user overrides of those cultures, so
                    // output does not vary by machine.
                    formattingCulture = new CultureInfo("nl-BE", false);
                }
                // dot separator
                else
                {
                    formattingCulture = new CultureInfo("en-US", false);
                }
            }
            // default case
            else
                formattingCulture = new CultureInfo("en-US", false);

            // Without a precision the chosen culture's default number formatting is used.
            if (!precision.HasValue)
                return value.ToString(formattingCulture);
            else
                return value.ToString(GetFormat(precision.Value), formattingCulture);
        }

        private static string GetFormat(int precision)
        {
            // One '0' is appended after "0." per decimal place; precision 3 gives "0.000".
            string format = "0.";

            while (precision-- > 0)
            {
                format += "0";
            }
            // For zero or negative precision the loop never runs and trimming the lone dot leaves
            // "0", so the value is rounded to a whole number.
            return format.TrimEnd(new char[] { '.' });
        }

        public static string GetViewTitle(ViewTitle viewtitle)
        {
            // ActualMeasurement and Home share the "Home" title; any value not listed falls back
            // to its enum member name.
            switch (viewtitle)
            {
                case ViewTitle.ActualMeasurement:
                case ViewTitle.Home:
                    return "Home";
                case ViewTitle.History:
                    return "History";
                case ViewTitle.Troubleshoot:
                    return "Troubleshoot";
                case ViewTitle.Calibration:
                    return "Calibration";
                case ViewTitle.Settings:
                    return "Settings";
                case ViewTitle.About:
                    return "About";
                case ViewTitle.SystemTools:
                    return "Systemtools";
                case ViewTitle.SearchResults:
                    return "Searchresults";
                case ViewTitle.Login:
                    return "Login";
                case ViewTitle.InsulationTrending:
                    return "Insulationevolution";
                case ViewTitle.ScreenDisplayConfiguration:
                    return "Screendisplayconfiguration";
                case ViewTitle.TelegramComposer:
                    return "Telegramcomposer";
                case ViewTitle.EquationEditor:
                    return "Formulaequationeditor";
                case ViewTitle.CheckMate:
                    return "CheckMate";
                case ViewTitle.WirelessOptions:
                    return "Wirelessoptions";
                case ViewTitle.ParameterList:
                    return "Parameterslist";
                case ViewTitle.BasicInstrumentSetup:
                    return "Basicinstrumentsetup";
                case ViewTitle.CommunicationOutputSerial:
                    return "Serialoutputcommunication";
                case ViewTitle.DualStationSetup:
                    return "Dualstationsetup";
                case ViewTitle.CommunicationOutputEthernet:
                    return "Ethernetoutputcommunication";
                case ViewTitle.CommunicationOutputEthernetIp:
                    return "EthernetIPoutputcommunication";
                case ViewTitle.CommunicationOutputProfibus:
                    return "Profibusoutputcommunication";
                case ViewTitle.MeasurementTrending:
                    return "Trending";
                case ViewTitle.NotAuthorized:
                    return "Logintoviewmeasurement";
                default:
                    return viewtitle.ToString();
            }
        }

        public static List<T> GetListOfEnumeration<T>()
        {
            List<T> lisItems = new List<T>();
            // A non-enum T yields an empty list rather than an error.
            if (typeof(T).IsEnum)
            {
                // Each value is unboxed as int and reboxed before the cast to T, so T must be an
                // enum whose underlying type is int; other underlying types fail this cast.
                foreach (int item in Enum.GetValues(typeof(T)))
                    lisItems.Add((T)(object)item);

            }
            return lisItems;
        }

        /// <summary>
        /// Extension method; a null register gives null instead of throwing.
        /// </summary>
        public static RegisterTelegram Convert(this Register register)
        {
            if (register == null)
            {
                return null;
            }
            else
            {
                var tel = new RegisterTelegram();

                tel.Name = register.Name;

                tel.Value = register.RegisterString;

                tel.ID = register.RegisterId;

                // Called last, once Name, Value and ID have been copied from the register.
                tel.ConstructDataCollection();

                return tel;
            }
        }
    }
}
