using System;
using System.IO;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Licensing.Generators;
using Cynerix.MultilabGlobal.Licensing.Validation;
using Xunit;

namespace Cynerix.MultilabGlobal.Licensing.Tests
{
    public class LicenseValidatorTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file empty. Dispose deletes it; the ".missing" path is never
        /// created.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// One object acts as reader, hardware source and clock. Read ignores the path, so the
        /// file's content plays no part in the rule tests.
        /// </summary>
        class Fakes : ILicenseReader, IHardwareIdGenerator, IDateTimeProvider
        {
            public License License;
            public HardwareIdResult HardwareId;
            public DateTime Today;
            public License Read(string path) { return License; }
            public HardwareIdResult TryGetHardwareId() { return HardwareId; }
            public DateTime GetCurrent() { return Today; }
        }

        [Fact]
        public void MissingFileIsNotAvailable()
        {
            Assert.Equal(LicenseStatus.NotAvailable, new LicenseValidator().Validate(file + ".missing").Status);
        }

        [Fact]
        public void GarbageFileIsInvalidFile()
        {
            File.WriteAllText(file, "this is not a licence");

            Assert.Equal(LicenseStatus.InvalidFile, new LicenseValidator().Validate(file).Status);
        }

        /// <summary>
        /// The window runs from 1 Feb to 1 Jul 2024. The start day is Ok, the expiry day Expired,
        /// and Warning begins between 31 May and 1 Jun. The hardware id matches ignoring case.
        /// </summary>
        [Theory]
        [InlineData("2024-01-01", "DISK-1", LicenseStatus.NotStarted)]
        [InlineData("2024-02-01", "DISK-1", LicenseStatus.Ok)]
        [InlineData("2024-05-15", "disk-1", LicenseStatus.Ok)]
        [InlineData("2024-05-31", "DISK-1", LicenseStatus.Ok)]
        [InlineData("2024-06-01", "DISK-1", LicenseStatus.Warning)]
        [InlineData("2024-07-01", "DISK-1", LicenseStatus.Expired)]
        [InlineData("2024-03-01", "DISK-2", LicenseStatus.DifferentHardwareId)]
        public void DateAndHardwareRules(string today, string machineId, LicenseStatus expected)
        {
            var fakes = new Fakes
            {
                License = new License { HardwareId = "DISK-1", ValidFrom = new DateTime(2024, 2, 1), ExpiresOn = new DateTime(2024, 7, 1) },
                HardwareId = new HardwareIdResult { Success = true, HardwareId = machineId },
                Today = DateTime.Parse(today).AddHours(15),
            };

            Assert.Equal(expected, new LicenseValidator(fakes, fakes, fakes).Validate(file).Status);
        }

        [Fact]
        public void HardwareIdSourceNeverSucceedsWithAnEmptyId()
        {
            var result = new HardwareIdGenerator().TryGetHardwareId();

            // A source that fails is allowed; only success with an empty id fails. The message is
            // shown on failure.
            Assert.True(!result.Success || result.HardwareId.Length > 0, result.ExceptionMessage);
        }
    }
}
