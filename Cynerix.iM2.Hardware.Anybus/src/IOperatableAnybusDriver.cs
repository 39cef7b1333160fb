/*
 * Internal driver view that adds the input field container, a swappable module strategy and access
 * to the current output data.
 */
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Structural;

namespace Cynerix.iM2.Hardware.Anybus
{
    internal interface IOperatableAnybusDriver : IAnybusDriver
    {
        IProcessDataContainer InputFields { get; }

        IModuleStrategy Strategy { get; set; }

        byte[] GetOutputData();
    }
}
