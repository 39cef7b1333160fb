/*
 * Holds chart axis state in two layers. The first is observable values: which axes are used, their
 * colours and end labels, the current minimum and maximum of the X, left Y and right Y axes, and a
 * second right-Y range. Their setters notify on change. The second is plain bound and default
 * properties that notify nothing. Clone builds a detached copy. After that copy is edited,
 * AcceptChanges writes its values back onto the original and sets HasChanges. Because most values
 * go back through backing fields, only the two Lance range values among the axis values can raise
 * notifications during that step.
 */
using System;
using System.Drawing;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Axis settings for a result chart: which axes are shown, their colours, labels and ranges,
    /// and the allowed bounds and defaults for each range. Edits are made on a clone and copied
    /// back with AcceptChanges.
    /// </summary>
    public class ApplicationDisplayConfiguration : DataEntityBase, ICloneable
    {
        /// <summary>
        /// _leftYUsed and the other underscore fields are what Clone and AcceptChanges copy,
        /// skipping the setters. A new observable property needs its field added to both methods by
        /// hand, or edits to it on a clone are lost.
        /// </summary>
        private bool _leftYUsed;
        public bool LeftYUsed
        {
            get { return this._leftYUsed; }
            // Every observable setter raises a notification only when the value actually changes,
            // so assigning the same value is silent.
            set { if (this._leftYUsed != value) { this._leftYUsed = value; this.OnPropertyChanged("LeftYUsed"); } }
        }

        private bool _rightYUsed;
        public bool RightYUsed
        {
            get { return this._rightYUsed; }
            set { if (this._rightYUsed != value) { this._rightYUsed = value; this.OnPropertyChanged("RightYUsed"); } }
        }

        /// <summary>
        /// XUsed, LeftYUsed and RightYUsed are independent flags, and nothing here requires at
        /// least one axis to be shown.
        /// </summary>
        private bool _xUsed;
        public bool XUsed
        {
            get { return this._xUsed; }
            set { if (this._xUsed != value) { this._xUsed = value; this.OnPropertyChanged("XUsed"); } }
        }

        private Color _xColor;
        public Color XColor
        {
            get { return this._xColor; }
            // Color equality compares the name and known-colour state as well as the ARGB value.
            // Replacing Color.Red with Color.FromArgb(255, 0, 0) therefore counts as a change and
            // notifies, even though the pixels match.
            set { if (this._xColor != value) { this._xColor = value; this.OnPropertyChanged("XColor"); } }
        }

        private Color _rightYColor;
        public Color RightYColor
        {
            get { return this._rightYColor; }
            set { if (this._rightYColor != value) { this._rightYColor = value; this.OnPropertyChanged("RightYColor"); } }
        }

        private Color _leftYColor;
        public Color LeftYColor
        {
            get { return this._leftYColor; }
            set { if (this._leftYColor != value) { this._leftYColor = value; this.OnPropertyChanged("LeftYColor"); } }
        }

        private string _rightYMaxLabel;
        public string RightYMaxLabel
        {
            get { return this._rightYMaxLabel; }
            // String != compares content, not reference, so assigning an equal string built
            // elsewhere is silent. Null and the empty string differ, so switching between them
            // notifies.
            set { if (this._rightYMaxLabel != value) { this._rightYMaxLabel = value; this.OnPropertyChanged("RightYMaxLabel"); } }
        }

        private string _rightYMinLabel;
        public string RightYMinLabel
        {
            get { return this._rightYMinLabel; }
            set { if (this._rightYMinLabel != value) { this._rightYMinLabel = value; this.OnPropertyChanged("RightYMinLabel"); } }
        }

        /// <summary>
        /// Separate right-axis range used when LanceAxisSupport is set, with its own minimum,
        /// maximum and default.
        /// </summary>
        private double _rightYMaxValueLance;
        public double RightYMaxValueLance
        {
            get { return this._rightYMaxValueLance; }
            // NaN != NaN is true, so while the stored value is NaN, assigning NaN again notifies
            // every time. The same holds for every double setter in this class.
            set { if (this._rightYMaxValueLance != value) { this._rightYMaxValueLance = value; this.OnPropertyChanged("RightYMaxValueLance"); } }
        }

        private double _rightYMinValueLance;
        public double RightYMinValueLance
        {
            get { return this._rightYMinValueLance; }
            set { if (this._rightYMinValueLance != value) { this._rightYMinValueLance = value; this.OnPropertyChanged("RightYMinValueLance"); } }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no notification.
        /// </summary>
        public bool LanceAxisSupport { get; set; }

        /// <summary>
        /// The label strings are stored apart from the numeric range values, and nothing here
        /// derives one from the other.
        /// </summary>
        private string _leftYMaxLabel;
        public string LeftYMaxLabel
        {
            get { return this._leftYMaxLabel; }
            set { if (this._leftYMaxLabel != value) { this._leftYMaxLabel = value; this.OnPropertyChanged("LeftYMaxLabel"); } }
        }

        private string _leftYMinLabel;
        public string LeftYMinLabel
        {
            get { return this._leftYMinLabel; }
            set { if (this._leftYMinLabel != value) { this._leftYMinLabel = value; this.OnPropertyChanged("LeftYMinLabel"); } }
        }

        private double _xMaxValue;
        public double XMaxValue
        {
            get { return this._xMaxValue; }
            // Positive and negative zero compare equal under !=, so changing 0.0 to -0.0 is silent
            // and the stored sign stays positive.
            set { if (this._xMaxValue != value) { this._xMaxValue = value; this.OnPropertyChanged("XMaxValue"); } }
        }

        private double _xMinValue;
        public double XMinValue
        {
            get { return this._xMinValue; }
            set { if (this._xMinValue != value) { this._xMinValue = value; this.OnPropertyChanged("XMinValue"); } }
        }

        /// <summary>
        /// RightYMaxValue and RightYMinValue are the ordinary right-axis range. The Lance pair sits
        /// beside them rather than replacing them, and Clone and AcceptChanges copy both pairs.
        /// </summary>
        private double _rightYMaxValue;
        public double RightYMaxValue
        {
            get { return this._rightYMaxValue; }
            set { if (this._rightYMaxValue != value) { this._rightYMaxValue = value; this.OnPropertyChanged("RightYMaxValue"); } }
        }

        private double _rightYMinValue;
        public double RightYMinValue
        {
            get { return this._rightYMinValue; }
            set { if (this._rightYMinValue != value) { this._rightYMinValue = value; this.OnPropertyChanged("RightYMinValue"); } }
        }

        private double _leftYMaxValue;
        public double LeftYMaxValue
        {
            get { return this._leftYMaxValue; }
            set { if (this._leftYMaxValue != value) { this._leftYMaxValue = value; this.OnPropertyChanged("LeftYMaxValue"); } }
        }

        private double _leftYMinValue;
        public double LeftYMinValue
        {
            get { return this._leftYMinValue; }
            set { if (this._leftYMinValue != value) { this._leftYMinValue = value; this.OnPropertyChanged("LeftYMinValue"); } }
        }

        /// <summary>
        /// The range bounds and defaults are plain properties with no notification. Nothing in this
        /// class enforces that a value lies between its Minimum and Maximum; callers must check.
        /// </summary>
        public double LeftYMinValueMinimum { get; set; }
        /// <summary>
        /// A null default means no default is set for that value.
        /// </summary>
        public double? LeftYMinValueDefault { get; set; }

        /// <summary>
        /// Eight values each have a Minimum, a Maximum and a Default, split across these groups.
        /// For example, LeftYMaxValue pairs with LeftYMaxValueMinimum, LeftYMaxValueMaximum and
        /// LeftYMaxValueDefault. Adding a range value therefore means three more properties, plus
        /// lines in Clone and AcceptChanges.
        /// </summary>
        public double LeftYMaxValueMinimum { get; set; }
        public double? LeftYMaxValueDefault { get; set; }

        public double RightYMinValueMinimum { get; set; }
        public double? RightYMinValueDefault { get; set; }

        /// <summary>
        /// The Lance bounds are stored and copied whatever LanceAxisSupport holds, and nothing in
        /// this class switches between the two right-axis ranges.
        /// </summary>
        public double RightYMinValueLanceMinimum { get; set; }
        public double? RightYMinValueLanceDefault { get; set; }

        public double RightYMaxValueMinimum { get; set; }
        public double? RightYMaxValueDefault { get; set; }

        public double RightYMaxValueLanceMinimum { get; set; }
        public double? RightYMaxValueLanceDefault { get; set; }

        public double XMinValueMinimum { get; set; }
        public double? XMinValueDefault { get; set; }

        public double XMaxValueMinimum { get; set; }
        public double? XMaxValueDefault { get; set; }

        /// <summary>
        /// An unset Minimum or Maximum reads 0, so both ends of a never-configured bound pair are
        /// 0.
        /// </summary>
        public double LeftYMinValueMaximum { get; set; }
        public double LeftYMaxValueMaximum { get; set; }

        public double RightYMinValueMaximum { get; set; }
        public double RightYMinValueLanceMaximum { get; set; }
        public double RightYMaxValueMaximum { get; set; }
        public double RightYMaxValueLanceMaximum { get; set; }

        public double XMinValueMaximum { get; set; }
        public double XMaxValueMaximum { get; set; }

        /// <summary>
        /// Copies the backing fields directly, so building the clone raises no change
        /// notifications. Colors and doubles are value types and strings are immutable, so the
        /// clone shares no mutable state with the source.
        /// </summary>
        public object Clone()
        {
            // The object initializer can set the new object's private fields because it runs
            // inside this class. The last two entries, the Lance range values, go through their
            // setters instead. On the fresh object both start at 0, so a nonzero value such as 5.0
            // raises a notification on the clone before the caller receives it. Unlike
            // AcceptChanges, this also copies all eight nullable Default values.
            return new ApplicationDisplayConfiguration()
            {
                _leftYColor = this._leftYColor,
                _leftYMaxLabel = this._leftYMaxLabel,
                _leftYMaxValue = this._leftYMaxValue,
                _leftYMinLabel = this._leftYMinLabel,
                _leftYMinValue = this._leftYMinValue,
                _leftYUsed = this._leftYUsed,
                _rightYColor = this._rightYColor,
                _rightYMaxLabel = this._rightYMaxLabel,
                _rightYMaxValue = this._rightYMaxValue,
                _rightYMinLabel = this._rightYMinLabel,
                _rightYMinValue = this._rightYMinValue,
                _rightYUsed = this._rightYUsed,
                _xColor = this._xColor,
                _xMaxValue = this._xMaxValue,
                _xMinValue = this._xMinValue,
                _xUsed = this._xUsed,
                LeftYMaxValueMaximum = this.LeftYMaxValueMaximum,
                LeftYMaxValueMinimum = this.LeftYMaxValueMinimum,
                LeftYMaxValueDefault = this.LeftYMaxValueDefault,
                LeftYMinValueMaximum = this.LeftYMinValueMaximum,
                LeftYMinValueMinimum = this.LeftYMinValueMinimum,
                LeftYMinValueDefault = this.LeftYMinValueDefault,
                RightYMaxValueMaximum = this.RightYMaxValueMaximum,
                RightYMaxValueMinimum = this.RightYMaxValueMinimum,
                RightYMaxValueDefault = this.RightYMaxValueDefault,
                RightYMinValueMaximum = this.RightYMinValueMaximum,
                RightYMinValueMinimum = this.RightYMinValueMinimum,
                RightYMinValueDefault = this.RightYMinValueDefault,
                RightYMaxValueLanceMaximum = this.RightYMaxValueLanceMaximum,
                RightYMaxValueLanceMinimum = this.RightYMaxValueLanceMinimum,
                RightYMaxValueLanceDefault = this.RightYMaxValueLanceDefault,
                RightYMinValueLanceMaximum = this.RightYMinValueLanceMaximum,
                RightYMinValueLanceMinimum = this.RightYMinValueLanceMinimum,
                RightYMinValueLanceDefault = this.RightYMinValueLanceDefault,
                XMaxValueMaximum = this.XMaxValueMaximum,
                XMaxValueMinimum = this.XMaxValueMinimum,
                XMaxValueDefault = this.XMaxValueDefault,
                XMinValueMaximum = this.XMinValueMaximum,
                XMinValueMinimum = this.XMinValueMinimum,
                XMinValueDefault = this.XMinValueDefault,
                LanceAxisSupport = this.LanceAxisSupport,
                RightYMinValueLance = this.RightYMinValueLance,
                RightYMaxValueLance = this.RightYMaxValueLance
            };
        }

        /// <summary>
        /// Copies the edited values from a clone back into this instance. A null clone leaves
        /// everything unchanged and does not set HasChanges.
        /// </summary>
        public void AcceptChanges(ApplicationDisplayConfiguration clone)
        {
            // The intended order is Clone, edit the copy, then pass it here. Passing this instance
            // itself copies every value onto itself, raises nothing for the Lance values because
            // they are equal, and still sets HasChanges.
            if (clone != null)
            {
                // Backing fields are assigned directly, so bound views get no change notification
                // for these values.
                this._leftYColor = clone._leftYColor;
                this._leftYMaxLabel = clone._leftYMaxLabel;
                this._leftYMaxValue = clone._leftYMaxValue;
                this._leftYMinLabel = clone._leftYMinLabel;
                this._leftYMinValue = clone._leftYMinValue;
                this._leftYUsed = clone._leftYUsed;
                this._rightYColor = clone._rightYColor;
                this._rightYMaxLabel = clone._rightYMaxLabel;
                this._rightYMaxValue = clone._rightYMaxValue;
                this._rightYMinLabel = clone._rightYMinLabel;
                this._rightYMinValue = clone._rightYMinValue;
                this._rightYUsed = clone._rightYUsed;
                this._xColor = clone._xColor;
                this._xMaxValue = clone._xMaxValue;
                this._xMinValue = clone._xMinValue;
                this._xUsed = clone._xUsed;
                // The Minimum and Maximum bounds are copied through their auto-properties. None of
                // the eight Default values is copied, so this instance keeps its own defaults even
                // if the clone's were changed.
                this.LeftYMaxValueMaximum = clone.LeftYMaxValueMaximum;
                this.LeftYMaxValueMinimum = clone.LeftYMaxValueMinimum;
                this.LeftYMinValueMaximum = clone.LeftYMinValueMaximum;
                this.LeftYMinValueMinimum = clone.LeftYMinValueMinimum;
                this.RightYMaxValueMaximum = clone.RightYMaxValueMaximum;
                this.RightYMaxValueMinimum = clone.RightYMaxValueMinimum;
                this.RightYMinValueMaximum = clone.RightYMinValueMaximum;
                this.RightYMinValueMinimum = clone.RightYMinValueMinimum;
                this.XMaxValueMaximum = clone.XMaxValueMaximum;
                this.XMaxValueMinimum = clone.XMaxValueMinimum;
                this.XMinValueMaximum = clone.XMinValueMaximum;
                this.XMinValueMinimum = clone.XMinValueMinimum;
                this.RightYMaxValueLanceMaximum = clone.RightYMaxValueLanceMaximum;
                this.RightYMaxValueLanceMinimum = clone.RightYMaxValueLanceMinimum;
                this.RightYMinValueLanceMaximum = clone.RightYMinValueLanceMaximum;
                this.RightYMinValueLanceMinimum = clone.RightYMinValueLanceMinimum;
                // This is copied before the two Lance values, so by the time their notifications
                // fire, this flag and every field above already hold the clone's values.
                this.LanceAxisSupport = clone.LanceAxisSupport;
                // These two go through their setters, so they raise notifications when the value
                // differs.
                this.RightYMaxValueLance = clone.RightYMaxValueLance;
                // Notifications fire in this order. When RightYMaxValueLance notifies,
                // RightYMinValueLance still holds its old value. A handler reading both could see,
                // for example, the new maximum of 10 beside the old minimum of 20.
                this.RightYMinValueLance = clone.RightYMinValueLance;

                // HasChanges is set whenever a clone is applied, even if every value is equal to
                // the current one.
                this.HasChanges = true;
            }
        }
    }
}
