/*
 * Keeps the latest validation report for one fixed license path. Callers can replace that file or
 * revalidate it. Report is null until Initialize, Update or Refresh runs, and HardwareId is filled
 * only by Initialize. Every validation goes through the injected validator, and Updated fires
 * after each replacement, but after a refresh only when asked.
 */
using System;
using System.IO;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Licensing.Generators;
using Cynerix.MultilabGlobal.Licensing.Validation;

namespace Cynerix.MultilabGlobal.Licensing
{
    public class SensorlabLicenseManager : ISensorlabLicenseManager
    {
        #region fields

        private readonly string _licensePath;
        private readonly ILicenseValidator _validator;
        private readonly IHardwareIdGenerator _hardwareIdGenerator;

        #endregion

        #region properties

        /// <summary>
        /// A failed WMI lookup leaves this empty; the validator performs its own separate lookup
        /// each time it validates.
        /// </summary>
        public string HardwareId { get; private set; }

        public LicenseReport Report { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Uses a fresh validator and WMI or Unix hardware lookup, and stores the license as
        /// Sensorlab.lic under Constants.StorageFolder.
        /// </summary>
        public SensorlabLicenseManager()
            : this(new LicenseValidator(), new HardwareIdGenerator(), Path.Combine(Constants.StorageFolder, "Sensorlab.lic"))
        { }

        #endregion

        #region public interface

        /// <summary>
        /// Starts with a no-op handler, so it can be raised without a null check.
        /// </summary>
        public event Action Updated = () => { };

        public SensorlabLicenseManager(ILicenseValidator validator, IHardwareIdGenerator hardwareIdGenerator, string licensePath)
        {
            _validator = validator;
            _hardwareIdGenerator = hardwareIdGenerator;
            _licensePath = licensePath;
        }

        public void Initialize()
        {
            HardwareIdResult hardwareIdResult = _hardwareIdGenerator.TryGetHardwareId();
            HardwareId = hardwareIdResult.HardwareId;

            Report = _validator.Validate(_licensePath);
        }

        public void Update(string filePath)
        {
            // Overwrites any existing license; if the copy throws, Report keeps its old value and
            // Updated is not raised.
            File.Copy(filePath, _licensePath, true);
            Report = _validator.Validate(_licensePath);

            Updated();
        }

        /// <summary>
        /// This overload is not part of ISensorlabLicenseManager, so callers need the concrete type
        /// to use it.
        /// </summary>
        public void Update(byte[] fileContent)
        {
            File.WriteAllBytes(_licensePath, fileContent);
            Report = _validator.Validate(_licensePath);

            Updated();
        }

        public void Refresh(bool raiseUpdatedEvent)
        {
            Report = _validator.Validate(_licensePath);
            if (raiseUpdatedEvent)
            {
                Updated();
            }
        }

        #endregion
    }
}
