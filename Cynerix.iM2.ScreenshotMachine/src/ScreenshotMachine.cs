/*
 * Captures localized screenshots of a WPF window. A key handler registered for every window
 * watches for two presses of the configured key within 200 ms, then opens a save dialog. For each
 * supported culture, the code switches the thread's UI culture and refreshes localized values. It
 * then re-evaluates data bindings down the visual tree, renders the window to a PNG in a
 * per-culture subfolder, and finally restores the original culture. The culture switch must come
 * before rendering on each pass, because the bitmap shows whatever the tree displays at that
 * moment.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Cynerix.iM2.Localization;
using Microsoft.Win32;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace Cynerix.iM2.ScreenshotMachine
{
    public class ScreenshotMachine
    {
        private readonly CultureInfo[] _supportedLanguages;
        private readonly Key _screenshotKey;
        private readonly Window _mainWindow;
        /// <summary>
        /// Starting at MinValue puts the first press far from any earlier one, so a single press
        /// never triggers a capture.
        /// </summary>
        private DateTime _previousKeyPress = DateTime.MinValue;

        public ScreenshotMachine(CultureInfo[] supportedLanguages, Key screenshotKey, Window mainWindow)
        {
            if (supportedLanguages == null || supportedLanguages.Length == 0)
            {
                throw new ArgumentException("SupportedLanguages cannot be null or empty.");
            }

            _supportedLanguages = supportedLanguages;
            _screenshotKey = screenshotKey;
            _mainWindow = mainWindow;
            HookKeyEvents();
        }

        private void HookKeyEvents()
        {
            // A class handler on Window sees KeyDown for every window in the application, not only
            // the one passed in.
            EventManager.RegisterClassHandler(typeof(System.Windows.Window), UIElement.KeyDownEvent, new RoutedEventHandler(KeyDownEventInApplication));
        }

        private void KeyDownEventInApplication(object sender, RoutedEventArgs routedEventArgs)
        {
            if (routedEventArgs is KeyEventArgs)
            {
                MainWindow_KeyDown(sender, (routedEventArgs) as KeyEventArgs);
            }
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == _screenshotKey)
            {
                DateTime now = DateTime.Now;
                // Example: a press at t=0 and another at t=150 ms gives 150 < 200, so a capture
                // starts. A second press 300 ms after the first only updates the timestamp.
                if ((now - _previousKeyPress).TotalMilliseconds < 200)
                {
                    TakeScreenshot(sender);
                }

                _previousKeyPress = now;
            }
        }

        private void TakeScreenshot(object sender)
        {
            var saveFileDialogue = new SaveFileDialog
            {
                Title = "Select a folder and enter a screenshot name"
            };

            if (saveFileDialogue.ShowDialog() == true)
            {
                // Only the folder of the chosen path and the bare file name are kept. That name is
                // reused inside each culture folder.
                TakeScreenshot(sender, Path.GetDirectoryName(saveFileDialogue.FileName), saveFileDialogue.SafeFileName);
            }
        }

        private void TakeScreenshot(object sender, string rootdirectoryName, string screenshotName)
        {
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            foreach (CultureInfo cultureInfo in _supportedLanguages)
            {
                // The folder is named after the culture's string form, so root C:/shots with en-US
                // gives C:/shots/en-US. CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(string.Format("{0}/{1}", rootdirectoryName, cultureInfo));
                TakeScreenshot(sender, cultureInfo, string.Format("{0}/{1}/{2}", rootdirectoryName, cultureInfo, screenshotName));
            }

            // Restores the culture captured before the loop, so the UI returns to its prior
            // language after every culture has been shot.
            SetCulture(sender, currentCulture);
        }

        private void TakeScreenshot(object sender, CultureInfo requiredCultureInfo, string screenshotName)
        {
            SetCulture(sender, requiredCultureInfo);
            // Falls back to the main window when the key event's sender is not a Visual.
            CreateBitmapFromVisual((sender is Visual ? sender as Visual : _mainWindow), screenshotName + ".png");
        }

        private void SetCulture(object sender, CultureInfo requiredCultureInfo)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = requiredCultureInfo;
            LocalizationManager.UpdateValues(requiredCultureInfo);

            // The root is laid out first, then each descendant in turn, so text re-read from
            // bindings is measured before rendering.
            UIElement element = (sender is UIElement ? sender as UIElement : _mainWindow);
            element.UpdateLayout();
            UpdateAllChildren(sender is UIElement ? sender as UIElement : _mainWindow);
            // Forces commands to re-evaluate CanExecute, so enabled states match the new culture.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// UpdateTarget re-reads each binding's source, so bound values that depend on the culture
        /// are refreshed without rebuilding the element.
        /// </summary>
        private void UpdateBindings(DependencyObject obj)
        {
            foreach (DependencyProperty prop in GetDependencyProperties(obj))
            {
                var be = BindingOperations.GetBindingExpression(obj, prop);
                if (be != null)
                {
                    be.UpdateTarget();
                }

                var mbe = BindingOperations.GetMultiBindingExpression(obj, prop);
                if (mbe != null)
                {
                    mbe.UpdateTarget();
                }
            }
        }

        // Returns all data-bound Dependency Properties of the element.
        public IEnumerable GetDependencyProperties(DependencyObject element)
        {
            foreach (var field in from f in element.GetType().GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public) where f.FieldType == typeof(DependencyProperty) select f)
            {
                // Dependency property identifiers are public static fields, found across base
                // classes through FlattenHierarchy, so reading with a null instance returns the
                // shared identifier.
                var property = (DependencyProperty)field.GetValue(null);
                if (BindingOperations.IsDataBound(element, property))
                {
                    yield return property;
                }
            }
        }

        private void UpdateAllChildren(UIElement rootElement)
        {
            // A NavigationWindow's current page is also walked explicitly, besides its visual
            // children.
            if (rootElement is NavigationWindow)
            {
                var window = rootElement as NavigationWindow;
                if (window.Content != null && window.Content is UIElement)
                {
                    UpdateAllChildren(window.Content as UIElement);
                }
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(rootElement); i++)
            {
                var child = VisualTreeHelper.GetChild(rootElement, i);
                // Bindings are refreshed on every visual child, but only UIElements get a layout
                // pass and are recursed into.
                UpdateBindings(child);
                if (child != null && child is UIElement)
                {
                    UIElement element = (UIElement)child;
                    element.UpdateLayout();
                    UpdateAllChildren(element);
                }
            }
        }

        public static void CreateBitmapFromVisual(Visual target, string fileName)
        {
            if (target == null || string.IsNullOrEmpty(fileName))
                return;

            // The size comes from the descendant bounds, and the int cast truncates, so a width of
            // 800.6 gives an 800-pixel bitmap.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Painting through a VisualBrush into a rectangle at the origin puts the content
                // at the bitmap's top-left, whatever the visual's own offset.
                VisualBrush vb = new VisualBrush(target);
                dc.DrawRectangle(vb, null, new Rect(new Point(), bounds.Size));
            }

            rtb.Render(dv);

            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));

            // File.Create overwrites any existing file of the same name.
            using (var stream = File.Create(fileName))
            {
                pngEncoder.Save(stream);
            }
        }
    }
}
