/*
 * Shows overlay windows above the main window, plus confirmation dialogs. The ShowWindow,
 * ShowWindowRelative, PopWindowRelative, ShowRelative and ShowFixedSizeWindow variants follow one
 * pattern: optionally dim or disable the calling page, control or window and restore it from a
 * self-removing Closed handler, size the window from the caller, the main window or the primary
 * screen, make the main window its owner, then display it. ShowLoading and HideLoading track one
 * loading window in the static field wl; ShowLoading hides the previous one first. The
 * confirmation helpers wrap WindowGeneralConfirmation and translate its WinForms DialogResult into
 * a WPF MessageBoxResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using WF = System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    public static class LightBoxUtils
    {
        #region Fields
        /// <summary>
        /// The loading window currently tracked; null when none is shown or after HideLoading.
        /// </summary>
        private static WindowLoading wl;
        #endregion

        #region Private Methods

        #region Delegates
        /// <summary>
        /// Parameterless delegate used to queue the deferred ShowDialog in PopWindowRelative.
        /// </summary>
        private delegate void UIDelegate();
        #endregion
        #endregion

        #region Public Methods

        public static void ShowLoading(string message, Page sender = null)
        {
            // Closes, or schedules the closing of, any earlier loading window before the field is
            // overwritten.
            HideLoading();

            wl = new WindowLoading(message);

            // Factors 2.5 and 1.8 size the window from the page, or from the primary screen when
            // no page is given: a 1000 x 720 page gives 400 x 400. PopWindowRelative only queues
            // ShowDialog, so this returns without blocking.
            PopWindowRelative(wl, sender, 2.5, 1.8);

        }

        public static void HideLoading()
        {
            // A window whose queued ShowDialog has not run yet is closed as soon as it loads.
            if (wl != null && wl.IsVisible)
                wl.Close();
            else if (wl != null)
            {
                // A local copy is needed because wl is cleared below; the lambda must close this
                // instance, not whatever wl holds later.
                WindowLoading pending = wl;
                pending.Loaded += (s, e) => pending.Close();
            }
            // Cleared in every case, so a second call does nothing.
            wl = null;
        }


        public static void GetValidationErrorsWarning()
        {
            // Shows an OK-only dialog; its result is not used.
            WindowGeneralConfirmation.Show(Resources.PendingChangesValidationErrors, Resources.Pendingchanges, WF.MessageBoxButtons.OK, WF.MessageBoxIcon.Exclamation, null);
        }

        public static MessageBoxResult GetSaveConfirmation()
        {
            // Same dialog as GetSaveConfirmationDialog but with a different caption, and the
            // answer converted to the WPF result type.
            return GetMessageBoxResult(WindowGeneralConfirmation.Show(Resources.Savependingchanges, Resources.Pendingchanges, WF.MessageBoxButtons.YesNoCancel, WF.MessageBoxIcon.Question, null));
        }

        public static WF.DialogResult GetSaveConfirmationDialog()
        {
            return WindowGeneralConfirmation.Show(Resources.Savependingchanges, Resources.Unsavedchangeswarning, WF.MessageBoxButtons.YesNoCancel, WF.MessageBoxIcon.Question, null);
        }

        internal static MessageBoxResult GetMessageBoxResult(WF.DialogResult dr)
        {
            // Abort maps to Cancel, Retry to Yes, and Ignore, None and any unlisted value to None.
            switch (dr)
            {
                case WF.DialogResult.Abort:
                    return MessageBoxResult.Cancel;
                case WF.DialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case WF.DialogResult.Ignore:
                    return MessageBoxResult.None;
                case WF.DialogResult.No:
                    return MessageBoxResult.No;
                case WF.DialogResult.None:
                    return MessageBoxResult.None;
                case WF.DialogResult.OK:
                    return MessageBoxResult.OK;
                case WF.DialogResult.Retry:
                    return MessageBoxResult.Yes;
                case WF.DialogResult.Yes:
                    return MessageBoxResult.Yes;
                default:
                    return MessageBoxResult.None;
            }
        }


        public static bool? ShowWindow(Window windowToShow, Page senderPage = null)
        {
            if (senderPage != null)
            {
                // The window fills the Viewbox enclosing the page, less 150 units in each
                // dimension: a 1280 x 800 Viewbox gives 1130 x 650.
                windowToShow.Height = senderPage.FindParent<Viewbox>().ActualHeight - 150;
                windowToShow.Width = senderPage.FindParent<Viewbox>().ActualWidth - 150;
                senderPage.Opacity = 0.3;

                // The handler is declared before it is assigned so the lambda can unsubscribe
                // itself after restoring the page's opacity.
                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderPage.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }


            // A window cannot own itself, so ownership goes to the main window only when it is a
            // different window.
            if (App.Current.MainWindow != null)
                if (windowToShow != App.Current.MainWindow)
                    windowToShow.Owner = App.Current.MainWindow;

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowToShow.WindowStyle = WindowStyle.None;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            // ShowDialog blocks until the window closes and returns its DialogResult.
            return windowToShow.ShowDialog();
        }

        /// <summary>
        /// Without factors the window keeps its minimum size (a factor below 1 means minimum size).
        /// </summary>
        public static bool? ShowWindowRelative(Window windowToShow, Page senderPage)
        {
            return ShowWindowRelative(windowToShow, senderPage, 0, 0);
        }

        public static bool? ShowWindowRelative(Window windowToShow, Page senderPage, double widthFactor, double heightFactor)
        {

            if (senderPage != null)
            {
                senderPage.Opacity = 0.3;

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderPage.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }

            // The page is the size reference only when the application, page and main window exist
            // and the window shown is not the main window; otherwise the primary screen is used.
            if (App.Current != null && senderPage != null && App.Current.MainWindow != null && App.Current.MainWindow != windowToShow)
            {
                // A factor below 1 keeps the minimum size; otherwise the reference is divided, so
                // a 900-high page with heightFactor 1.5 gives 600.
                windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : senderPage.ActualHeight / heightFactor;
                windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : senderPage.ActualWidth / widthFactor;
            }
            else
            {
                windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : SystemParameters.PrimaryScreenHeight / heightFactor;
                windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : SystemParameters.PrimaryScreenWidth / widthFactor;
            }

            if (App.Current.MainWindow != null)
                if (windowToShow != App.Current.MainWindow)
                    windowToShow.Owner = App.Current.MainWindow;

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowToShow.WindowStyle = WindowStyle.None;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            return windowToShow.ShowDialog();
        }

        public static void PopWindowRelative(Window windowToShow, Page senderPage, double widthFactor, double heightFactor)
        {

            if (senderPage != null)
            {
                // Blocks clicks on the page instead of dimming it; closing restores hit testing
                // and sets opacity to 1.
                senderPage.IsHitTestVisible = false;


                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderPage.IsHitTestVisible = true;
                    senderPage.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }


            if (senderPage != null && App.Current != null && App.Current.MainWindow != null && App.Current.MainWindow != windowToShow)
            {
                windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : senderPage.ActualHeight / heightFactor;
                windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : senderPage.ActualWidth / widthFactor;
            }
            else
            {
                windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : SystemParameters.PrimaryScreenHeight / heightFactor;
                windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : SystemParameters.PrimaryScreenWidth / widthFactor;
            }
            if (App.Current.MainWindow != null)
                if (windowToShow != App.Current.MainWindow)
                    windowToShow.Owner = App.Current.MainWindow;

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowToShow.WindowStyle = WindowStyle.None;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            // ShowDialog is queued on the calling thread's dispatcher and this method returns at
            // once; the IsVisible check skips the call if the window is already shown, since
            // ShowDialog on a visible window throws.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new UIDelegate(() =>
                {
                    if (!windowToShow.IsVisible)
                        windowToShow.ShowDialog();
                }));
        }

        public static void ShowWindowRelative(Window windowToShow, UserControl senderUserControl, int widthFactor, int heightFactor)
        {
            if (senderUserControl != null)
            {
                // The control is both dimmed and disabled until the window closes.
                senderUserControl.Opacity = 0.3;
                senderUserControl.IsEnabled = false;

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderUserControl.IsEnabled = true;
                    senderUserControl.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }

            // If either factor is 0 the window takes the full primary-screen working area.
            if (heightFactor != 0 && widthFactor != 0)
            {
                if (App.Current != null && App.Current.MainWindow != null && App.Current.MainWindow != windowToShow)
                {
                    // The main window's Height and Width are the reference here, not the control's
                    // actual size.
                    windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : App.Current.MainWindow.Height / heightFactor;
                    windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : App.Current.MainWindow.Width / widthFactor;
                }
                else
                {
                    // WorkingArea sizes and both factors are int, so this is integer division: a
                    // 1040-pixel height with factor 3 gives 346.
                    windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : WF.Screen.PrimaryScreen.WorkingArea.Height / heightFactor;
                    windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : WF.Screen.PrimaryScreen.WorkingArea.Width / widthFactor;
                }
            }
            else
            {
                windowToShow.Height = WF.Screen.PrimaryScreen.WorkingArea.Height;
                windowToShow.Width = WF.Screen.PrimaryScreen.WorkingArea.Width;
            }
            // Any exception while setting Owner is swallowed and the window is still shown.
            try
            {
                if (App.Current.MainWindow != null)
                    if (windowToShow != App.Current.MainWindow)
                        windowToShow.Owner = App.Current.MainWindow;
            }
            catch
            {
                //Do Nothing.
            }

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowToShow.WindowStyle = WindowStyle.None;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            // Blocks until the window closes; the dialog result is discarded.
            windowToShow.ShowDialog();
        }

        public static void ShowRelative(Window windowToShow, double widthFactor, double heightFactor)
        {
            // Same sizing rules as the UserControl overload, but the factors are double, so there
            // is no integer truncation.
            if (heightFactor != 0 && widthFactor != 0)
            {
                if (App.Current != null && App.Current.MainWindow != null && App.Current.MainWindow != windowToShow)
                {
                    windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : App.Current.MainWindow.Height / heightFactor;
                    windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : App.Current.MainWindow.Width / widthFactor;
                }
                else
                {
                    windowToShow.Height = heightFactor < 1 ? windowToShow.MinHeight : WF.Screen.PrimaryScreen.WorkingArea.Height / heightFactor;
                    windowToShow.Width = widthFactor < 1 ? windowToShow.MinWidth : WF.Screen.PrimaryScreen.WorkingArea.Width / widthFactor;
                }
            }
            else
            {
                windowToShow.Height = WF.Screen.PrimaryScreen.WorkingArea.Height;
                windowToShow.Width = WF.Screen.PrimaryScreen.WorkingArea.Width;
            }
            try
            {
                if (App.Current.MainWindow != null)
                    if (windowToShow != App.Current.MainWindow)
                        windowToShow.Owner = App.Current.MainWindow;
            }
            catch
            {
                //Do Nothing.
            }

            // Show is modeless and returns at once; unlike the other variants, window style,
            // taskbar visibility and startup location are left unchanged.
            windowToShow.Show();

        }

        /// <summary>
        /// The window keeps its own size and border style and is centred on the screen rather than
        /// on its owner.
        /// </summary>
        public static bool? ShowFixedSizeWindow(Window windowToShow, Page senderPage)
        {
            if (senderPage != null)
            {
                senderPage.Opacity = 0.3;

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderPage.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }

            if (App.Current.MainWindow != null)
                if (windowToShow != App.Current.MainWindow)
                    windowToShow.Owner = App.Current.MainWindow;

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            return windowToShow.ShowDialog();
        }

        public static bool? ShowFixedSizeWindow(Window windowToShow, Window senderWindow)
        {
            if (senderWindow != null)
            {
                // The sender window becomes fully transparent, not just dimmed, until the shown
                // window closes.
                senderWindow.Opacity = 0;

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    senderWindow.Opacity = 1;
                    (s as Window).Closed -= closedHandler;
                };

                windowToShow.Closed += closedHandler;
            }


            if (App.Current.MainWindow != null)
                if (windowToShow != App.Current.MainWindow)
                    windowToShow.Owner = App.Current.MainWindow;

            windowToShow.ShowInTaskbar = false;
            windowToShow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            windowToShow.ResizeMode = ResizeMode.NoResize;
            return windowToShow.ShowDialog();
        }


        #endregion
    }
}
