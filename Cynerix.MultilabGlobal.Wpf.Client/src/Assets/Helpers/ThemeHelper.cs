using System;
using System.Windows;
using System.Windows.Media;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>
    /// The colour scheme (dark or light) of the client. The scheme is chosen in the user settings
    /// (ScreenDisplayConfiguration.ColorScheme) and applied at start: the Color* and brush
    /// resources are put into the application resources, which the views take as StaticResource,
    /// so a changed scheme needs a restart.
    /// </summary>
    public static class ThemeHelper
    {
        /// <summary>The scheme applied at start.</summary>
        public static MultilabColorSchemes AppliedScheme { get; private set; }

        /// <summary>The scheme chosen in the user settings (dark when none is stored).</summary>
        public static MultilabColorSchemes SelectedScheme
        {
            get
            {
                var app = App.Current;
                if (app == null || app.ViewModelUserSettings == null || app.ViewModelUserSettings.Model == null
                    || app.ViewModelUserSettings.Model.Configuration == null)
                    return MultilabColorSchemes.ColorSchemeDark;
                int scheme = app.ViewModelUserSettings.Model.Configuration.ColorScheme;
                return Enum.IsDefined(typeof(MultilabColorSchemes), scheme) ? (MultilabColorSchemes)scheme : MultilabColorSchemes.ColorSchemeDark;
            }
        }

        /// <summary>The selected scheme differs from the applied one.</summary>
        public static bool ShouldRefreshTheme()
        {
            return SelectedScheme != AppliedScheme;
        }

        /// <summary>
        /// Returns true when the client has to restart to show the selected scheme (always, when
        /// it differs: the views hold the colours as static resources).
        /// </summary>
        public static bool RefreshTheme()
        {
            return ShouldRefreshTheme();
        }

        /// <summary>Puts the colours and brushes of the scheme into the resources.</summary>
        public static void ApplyTheme(ResourceDictionary resources, MultilabColorSchemes scheme)
        {
            bool dark = scheme == MultilabColorSchemes.ColorSchemeDark;
            Color background = dark ? Color.FromRgb(0x1E, 0x1E, 0x1E) : Color.FromRgb(0xF4, 0xF4, 0xF4);
            Color foreground = dark ? Colors.White : Color.FromRgb(0x20, 0x20, 0x20);
            Color medium = dark ? Color.FromRgb(0xB0, 0xB0, 0xB0) : Color.FromRgb(0x60, 0x60, 0x60);
            Color gray = dark ? Color.FromRgb(0x50, 0x50, 0x50) : Color.FromRgb(0xC8, 0xC8, 0xC8);
            Color lines = dark ? Color.FromRgb(0x90, 0x90, 0x90) : Color.FromRgb(0x40, 0x40, 0x40);
            Color grid = dark ? Color.FromRgb(0x3C, 0x3C, 0x3C) : Color.FromRgb(0xDC, 0xDC, 0xDC);
            Color accent = Color.FromRgb(0xEE, 0x71, 0x00);
            Color red = Color.FromRgb(0xD0, 0x20, 0x20);

            resources["ColorBackground"] = background;
            resources["ColorForeground"] = foreground;
            resources["ColorGray"] = gray;
            resources["ColorAreaLines"] = lines;
            resources["ColorHorizontalGridLines"] = grid;
            resources["ColorVerticalGridLines"] = grid;
            resources["RedColor"] = new SolidColorBrush(red);
            resources["Foreground"] = new SolidColorBrush(foreground);
            resources["ForegroundMedium"] = new SolidColorBrush(medium);
            resources["BorderBrush"] = new SolidColorBrush(gray);
            resources["WindowBorder"] = new SolidColorBrush(accent);
            resources["MultilabGlobal_WindowBackground"] = new SolidColorBrush(background);
            resources["FontGradientBrush"] = new LinearGradientBrush(foreground, medium, 90);
            AppliedScheme = scheme;
        }
    }
}
