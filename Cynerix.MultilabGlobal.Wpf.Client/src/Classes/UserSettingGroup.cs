using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>A group of the user settings page (display, regional, software).</summary>
    public class UserSettingGroup
    {
        public UserSettingGroup(EnumUserSettingGroup group)
        {
            UserSettingGroupEnumeration = group;
        }

        public EnumUserSettingGroup UserSettingGroupEnumeration { get; private set; }

        public string Name
        {
            // The enum member's name is the translation key, so renaming a member changes the text
            // looked up.
            get { return LocalizationManager.GetTranslatedText(UserSettingGroupEnumeration.ToString()); }
        }
    }
}
