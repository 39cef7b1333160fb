using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// The Level2 input options block of a communication page: its Edit button asks the page to
    /// open the input options page (EditButtonClicked).
    /// </summary>
    public class UserControlTelegramInputOptions : UserControl
    {
        public UserControlTelegramInputOptions()
        {
            var edit = new Button { Content = LocalizationManager.GetTranslatedText("Level2InputOptions") };
            edit.Click += (s, e) => EditButtonClicked?.Invoke();
            Content = edit;
        }

        public event Action EditButtonClicked;
    }
}
