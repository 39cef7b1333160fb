/*
 * Keeps a communication's register in step with the register string built in the GUI editor. It
 * creates a custom register in the edited setting only when that string differs from the standard
 * one, and it clears the register when the communication uses none.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Helpers
{
    /// <summary>
    /// Helper class for register telegram bindings of communication (only for GUI View)
    /// </summary>
    public class RegisterTelegramHelper
    {
        /// <summary>
        /// Creates a new register telegram if necessary with the elements of ViewModelRegisterTelegram
        /// </summary>
        public static void ReplaceRegisterTelegram(Communication communication, ViewModelRegisterTelegram viewModelRegisterTelegram)
        {
            if (communication.UsesRegisters())
            {
                // First throws InvalidOperationException if the edited setting has no register
                // named "Standard_128_2Places".
                var stdRegTelegram = CurrentEditedSetViewModel.Model.SettingsDetails.Registers.First(r => r.Name == "Standard_128_2Places");

                string newRegisterTelegram = viewModelRegisterTelegram.GetRegisterTelegramString();

                if (communication.Register == null)
                {
                    // A string equal to the standard one leaves Register null, so no custom copy
                    // is created.
                    if (newRegisterTelegram != stdRegTelegram.RegisterString)
                    {
                        // The new ID is one above the highest existing ID: with IDs 1, 2 and 7 it
                        // gets 8.
                        Register reg = new Register()
                        {
                            Name = "Custom " + communication.Name,
                            RegisterId = CurrentEditedSetViewModel.Model.SettingsDetails.Registers.Max(r => r.RegisterId) + 1,
                            RegisterString = newRegisterTelegram
                        };

                        communication.Register = reg;
                        CurrentEditedSetViewModel.Model.SettingsDetails.Registers.Add(reg);
                    }
                }
                else
                {
                    // A register that is already assigned is updated in place rather than
                    // replaced.
                    communication.Register.RegisterString = newRegisterTelegram;
                }
            }
            else
            {
                communication.Register = null;
            }
        }
    }
}
