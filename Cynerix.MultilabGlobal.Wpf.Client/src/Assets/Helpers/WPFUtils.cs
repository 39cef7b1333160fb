using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using Cynerix.iM2.WPF.FileFolderDialog.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>
    /// WPF helpers of the client: the touch file dialogs (003), the overwrite question, visual
    /// tree searches and validation of a window's bindings.
    /// </summary>
    public static class WPFUtils
    {
        /// <summary>A save dialog with the file types (extension, description) and the proposed file name; not shown yet.</summary>
        public static WindowGeneralOpenSaveFileFolder GetSaveDialog(Dictionary<string, string> fileTypes, FileNameBuilder fileNameBuilder)
        {
            var dialog = new WindowGeneralOpenSaveFileFolder { DialogMode = DialogMode.SaveFile, FileName = fileNameBuilder.Build() };
            dialog.AddExtensionFilters(fileTypes.ToArray());
            return dialog;
        }

        /// <summary>An open dialog with the file types (extension, description); not shown yet.</summary>
        public static WindowGeneralOpenSaveFileFolder GetOpenFileDialog(Dictionary<string, string> fileTypes)
        {
            var dialog = new WindowGeneralOpenSaveFileFolder { DialogMode = DialogMode.OpenFile };
            dialog.AddExtensionFilters(fileTypes.ToArray());
            return dialog;
        }

        /// <summary>True when the file does not exist or the user agrees to overwrite it.</summary>
        public static bool RequestSaveConfirmation(string path)
        {
            return !File.Exists(path) ||
                   WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("OverwriteFileMessage"),
                                                  LocalizationManager.GetTranslatedText("OverwriteFileTitle"),
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>The nearest ancestor of the type in the visual tree, or null.</summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return (T)parent;
        }

        /// <summary>Makes the commands ask CanExecute again.</summary>
        public static void RefreshCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>True when no element of the window has a validation error.</summary>
        public static bool IsValid(DependencyObject window)
        {
            return window != null && !System.Windows.Controls.Validation.GetHasError(window) &&
                   FindVisualChildren<DependencyObject>(window).All(d => !System.Windows.Controls.Validation.GetHasError(d));
        }

        /// <summary>Groups the collection's default view by the property.</summary>
        public static void AddGroupDescription(IEnumerable collection, string propertyName)
        {
            CollectionViewSource.GetDefaultView(collection).GroupDescriptions.Add(new PropertyGroupDescription(propertyName));
        }
    }
}
