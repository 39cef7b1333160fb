/*
 * Holds an instrument name for binding and raises an InstrumentName notification only when the
 * assigned string differs from the current one.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelInstrumentName : ModelBase
    {
        private string _instrumentName;

        public string InstrumentName
        {
            get { return _instrumentName; }
            set
            {
                if(_instrumentName != value)
                {
                    _instrumentName = value;
                    OnPropertyChanged("InstrumentName");
                }
            }
        }
    }
}
