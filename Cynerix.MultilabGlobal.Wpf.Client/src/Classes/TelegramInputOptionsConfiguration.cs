using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>
    /// Handed from a communication page to the Level2 input options page: the page to return to,
    /// the breadcrumb text, whether register input is offered, and how to renew the register
    /// telegram's result blocks after a change.
    /// </summary>
    public class TelegramInputOptionsConfiguration
    {
        public string NavigationSource { get; set; }

        public string BreadCrumbHeader { get; set; }

        public bool SupportsRegisterInput { get; set; }

        public Action ReplaceRegisterTelegramResultBlocks { get; set; }
    }
}
