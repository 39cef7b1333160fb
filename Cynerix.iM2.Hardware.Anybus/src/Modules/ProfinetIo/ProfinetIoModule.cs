/*
 * Exposes the single PROFINET IO variant, M40, as a DualProfinetIoModule created once in the
 * constructor.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo
{
    internal class ProfinetIoModule : IProfinetIoModule
    {
        public ProfinetIoModule()
        {
            M40 = new DualProfinetIoModule();
        }
        public IProfinetIoM40Module M40 { get; }
    }
}
