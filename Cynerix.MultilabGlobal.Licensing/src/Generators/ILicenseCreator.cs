/*
 * Writes a License to a file path; LicenseGenerator stores it encrypted.
 */
using Cynerix.MultilabGlobal.Licensing.Contracts;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public interface ILicenseCreator
    {
        void Create(License license, string file);
    }
}
