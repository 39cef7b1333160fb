/*
 * Window for a wireless firmware update that creates its own ViewModelWirelessFirmwareUpdate as
 * data context. Cancel closes it with a false DialogResult. On each selection change in the grid,
 * the text of selected rows wraps and the text of other rows stays on one line.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl;
using System.Linq;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaktionslogik für WindowWirelessFirmwareUpdate.xaml
    /// </summary>
    public partial class WindowWirelessFirmwareUpdate : WindowBase
    {
        #region public properties
        public ViewModelWirelessFirmwareUpdate ViewModel { get; set; }
        #endregion

        #region construction
        public WindowWirelessFirmwareUpdate()
        {
            InitializeComponent();
            ViewModel = new ViewModelWirelessFirmwareUpdate();
            DataContext = ViewModel;
        }
        #endregion

        #region private methods
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // the text of a selected row wraps, the text of the other rows does not
            var rows = WPFUtils.FindVisualChildren<DataGridRow>(sender as DataGrid);
            // Every row that FindVisualChildren returns is updated, not only the rows added to or
            // removed from the selection, so each row's wrapping follows its current IsSelected
            // value.
            foreach (var row in rows)
            {
                // Only the first TextWrappToggleTextBlock in a row is changed; rows without one
                // are skipped.
                var element = WPFUtils.FindVisualChildren<TextWrappToggleTextBlock>(row).FirstOrDefault();
                if (element != null)
                    element.TextWrapping = row.IsSelected ? TextWrapping.Wrap : TextWrapping.NoWrap;
            }
        }
        #endregion
    }
}
