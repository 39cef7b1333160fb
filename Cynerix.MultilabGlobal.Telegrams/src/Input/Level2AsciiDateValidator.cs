/*
 * Checks text against fixed patterns: dates as yyyyMMdd with a year from 2000 to 2099, and times
 * as 24-hour HH:mm:ss.
 */
using Cynerix.iM2.Logging;
using System.Text.RegularExpressions;

namespace Cynerix.MultilabGlobal.Telegrams.Input
{
    internal static class Level2AsciiDateValidator
    {
        /// <summary>
        /// The patterns are not anchored, so a match anywhere inside a longer string counts, and
        /// day 31 is accepted for every month.
        /// </summary>
        private static readonly Regex RegExDate = new Regex(@"20\d\d(0[1-9]|1[012])(0[1-9]|[12][0-9]|3[01])", RegexOptions.Compiled);
        private static readonly Regex RegExTime = new Regex(@"([01][0-9]|2[0-3]):([0-5][0-9]):([0-5][0-9])", RegexOptions.Compiled);

        internal static bool IsValidDate(string date)
        {
            return RegExDate.IsMatch(date);
        }

        internal static bool IsValidTime(string time)
        {
            return RegExTime.IsMatch(time);
        }
    }
}
