namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    using Cynerix.MultilabGlobal.Service.General.DataEntities;

    /// <summary>
    /// Describes a 4..20mA input value
    /// </summary>
    public class mAInValue : DataEntityBase
    {
        /// <summary>
        /// Starts as 0 and invalid until a reading is assigned.
        /// </summary>
        double _currentValue = 0;

        bool _isValid = false;

        /// <summary>
        /// Gets or sets the current value
        /// </summary>
        public double CurrentValue
        {
            get { return this._currentValue; }
            set
            {
                this._currentValue = value;
                // Raises the change notification on every assignment, even when the new value is
                // the same as the old one.
                base.OnPropertyChanged("CurrentValue");
            }
        }

        /// <summary>
        /// Gets or sets the validity marker
        /// </summary>
        public bool IsValid
        {
            get { return this._isValid; }
            set
            {
                this._isValid = value;
                base.OnPropertyChanged("IsValid");
            }
        }
    }
}
