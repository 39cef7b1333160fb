/*
 * Builds a display key for a CommandFailure value by prefixing its enum text with
 * "CommandFailure_".
 */
using System;


namespace Cynerix.iM2.Wireless.Common
{
    public static class CommandFailureExtensions
    {
        public static String GetDisplayName(this CommandFailure commandFailure)
        {
            return String.Format("CommandFailure_{0}", commandFailure);
        }
    }
}
