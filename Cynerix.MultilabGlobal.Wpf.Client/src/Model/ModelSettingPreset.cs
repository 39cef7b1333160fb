/*
 * Stores a preset name that raises a change notification through ModelBase whenever it changes,
 * together with a version-set ID.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelSettingPreset : ModelBase
    {
        private string _presetName;
        public string PresetName
        {
            get { return _presetName; }
            set 
            {
                // Assigning the same name again raises no notification.
                if(_presetName != value)
                {
                    this._presetName = value;
                    this.OnPropertyChanged("PresetName");
                }
            }
        }

        /// <summary>
        /// Assigning this raises no change notification, unlike PresetName, so bound views are not
        /// told of new values.
        /// </summary>
        public int VersionSetid { get; set; }
    }
}
