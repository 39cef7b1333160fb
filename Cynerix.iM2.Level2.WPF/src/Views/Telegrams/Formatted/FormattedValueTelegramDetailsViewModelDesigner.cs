/*
 * Supplies design-time sample data by building the formatted-value details view model on a
 * designer parent list and then showing that list's first telegram.
 */
namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Formatted
{
    using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;
    using System.Linq;

    public class FormattedValueTelegramDetailsViewModelDesigner : FormattedValueTelegramDetailsViewModel
    {
        public FormattedValueTelegramDetailsViewModelDesigner()
            : base(new TelegramsListViewModelDesigner(), null, ObjectAccessLevel.View)
        {
            // Set after the base constructor, which receives a null telegram; FirstOrDefault takes
            // a telegram of any type and leaves Telegram null when the list is empty.
            this.Telegram = ParentViewModel.Model.Telegrams.FirstOrDefault();
        }
    }
}
