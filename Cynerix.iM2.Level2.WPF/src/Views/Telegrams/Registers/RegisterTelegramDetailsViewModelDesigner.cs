/*
 * Supplies design-time sample data by building the register details view model on a designer
 * parent list and then showing that list's first register telegram.
 */
namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Registers
{
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;
    using System.Linq;

    public class RegisterTelegramDetailsViewModelDesigner : RegisterTelegramDetailsViewModel
    {
        public RegisterTelegramDetailsViewModelDesigner()
            : base(new TelegramsListViewModelDesigner(), null, ObjectAccessLevel.View)
        {
            // Filtering by type before the cast means only a RegisterTelegram is picked; Telegram
            // stays null when the designer list holds none.
            this.Telegram = this.ParentViewModel.Model.Telegrams.FirstOrDefault(t => t is RegisterTelegram) as RegisterTelegram;
        }
    }
}
