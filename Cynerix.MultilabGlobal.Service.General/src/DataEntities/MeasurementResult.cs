namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.Service.General.Result;

    /// <summary>
    /// Class holds a measurementresult
    /// </summary>
    public class MeasurementResult : DataEntityBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementResult"/> class.
        /// </summary>
        public MeasurementResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementResult"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        public MeasurementResult(object result)
        {
            // A null result leaves every field at its default; ConvertResultBase gives that case
            // the state "Unknown" instead.
            if (result != null)
            {
                // The type test is exact, so a subclass of CalculatedResult goes to the else
                // branch and is cast as EvaluatedResult.
                if (result.GetType() == typeof(CalculatedResult))
                {
                    CalculatedResult calculated = result as CalculatedResult;
                    this.IsCalculated = true;
                    // The id comes from the linked EvaluationType when one is set, otherwise from
                    // the result's own EvaluationTypeId.
                    this.ID = calculated.EvaluationType != null ? calculated.EvaluationType.EvaluationTypeId : calculated.EvaluationTypeId;
                    // Calculated results belong to no single channel, and -1 marks that.
                    this.ChannelNumber = -1;
                }
                else
                {
                    // Any result that is not exactly a CalculatedResult is expected to be an
                    // EvaluatedResult; for any other type the cast gives null and the next line
                    // throws a NullReferenceException.
                    EvaluatedResult evaluatedResult = result as EvaluatedResult;
                    this.IsCalculated = false;
                    this.Value = evaluatedResult.Value;
                    this.Name = evaluatedResult.Name;
                    this.DisplayName = evaluatedResult.DisplayName;
                    this.ID = evaluatedResult.EvaluationType != null ? evaluatedResult.EvaluationType.EvaluationTypeId : evaluatedResult.EvaluationTypeId;
                    this.ChannelNumber = evaluatedResult.ChannelNumber;
                }

                // These common fields are copied after the branch, so they overwrite Value, Name
                // and DisplayName already set for evaluated results.
                ResultBase evaluationResult = result as ResultBase;
                this.MeasurementID = evaluationResult.MeasurementID;
                this.Value = evaluationResult.Value;
                this.Name = evaluationResult.Name;
                this.DisplayName = evaluationResult.DisplayName;
                this.DisplayPosition = evaluationResult.DisplayPosition;
                this.Unit = evaluationResult.Unit;
                // The state enum is stored by its name, for example "Unknown", and not as a
                // number.
                this.State = evaluationResult.State.ToString();
                this.NumberOfDecimals = evaluationResult.NumberOfDecimals;
            }
        }

        /// <summary>
        /// Converts a ResultBase to a measurementresult.
        /// </summary>
        /// <param name="result">The ResultBase.</param>
        /// <returns>Measurementresult</returns>
        public static MeasurementResult ConvertResultBase(ResultBase result)
        {
            // A null input still returns an object, marked "Unknown", so callers never get null
            // back.
            return result == null
                       ? new MeasurementResult
                             {
                                 State = "Unknown"
                             }
                       : new MeasurementResult(result);
        }
        
        private double _value;

        private string _name;

        private Unit _unit;

        private int _decimals;

        private string _state;

        private int _id;

        private string _displayName;

        private int _displayPosition;

        private int _measurementID;

        private bool _isCalculated;

        private int _channelNumber;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public double Value
        {
            get
            {
                return this._value;
            }

            set
            {
                this._value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this._name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public Unit Unit
        {
            get
            {
                return this._unit;
            }

            set
            {
                this._unit = value;
                this.OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Gets or sets the number of decimals.
        /// </summary>
        /// <value>
        /// The number of decimals.
        /// </value>
        public int NumberOfDecimals
        {
            get
            {
                return this._decimals;
            }

            set
            {
                this._decimals = value;
                this.OnPropertyChanged("NumberOfDecimals");
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public string State
        {
            get
            {
                return this._state;
            }

            set
            {
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Gets or sets the evaluation type id.
        /// </summary>
        /// <value>
        /// The evaluation type id.
        /// </value>
        public int ID
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
                this.OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets the result display name.
        /// </summary>
        /// <value>
        /// The result display name.
        /// </value>
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }

            set
            {
                this._displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets or sets the display position.
        /// </summary>
        /// <value>
        /// The display position.
        /// </value>
        public int DisplayPosition
        {
            get
            {
                return this._displayPosition;
            }

            set
            {
                this._displayPosition = value;
                this.OnPropertyChanged("DisplayPosition");
            }
        }

        /// <summary>
        /// Gets or sets the measurement ID.
        /// </summary>
        /// <value>
        /// The measurement ID.
        /// </value>
        public int MeasurementID
        {
            get
            {
                return this._measurementID;
            }

            set
            {
                // Unlike the other setters, this one raises PropertyChanged only when the value
                // actually changes.
                if (this._measurementID != value)
                {
                    this._measurementID = value;
                    this.OnPropertyChanged("MeasurementID");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is calculated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is calculated; otherwise, <c>false</c>.
        /// </value>
        public bool IsCalculated
        {
            get
            {
                return this._isCalculated;
            }

            set
            {
                this._isCalculated = value;
                this.OnPropertyChanged("IsCalculated");
            }
        }

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        /// <value>
        /// The channel number.
        /// </value>
        public int ChannelNumber
        {
            get
            {
                return this._channelNumber;
            }

            set
            {
                this._channelNumber = value;
                this.OnPropertyChanged("ChannelNumber");
            }
        }
    }
}
