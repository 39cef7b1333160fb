/*
 * Defines the contract for holding the machine ID and current license report, and for replacing or
 * revalidating the license file.
 */
using Cynerix.MultilabGlobal.Licensing.Contracts;
using System;

namespace Cynerix.MultilabGlobal.Licensing
{
    public interface ISensorlabLicenseManager
    {
        void Initialize();
        void Update(string filePath);
        void Refresh(bool raiseUpdatedEvent);

        string HardwareId { get; }

        LicenseReport Report { get; }

        event Action Updated;
    }
}
