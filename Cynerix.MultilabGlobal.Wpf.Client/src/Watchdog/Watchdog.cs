using System;
using System.Threading;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Wpf.Client;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

// Stand-in for the shared Cynerix.MultilabGlobal.Watchdog assembly, which is not in the
// checkout (H.md §5). Only the client uses it: it checks the product license periodically.
namespace Cynerix.MultilabGlobal.Watchdog
{
    /// <summary>
    /// Checks the product license through the service (GeneralService.RetrieveLicenseReport) in
    /// the background and raises OnProductValidCheck after each check.
    /// </summary>
    public static class Watchdog
    {
        private static Timer _timer;

        /// <summary>Raised after each check, with the license status as text (possibly on a worker thread).</summary>
        public static event Action<string> OnProductValidCheck;

        /// <summary>The license has expired (or has not started yet).</summary>
        public static bool IsExpired { get; private set; }

        /// <summary>
        /// The license belongs to this hardware. The hardware-bound license replaced the dongle, so
        /// a missing license or one for other hardware counts as a missing dongle.
        /// </summary>
        public static bool IsDonglePresent { get; private set; } = true;

        public static LicenseStatus LastStatus { get; private set; } = LicenseStatus.Ok;

        /// <summary>Starts the periodic check (first check at once).</summary>
        public static void Start(TimeSpan interval)
        {
            Stop();
            _timer = new Timer(_ => Check(), null, TimeSpan.Zero, interval);
        }

        public static void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>One check; failures to reach the service leave the last state.</summary>
        public static void Check()
        {
            try
            {
                LicenseReport report = Cynerix.MultilabGlobal.Service.General.Utils.Utils.RetrieveLicenseReport();
                if (report == null)
                    return;
                LastStatus = report.Status;
                IsExpired = report.Status == LicenseStatus.Expired || report.Status == LicenseStatus.NotStarted;
                IsDonglePresent = report.Status != LicenseStatus.NotAvailable && report.Status != LicenseStatus.DifferentHardwareId
                                  && report.Status != LicenseStatus.InvalidFile;
            }
            catch (Exception)
            {
                return;
            }

            var handler = OnProductValidCheck;
            if (handler != null)
                handler(LastStatus.ToString());
        }
    }

    /// <summary>Tells the user about an invalid product license (called on the UI thread).</summary>
    public static class WatchdogFacility
    {
        public static void PublishWatchdogValidCheck()
        {
            string status = LocalizationManager.GetTranslatedText("LicenseStatus" + Watchdog.LastStatus);
            WindowGeneralConfirmation.Show(status, LocalizationManager.GetTranslatedText("LicenseInvalid"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning, App.Current == null ? null : App.Current.MainWindow);
        }
    }
}
