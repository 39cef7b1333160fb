using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Components
{
    /// <summary>
    /// A navigation bar button for one setting preset: it shows the preset's name, is checked while
    /// the preset is active and carries the preset's version set id as Tag (read on activation).
    /// </summary>
    public class PresetRadioButton : RadioButton
    {
        public static readonly DependencyProperty PresetProperty =
            DependencyProperty.Register("Preset", typeof(SettingPreset), typeof(PresetRadioButton),
                                        new PropertyMetadata(null, (d, e) => ((PresetRadioButton)d).ShowPreset()));

        public SettingPreset Preset
        {
            get { return (SettingPreset)GetValue(PresetProperty); }
            set { SetValue(PresetProperty, value); }
        }

        private void ShowPreset()
        {
            Visibility = Preset == null ? Visibility.Collapsed : Visibility.Visible;
            if (Preset == null)
                return;
            Content = Preset.Name;
            Tag = Preset.VersionSetId;
            IsChecked = Preset.IsActive;
        }
    }
}
