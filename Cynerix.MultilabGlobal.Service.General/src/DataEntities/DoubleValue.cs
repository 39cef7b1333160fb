using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Wrapper store to bind List of double values to WPF lists
    /// </summary>
    public class DoubleValue : DataEntityBase
    {
        /// <summary>
        /// Value
        /// </summary>
        private double _value = double.NaN;
        /// <summary>
        /// Defaults to NaN until it is set.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Converts a sequence of doubles into a observable collection of DoubleValue items
        /// </summary>
        /// <param name="sequence">the sequence of doubles</param>
        /// <returns>an observable collection of DoubleValue items</returns>
        public static ObservableCollection<DoubleValue> Create(IEnumerable<double> sequence)
        {
            ObservableCollection<DoubleValue> data = new ObservableCollection<DoubleValue>();
            // A null sequence yields an empty collection instead of throwing. Each element becomes
            // one DoubleValue, with order and duplicates kept.
            if (sequence != null)
            {
                sequence.ToList().ForEach(element =>
                {
                    data.Add(new DoubleValue() { Value = element });
                });
            }

            return data;
        }
    }
}
