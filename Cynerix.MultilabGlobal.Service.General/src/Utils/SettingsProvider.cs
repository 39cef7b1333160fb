using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Keeps user settings objects, one per type.
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// The stored settings of the type; when none are stored, a new instance if createDefault,
        /// else null.
        /// </summary>
        T GetSettings<T>(bool createDefault);

        void SaveSettings<T>(T settings);
    }

    /// <summary>
    /// Keeps each settings object as an XML file in the user's isolated storage, named after the
    /// type (with a prefix when one is given).
    /// </summary>
    public class SettingsProvider : ISettingsProvider
    {
        private readonly string _prefix;

        public SettingsProvider(string prefix)
        {
            _prefix = prefix ?? string.Empty;
        }

        T ISettingsProvider.GetSettings<T>(bool createDefault)
        {
            T settings = IsolatedStorage.DeSerializeObject<T>(FileName<T>());
            return settings == null && createDefault ? Activator.CreateInstance<T>() : settings;
        }

        void ISettingsProvider.SaveSettings<T>(T settings)
        {
            IsolatedStorage.SerializeObject(settings, FileName<T>());
        }

        private string FileName<T>()
        {
            return _prefix + typeof(T).Name + ".xml";
        }
    }
}
