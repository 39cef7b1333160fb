using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Edits one used parameter (ModelUsedParameterDetail.UsedParameterList[0]). The caller fills
    /// the list, calls BeginEdit and commits on DialogResult true.
    /// </summary>
    public class UsedParameterDetail : Window
    {
        public UsedParameterDetail()
        {
            CodeViews.Setup(this, "Parameters", 520, 360);
            var viewModel = new ViewModelUsedParameterDetail();
            DataContext = viewModel;

            var body = new StackPanel();
            body.Children.Add(CodeViews.Label("Parametername"));
            var name = new TextBlock { FontWeight = FontWeights.Bold };
            name.SetBinding(TextBlock.TextProperty, new Binding("ModelUsedParameterDetail.UsedParameterList[0].TranslatedParamName"));
            body.Children.Add(name);
            body.Children.Add(CodeViews.Label("Value"));
            // Each value type gets its own box, bound to the first used parameter, so the list
            // must hold at least one entry before the window is shown.
            foreach (string path in new[] { "ParamIntegerValue", "ParamDecimalValue", "ParamAlphanumericValue" })
            {
                var box = new TextBox { Margin = new Thickness(0, 2, 0, 2) };
                // The text is written back on every keystroke. Text that does not convert to the
                // property's type marks the box invalid instead of throwing. An empty box stands
                // for null.
                box.SetBinding(TextBox.TextProperty, new Binding("ModelUsedParameterDetail.UsedParameterList[0]." + path)
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    TargetNullValue = string.Empty,
                    ValidatesOnExceptions = true
                });
                // Only the value type the parameter uses is shown.
                box.SetBinding(VisibilityProperty, new Binding("ModelUsedParameterDetail.UsedParameterList[0]." + path)
                {
                    Converter = new NullToCollapsedConverter()
                });
                body.Children.Add(box);
            }
            // The bit value follows the same rule as the boxes: a null ParamBitValue collapses the
            // check box, while false still shows it, unchecked.
            var flag = new CheckBox { Margin = new Thickness(0, 2, 0, 2) };
            flag.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("ModelUsedParameterDetail.UsedParameterList[0].ParamBitValue") { Mode = BindingMode.TwoWay });
            flag.SetBinding(VisibilityProperty, new Binding("ModelUsedParameterDetail.UsedParameterList[0].ParamBitValue") { Converter = new NullToCollapsedConverter() });
            body.Children.Add(flag);

            // Save closes the dialog itself with true and never executes SaveCommand. Only its
            // CanExecute(null) decides whether the button is enabled, and the caller commits the
            // edit.
            var save = CodeViews.Button("Save", (s, e) => DialogResult = true);
            save.SetBinding(IsEnabledProperty, new Binding("SaveCommand") { Converter = new CommandCanExecuteConverter() });
            Content = CodeViews.Layout(body, CodeViews.ButtonRow(save, CodeViews.Button("Cancel", (s, e) => DialogResult = false)));
        }
    }

    /// <summary>Chooses the temperature mode; saving goes through ViewModelTemperatureModeDetail (Utils.SetTemperatureMode).</summary>
    public class TemperatureModeDetail : Window
    {
        public TemperatureModeDetail()
        {
            CodeViews.Setup(this, "Temperaturemode", 480, 320);
            var viewModel = new ViewModelTemperatureModeDetail();
            DataContext = viewModel;
            // The view model reports its result through Closed. Setting DialogResult closes the
            // window, so it is set only while the window is loaded and only if no result has been
            // set yet.
            viewModel.Closed += r => { if (IsLoaded && DialogResult == null) DialogResult = r; };

            var body = new StackPanel();
            body.Children.Add(CodeViews.Label("Temperaturemode"));
            var modes = new ListBox { DisplayMemberPath = "Description", MinHeight = 120 };
            modes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Model.TemperatureModes"));
            modes.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("Model.TemperatureModeSelected") { Mode = BindingMode.TwoWay });
            body.Children.Add(modes);

            // Save hands the selected mode to SaveCommand as its parameter.
            Content = CodeViews.Layout(body, CodeViews.ButtonRow(
                CodeViews.Button("Save", "SaveCommand", new Binding("Model.TemperatureModeSelected")),
                CodeViews.Button("Cancel", "CancelCommand", null)));
        }
    }

    /// <summary>The communication settings of the active settings set (read only).</summary>
    public class CommunicationSettings : Window
    {
        public CommunicationSettings()
        {
            CodeViews.Setup(this, "communication", 800, 480);
            // Without a current App the DataContext stays null and the grid stays empty instead of
            // throwing.
            DataContext = App.Current == null ? null : App.Current.CurrentSettingsDetails;
            Content = CodeViews.Layout(CodeViews.ReadOnlyGrid("CommunicationSettings"),
                CodeViews.ButtonRow(CodeViews.Button("Close", (s, e) => Close())));
        }
    }

    /// <summary>The data acquisition view: the places and their input configuration (read only).</summary>
    public class DAQSettings : Window
    {
        public DAQSettings()
        {
            CodeViews.Setup(this, "Places", 800, 480);
            // ToList takes a snapshot of the cached places when the window opens, so places added
            // to the cache later do not appear. A null cache leaves the grid empty.
            DataContext = ServiceCache.PlaceInformation == null ? null : ServiceCache.PlaceInformation.Values.ToList();
            var grid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true, CanUserAddRows = false };
            // A Binding without a path binds to the DataContext itself, here the place list.
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            Content = CodeViews.Layout(grid, CodeViews.ButtonRow(CodeViews.Button("Close", (s, e) => Close())));
        }
    }

    /// <summary>
    /// Edits the heat number of a measurement (DataContext: ModelMeasurement, set by the caller).
    /// The caller restores the old number unless DialogResult is true.
    /// </summary>
    public class HeatNumberDetail : Window
    {
        public HeatNumberDetail()
        {
            CodeViews.Setup(this, "Heatnumber", 420, 200);
            var body = new StackPanel();
            body.Children.Add(CodeViews.Label("Heatnumber"));
            var box = new TextBox();
            // The heat number is written into the measurement on every keystroke, which is why the
            // caller has to restore the old value when the dialog is cancelled.
            box.SetBinding(TextBox.TextProperty, new Binding("Heatnumber") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            body.Children.Add(box);
            // Focus is set on Loaded because the box cannot take keyboard focus before it is part
            // of a shown window.
            Loaded += (s, e) => box.Focus();
            Content = CodeViews.Layout(body, CodeViews.ButtonRow(
                CodeViews.Button("Ok", (s, e) => DialogResult = true),
                CodeViews.Button("Cancel", (s, e) => DialogResult = false)));
        }
    }

    /// <summary>The advanced lance check: choose places and precision, start the check, see the results.</summary>
    public class WindowAdvancedLanceCheck : Window
    {
        public WindowAdvancedLanceCheck()
        {
            CodeViews.Setup(this, "AdvancedLanceCheck", 800, 560);
            var viewModel = new ViewModelAdvancedLanceCheck();
            DataContext = viewModel;

            var body = new DockPanel();
            var top = new StackPanel();
            DockPanel.SetDock(top, Dock.Top);
            var places = new ItemsControl();
            places.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AvailablePlaces"));
            var placeTemplate = new DataTemplate();
            // The template is built in code: one check box per available place, showing its name
            // and writing IsSelected back two-way.
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
            check.SetBinding(ContentControl.ContentProperty, new Binding("PlaceInformation.PlaceName"));
            placeTemplate.VisualTree = check;
            places.ItemTemplate = placeTemplate;
            top.Children.Add(places);
            top.Children.Add(CodeViews.Label("Precision"));
            var precision = new TextBox { Width = 80, HorizontalAlignment = HorizontalAlignment.Left };
            precision.SetBinding(TextBox.TextProperty, new Binding("Precision") { Mode = BindingMode.TwoWay });
            top.Children.Add(precision);
            var start = CodeViews.Button("Start", "StartLanceCheckCommand", null);
            start.HorizontalAlignment = HorizontalAlignment.Left;
            start.Margin = new Thickness(0, 8, 0, 8);
            top.Children.Add(start);
            var progress = new ProgressBar { IsIndeterminate = true, Height = 8 };
            progress.SetBinding(VisibilityProperty, new Binding("InProgress") { Converter = new BooleanToVisibilityConverter() });
            top.Children.Add(progress);
            body.Children.Add(top);
            body.Children.Add(CodeViews.ReadOnlyGrid("LanceCheckResults"));

            // Setting DialogResult throws unless the window was opened with ShowDialog.
            Content = CodeViews.Layout(body, CodeViews.ButtonRow(CodeViews.Button("Close", (s, e) => DialogResult = false)));
        }
    }

    /// <summary>Shows a PDF file (in the browser control; the file can also be opened in the system viewer).</summary>
    public class ShowPdf : Window
    {
        private readonly string _path;

        public ShowPdf(string path)
        {
            _path = path;
            CodeViews.Setup(this, "Print", 900, 700);
            var browser = new WebBrowser();
            Loaded += (s, e) =>
            {
                // A missing file leaves the browser blank without a message; other failures are
                // only logged as warnings.
                try
                {
                    // Navigate needs an absolute URI, and GetFullPath turns a relative path into
                    // one against the current directory.
                    if (File.Exists(_path))
                        browser.Navigate(new Uri(Path.GetFullPath(_path)));
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "failure showing pdf", TraceEventType.Warning, PriorityFilter.MLG_CLIENT_MAIN);
                }
            };
            Content = CodeViews.Layout(browser, CodeViews.ButtonRow(
                CodeViews.Button("Open", (s, e) => OpenExternally()),
                CodeViews.Button("Close", (s, e) => Close())));
        }

        private void OpenExternally()
        {
            try
            {
                // UseShellExecute opens the file in the program the system registers for its type
                // instead of starting the path as an executable. Failures are only logged.
                Process.Start(new ProcessStartInfo(_path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "failure showing pdf", TraceEventType.Warning, PriorityFilter.MLG_CLIENT_MAIN);
            }
        }
    }

    /// <summary>The sample log of the trouble shooting page, per place, with XML export.</summary>
    public class TroubleShootLog : Window
    {
        public TroubleShootLog(ViewModelTroubleShoot viewModel)
        {
            CodeViews.Setup(this, "Log", 900, 600);
            DataContext = viewModel;

            var tabs = new TabControl();
            // There is one tab per dictionary entry: the header shows its Key, and the content
            // template shows a read-only grid of its Value.
            tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ModelTroubleShoot.SampleLogDictionary"));
            tabs.DisplayMemberPath = "Key";
            var content = new DataTemplate();
            var grid = new FrameworkElementFactory(typeof(DataGrid));
            grid.SetValue(DataGrid.IsReadOnlyProperty, true);
            grid.SetValue(DataGrid.AutoGenerateColumnsProperty, true);
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Value"));
            content.VisualTree = grid;
            tabs.ContentTemplate = content;

            Content = CodeViews.Layout(tabs, CodeViews.ButtonRow(
                CodeViews.Button("ExportXml", "CommandExportXml", new Binding("ModelTroubleShoot.SampleLogDictionary")),
                CodeViews.Button("Close", (s, e) => Close())));
        }
    }

    /// <summary>null → Collapsed, anything else → Visible.</summary>
    internal class NullToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only null collapses; false, zero or an empty string still give Visible.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bindings using this converter are one-way, so converting back is not expected.
            throw new NotSupportedException();
        }
    }

    /// <summary>ICommand → its CanExecute(null), for enabling a button that does not run the command itself.</summary>
    internal class CommandCanExecuteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var command = value as System.Windows.Input.ICommand;
            // No command (null, or a value that is not an ICommand) yields true, so the button
            // stays enabled.
            return command == null || command.CanExecute(null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
