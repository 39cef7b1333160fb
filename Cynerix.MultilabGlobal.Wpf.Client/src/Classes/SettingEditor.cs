using System;
using System.ComponentModel;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>
    /// The settings set being edited, shared by all pages of the settings editor: the settings
    /// list opens a set (CurrentEditedSetViewModel), the pages edit its parts, and
    /// SaveSettingsVersion stores it on the service as a new version.
    /// </summary>
    public static class SettingEditor
    {
        /// <summary>The open set with its details (SettingsDetails, SettingsVersion, selections).</summary>
        public static ViewModelSettingsOverview CurrentEditedSetViewModel { get; set; }

        /// <summary>The application configuration open in an application page (Celox, TempCarbon, Carbon, ...).</summary>
        public static dynamic CurrentEditedApplicationConfiguration { get; set; }

        public static CheckmateConfiguration CurrentEditedCheckMateConfiguration { get; set; }

        public static BathlevelConfiguration CurrentEditedBathlevelConfiguration { get; set; }

        /// <summary>Where the Level2 input options page came from and what it offers.</summary>
        public static TelegramInputOptionsConfiguration TelegramInputOptionsConfiguration { get; set; }

        /// <summary>The version chosen in another screen (what-if analysis) for the settings pages.</summary>
        public static SettingsVersion CurrentSettingsVersion { get; set; }

        /// <summary>True while a saved set is being written on the service.</summary>
        public static bool IsSavingSet { get; private set; }

        /// <summary>Raised on the UI thread when the service has stored a set.</summary>
        public static event EventHandler NewSetSaved;

        /// <summary>
        /// Asks for the name and comment of the new version and stores the open set with it on the
        /// service (in the background; NewSetSaved tells when it is done). False when the user
        /// cancels.
        /// </summary>
        public static bool SaveSettingsVersion()
        {
            ModelSettingsOverview model = CurrentEditedSetViewModel.Model;
            var window = new WindowSaveSettingsVersion(model.SettingsVersion);
            if (LightBoxUtils.ShowWindow(window, null) != true)
                return false;

            SettingsDetails details = model.SettingsDetails;
            SettingsVersion version = window.ViewModel.Model;
            bool copyPresetName = window.ViewModel.CopyPresetNameToNewVersion;

            IsSavingSet = true;
            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => e.Result = Utils.SaveSettings(details, version, copyPresetName);
            worker.RunWorkerCompleted += (s, e) =>
            {
                IsSavingSet = false;
                if (e.Error != null)
                    PromptHelper.PromptException(e.Error);
                else
                    model.AcceptSavedVersion((int)e.Result);
                NewSetSaved?.Invoke(null, EventArgs.Empty);
            };
            worker.RunWorkerAsync();
            return true;
        }
    }
}
