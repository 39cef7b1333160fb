/*
 * Collects the data of one measuring place from a stream of operation arguments and exposes it as
 * bindable, serializable properties. Save picks a private handler by the argument's runtime type.
 * Handlers either append to the result list and the per-channel sample lists, or overwrite single
 * values. Several handlers overwrite State, so whichever relevant argument came last decides it.
 * Clear resets the per-measurement data between measurements, Clone gives a copy whose collections
 * can change independently, and LoadDefaultTestData builds a fully populated instance with fixed
 * values and generated sample curves. The KnownType and XmlInclude lists let the data contract and
 * XML serializers handle the derived result, sample and enum types held in the properties.
 */
namespace Cynerix.MultilabGlobal.Telegrams.Data
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.Channel;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Result;
    using Cynerix.MultilabGlobal.Service.General.Sample;
    using Cynerix.MultilabGlobal.Service.General.State;

    #endregion

    /// <summary>
    ///     Together with console telegrams this class builds the telegram data
    /// </summary>
    [KnownType(typeof(ResultBase))]
    [KnownType(typeof(EvaluatedResult))]
    [KnownType(typeof(CalculatedResult))]
    [KnownType(typeof(StateEnum))]
    [KnownType(typeof(DoubleValue))]
    [KnownType(typeof(TelegramApplicationType))]
    [KnownType(typeof(ChannelSample))]
    [XmlInclude(typeof(ResultBase))]
    [XmlInclude(typeof(EvaluatedResult))]
    [XmlInclude(typeof(CalculatedResult))]
    [XmlInclude(typeof(StateEnum))]
    [XmlInclude(typeof(DoubleValue))]
    [XmlInclude(typeof(TelegramApplicationType))]
    [XmlInclude(typeof(ChannelSample))]
    [KnownType(typeof(TmpSampleValue))]
    [KnownType(typeof(EmfSampleValue))]
    [KnownType(typeof(DdlSampleValue))]
    [KnownType(typeof(ChannelType))]
    [XmlInclude(typeof(TmpSampleValue))]
    [XmlInclude(typeof(EmfSampleValue))]
    [XmlInclude(typeof(DdlSampleValue))]
    [XmlInclude(typeof(ChannelType))]
    public class TelegramDataPlace : DataEntityBase, ICloneable
    {
        #region Fields

        /// <summary>
        /// Written by checkmate and application info arguments alike, so whichever of the two
        /// arrives last supplies the heat number; Clear sets it back to null.
        /// </summary>
        private string _heatNumber;

        /// <summary>
        /// Apart from the setter, only a measurement argument in the PostCalculationFinished state
        /// writes this, and Clear nulls it again.
        /// </summary>
        private DateTime? _timestamp;

        /// <summary>
        /// No Save handler writes this; it comes only through the PlaceName setter, yet Clear nulls
        /// it, so it stays null after Clear until it is set again.
        /// </summary>
        private string _placeName;

        /// <summary>
        /// Neither Save nor Clear touches this, so the place id survives Clear unchanged.
        /// </summary>
        private int? _placeId;

        /// <summary>
        /// Null means no usable reading: it is set to null for a NaN strength and whenever a
        /// wireless state other than Online arrives.
        /// </summary>
        private int? _wirelessRssi;

        /// <summary>
        /// Follows the same rules as the wireless value: null for a NaN state of charge or a
        /// non-Online wireless state, otherwise a rounded whole number.
        /// </summary>
        private int? _qubeBatterypercentage;

        /// <summary>
        /// Grows only by appending evaluated and calculated results, so until Clear it can hold
        /// several results with the same evaluation type id; GetVar then returns the earliest one.
        /// </summary>
        private List<ResultBase> _variables = new List<ResultBase>();

        /// <summary>
        /// Maps a channel number to that channel's samples in arrival order; SaveSamples creates a
        /// list the first time a channel number is seen.
        /// </summary>
        private SerializableDictionary<int, List<ChannelSample>> _samples = new SerializableDictionary<int, List<ChannelSample>>();

        /// <summary>
        /// Being public, this field can be written directly, which skips the change notification
        /// that ColdJunctionTemperature raises.
        /// </summary>
        public double _coldJunctionTemperature;

        /// <summary>
        /// Null after Clear and before the first status argument; Clone copies the bytes into a new
        /// array instead of sharing this one.
        /// </summary>
        private byte[] _statusBytes;

        private byte _errorByte;

        /// <summary>
        /// Overwritten by several handlers and by Clear with no comparison to the current value, so
        /// the last relevant argument wins; for example, a status argument after an evaluated
        /// result turns evaluationFound into statusAvailable.
        /// </summary>
        private StateEnum _state;

        /// <summary>
        /// Stays null until a lance insulation argument or the setter supplies it, and Clear leaves
        /// it in place.
        /// </summary>
        private ObservableCollection<DoubleValue> _resistance;

        /// <summary>
        /// Apart from the setter, only a checkmate argument sets this to true, and only Clear sets
        /// it back to false.
        /// </summary>
        private bool _isCheckmateMeasurement;

        /// <summary>
        /// Written only by SaveStatus, together with the channel 1 byte, and left untouched by
        /// Clear.
        /// </summary>
        private byte _evaluationByteChannel0;

        private byte _evaluationByteChannel1;

        //General shared type between Facelab, Qube, MLG
        private MeasurementState _lastKnownState;

        /// <summary>
        /// Set from an application type argument; Clear does not reset it.
        /// </summary>
        private TelegramApplicationType _telegramAppType;

        /// <summary>
        /// Written by SaveStatus from the argument's bath level status and reset to 0 by Clear.
        /// </summary>
        private byte _bathLevelEmfInfo;

        #endregion
        
        /// <summary>
        ///     Gets or sets Variables
        /// </summary>
        public List<ResultBase> Variables
        {
            get
            {
                return this._variables;
            }
            set
            {
                this._variables = value;
                // The notification fires only when the whole list is replaced; SaveEval and
                // SaveCalc add to the existing list and raise nothing.
                this.OnPropertyChanged("Variables");
            }
        }

        /// <summary>
        ///     Gets or sets Heat number
        /// </summary>
        public string HeatNumber
        {
            get
            {
                return this._heatNumber;
            }
            set
            {
                this._heatNumber = value;
                this.OnPropertyChanged("HeatNumber");
            }
        }

        /// <summary>
        ///     Gets last known state
        /// </summary>
        [XmlIgnore]
        public MeasurementState LastKnownState
        {
            // Read-only outside the class: SaveMeasurement records every measurement state here
            // and Clear resets it to NoMeasurement, while XmlIgnore keeps it out of XML output.
            get
            {
                return this._lastKnownState;
            }
        }

        /// <summary>
        ///     Gets or sets Timestamp
        /// </summary>
        public DateTime? Timestamp
        {
            get
            {
                return this._timestamp;
            }
            set
            {
                this._timestamp = value;
                this.OnPropertyChanged("Timestamp");
            }
        }

        /// <summary>
        ///     Gets or sets Place name
        /// </summary>
        public string PlaceName
        {
            get
            {
                return this._placeName;
            }
            set
            {
                this._placeName = value;
                this.OnPropertyChanged("PlaceName");
            }
        }

        /// <summary>
        ///     Gets or sets Place ID
        /// </summary>
        public int? PlaceID
        {
            get
            {
                return this._placeId;
            }
            set
            {
                this._placeId = value;
                this.OnPropertyChanged("PlaceID");
            }
        }

        /// <summary>
        /// Holds the received strength rounded to a whole number, or null when it is unknown or the
        /// wireless module is not Online.
        /// </summary>
        public int? WirelessRssi
        {
            get
            {
                return this._wirelessRssi;
            }
            set
            {
                this._wirelessRssi = value;
                this.OnPropertyChanged("WirelessRssi");
            }
        }

        /// <summary>
        /// Holds the rounded state of charge, or null when it is unknown or the wireless module is
        /// not Online.
        /// </summary>
        public int? QubeBatteryPercentage
        {
            get
            {
                return this._qubeBatterypercentage;
            }
            set
            {
                this._qubeBatterypercentage = value;
                this.OnPropertyChanged("QubeBatteryPercentage");
            }
        }

        /// <summary>
        /// The value is stored in whatever unit the cold junction argument delivers; nothing here
        /// converts it.
        /// </summary>
        public double ColdJunctionTemperature
        {
            get
            {
                return this._coldJunctionTemperature;
            }
            set
            {
                this._coldJunctionTemperature = value;
                this.OnPropertyChanged("ColdJunctionTemperature");
            }
        }

        /// <summary>
        ///     Gets or sets the status bytes.
        ///     Can be any number of bytes that can be combined to a valid state representation
        /// </summary>
        public byte[] StatusBytes
        {
            get
            {
                return this._statusBytes;
            }
            set
            {
                // The array is stored as given, so the caller's array and this property refer to
                // the same bytes; the setter makes no copy.
                this._statusBytes = value;
                this.OnPropertyChanged("StatusBytes");
            }
        }

        public byte EvaluationByteChannel0
        {
            get
            {
                return this._evaluationByteChannel0;
            }
            set
            {
                this._evaluationByteChannel0 = value;
                this.OnPropertyChanged("EvaluationByteChannel0");
            }
        }

        public byte EvaluationByteChannel1
        {
            get
            {
                return this._evaluationByteChannel1;
            }
            set
            {
                this._evaluationByteChannel1 = value;
                this.OnPropertyChanged("EvaluationByteChannel1");
            }
        }

        /// <summary>
        ///     Gets or sets the status error byte.
        /// </summary>
        public byte ErrorByte
        {
            get
            {
                return this._errorByte;
            }
            set
            {
                this._errorByte = value;
                this.OnPropertyChanged("ErrorByte");
            }
        }

        /// <summary>
        ///     Gets or sets the bath level EMF info.
        /// </summary>
        public byte BathLevelEmfInfo
        {
            get
            {
                return this._bathLevelEmfInfo;
            }
            set
            {
                this._bathLevelEmfInfo = value;
                this.OnPropertyChanged("BathLevelEmfInfo");
            }
        }

        /// <summary>
        ///     Gets or sets the state.
        /// </summary>
        public StateEnum State
        {
            get
            {
                return this._state;
            }
            set
            {
                // Like every setter in this class, this raises a notification even when the new
                // value equals the old one, because nothing compares them.
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        ///     Gets or sets Resistance.
        /// </summary>
        public ObservableCollection<DoubleValue> Resistance
        {
            get
            {
                return this._resistance;
            }
            // SaveRes replaces the whole collection rather than editing it, so a listener learns
            // of new resistances through this notification and not through collection change
            // events.
            set
            {
                this._resistance = value;
                this.OnPropertyChanged("Resistance");
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether is checkmate measurement.
        /// </summary>
        public bool IsCheckmateMeasurement
        {
            get
            {
                return this._isCheckmateMeasurement;
            }
            set
            {
                this._isCheckmateMeasurement = value;
                this.OnPropertyChanged("IsCheckmateMeasurement");
            }
        }

        public TelegramApplicationType TelegramAppType
        {
            get
            {
                return this._telegramAppType;
            }
            set
            {
                this._telegramAppType = value;
                this.OnPropertyChanged("TelegramAppType");
            }
        }

        public SerializableDictionary<int, List<ChannelSample>> Samples
        {
            get
            {
                return this._samples;
            }
            set
            {
                // Replacing the dictionary notifies, but SaveSamples adds to and clears the lists
                // inside it directly without any notification.
                this._samples = value;
                this.OnPropertyChanged("Samples");
            }
        }

        /// <summary>
        ///     Cleans all attributes
        /// </summary>
        public void Clear()
        {
            // Recreating the list first lets the Clear call below work even when Variables was set
            // to null from outside.
            if (this.Variables == null)
            {
                this.Variables = new List<ResultBase>();
            }

            // Only per-measurement values are reset; PlaceID, wireless strength, battery
            // percentage, cold junction temperature, resistance, evaluation bytes and application
            // type keep their values.
            this.Variables.Clear();
            this.HeatNumber = null;
            this.Timestamp = null;
            this.PlaceName = null;
            this.StatusBytes = null;
            this.ErrorByte = 0;
            this.BathLevelEmfInfo = 0;

            // noData is also the state SaveSamples falls back to, so after Clear the place reads
            // as having no data until a handler sets another state.
            this.State = StateEnum.noData;
            this.IsCheckmateMeasurement = false;

            // Same guard as for Variables: a null dictionary is replaced, so the Clear call below
            // has something to clear.
            if (this.Samples == null)
            {
                this.Samples = new SerializableDictionary<int, List<ChannelSample>>();
            }

            this.Samples.Clear();

            // Written through the field because LastKnownState has no setter, so this reset raises
            // no notification.
            this._lastKnownState = MeasurementState.NoMeasurement;
        }

        /// <summary>
        ///     Gets a result with a given evaluationTypeID
        /// </summary>
        /// <param name="varID">
        ///     The variables id.
        /// </param>
        /// <returns>
        ///     The <see cref="ResultBase" />.
        /// </returns>
        public ResultBase GetVar(int varID)
        {
            // List.Find scans in insertion order and returns the first result whose evaluation
            // type id matches, so after two results with id 1 were saved, GetVar(1) yields the one
            // added first.
            var element = this.Variables.Find(v => v.EvaluationType.EvaluationTypeId.Equals(varID));
            if (element != null)
            {
                return element;
            }

            // No match, including an empty list, gives null rather than an exception.
            return null;
        }

        /// <summary>
        ///     Saves an argument wich belongs to a MLG place.
        ///     Switch case dispatches the arguments to the memory devices
        /// </summary>
        /// <param name="arg">
        ///     The arg.
        /// </param>
        public void Save(MlgOperationArgumentPlaceBase arg)
        {
            // Type tests run top to bottom and only the first match is handled; an argument of any
            // other place type is ignored and leaves every property unchanged.
            if (arg is MlgOperationArgumentEvaluatedResult)
            {
                this.SaveEval((MlgOperationArgumentEvaluatedResult)arg);
            }
            else if (arg is MlgOperationArgumentCalculatedResult)
            {
                this.SaveCalc((MlgOperationArgumentCalculatedResult)arg);
            }
            else if (arg is MlgOperationArgumentMeasurement)
            {
                this.SaveMeasurement((MlgOperationArgumentMeasurement)arg);
            }
            else if (arg is MlgOperationArgumentStatusWordChanged)
            {
                this.SaveStatus((MlgOperationArgumentStatusWordChanged)arg);
            }
            else if (arg is MlgOperationArgumentLanceInsulation)
            {
                this.SaveRes((MlgOperationArgumentLanceInsulation)arg);
            }
            else if (arg is MlgOperationArgumentCheckmate)
            {
                // A checkmate argument both marks the measurement and overwrites the heat number
                // with the one it carries.
                this.IsCheckmateMeasurement = true;
                this.HeatNumber = ((MlgOperationArgumentCheckmate)arg).HeatNumber;
            }
            else if (arg is MlgOperationArgumentApplicationInfo)
            {
                // Reads the heat number through ApplicationInformation; this branch and the
                // checkmate branch write the same property, so the later argument wins.
                this.HeatNumber = ((MlgOperationArgumentApplicationInfo)arg).ApplicationInformation.HeatNumber;
            }
            else if (arg is MlgOperationArgumentTelegramApplicationType)
            {
                this.TelegramAppType = ((MlgOperationArgumentTelegramApplicationType)arg).CurrentApplicationType;
            }
            else if (arg is MlgOperationArgumentSamples)
            {
                // After a successful is test, the as cast always yields a non-null reference of
                // that type.
                this.SaveSamples(arg as MlgOperationArgumentSamples);
            }
            else if (arg is MlgOperationArgumentRSSIReceived)
            {
                this.SaveRssi(arg as MlgOperationArgumentRSSIReceived);
            }
            else if (arg is MlgOperationArgumentCjcReceived)
            {
                this.SaveColdJunctionTemperature(arg as MlgOperationArgumentCjcReceived);
            }
            else if (arg is MlgOperationArgumentBatteryStatus)
            {
                this.SaveQubeBatteryStatus(arg as MlgOperationArgumentBatteryStatus);
            }
            else if (arg is MlgOperationArgumentWirelessModuleState)
            {
                // Despite receiving a wireless state, this handler can only clear values and never
                // sets any.
                this.ClearQubeInformation(arg as MlgOperationArgumentWirelessModuleState);
            }
        }

        private void SaveEval(MlgOperationArgumentEvaluatedResult arg)
        {
            // When NoEvaluationFound is set, nothing is stored and State stays as it was.
            if (!arg.NoEvaluationFound)
            {
                this.Variables.Add(arg.EvaluatedResult);
                // The result is kept even with Undefined quality. It only leaves State as it was.
                if (arg.EvaluatedResult.Quality != EvaluatedResultQuality.Undefined)
                {
                    this.State = StateEnum.evaluationFound;
                }
            }
        }

        private void SaveSamples(MlgOperationArgumentSamples arg)
        {
            // A null argument leaves both State and the samples unchanged.
            if (arg != null)
            {
                // check weather there are any data
                // sample index == -1 -> no data

                if (arg.ChannelSamplelist.Count > 0
                    && arg.ChannelSamplelist.GroupBy(s => s.SampleIndex).Count() == 1
                    && arg.ChannelSamplelist[0].SampleIndex >= 0)
                {
                    // Reached only when the list is non-empty and every sample shares one index
                    // that is at least zero; for example, indexes 7, 7 give sampleAvailable, while
                    // 7, 8, a single -1 or an empty list give noData. Checking the sign of the
                    // first sample is enough because all indexes are equal here.
                    this.State = StateEnum.sampleAvailable;
                }
                else
                {
                    // noData is set even though the samples are still stored below, so with mixed
                    // indexes the lists grow while State says noData.
                    this.State = StateEnum.noData;
                }

                // Each sample is filed by its own ChannelNumber, so one argument may extend
                // several channels at once.
                arg.ChannelSamplelist.ForEach(
                    c =>
                        {
                            if (!this._samples.ContainsKey(c.ChannelNumber))
                            {
                                this._samples.Add(c.ChannelNumber, new List<ChannelSample>());
                            }

                            // A negative index empties the channel's list and is then added
                            // itself, so a channel holding 50 samples that receives index -1 ends
                            // with that single entry.
                            if (c.SampleIndex < 0)
                            {
                                this._samples[c.ChannelNumber].Clear();
                            }

                            // Non-negative samples are appended without looking for an existing
                            // sample with the same index, so a repeated index appears twice in the
                            // list.
                            this._samples[c.ChannelNumber].Add(c);
                        });
            }
        }

        private void SaveCalc(MlgOperationArgumentCalculatedResult arg)
        {
            // Calculated results are appended all at once and, unlike evaluated ones, never change
            // State.
            this.Variables.AddRange(arg.CalculatedResultList);
        }

        private void SaveMeasurement(MlgOperationArgumentMeasurement arg)
        {
            // Only PostCalculationFinished sets the timestamp and calculationsDone. Every state,
            // that one included, is recorded as the last known state.
            if (arg.State == MeasurementState.PostCalculationFinished)
            {
                this.Timestamp = arg.Timestamp;
                this.State = StateEnum.calculationsDone;
            }

            this._lastKnownState = arg.State;
        }

        private void SaveStatus(MlgOperationArgumentStatusWordChanged arg)
        {
            // StatusBytes, the error byte, the two evaluation bytes and the bath level info all
            // come from one argument, so after each status argument they describe the same status.
            this.StatusBytes = arg.StatusWord;
            this.ErrorByte = arg.ErrorByte;
            // Set to statusAvailable for every status argument; the bytes themselves are not
            // inspected here.
            this.State = StateEnum.statusAvailable;
            this.EvaluationByteChannel0 = arg.EvaluationByteChannel0;
            this.EvaluationByteChannel1 = arg.EvaluationByteChannel1;
            this.BathLevelEmfInfo = arg.BathLevelEmfStatus;
        }

        private void SaveRes(MlgOperationArgumentLanceInsulation arg)
        {
            // Replaces the whole collection with a new one built from the argument's per-channel
            // resistances.
            this.Resistance = DoubleValue.Create(arg.PlaceChannelResistances);
        }

        private void SaveRssi(MlgOperationArgumentRSSIReceived arg)
        {
            // NaN marks an unknown strength and becomes null, so the int conversion below never
            // receives NaN.
            if (double.IsNaN(arg.StrenghtPercentage))
            {
                this.WirelessRssi = null;
            }
            else
            {
                // Math.Round without a mode rounds halves to the nearest even number: 83.6 gives
                // 84, 84.5 gives 84 and 85.5 gives 86.
                this.WirelessRssi = (int)Math.Round(arg.StrenghtPercentage);
            }
        }

        private void SaveQubeBatteryStatus(MlgOperationArgumentBatteryStatus arg)
        {
            if (double.IsNaN(arg.StateOfCharge))
            {
                this.QubeBatteryPercentage = null;
            }
            else
            {
                // Same rounding as the strength: a charge of 95.5 stores 96, and 96.5 also stores
                // 96.
                this.QubeBatteryPercentage = (int)Math.Round(arg.StateOfCharge);
            }
        }

        private void ClearQubeInformation(MlgOperationArgumentWirelessModuleState arg)
        {
            // Only the Online state keeps the values; every other state nulls both the battery
            // percentage and the strength.
            if (arg.State == WirelessPlaceState.Online)
            {
                return;
            }

            this.QubeBatteryPercentage = null;
            this.WirelessRssi = null;
        }

        private void SaveColdJunctionTemperature(MlgOperationArgumentCjcReceived arg)
        {
            // Stored without conversion, so the property keeps the unit the argument uses.
            this.ColdJunctionTemperature = arg.CjcTempInSpecificUnit;
        }

        /// <summary>
        ///     Clone current instance "deep clone"
        /// </summary>
        /// <returns>The place telegram instance.</returns>
        public object Clone()
        {
            // Fields are assigned directly, so the copy raises no change notifications for them.
            var result = new TelegramDataPlace();
            // A new list holding the same result objects: adding or removing results on one
            // instance does not affect the other, but changes to a shared result's properties show
            // in both.
            result._variables = new List<ResultBase>(this._variables);
            result._heatNumber = this._heatNumber;
            result._timestamp = this._timestamp;
            result._placeName = this._placeName;
            result._placeId = this._placeId;
            result._wirelessRssi = this._wirelessRssi;
            result._qubeBatterypercentage = this._qubeBatterypercentage;
            result._coldJunctionTemperature = this._coldJunctionTemperature;
            // Copied into a new array so later changes to the original bytes do not reach the
            // copy; null stays null.
            result._statusBytes = this._statusBytes == null ? null : new List<byte>(this._statusBytes).ToArray();
            result._errorByte = this._errorByte;
            result._bathLevelEmfInfo = this._bathLevelEmfInfo;
            result._state = this._state;
            // A new collection over the same items, so adding or removing on one does not affect
            // the other; null stays null.
            result._resistance = this._resistance == null ? null : new ObservableCollection<DoubleValue>(this._resistance);
            result._isCheckmateMeasurement = this._isCheckmateMeasurement;
            result._evaluationByteChannel0 = this._evaluationByteChannel0;
            result._evaluationByteChannel1 = this._evaluationByteChannel1;
            // These two go through the setters, so the new instance does raise notifications for
            // TelegramAppType and Samples.
            result.TelegramAppType = this.TelegramAppType;
            result.Samples = new SerializableDictionary<int, List<ChannelSample>>();

            // Each channel's list is rebuilt with new ChannelSample instances, so SaveSamples can
            // clear or extend the copy's lists without touching this instance.
            foreach (var item in this.Samples)
            {
                var list = new List<ChannelSample>();
                foreach (var v in item.Value)
                {
                    // Only these seven members are carried over; if ChannelSample has others, they
                    // start at their defaults in the copy.
                    var channelSample = new ChannelSample
                                            {
                                                ChannelNumber = v.ChannelNumber,
                                                ChannelType = v.ChannelType,
                                                SampleId = v.SampleId,
                                                SampleIndex = v.SampleIndex,
                                                SampleValueValidState = v.SampleValueValidState,
                                                Timestamp = v.Timestamp,
                                                Value = v.Value
                                            };

                    list.Add(channelSample);
                }
                result.Samples.Add(item.Key, list);
            }

            return result;
        }

        /// <summary>
        ///     Method to load default test data
        /// </summary>
        /// <param name="tempMode">
        ///     The temp mode.
        /// </param>
        /// <returns>
        ///     The <see cref="TelegramDataPlace" />.
        /// </returns>
        public static TelegramDataPlace LoadDefaultTestData(TemperatureModeEnum tempMode)
        {
            // Every value is set through the public setters, so each assignment raises its
            // notification on the new instance.
            var result = new TelegramDataPlace();

            result.HeatNumber = "000001";
            result.Resistance = new ObservableCollection<DoubleValue> { new DoubleValue { Value = 20 }, new DoubleValue { Value = 15 } };
            result.Timestamp = new DateTime(2012, 1, 1, 12, 30, 1);
            result.PlaceName = Places.Place1.ToString();
            result.PlaceID = 1;
            result.WirelessRssi = 84;
            result.QubeBatteryPercentage = 96;
            // Both numbers are the same reading in the two modes: 22.32 × 1.8 + 32 = 72.176.
            result.ColdJunctionTemperature = tempMode == TemperatureModeEnum.Celsius ? 22.32 : 72.176;
            result.StatusBytes = new byte[] { 0x01, 0x06, 0x43, 0x1 };
            result.EvaluationByteChannel0 = 0;
            result.EvaluationByteChannel1 = 0;
            result.IsCheckmateMeasurement = true;
            // State is set directly here rather than derived through Save, so it does not depend
            // on the order of the assignments above.
            result.State = StateEnum.statusAvailable;

            // Twelve evaluated results with evaluation type ids 1 to 5 and 9 to 15, so GetVar(6),
            // GetVar(7) and GetVar(8) return null on this data.
            result.Variables = new List<ResultBase>
                                       {
                                           new EvaluatedResult
                                               {
                                                   // Only the TMP and LT entries depend on tempMode,
                                                   // and both follow the Celsius to Fahrenheit rule:
                                                   // 1551.4324 × 1.8 + 32 ≈ 2824.5783 and 1531.3558 ×
                                                   // 1.8 + 32 ≈ 2788.4404.
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 1,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "TMP",
                                                           Description =
                                                               "TMP"
                                                       },
                                                   Name = "TMP",
                                                   DisplayName = "TMP",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   tempMode
                                                                   ==
                                                                   TemperatureModeEnum
                                                                   .Celsius
                                                                   ? "°C"
                                                                   : "F"
                                                           },
                                                   Value =
                                                       tempMode == TemperatureModeEnum.Celsius
                                                           ? 1551.4324
                                                           : 2824.5783
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 2,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "EMF",
                                                           Description =
                                                               "EMF"
                                                       },
                                                   Name = "EMF",
                                                   DisplayName = "EMF",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "mV"
                                                           },
                                                   Value = -0.12223
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 3,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "SLAG",
                                                           Description =
                                                               "SLAG"
                                                       },
                                                   Name = "SLAG",
                                                   DisplayName = "SLAG",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "TIME"
                                                           },
                                                   Value = 480641200000
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 4,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "STEEL",
                                                           Description =
                                                               "STEEL"
                                                       },
                                                   Name = "STEEL",
                                                   DisplayName = "STEEL",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "TIME"
                                                           },
                                                   Value = 480641300000
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 5,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "LT",
                                                           Description =
                                                               "LT"
                                                       },
                                                   Name = "LT",
                                                   DisplayName = "LT",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   tempMode
                                                                   ==
                                                                   TemperatureModeEnum
                                                                   .Celsius
                                                                   ? "°C"
                                                                   : "F"
                                                           },
                                                   Value =
                                                       tempMode == TemperatureModeEnum.Celsius
                                                           ? 1531.3558
                                                           : 2788.4404
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 9,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "BLTS",
                                                           Description =
                                                               "BLTS"
                                                       },
                                                   Name = "BLTS",
                                                   DisplayName = "BLTS",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "TIME"
                                                           },
                                                   Value = 480641300000
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 10,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "BlLp",
                                                           Description =
                                                               "BlLp"
                                                       },
                                                   Name = "BlLp",
                                                   DisplayName = "BlLp",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "POS"
                                                           },
                                                   Value = 50
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 11,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "SLG_LP",
                                                           Description =
                                                               "SLG_LP"
                                                       },
                                                   Name = "SLG_LP",
                                                   DisplayName = "SLG_LP",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "POS"
                                                           },
                                                   Value = 50
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 12,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "STL_LP",
                                                           Description =
                                                               "STL_LP"
                                                       },
                                                   Name = "STL_LP",
                                                   DisplayName = "STL_LP",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "POS"
                                                           },
                                                   Value = 65
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 13,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "SLG_DL",
                                                           Description =
                                                               "SLG_DL"
                                                       },
                                                   Name = "SLG_DL",
                                                   DisplayName = "SLG_DL",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "ms"
                                                           },
                                                   Value = 15
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 14,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "STL_DL",
                                                           Description =
                                                               "STL_DL"
                                                       },
                                                   Name = "STL_DL",
                                                   DisplayName = "STL_DL",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "ms"
                                                           },
                                                   Value = 21
                                               },
                                           new EvaluatedResult
                                               {
                                                   EvaluationType = new EvaluationTypeEntity
                                                       {
                                                           EvaluationTypeId = 15,
                                                           Family = EvaluationFamily.Evaluated,
                                                           Name =
                                                               "Bl_DL",
                                                           Description =
                                                               "Bl_DL"
                                                       },
                                                   Name = "Bl_DL",
                                                   DisplayName = "Bl_DL",
                                                   NumberOfDecimals = 2,
                                                   State =
                                                       ResultState
                                                       .Valid,
                                                   Unit =
                                                       new Unit
                                                           {
                                                               Abbreviation
                                                                   =
                                                                   "ms"
                                                           },
                                                   Value = 18
                                               }
                                       };

            // Two channels of 100 samples each: channel 0 holds Tmp samples rising from 1500
            // toward 1700, and channel 1 holds Emf samples rising from -300 toward 5.
            var samples = new SerializableDictionary<int, List<ChannelSample>>();

            samples.Add(
                0,
                GenerateSamples(100, 1500, 1700, 0, ChannelType.Tmp));

            // The dictionary key matches the channelNumber argument, so each sample's
            // ChannelNumber equals its key, as SaveSamples would file it.
            samples.Add(
                1,
                GenerateSamples(100, -300, 5, 1, ChannelType.Emf));

            result.Samples = samples;
            return result;
        }

        /// <summary>
        /// Produces count samples for one channel, with SampleIndex and Timestamp both running from
        /// 0 to count - 1; a count of zero or less yields an empty list.
        /// </summary>
        private static List<ChannelSample> GenerateSamples(int count, double minVal, double maxVal, int channelNumber, ChannelType type)
        {
            var samples = new List<ChannelSample>();

            for (int i = 0; i < count; i++)
            {
                // SampleValue.NewInstance creates the value object for the channel type, and its
                // numeric value is set just below.
                var channelSample = new ChannelSample
                                        {
                                            ChannelNumber = channelNumber,
                                            ChannelType = type,
                                            SampleIndex = i,
                                            Timestamp = i,
                                            Value = SampleValue.NewInstance(type)
                                        };

                channelSample.Value.Value = minVal;

                samples.Add(channelSample);
                // The step is recomputed from the already increased minVal, so each step is
                // 1/count of the remaining gap and the values approach maxVal without reaching it.
                // For 100 samples from 1500 to 1700 the values run 1500, 1502, 1503.98 and so on,
                // ending near 1626.
                minVal = minVal + ((maxVal - minVal) / count);
            }

            return samples;
        }
    }
}
