/*
 * Holds the settings details and the currently selected telegram for a telegram view. Changing the
 * selection does not alter the model's HasChanges state.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelTelegram : ModelBase
    {
        private Telegram _selectedTelegram;
        private SettingsDetails _settingsDetails;

        public SettingsDetails SettingsDetails
        {
            get { return _settingsDetails; }
            set
            {
                // Reference comparison: assigning the same instance again raises no notification.
                if (_settingsDetails != value)
                {
                    _settingsDetails = value;
                    OnPropertyChanged("SettingsDetails");
                }
            }
        }

        public Telegram SelectedTelegram
        {
            get { return _selectedTelegram; }

            set
            {
                // HasChanges is captured before the assignment and restored after the
                // notification. Anything the notification does to HasChanges is undone, so merely
                // selecting another telegram never counts as an edit.
                bool hasChanges = HasChanges;

                _selectedTelegram = value;
                OnPropertyChanged("SelectedTelegram");

                HasChanges = hasChanges;
            }
        }
    }
}
