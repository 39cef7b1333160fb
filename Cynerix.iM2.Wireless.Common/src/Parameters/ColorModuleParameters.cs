/*
 * Colour-module parameters that pass their defaults straight to DipModuleParameters: one missing
 * sample, reject timeout 5000, request timeout 2000 ms.
 */
using Cynerix.iM2.Wireless.Common.Communication;


namespace Cynerix.iM2.Wireless.Common.Parameters
{
    public class ColorModuleParameters : DipModuleParameters
    {
        public ColorModuleParameters(byte maxMissingSamples = 1, long rejectTimeout = 5000, int requestTimeout = 2000)
            : base(maxMissingSamples, rejectTimeout, requestTimeout)
        {
        }
    }
}
