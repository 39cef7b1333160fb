/*
 * Supplies the local current time, so a substitute IDateTimeProvider can drive LicenseValidator's
 * date checks.
 */
using System;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetCurrent()
        {
            return DateTime.Now;
        }
    }
}
