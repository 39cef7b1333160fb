using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// Provides an implementation for current validtion.
    /// </summary>
    [CLSCompliant(false)]
    public class CurrentValidator : ComponentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentValidator"/> class.
        /// </summary>
        public CurrentValidator()
        {
        }

        #region public events

        /// <summary>
        /// Declares the current validator done event.
        /// </summary>
        /// <param name="IsValidProbe">If set to <c>true</c> [is valid probe].</param>
        public delegate void CurrentValidatorDoneEventHandler(bool IsValidProbe);

        #region current validator done event

        /// <summary>
        /// References an implementation for the current validator done event.
        /// </summary>
        public event CurrentValidatorDoneEventHandler CurrentValidatorDone;

        #endregion

        #region FireCurrentValidatorDone

        /// <summary>
        /// Invokes the current validator done event.
        /// </summary>
        private void FireCurrentValidatorDone(bool isValidProbe)
        {
            // The event is logged before it is raised, so each decision shows up in the log even
            // when nobody is subscribed.
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("FireCurrentValidatorDone with isValidProbe = {0}", isValidProbe), CategorySource.LogInformation, TraceEventType.Information, PriorityFilter.TestLogEvent);

            if (this.CurrentValidatorDone != null)
            {
                this.CurrentValidatorDone(isValidProbe);
            }
        }
        #endregion

        #endregion

        #region private fields

        /// <summary>
        /// Private field for property <see cref="MaxBufferSize"/>.
        /// </summary>
        private int _maxBufferSize = -1;

        /// <summary>
        /// Currents are never removed, so after the buffer first fills, every later valid sample
        /// raises the done event again using the average of all samples so far.
        /// </summary>
        private List<double> _currents = new List<double>();
        /// <summary>
        /// Fields start at -1, not NaN, so the NaN checks in Initialize pass for values that were
        /// never set.
        /// </summary>
        private int _channelNumber = -1;
        private double _timePeriod = -1;
        private Double _sampleInterval = -1;
        public double _minimumSupplyCurrent = -1;
        public double _maximumSupplyCurrent = -1;

        #endregion

        #region public properties

        #region ChannelNumber

        /// <summary>
        /// The current channel number.
        /// </summary>
        /// <value>
        /// The channel number.
        /// </value>
        public Int32 ChannelNumber
        {
            get
            {
                return this._channelNumber;
            }

            set
            {
                this._channelNumber = value;
            }
        }
        #endregion

        #region TimePeriod

        /// <summary>
        /// The detect debounce.
        /// </summary>
        /// <value>
        /// The detect debounce.
        /// </value>
        public Double TimePeriod
        {
            get
            {
                return this._timePeriod;
            }

            set
            {
                this._timePeriod = value;
            }
        }

        #endregion

        #region SampleInterval

        /// <summary>
        /// Length of the sample interval.
        /// </summary>
        /// <value>
        /// The sample interval.
        /// </value>
        public Double SampleInterval
        {
            get
            {
                return this._sampleInterval;
            }

            set
            {
                this._sampleInterval = value;
            }
        }

        #endregion

        #region MinimumSupplyCurrent

        /// <summary>
        /// Gets or sets the minimum supply current.
        /// </summary>
        /// <value>
        /// The minimum supply current.
        /// </value>
        public Double MinimumSupplyCurrent
        {
            get
            {
                return this._minimumSupplyCurrent;
            }
            set
            {
                this._minimumSupplyCurrent = value;
            }
        }
        #endregion

        #region MaximumSupplyCurrent

        /// <summary>
        /// Gets or sets the maximum supply current.
        /// </summary>
        /// <value>
        /// The maximum supply current.
        /// </value>
        public Double MaximumSupplyCurrent
        {
            get
            {
                return this._maximumSupplyCurrent;
            }
            set
            {
                this._maximumSupplyCurrent = value;
            }
        }
        #endregion

        #endregion

        #region protected/private methods

        protected override void DoInternalWork(Sample sample)
        {
            // Samples from an invalid channel are ignored and do not count toward the buffer size.
            if (sample.Values[_channelNumber].ChannelIsValid)
            {
                _currents.Add(sample.Values[_channelNumber].Value);

                if (_currents.Count >= _maxBufferSize)
                {
                    // The average is compared with strict bounds; an average equal to either limit
                    // reports an invalid probe. For example, with limits 4 and 20, currents 10 and
                    // 12 average 11, which is valid.
                    bool everySupplyCurrenValueInRange = ((this._minimumSupplyCurrent < _currents.Average())
                                                            && (_currents.Average() < this._maximumSupplyCurrent));
                    FireCurrentValidatorDone(everySupplyCurrenValueInRange);
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <exception cref="NotProperlyInitializedException">Current validator not properly initialized.</exception>
        protected override void Initialize()
        {
            if (double.IsNaN(this._sampleInterval))
            {
                throw new NotProperlyInitializedException("Current validator not properly initialized.");
            }

            if (double.IsNaN(this._channelNumber))
            {
                throw new NotProperlyInitializedException("Current validator not properly initialized.");
            }

            if (double.IsNaN(this._timePeriod))
            {
                throw new NotProperlyInitializedException("Current validator not properly initialized.");
            }
            if (double.IsNaN(this._minimumSupplyCurrent))
            {
                throw new NotProperlyInitializedException("Current validator not properly initialized.");
            }
            if (double.IsNaN(this._maximumSupplyCurrent))
            {
                throw new NotProperlyInitializedException("Current validator not properly initialized.");
            }

            // The buffer size is truncated. For example, a 2.0 period with a 0.3 interval gives 6
            // samples. A result of 0 fires the event on the first valid sample.
            this._maxBufferSize = (int)(this._timePeriod / this._sampleInterval);
        }

        #endregion
    }
}
