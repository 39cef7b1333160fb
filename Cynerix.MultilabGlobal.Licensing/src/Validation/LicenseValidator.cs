/*
 * Checks a license file in a fixed order: existence, readability, hardware match, then dates,
 * stopping at the first check that fails. The reader, hardware ID source and clock are injected,
 * and the parameterless constructor wires in the defaults. The hardware ID and the current time
 * are fetched again on every call.
 */
using System;
using System.IO;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Licensing.Generators;

namespace Cynerix.MultilabGlobal.Licensing.Validation
{
    public class LicenseValidator : ILicenseValidator
    {
        #region constructors

        public LicenseValidator() :
            this(new LicenseGenerator(), new HardwareIdGenerator(), new DateTimeProvider())
        { }

        public LicenseValidator(ILicenseReader licenseReader, IHardwareIdGenerator hardwareIdGenerator, IDateTimeProvider dateTimeProvider)
        {
            _licenseReader = licenseReader;
            _hardwareIdGenerator = hardwareIdGenerator;
            _dateTimeProvider = dateTimeProvider;
        }

        #endregion

        #region fields

        /// <summary>
        /// A license whose expiry is within this many months reports Warning instead of Ok.
        /// </summary>
        private const int WarningTimeInMonths = 1;
        private readonly ILicenseReader _licenseReader;
        private readonly IHardwareIdGenerator _hardwareIdGenerator;
        private readonly IDateTimeProvider _dateTimeProvider;

        #endregion

        #region public interface

        public LicenseReport Validate(string file)
        {
            LicenseReport licenseReport = new LicenseReport();

            if (File.Exists(file))
            {
                License license = _licenseReader.Read(file);

                if (license != null)
                {
                    licenseReport.License = license;

                    // The comparison ignores case and ignores the lookup's Success flag. A failed
                    // WMI lookup gives an empty ID, which matches only a license whose HardwareId
                    // is empty.
                    if (StringComparer.OrdinalIgnoreCase.Equals(_hardwareIdGenerator.TryGetHardwareId().HardwareId, license.HardwareId))
                    {
                        // Only date parts are compared, so the time of day in any of these values
                        // has no effect.
                        DateTime currentDate = _dateTimeProvider.GetCurrent().Date;

                        if (currentDate < license.ValidFrom.Date)
                        {
                            licenseReport.Status = LicenseStatus.NotStarted;
                        }
                        else if (currentDate >= license.ExpiresOn.Date)
                        {
                            // The ExpiresOn day itself already counts as expired. NotStarted is
                            // checked first, so it wins when ValidFrom lies after ExpiresOn.
                            licenseReport.Status = LicenseStatus.Expired;
                        }
                        else if (currentDate.AddMonths(WarningTimeInMonths) >= license.ExpiresOn.Date)
                        {
                            // If expiry is twenty days ahead, today plus one month passes it, so
                            // the status is Warning; at two months ahead it stays Ok.
                            licenseReport.Status = LicenseStatus.Warning;
                        }
                        else
                        {
                            licenseReport.Status = LicenseStatus.Ok;
                        }
                    }
                    else
                    {
                        licenseReport.Status = LicenseStatus.DifferentHardwareId;
                    }
                }
                else
                {
                    // Read returned null, so the file exists but could not be decrypted or
                    // deserialized.
                    licenseReport.Status = LicenseStatus.InvalidFile;
                }
            }
            else
            {
                licenseReport.Status = LicenseStatus.NotAvailable;
            }

            return licenseReport;

        }

        #endregion
    }
}
