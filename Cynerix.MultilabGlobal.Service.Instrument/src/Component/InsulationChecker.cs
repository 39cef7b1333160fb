using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// The lance insulation fault as a percentage from the channel resistances: the lowest channel
    /// resistance at or below InsulationResistorZero gives 100 %, at or above
    /// InsulationResistorFullSpan 0 %, linear in between.
    /// </summary>
    public static class InsulationChecker
    {
        /// <summary>NaN when there are no resistances or the two resistors are not configured (-1 or no span).</summary>
        public static double PerformInsulationCheck(List<double> resistances, int insulationResistorZero, int insulationResistorFullSpan)
        {
            if (resistances == null || resistances.Count == 0 || insulationResistorZero < 0 || insulationResistorFullSpan <= insulationResistorZero)
            {
                return double.NaN;
            }

            double fault = 100.0 * (insulationResistorFullSpan - resistances.Min()) / (insulationResistorFullSpan - insulationResistorZero);
            return Math.Max(0, Math.Min(100, fault));
        }
    }
}
