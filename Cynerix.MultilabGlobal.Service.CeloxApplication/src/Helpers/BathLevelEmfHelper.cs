using System;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.Helpers
{
    /// <summary>
    /// Converts sample counts from the 250 Hz rate to the 50 Hz rate, where one 50 Hz sample equals
    /// five 250 Hz samples.
    /// </summary>
    public static class BathLevelEmfHelper
    {
        public static int RecalculateTo50HzSamples(this int samples250Hz)
        {
            // Counts below 5, including zero and negative values, give 1, so the result is never
            // below one sample.
            if (samples250Hz < 5)
            {
                return 1;
            }
            else
            {
                //It is decided in functional spec meeting 2024-05-07 to round away from zero when dividing.
                return (int)Math.Round(samples250Hz / 5.0, MidpointRounding.AwayFromZero);
            }
        }
    }
}
