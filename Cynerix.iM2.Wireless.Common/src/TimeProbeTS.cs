/*
 * One accepted time probe: the estimated PC time of the module's stamp, the wrap-extended module
 * timestamp, and the measured roundtrip.
 */
using System;

namespace Cynerix.iM2.Wireless.Common
{
    public class TimeProbeTS
    {
		public long module { get; set; }
		public DateTime pc { get; set; }

		public TimeSpan roundtrip { get; set; }

        public TimeProbeTS(DateTime tPc, long tModule, TimeSpan rt) {
            pc = tPc;
            module = tModule;
            roundtrip = rt;
        }
    }
}
