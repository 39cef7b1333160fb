using System;
using System.Windows.Forms;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>Message boxes for failures the user must know about.</summary>
    public static class PromptHelper
    {
        /// <summary>
        /// Title and text are translation keys, looked up on each call.
        /// </summary>
        public static void PromptFileSaveException()
        {
            WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("Failuresavingfile"),
                                           LocalizationManager.GetTranslatedText("Error"),
                                           MessageBoxButtons.OK, MessageBoxIcon.Error, null);
        }

        /// <summary>
        /// Shows only the exception's message, not its type or inner exceptions. A null exception
        /// throws here.
        /// </summary>
        public static void PromptException(Exception exception)
        {
            WindowGeneralConfirmation.Show(exception.Message, LocalizationManager.GetTranslatedText("Error"),
                                           MessageBoxButtons.OK, MessageBoxIcon.Error, null);
        }
    }
}
