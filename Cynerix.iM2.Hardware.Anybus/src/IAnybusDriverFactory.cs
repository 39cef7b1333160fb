/*
 * Public factory that builds a driver from a given Anybus configuration.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus
{
    public interface IAnybusDriverFactory
    {
        IAnybusDriver Create(AnybusConfiguration configuration);
    }
}
