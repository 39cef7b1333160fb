/*
 * Pairs a Places value with a double CjcTemp reading as a plain data holder with settable
 * properties.
 */
using System.Diagnostics.CodeAnalysis;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Temperature
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [System.Obsolete("Not used on any other place, marked for removal")]
    public class CjcTemperature
    {
        public Places Place { get; set; }
        public double CjcTemp { get; set; }
    }
}
