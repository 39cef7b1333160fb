/*
 * Holds the state for adding a telegram: the new Telegram being filled in, the current telegram
 * collection and the settings details. Each property raises a change notification only when a
 * different object is assigned. InitializeModel seeds the new telegram.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using System;
using System.Collections.ObjectModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelAddTelegram : ModelBase
    {
        private Telegram _telegramToAdd;
        private ObservableCollection<Telegram> _telegrams;
        private SettingsDetails _settingsDetails;

        public SettingsDetails SettingsDetails
        {
            get { return _settingsDetails; }
            set
            {
                // The != here compares references, so assigning the same instance again raises no
                // notification.
                if (_settingsDetails != value)
                {
                    _settingsDetails = value;
                    OnPropertyChanged("SettingsDetails");
                }
            }
        }

        public ObservableCollection<Telegram> Telegrams
        {
            get { return _telegrams; }
            set
            {
                if (_telegrams != value)
                {
                    _telegrams = value;
                    OnPropertyChanged("Telegrams");
                }
            }
        }

        public Telegram TelegramToAdd
        {
            get { return _telegramToAdd; }
            set
            {
                if (_telegramToAdd != value)
                {
                    _telegramToAdd = value;
                    OnPropertyChanged("TelegramToAdd");
                }
            }
        }

        /// <summary>
        /// Starts TelegramToAdd with an empty-string Name instead of null. Since the new instance
        /// always differs from the old one, the setter raises a TelegramToAdd change.
        /// </summary>
        protected override void InitializeModel()
        {
            TelegramToAdd = new Telegram()
                                {
                                    Name = String.Empty,
                                };
        }
    }
}
