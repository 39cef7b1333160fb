using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DigitalInputVariables
{
    /// <summary>
    /// The named register inputs per place that formulas may refer to by name.
    /// </summary>
    public class RegisterInputVariables
    {
        public class RegisterInputValue
        {
            public string Name { get; set; }

            public double Value { get; set; }
        }

        public static RegisterInputVariables Instance { get; } = new RegisterInputVariables();

        private readonly ConcurrentDictionary<Places, List<RegisterInputValue>> _values = new ConcurrentDictionary<Places, List<RegisterInputValue>>();

        public List<string> GetAvailableKeys()
        {
            return _values.Values.SelectMany(v => v).Select(v => v.Name).Distinct().ToList();
        }

        /// <summary>
        /// Sets the named value of the place, adding it when the name is new.
        /// </summary>
        public void StoreValue(Places place, string name, float value)
        {
            // GetOrAdd may run the factory more than once when callers race, but only one list is
            // stored and returned, so every caller locks that same list.
            List<RegisterInputValue> values = _values.GetOrAdd(place, p => new List<RegisterInputValue>());
            // The concurrent dictionary guards only which list belongs to a place; changes to the
            // list itself need this lock.
            lock (values)
            {
                // Names match case-sensitively, and each name appears at most once per place.
                RegisterInputValue stored = values.FirstOrDefault(v => v.Name == name);
                if (stored == null)
                {
                    values.Add(new RegisterInputValue { Name = name, Value = value });
                }
                else
                {
                    stored.Value = value;
                }
            }
        }

        public void ClearValues()
        {
            _values.Clear();
        }

        public List<RegisterInputValue> GetValues(Places place)
        {
            List<RegisterInputValue> values;
            // An unknown place gets a fresh empty list that is not stored, so adding to it changes
            // nothing.
            return _values.TryGetValue(place, out values) ? values : new List<RegisterInputValue>();
        }
    }
}
