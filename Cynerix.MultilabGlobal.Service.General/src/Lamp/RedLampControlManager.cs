using System;
using System.Collections.Concurrent;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Lamp
{
    /// <summary>
    /// Remembers per place which application owns the red lamp; the last one to call SetMaster wins.
    /// </summary>
    public static class RedLampControlManager
    {
        private static readonly ConcurrentDictionary<Places, Guid> Masters = new ConcurrentDictionary<Places, Guid>();

        public static void SetMaster(Places place, Guid applicationGuid)
        {
            Masters[place] = applicationGuid;
        }

        public static Guid GetMaster(Places place)
        {
            Guid master;
            return Masters.TryGetValue(place, out master) ? master : Guid.Empty;
        }
    }
}
