/*
 * Keeps one process-wide StatusInterface that describes the instrument, with a status block for
 * each measuring place. The constructor fills in the instrument name and IP addresses, creates
 * blocks for Place1 and Place2, and resets each block. After that, callers push measurement-state
 * changes, evaluated and calculated results, channel open/closed states and checkmate detection
 * into the shared object, and readers take it through CurrentStatusInterface. A ReadyToMeasure
 * state resets the place's channels and result lists, so results added before that call are
 * discarded. No locking is done, so concurrent callers all write to the same lists and flags.
 */
#pragma warning disable 1591

namespace Cynerix.MultilabGlobal.Service.General.Status
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Result;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using System;
    using System.Collections.Generic;
    using System.Net;

    /// <summary>
    /// Managment class to manage the Helpers-Statuses
    /// </summary>
    public class StatusInterfaceManager
    {
        /// <summary>
        /// Status instance
        /// </summary>
        private StatusInterface _interface = new StatusInterface();

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusInterfaceManager"/> class.
        /// </summary>
        public StatusInterfaceManager()
        {
            // Reads configuration on first use of Instance, so SystemConfigurator.Instance must
            // already be usable at that point.
            _interface.InstrumentName = SystemConfigurator.Instance.BasicInstrumentSetup.InstrumentName;
            _interface.InstrumentHardwareVersion = "1.0.0.0";

            // Both version fields are fixed literals here and are not read from the assembly or
            // the hardware.
            _interface.InstrumentSoftwareVersion = "TEST";

            // Appends every resolved host address except IPv6 link-local and site-local ones, each
            // followed by "; ". The string starts from whatever InstrumentIpAddress already holds,
            // and concatenating onto null yields just the address text.
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.IsIPv6LinkLocal || address.IsIPv6SiteLocal)
                {
                    continue;
                }

                _interface.InstrumentIpAddress += (address + "; ");
            }

            // Only Place1 and Place2 get entries. Every later method indexes PlaceData by place
            // without checking, so any other place value fails on lookup.
            _interface.PlaceData = new SerializableDictionary<Places, StatusInterface.PlaceSpecificStatus>();
            _interface.PlaceData.Add(Places.Place1, new StatusInterface.PlaceSpecificStatus());
            _interface.PlaceData.Add(Places.Place2, new StatusInterface.PlaceSpecificStatus());

            // Must run after the PlaceData entries exist, because InitializeInterface indexes them
            // directly.
            InitializeInterface(Places.Place1);
            InitializeInterface(Places.Place2);
        }

        /// <summary>
        /// Gets the CurrentStatusInterface
        /// </summary>
        public StatusInterface CurrentStatusInterface
        {
            get
            {
                return _interface;
            }
        }

        /// <summary>
        /// Gets the Instance
        /// </summary>
        public static StatusInterfaceManager Instance
        {
            get
            {
                // The instance is created inside the nested holder class. So construction,
                // including the DNS lookup and configuration reads, happens on first access to
                // Instance.
                return Nested.Configurator;
            }
        }

        /// <summary>
        /// Prepares an inital StatusInterface
        /// </summary>
        private void InitializeInterface(Places place)
        {
            // On the first call Channels is null, so a new list is created here. In both cases the
            // list is filled with the four channel entries.
            if (_interface.PlaceData[place].Channels != null)
            {
                // Clearing and adding new objects replaces any flags set on the old channel
                // entries. Valid channel indexes afterwards are 0 to 3, which AddEvaluation and
                // SetChannelStatus rely on.
                _interface.PlaceData[place].Channels.Clear();
                for (int i = 0; i < 4; i++)
                {
                    _interface.PlaceData[place].Channels.Add(new StatusInterface.ChannelSpecificStatus());
                }
            }
            else
            {
                _interface.PlaceData[place].Channels = new List<StatusInterface.ChannelSpecificStatus>();
                for (int i = 0; i < 4; i++)
                {
                    _interface.PlaceData[place].Channels.Add(new StatusInterface.ChannelSpecificStatus());
                }
            }

            // An existing application status object is reused, and only its lists and bath-level
            // fields are reset below.
            if (_interface.PlaceData[place].CurrentApplication == null)
            {
                _interface.PlaceData[place].CurrentApplication = new StatusInterface.ApplicationSpecificStatus();
            }

            if (_interface.PlaceData[place].CurrentApplication.Evaluations != null)
            {
                _interface.PlaceData[place].CurrentApplication.Evaluations.Clear();
            }
            else
            {
                _interface.PlaceData[place].CurrentApplication.Evaluations = new List<EvaluatedResult>();
            }

            if (_interface.PlaceData[place].CurrentApplication.Calculations != null)
            {
                _interface.PlaceData[place].CurrentApplication.Calculations.Clear();
            }
            else
            {
                _interface.PlaceData[place].CurrentApplication.Calculations = new List<CalculatedResult>();
            }

            _interface.PlaceData[place].CurrentApplication.BathLevelEmfFound = false;
            // Re-read from configuration on every reset, so a changed setting takes effect at the
            // next ReadyToMeasure.
            _interface.PlaceData[place].CurrentApplication.BathLevelEnabled =
                SystemConfigurator.Instance.GetParameterValue<bool>(place,
                ParameterName.BathLevelEnabled);
            _interface.PlaceData[place].CurrentApplication.BathLevelTempFound = false;
        }

        /// <summary>
        /// Sets the current system state to the status interface
        /// </summary>
        /// <param name="state">System state</param>
        public void SetStatus(Place.Places place, Enums.MeasurementState state)
        {
            // Each handled state sets one flag true and the others false. StartMeasuring turns on
            // MeasurementActive, and PostbufferCompleted ends false in all five cases. Any state
            // not listed leaves the flags unchanged.
            switch (state)
            {
                case Enums.MeasurementState.ReadyToMeasure:
                    {
                        this._interface.PlaceData[place].ReadyForMeasurement = true;
                        this._interface.PlaceData[place].MeasurementActive = false;
                        this._interface.PlaceData[place].MeasurementCompleted = false;
                        this._interface.PlaceData[place].PostcalculationCompleted = false;
                        this._interface.PlaceData[place].PostbufferCompleted = false;
                        this._interface.PlaceData[place].DBCommited = false;

                        // Also resets the place's channel entries, evaluations, calculations and
                        // bath-level flags, so the next measurement starts from empty lists.
                        InitializeInterface(place);
                        break;
                    }

                case Enums.MeasurementState.StartMeasuring:
                    {
                        this._interface.PlaceData[place].ReadyForMeasurement = false;
                        this._interface.PlaceData[place].MeasurementActive = true;
                        this._interface.PlaceData[place].MeasurementCompleted = false;
                        this._interface.PlaceData[place].PostcalculationCompleted = false;
                        this._interface.PlaceData[place].PostbufferCompleted = false;
                        this._interface.PlaceData[place].DBCommited = false;
                        break;
                    }

                case Enums.MeasurementState.WaitingProbeRemoval:
                    {
                        this._interface.PlaceData[place].ReadyForMeasurement = false;
                        this._interface.PlaceData[place].MeasurementActive = false;
                        this._interface.PlaceData[place].MeasurementCompleted = true;
                        this._interface.PlaceData[place].PostcalculationCompleted = false;
                        this._interface.PlaceData[place].PostbufferCompleted = false;
                        this._interface.PlaceData[place].DBCommited = false;
                        break;
                    }

                case Enums.MeasurementState.PostCalculationFinished:
                    {
                        this._interface.PlaceData[place].ReadyForMeasurement = false;
                        this._interface.PlaceData[place].MeasurementActive = false;
                        this._interface.PlaceData[place].MeasurementCompleted = false;
                        this._interface.PlaceData[place].PostcalculationCompleted = true;
                        this._interface.PlaceData[place].PostbufferCompleted = false;
                        this._interface.PlaceData[place].DBCommited = false;
                        break;
                    }

                case Enums.MeasurementState.MeasurementSaved:
                    {
                        this._interface.PlaceData[place].ReadyForMeasurement = false;
                        this._interface.PlaceData[place].MeasurementActive = false;
                        this._interface.PlaceData[place].MeasurementCompleted = false;
                        this._interface.PlaceData[place].PostcalculationCompleted = false;
                        this._interface.PlaceData[place].PostbufferCompleted = false;
                        this._interface.PlaceData[place].DBCommited = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Store an EvaluatedResult in the status interface
        /// </summary>
        /// <param name="result">Evaluated result</param>
        public void AddEvaluation(Place.Places place, EvaluatedResult result)
        {
            // The result is stored before the channel flags are touched. result.ChannelNumber
            // indexes the four-entry Channels list, so it must be 0 to 3. For example, channel 2
            // with QualityThree sets Channels[2].ChannelEvaluation2.
            this._interface.PlaceData[place].CurrentApplication.Evaluations.Add(result);

            // Flags are only ever set true here. They go back to their initial values only when
            // InitializeInterface replaces the channel entries.
            switch (result.Quality)
            {
                case EvaluatedResultQuality.QualityOne:
                    {
                        this._interface.PlaceData[place].Channels[result.ChannelNumber].ChannelEvaluation0 = true;
                        break;
                    }

                case EvaluatedResultQuality.QualityTwo:
                    {
                        this._interface.PlaceData[place].Channels[result.ChannelNumber].ChannelEvaluation1 = true;
                        break;
                    }

                case EvaluatedResultQuality.QualityThree:
                    {
                        this._interface.PlaceData[place].Channels[result.ChannelNumber].ChannelEvaluation2 = true;
                        break;
                    }

                case EvaluatedResultQuality.QualityFour:
                    {
                        this._interface.PlaceData[place].Channels[result.ChannelNumber].ChannelEvaluation3 = true;
                        break;
                    }
            }

            // This runs for every result, including qualities that match none of the four cases
            // and so set no evaluation flag.
            this._interface.PlaceData[place].Channels[result.ChannelNumber].NoChannelEvaluationFound = false;
        }

        /// <summary>
        /// Store a List of EvaluatedResults in the status interface
        /// </summary>
        /// <param name="results">Evaluated results</param>
        public void AddEvaluation(Place.Places place, IEnumerable<EvaluatedResult> results)
        {
            foreach (var result in results)
            {
                // Each item goes through the single-result overload, so every result updates its
                // channel flags as well as the list.
                this.AddEvaluation(place, result);
            }
        }

        /// <summary>
        /// Store a CalculatedResult in the status interface
        /// </summary>
        /// <param name="result">Calculated result</param>
        public void AddCalculation(Place.Places place, CalculatedResult result)
        {
            // Calculations only extend the list and, unlike evaluations, do not change any channel
            // flag.
            this._interface.PlaceData[place].CurrentApplication.Calculations.Add(result);
        }

        /// <summary>
        /// Store a List of CalculatedResults in the status interface
        /// </summary>
        /// <param name="results">Calculated results</param>
        public void AddCalculation(Place.Places place, IEnumerable<CalculatedResult> results)
        {
            // Appends the whole sequence in its given order.
            this._interface.PlaceData[place].CurrentApplication.Calculations.AddRange(results);
        }

        /// <summary>
        /// Store the evaluation channel status (if a photocell is open or closed)
        /// </summary>
        /// <param name="channelNumber">Number of the channel</param>
        /// <param name="status">Open or closed</param>
        public void SetChannelStatus(Place.Places place, int channelNumber, Channel.ChannelStatus status)
        {
            // Any status other than Open, including values beyond Open and closed, is stored as
            // false.
            this._interface.PlaceData[place].Channels[channelNumber].ChannelIsOpen = status == Channel.ChannelStatus.Open
                                                                                          ? true
                                                                                          : false;
        }

        /// <summary>
        /// Marks all four channels of the place. The marks stay set until InitializeInterface
        /// replaces the channel entries.
        /// </summary>
        public void SetCheckmateDetected(Place.Places place)
        {
            foreach (var ch in this._interface.PlaceData[place].Channels)
            {
                ch.CheckmateMeasurementDetected = true;
            }
        }

        /// <summary>
        /// Lazy singleton holder
        /// </summary>
        private class Nested
        {
            /// <summary>
            /// Static readonly field of a nested class, so the runtime creates the single instance
            /// once, thread-safely, on first access.
            /// </summary>
            internal static readonly StatusInterfaceManager Configurator = new StatusInterfaceManager();
        }
    }
}
#pragma warning restore 1591
