using System.Windows;
using System.Windows.Controls;

using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// Template Selector for Master/Slave RegisterTelegram Area
    /// </summary>
    public class TelegramEntryTemplateSelector : DataTemplateSelector
    {
        #region Methods

        /// <summary>
        /// Gets or sets the result block template.
        /// </summary>
        /// <value>
        /// The result block template.
        /// </value>
        public DataTemplate ResultBlockTemplate { get; set; }

        /// <summary>
        /// Gets or sets the place or information block template.
        /// </summary>
        /// <value>
        /// The place or information block template.
        /// </value>
        public DataTemplate PlaceOrInfoBlockTemplate { get; set; }

        /// <summary>
        /// Gets or sets the read only template.
        /// </summary>
        /// <value>
        /// The read only template.
        /// </value>
        public DataTemplate ReadOnlyTemplate { get; set; }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> 
        /// based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a ModelRegisterTelegramEntry, including null, is shown
            // read-only.
            var entry = item as ModelRegisterTelegramEntry;
            if (entry == null)
            {
                return ReadOnlyTemplate;
            }
            // Any of the three templates may be unset, and then null is returned for that entry
            // type.
            switch (entry.TelegramEntryType)
            {
                case TelegramEntryType.ReadOnly:
                    return ReadOnlyTemplate;

                case TelegramEntryType.ResultBlock:
                    return ResultBlockTemplate;

                case TelegramEntryType.PlaceAndInfoBlock:
                    return PlaceOrInfoBlockTemplate;

                // A TelegramEntryType value without a case here throws during template selection,
                // so a new enum member needs its own case.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        #endregion Methods
    }
}
