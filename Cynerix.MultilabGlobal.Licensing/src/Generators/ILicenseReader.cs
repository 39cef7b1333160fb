/*
 * Loads a License from a file; LicenseGenerator returns null on any failure.
 */
using Cynerix.MultilabGlobal.Licensing.Contracts;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public interface ILicenseReader
    {
        License Read(string file);
    }
}
