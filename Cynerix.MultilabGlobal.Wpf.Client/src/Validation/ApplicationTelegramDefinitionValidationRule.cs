/*
 * Validates an ApplicationTelegram edited through a WPF binding group. The binding-group overload
 * takes the group's first item and passes it to the typed overload, which reports only the first
 * failing check, in this order: application type, communication place, telegram ID.
 */
using System.Globalization;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    class ApplicationTelegramDefinitionValidationRule : ValidationRule
    {

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The value must be a BindingGroup with at least one item; anything else throws.
            ApplicationTelegram application = (value as System.Windows.Data.BindingGroup).Items[0] as ApplicationTelegram;

            return Validate(application);
        }

        public System.Windows.Controls.ValidationResult Validate(ApplicationTelegram app)
        {
            // A null telegram passes as valid; this includes a first item of another type.
            if (app != null)
            {
                if (app.ApplicationType == MultilabGlobal.Service.General.Enums.TelegramApplicationType.UnknownApplicationType)
                    return new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidTelegramAppType"));
                if (app.Place == MultilabGlobal.Service.General.Place.CommunicationPlace.UnknownCommunicationPlace)
                    return new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidCommunicationPlace"));
                if (app.TelegramId == null)
                    return new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidTelegramId"));
            }

            return new System.Windows.Controls.ValidationResult(true, null);
        }
    }
}
