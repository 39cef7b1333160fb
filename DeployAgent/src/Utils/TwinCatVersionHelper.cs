using System;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.Utils
{
    public static class TwinCatVersionHelper
    {
        /// <summary>
        /// TwinCAT 2.11 builds the deployment knows; Unknown for any other or none.
        /// </summary>
        public enum TwinCATVersion
        {
            Unknown,
            Version_2_11_2045,
            Version_2_11_2254,
            Version_2_11_2307,
        }

        /// <summary>
        /// From the DisplayVersion (e.g. "2.11.2254") of the installed product named "TwinCAT".
        /// </summary>
        public static TwinCATVersion GetTwinCatVersion()
        {
            var twincat = ProductManager.FindProducts().FirstOrDefault(p => string.Equals("TwinCAT", p.DisplayName, StringComparison.OrdinalIgnoreCase));
            if (twincat == null || !Version.TryParse(twincat.DisplayVersion, out Version version) || version.Major != 2 || version.Minor != 11)
            {
                return TwinCATVersion.Unknown;
            }
            switch (version.Build)
            {
                case 2045: return TwinCATVersion.Version_2_11_2045;
                case 2254: return TwinCATVersion.Version_2_11_2254;
                case 2307: return TwinCATVersion.Version_2_11_2307;
                default: return TwinCATVersion.Unknown;
            }
        }
    }
}
