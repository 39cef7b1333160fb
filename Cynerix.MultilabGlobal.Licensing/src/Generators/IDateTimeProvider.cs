/*
 * Abstracts the clock so LicenseValidator's date checks can run against any time source.
 */
using System;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public interface IDateTimeProvider
    {
        DateTime GetCurrent();
    }
}
