/*
 * Holds one shared TraceSource named "Core.Protocols.Rvp" that passes all levels; CategoryName
 * exposes its name.
 */
using System.Diagnostics;

namespace Cynerix.Core.Protocols.Rvp
{
    public static class Log
    {
        static Log()
        {
            Current = new TraceSource("Core.Protocols.Rvp", SourceLevels.All);
        }

        internal static TraceSource Current { get; }
        public static string CategoryName => Current.Name;
    }
}
