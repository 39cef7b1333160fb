using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.Hardware.Region.Classes
{
    /// <summary>
    /// The last resistance readings per channel of a probe module (by module id), so a module that
    /// connects again is recognised as carrying an R50K probe before the dynamic check has run.
    /// </summary>
    public class ProbeModuleInformation
    {
        private static readonly ConcurrentDictionary<ulong, ProbeModuleInformation> Modules = new ConcurrentDictionary<ulong, ProbeModuleInformation>();

        public class ChannelResistanceInformation
        {
            public bool DynamicR50Detected { get; set; }

            public double LastMeasuredResistance { get; set; }
        }

        /// <summary>Channel number -> the information last saved for it.</summary>
        public Dictionary<int, ChannelResistanceInformation> ChannelInformation { get; } = new Dictionary<int, ChannelResistanceInformation>();

        /// <summary>The information saved for the module, or null when none was saved.</summary>
        public static ProbeModuleInformation GetModuleInformation(ulong moduleId)
        {
            return Modules.TryGetValue(moduleId, out var information) ? information : null;
        }

        /// <summary>Saves one entry per channel, channel numbers following the array index.</summary>
        public static void SaveModuleInformation(ulong moduleId, ChannelResistanceInformation[] channels)
        {
            var information = new ProbeModuleInformation();
            for (var i = 0; i < channels.Length; i++)
            {
                information.ChannelInformation[i] = channels[i];
            }
            Modules[moduleId] = information;
        }
    }
}
