/*
 * Code-behind for a troubleshooting page whose view model is shared application-wide through
 * App.Current.Properties, so its state outlives each page instance. Loading the page refreshes the
 * ADC parameters, and unloading switches log mode off. Database and log files are saved to a
 * user-chosen zip on a BackgroundWorker, with windows marshalled to the UI context captured in the
 * constructor. The IO toggle sends a request built from the IOResponseIn value to the
 * troubleshooting client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Cynerix.MultilabGlobal.Service.General.Argument;

using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// Interaction logic for PageTroubleShoot.xaml
    /// </summary>
    public partial class PageTroubleShoot : Page
    {
        private readonly SynchronizationContext _context;

        public PageTroubleShoot()
        {
            InitializeComponent();

            // The same shared ViewModelTroubleShoot instance is reused each time the page is
            // created; the handlers below cast it back and rely on it being present.
            DataContext = App.Current.Properties["ViewModelTroubleShoot"];

            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();

            if(App.Current != null) App.Current.ViewTitle = ViewTitle.Troubleshoot;

            // Runs on every load, including when returning to the page, so the ADC parameters are
            // refreshed each time the page is shown.
            Loaded += (s, e) =>
            {
                (DataContext as ViewModelTroubleShoot).ModelTroubleShoot.RefreshADCParameters();
            };

            // Leaving the page switches log mode off on the shared model.
            Unloaded += (s, e) =>
            {
                (DataContext as ViewModelTroubleShoot).ModelTroubleShoot.LogMode = false;
            };
        }

        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void SaveLogFiles(object sender, RoutedEventArgs e)
        {
            // Default file name with a zip extension; the dialog offers only zip files, under a
            // translated label.
            FileNameBuilder fnb = new FileNameBuilder(FileNameBuilder.Default, "zip");
            var fileTypes = new Dictionary<string, string> { { "zip", LocalizationManager.GetTranslatedText("zipFiles") } };
            WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(fileTypes, fnb);
            saveDialog.Owner = System.Windows.Application.Current.MainWindow;
            bool exportResult = saveDialog.ShowDialog() == true;

            // Work starts only when the dialog returns true and the user confirms the chosen path.
            if (exportResult == true && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
            {
                BackgroundWorker worker = new BackgroundWorker();
                WindowLoading wl = new WindowLoading(LocalizationManager.GetTranslatedText("Downloadingdatabaseandlogfiles"));
                worker.DoWork += (o, _e) =>
                {
                    // DoWork runs off the UI thread, so the loading window is posted to the
                    // captured context instead of being shown directly.
                    _context.Post(_ =>
                    {
                        LightBoxUtils.ShowWindowRelative(wl, null, 2.5, 1.8);
                    }, null);
                    try
                    {
                        Utils.DownloadAndSaveLogfiles(saveDialog.SelectedPath);
                    }
                    catch (Exception)
                    {
                        // Send blocks the worker until the prompt call returns; rethrowing then
                        // hands the exception to RunWorkerCompleted as _e.Error, so the failure
                        // message is shown as well.
                        _context.Send(_ => PromptHelper.PromptFileSaveException(), null);
                        throw;
                    }
                };

                // BackgroundWorker raises this on the context where RunWorkerAsync was called,
                // here the UI thread; the loading window is closed, and then a failure or success
                // message is chosen by _e.Error.
                worker.RunWorkerCompleted += (o, _e) =>
                {
                    _context.Post(_ =>
                    {
                        wl.Close();
                    }, null);
                    if (_e.Error != null)
                    {
                        WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("Failureoccureddownloadingdatabaseandlogfiles"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                    }
                    else
                    {
                        WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("Filesavedsuccessfully"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                    }
                };
                worker.RunWorkerAsync();
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed selection event handled so ancestor elements' SelectionChanged
            // handlers do not receive it.
            e.Handled = true;
        }

        private void ToggleButtonSendIoResponse_Click(object sender, RoutedEventArgs e)
        {
            // The client is taken from the view model in App.Current.Properties and the value from
            // DataContext; both point to the object set in the constructor. IOResponseIn is
            // converted by ByteConverter.GetValue into the request's Out16 value.
            var vmTroubleShoot = ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]);
            vmTroubleShoot.ModelTroubleShoot.TroubleShootingClient.Execute(new MlgOperationArgumentTroubleshootIORequest { Out16 = Cynerix.MultilabGlobal.Service.General.Utils.ByteConverter.GetValue(((ViewModelTroubleShoot)DataContext).ModelTroubleShoot.IOResponseIn) });
        }
    }
}
