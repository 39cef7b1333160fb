using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Mouse = System.Windows.Input.Mouse;


namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for Multilabresources.xaml
    /// </summary>
    public partial class MultilabResources
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MultilabResources" /> class.
        /// </summary>
        public MultilabResources()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls the mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void ControlMouseEnter(object sender, RoutedEventArgs e)
        {
            if (App.Current.HasUSBInputDevice)
            {
                // OverrideCursor applies to the whole application until the leave handler resets
                // it.
                Mouse.OverrideCursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Loaded" /> event.
        /// </summary>
        /// <param name="sender">The <see cref="T:System.Object" /> instance containing the event data.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Setting Language makes bindings in the window format with the application's
            // XmlLanguage. Senders that are not windows are ignored.
            if (sender != null && sender is Window)
                ((Window) sender).Language = App.Current.XmlLanguage;
        }

        /// <summary>
        /// Controls the mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void ControlMouseLeave(object sender, RoutedEventArgs e)
        {
            if (Utils.HasUSBInputDevice)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Controls the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void ControlMouseDown(object sender, RoutedEventArgs e)
        {
            // Left unhandled so the event keeps routing to further handlers.
            e.Handled = false;
        }

        /// <summary>
        /// Listboxes for touch list box item_ preview mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        internal void ListBoxForTouchListBoxItemStyle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the ListBox's own selection logic, so a tap
            // toggles the item's IsSelected instead.
            e.Handled = true;
            try
            {
                // The state is read before either model is updated. A DataContext without
                // IsSelected makes the dynamic call throw, and the exception is logged below.
                bool selected = ((dynamic) (sender as ListBoxItem).DataContext).IsSelected;
                // Each block assumes a different DataContext type on the parent ListBox. The as
                // cast gives null for the other type.
                Utils.TryAction(() =>
                {
                    var model = WPFUtils.FindParent<ListBox>(sender as ListBoxItem).DataContext as
                                ViewModelApplicationFormulas;
                    if (!selected)
                        model.Model.SelectedAppliationFormula = ((dynamic) (sender as ListBoxItem).DataContext);
                    else
                    {
                        // The clicked item is still selected here, because it is only toggled
                        // after both blocks. So it is excluded by Name, and the selection falls to
                        // another selected formula, or null if there is none.
                        model.Model.SelectedAppliationFormula =
                            model.Model.ApplicationFormulas.FirstOrDefault(
                                t =>
                                t.IsSelected && t.Name != ((dynamic) (sender as ListBoxItem).DataContext).Name);
                    }
                });
                Utils.TryAction(() =>
                {
                    var model = WPFUtils.FindParent<ListBox>(sender as ListBoxItem).DataContext as
                                ViewModelTelegram;
                    var olditems = model.Model.SettingsDetails.Telegrams.ToList();
                    if (!selected)
                        model.Model.SelectedTelegram = ((dynamic) (sender as ListBoxItem).DataContext);
                    else
                    {
                        // The clicked telegram is still selected here, so it is excluded by Name.
                        // If no other telegram is selected, SelectedTelegram becomes null.
                        model.Model.SelectedTelegram =
                            model.Model.SettingsDetails.Telegrams.FirstOrDefault(
                                t =>
                                t.IsSelected && t.Name != ((dynamic) (sender as ListBoxItem).DataContext).Name);
                    }
                });
                ((dynamic) (sender as ListBoxItem).DataContext).IsSelected = !selected;
            }
            catch (Exception exc)
            {
                MlgLogger.Instance.WriteLogEntryAssync(exc,
                                                       "No 'IsSelected' property found on DataContext of ListBoxItem",
                                                       TraceEventType.Error);
            }
        }

        /// <summary>
        /// Textboxes the preview mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        internal void TextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            // Read-only text boxes get neither the hand cursor nor the entry dialog.
            if (tb != null && tb.IsReadOnly) { return; }

            Mouse.OverrideCursor = Cursors.Hand;

            var hideKeyboard = !Utils.HasKeyboardAvailable;
            if (hideKeyboard)
            {
                // The click is consumed, so the text box's default mouse handling does not run
                // while the entry dialog is used.
                e.Handled = true;
                var show = true;

                if (sender.GetType() == typeof (TextBox) && ((TextBox) sender).IsReadOnly)
                    show = false;

                if (show)
                {
                    // The caret is placed at the end of the existing text before the dialog opens.
                    tb.SelectionStart = tb.Text.Length;
                    var windowEntry = new WindowFormEntry(sender, true);
                    LightBoxUtils.ShowWindow(windowEntry, null);
                    ((TextBox) sender).Text = windowEntry.InputText;
                }
            }
        }

        /// <summary>
        /// Versions the compare row_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void VersionCompareRow_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var row = sender as DataGridRow;

            foreach (var textblock in row.FindVisualChildren<TextWrappToggleTextBlock>())
            {
                // Each text block flips on its own, so a row with mixed wrapping stays mixed.
                textblock.TextWrapping = textblock.TextWrapping == TextWrapping.NoWrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
            }
        }

        internal void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            //Only show lightbox (message box replacement) for devices with no keyboard
            if (!Utils.HasKeyboardAvailable)
            {
                var windowEntry = new WindowFormEntry(sender, true);
                LightBoxUtils.ShowWindow(windowEntry, null);
                (sender as TextBox).Text = windowEntry.InputText;
                // Focus moves off the text box, so touching it again raises GotFocus and reopens
                // the entry dialog.
                var parentPage = (sender as TextBox).FindParent<Page>();
                if (parentPage != null) parentPage.Focus();
                else
                {
                    var parentGrid = (sender as TextBox).FindParent<Grid>();
                    if (parentGrid != null) parentGrid.Focus();
                }
            }
        }

        /// <summary>
        /// Handles the Expand event of the TreeViewItemGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemGrid_Expand(object sender, MouseButtonEventArgs e)
        {
            var parent = (sender as DependencyObject).FindParent<TreeViewItem>();

            // Branches toggle expansion, and leaves toggle their own IsSelected.
            if (parent.HasItems)
                parent.IsExpanded = !parent.IsExpanded;
            else
            {
                ((dynamic) parent.DataContext).IsSelected = !((dynamic) parent.DataContext).IsSelected;
                // This only runs for leaves. Deselecting one clears the check box of the nearest
                // parent item.
                if (parent.Items.Count == 0 && (((dynamic) parent.DataContext).IsSelected == false))
                {
                    var tviParent = parent.FindParent<TreeViewItem>();
                    if (tviParent != null)
                    {
                        var c = tviParent.FindVisualChildren<CheckBox>().FirstOrDefault();
                        if (c != null)
                        {
                            // The handler is detached while unchecking, so
                            // TreeViewItem_BranchChecked does not deselect the parent's other
                            // leaves as well.
                            c.Unchecked -= TreeViewItem_BranchChecked;
                            c.IsChecked = false;
                            c.Unchecked += TreeViewItem_BranchChecked;
                        }
                    }
                }
                // Only leaf clicks are marked handled, so clicks on branches keep routing.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Checked event (and Unchecked when non-generic lookless treeviewitems are used) of the CheckBox within the treeviewitem resource (non-lookless treeviewitem style).
        /// Intended for recursive checkbox mechanism as using lookless treeviewitems causes overhead when hundreds of treeviewitems have to be initialized.
        /// (However this mechanism supports a flat data structure without defining ChildItems on each treeviewitem)
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItem_BranchChecked(object sender, RoutedEventArgs e)
        {
            //Try to get the leaf extension class out of the viewmodel
            try
            {
                // The type must match exactly, so subclasses of TreeViewItemWrapper skip this
                // block.
                if ((sender as CheckBox).DataContext.GetType() == typeof(TreeViewItemWrapper))
                {
                    foreach (var treeViewItem in ((sender as CheckBox).DataContext as TreeViewItemWrapper).Leafs)
                    {
                        // IsChecked may be null (indeterminate), and that value is passed on to
                        // each leaf.
                        treeViewItem.IsSelected = (sender as CheckBox).IsChecked;
                    }
                }
            }
            catch
            {
                // This runs only when the block above throws, for example on a null DataContext. A
                // DataContext of another type just does nothing.
                try
                {
                    var TreeViewItemParent = (sender as DependencyObject).FindParent<TreeViewItem>();
                    // The item expands when checked, and collapses when unchecked or
                    // indeterminate.
                    TreeViewItemParent.IsExpanded = (sender as CheckBox).IsChecked == true;
                    foreach (var expandedViewItem in TreeViewItemParent.FindVisualChildren<TreeViewItem>())
                    {
                        ((dynamic) expandedViewItem.DataContext).IsSelected = (sender as CheckBox).IsChecked;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
