using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Small helpers shared by the clients and the service.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The client type the installer wrote into the appSettings key "ClientType" ("local",
        /// "remote", "remotehmi", "viewer"); Local when the key is missing.
        /// </summary>
        public static MlgClientType GetMlgClientTypeFromConfiguration()
        {
            string value = ConfigurationManager.AppSettings["ClientType"];
            MlgClientType clientType;
            return !string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out clientType) ? clientType : MlgClientType.Local;
        }

        /// <summary>The languages, from the general service (clients have no database of their own).</summary>
        public static List<Language> GetLanguages()
        {
            return General(s => s.GetAllLanguages());
        }

        /// <summary>
        /// Starts the program again with the same arguments and ends this instance after delayMs.
        /// </summary>
        public static void RestartApplication(int delayMs)
        {
            string[] args = Environment.GetCommandLineArgs();
            Process.Start(System.Windows.Forms.Application.ExecutablePath,
                          string.Join(" ", args.Skip(1).Select(a => "\"" + a + "\"")));
            Thread.Sleep(delayMs);
            Environment.Exit(0);
        }

        /// <summary>
        /// Runs the action; false when it threw.
        /// </summary>
        public static bool TryAction(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the clock to the date (yyyyMMdd) and time (HH:mm:ss) given; an empty part keeps
        /// the current one.
        /// </summary>
        public static void SetSystemTime(string date, string time)
        {
            System.DateTime now = System.DateTime.Now;
            System.DateTime day = string.IsNullOrEmpty(date) ? now.Date : System.DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
            TimeSpan timeOfDay = string.IsNullOrEmpty(time) ? now.TimeOfDay : TimeSpan.ParseExact(time, @"hh\:mm\:ss", CultureInfo.InvariantCulture);
            SetSystemTime(day.Date + timeOfDay);
        }

        /// <summary>
        /// Sets the local clock of Windows; elsewhere the request is only logged.
        /// </summary>
        public static void SetSystemTime(System.DateTime localTime)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Setting the system time is not supported here: " + localTime.ToString("o"), TraceEventType.Warning);
                return;
            }
            var st = new SYSTEMTIME
            {
                Year = (ushort)localTime.Year, Month = (ushort)localTime.Month, Day = (ushort)localTime.Day,
                Hour = (ushort)localTime.Hour, Minute = (ushort)localTime.Minute, Second = (ushort)localTime.Second,
                Milliseconds = (ushort)localTime.Millisecond
            };
            if (!SetLocalTime(ref st))
            {
                throw new System.ComponentModel.Win32Exception();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        public static string ComposeString(char charToUse, int count)
        {
            return Cynerix.iM2.General.Utils.TextUtils.ComposeString(charToUse, count);
        }

        public static int CalculateNumberOfDecimals(double value)
        {
            return Cynerix.iM2.General.Utils.NumberUtils.CalculateNumberOfDecimals(value);
        }

        public static double ConvertCelsiusToFahrenheit(this double celsius)
        {
            return celsius * 9.0 / 5.0 + 32.0;
        }

        public static double ConvertFahrenheitToCelsius(this double fahrenheit)
        {
            return (fahrenheit - 32.0) * 5.0 / 9.0;
        }

        /// <summary>
        /// The function's result; the fallback when it threw.
        /// </summary>
        public static T TryFunction<T>(Func<T> function, T fallback)
        {
            try
            {
                return function();
            }
            catch (System.Exception)
            {
                return fallback;
            }
        }

        /// <summary>
        /// The y at x on the straight line through (x1, y1) and (x2, y2); x outside the two points
        /// extrapolates.
        /// </summary>
        public static double GetLinearInterpolationResult(double x, double x1, double y1, double x2, double y2)
        {
            return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
        }
    }
}
