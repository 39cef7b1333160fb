using Cynerix.MultilabGlobal.Licensing.Contracts;

namespace Cynerix.MultilabGlobal.Licensing.Validation
{
    public interface ILicenseValidator
    {
        LicenseReport Validate(string file);
    }
}
