/*
 * Exposes the PROFIBUS module in two variants, M30 and M40, each created once in the constructor
 * and returned by a getter-only property.
 */
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30;
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M40;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus
{
    internal class ProfibusModule : IProfibusModule
    {
        public ProfibusModule()
        {
            M30 = new ProfibusM30Module();
            M40 = new ProfibusM40Module();
        }
        public IProfibusM30Module M30 { get; }
        public IProfibusM40Module M40 { get; }
    }
}
