/*
 * Selects the template for a user setting group from its UserSettingGroupEnumeration value, and
 * returns DefaultUserSettingDataTemplate for anything it does not recognise.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    public class UserSettingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RegionalSettingsDataTemplate { get; set; }
        public DataTemplate DisplaySettingsDataTemplate { get; set; }
        public DataTemplate SoftwareSettingsDataTemplate { get; set; }
        public DataTemplate DefaultUserSettingDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The type check sends null and any item that is not a UserSettingGroup to the default
            // template instead of letting it throw.
            if (item != null && item is UserSettingGroup)
            {
                UserSettingGroup usg = item as UserSettingGroup;
                // Display, regional and software groups each have their own template; any other
                // EnumUserSettingGroup value leaves the switch and gets the default.
                switch (usg.UserSettingGroupEnumeration)
                {
                    case EnumUserSettingGroup.DisplaySettings:
                        return DisplaySettingsDataTemplate;

                    case EnumUserSettingGroup.RegionalSettings:
                        return RegionalSettingsDataTemplate;

                    case EnumUserSettingGroup.SoftwareSettings:
                        return SoftwareSettingsDataTemplate;


                }
            }

            return DefaultUserSettingDataTemplate;
        }
    }
}
