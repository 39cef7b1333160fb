using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The PIN typed in the login (and PIN change / reset) dialogs.</summary>
    [System.CLSCompliant(false)]
    public class ModelLogin : ModelBase
    {
        protected const string EMPTYPIN = "";

        private string _pin = EMPTYPIN;

        public string Pin
        {
            get { return _pin; }
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    OnPropertyChanged("Pin");
                }
            }
        }

        /// <summary>The shortest PIN accepted as a new PIN.</summary>
        public int MinimumPinLength
        {
            get { return 4; }
        }
    }
}
