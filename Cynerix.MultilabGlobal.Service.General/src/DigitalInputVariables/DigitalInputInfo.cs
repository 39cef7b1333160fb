using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.DigitalInputVariables
{
    /// <summary>
    /// The named digital inputs of the instrument that formulas may refer to by name.
    /// </summary>
    public class DigitalInputInfo
    {
        public static DigitalInputInfo Instance { get; } = new DigitalInputInfo();

        private readonly ConcurrentDictionary<string, double> _values = new ConcurrentDictionary<string, double>();

        public List<string> GetAvailableKeys()
        {
            return _values.Keys.ToList();
        }

        public double GetValue(string key)
        {
            return _values[key];
        }

        public void StoreValue(string key, double value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Every known input reads 0 again (the inputs are not processed).
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (string key in _values.Keys.ToList())
            {
                _values[key] = 0;
            }
        }
    }
}
