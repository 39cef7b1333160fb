using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.HeatNumber
{
    /// <summary>
    /// Keeps the next heat number per place; derived managers pass every update on.
    /// </summary>
    public abstract class HeatNumberManagerBase
    {
        private readonly Dictionary<Places, HeatNumberInfo> _heatNumbers = new Dictionary<Places, HeatNumberInfo>();

        public void UpdateNextHeatNumber(Places place, string heatNumber)
        {
            // A new info replaces the stored one, so any LastMeasuredHeatNumber set earlier for
            // the place is dropped.
            var info = new HeatNumberInfo { Place = place, HeatNumber = heatNumber };
            lock (_heatNumbers)
            {
                _heatNumbers[place] = info;
            }
            // Called outside the lock, so an override can read this manager without deadlock.
            // Another update may already have replaced the entry by then.
            OnHeatNumberUpdated(info);
        }

        /// <summary>
        /// The heat number info of the place; an empty heat number while none was set.
        /// </summary>
        public HeatNumberInfo this[Places place]
        {
            get
            {
                lock (_heatNumbers)
                {
                    HeatNumberInfo info;
                    // The empty default is not stored, so GetAllHeatNumbers lists only places that
                    // were updated.
                    return _heatNumbers.TryGetValue(place, out info) ? info : new HeatNumberInfo { Place = place, HeatNumber = string.Empty };
                }
            }
        }

        public void UpdateLastMeasuredHeatNumber(Places place, string heatNumber)
        {
            lock (_heatNumbers)
            {
                HeatNumberInfo info;
                if (!_heatNumbers.TryGetValue(place, out info))
                {
                    // The entry is stored here so the last measured value is kept, with an empty
                    // next heat number.
                    info = _heatNumbers[place] = new HeatNumberInfo { Place = place, HeatNumber = string.Empty };
                }
                // This changes the stored object in place, so infos already returned by the
                // indexer show the new value.
                info.LastMeasuredHeatNumber = heatNumber;
            }
        }

        public List<HeatNumberInfo> GetAllHeatNumbers()
        {
            lock (_heatNumbers)
            {
                return _heatNumbers.Values.ToList();
            }
        }

        protected virtual void OnHeatNumberUpdated(HeatNumberInfo value)
        {
        }
    }
}
