/*
 * Keeps the latest bath level for each place in a static dictionary, and every read and write is
 * done under one shared lock so any thread can call it.
 */
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public static class BathLevelHelper
    {
        private static LockingObject _locker = new LockingObject();
        private static Dictionary<Places, double?> _currentBathLevelValues = new Dictionary<Places, double?>();

        public static double? GetValue(Places place)
        {
            lock (_locker)
            {
                if (_currentBathLevelValues.ContainsKey(place))
                {
                    return _currentBathLevelValues[place];
                }
                // A place that was never set returns null, which looks the same as a place
                // explicitly set to null.
                return null;
            }
        }

        public static void SetValue(Places place, double? value)
        {
            lock (_locker)
            {
                // Setting a value overwrites any earlier one, and null is stored as an entry
                // rather than removing the place.
                if (_currentBathLevelValues.ContainsKey(place))
                {
                    _currentBathLevelValues[place] = value;
                }
                else
                {
                    _currentBathLevelValues.Add(place, value);
                }
            }
        }
    }
}
