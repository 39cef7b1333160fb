/*
 * Lets the user choose a place from names loaded out of ServiceCache at construction, then request
 * or send the temperature and voltage offsets for that place through the measurement callback
 * handler. Choosing another place clears all four offsets. While a channel is active, writing
 * stays disabled until both of its offsets are set again. A read always asks for channels 0 and 1
 * together. A write sends one entry for each active channel, built from the current property
 * values.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// View model for reading and writing the temperature and millivolt offsets of channels 0 and 1
    /// at the selected place. Every request goes through the handler for Places.Undefined; the place
    /// to act on travels in the argument.
    /// </summary>
    public class ViewModelOffsetAdjust : ViewModelBase
    {
        /// <summary>
        /// Maps each place to its display name. It is filled once by the constructor and has no
        /// other writer in this class.
        /// </summary>
        Dictionary<Places, string> _placeInformation;
        public Dictionary<Places, string> PlaceInformation
        {
            get {
                return this._placeInformation; 
            }
            set {
                this._placeInformation = value; 
                OnPropertyChanged(() => this.PlaceInformation); 
            }
        }

        /// <summary>
        /// Starts as Places.Undefined, and that value is sent as is if Read or Write runs before a
        /// place is chosen.
        /// </summary>
        Places _selectedPlace = Places.Undefined;
        public Places SelectedPlace
        {
            get
            {
                return this._selectedPlace;
            }
            set
            {
                this._selectedPlace = value;
                OnPropertyChanged(() => this.SelectedPlace);
                // Clearing the offsets keeps values from the previous place out of a write to the
                // new one. An active channel with null offsets makes the WriteCommand CanExecute
                // return false.
                Ch0MvOffset = null;
                Ch0TempOffset = null;
                Ch1MvOffset = null;
                Ch1TempOffset = null;
            }
        }

        /// <summary>
        /// Null means no value is present for channel 0. WriteCommand checks HasValue before it
        /// reads Value.
        /// </summary>
        double? _ch0TempOffset;

        public double? Ch0TempOffset {
            get
            {
                return this._ch0TempOffset;
            }
            set
            {
                this._ch0TempOffset = value; 
                OnPropertyChanged(() => this.Ch0TempOffset);
            }
        }

        /// <summary>
        /// Whole-number voltage offset for channel 0, with the same null meaning as the temperature
        /// offset.
        /// </summary>
        int? _ch0MvOffset;

        public int? Ch0MvOffset {
            get
            {
                return this._ch0MvOffset;
            }
            set
            {
                this._ch0MvOffset = value;
                OnPropertyChanged(() => this.Ch0MvOffset);
            }
        }

        double? _ch1TempOffset;

        public double? Ch1TempOffset {
            get
            {
                return this._ch1TempOffset;
            }
            set
            {
                this._ch1TempOffset = value;
                OnPropertyChanged(() => this.Ch1TempOffset);
            }
        }

        int? _ch1MvOffset;

        public int? Ch1MvOffset {
            get
            {
                return this._ch1MvOffset;
            }
            set
            {
                this._ch1MvOffset = value;
                OnPropertyChanged(() => this.Ch1MvOffset);
            }
        }

        /// <summary>
        /// Controls only whether channel 0 is included in a write and must be complete before
        /// writing. Reads request both channels regardless.
        /// </summary>
        bool _ch0Active;

        public bool Ch0Active
        {
            get
            {
                return this._ch0Active;
            }
            set
            {
                this._ch0Active = value;
                OnPropertyChanged(() => this.Ch0Active);
            }
        }

        bool _ch1Active;

        public bool Ch1Active
        {
            get
            {
                return this._ch1Active;
            }
            set
            {
                this._ch1Active = value;
                OnPropertyChanged(() => this.Ch1Active);
            }
        }

        ICommand _readCommand;

        public ICommand ReadCommand {
            get {
                // Created lazily on the first get and then cached, so every binding and the
                // CanExecuteChanged subscription below refer to the same command instance.
                if (this._readCommand == null)
                    this._readCommand = new RelayCommand<object>(
                        o =>
                        {
                            // The client is identified by the GUID of the Places.Undefined handler,
                            // which is also the handler that executes the request.
                            var argument = new MlgOperationArgumentGetOffsetAdjust { 
                                ClientRequester = MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Undefined).UniqueClientGuid,
                                Place = this.SelectedPlace,
                                RequestedChannels = new List<int> { 0, 1 }
                            };
                            // One request covers both channels. Nothing in this command stores a
                            // result in the offset properties.
                            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Undefined).Execute(argument);
                            // Attaches the refresh handler after the request has been sent, so
                            // later CanExecuteChanged notifications from this command trigger
                            // WPFUtils.RefreshCommands.
                            this._readCommand.CanExecuteChanged += this._readCommand_CanExecuteChanged;
                        },
                        o =>
                        {
                            // Reading is always allowed, including while no place is selected.
                            return true;
                        });
                return this._readCommand;
            }
        }

        /// <summary>
        /// Workaround for Systems in which the Enabled/Disabled status of Buttons is not refreshed upon button click
        /// e.g. Performa_C7 with HX 0.6 Winforms Touch-Input Device as Resistive Touch have a bad contact leaks voltage -> Button is clicked by process without finger contact 
        /// -> CanExecute Status will not be refreshed since it is sert up on MouseUp Event
        /// is causing Dotmatrix to hang on a screen
        /// </summary>
        private void _readCommand_CanExecuteChanged(object sender, EventArgs e)
        {
           WPFUtils.RefreshCommands();
        }

        ICommand _writeCommand;

        public ICommand WriteCommand {
            get {
                if (this._writeCommand == null)
                    this._writeCommand = new RelayCommand<object>(
                        o =>
                        {
                            // An inactive channel adds no entry, so with both channels inactive
                            // the request is still executed with an empty OffsetsToWrite list.
                            var argument = new MlgOperationArgumentSetOffsetAdjust
                            {
                                Place = this.SelectedPlace,
                                OffsetsToWrite = new List<MlgOperationArgumentSetOffsetAdjust.Offset>()
                            };
                            // These Value reads rely on the CanExecute rule below, which is true
                            // only when both offsets of each active channel have values.
                            if (this.Ch0Active)
                                argument.OffsetsToWrite.Add(new MlgOperationArgumentSetOffsetAdjust.Offset { ChannelNumber = 0, TempOffset = this.Ch0TempOffset.Value, VoltageOffset = this.Ch0MvOffset.Value });
                            if (this.Ch1Active)
                                argument.OffsetsToWrite.Add(new MlgOperationArgumentSetOffsetAdjust.Offset { ChannelNumber = 1, TempOffset = this.Ch1TempOffset.Value, VoltageOffset = this.Ch1MvOffset.Value });
                            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Undefined).Execute(argument);
                        },
                        o =>
                        {
                            // Example: Ch0Active true with Ch0MvOffset 5 and Ch0TempOffset null
                            // gives false. Ch0Active false ignores its nulls, and with both
                            // channels inactive the result is true.
                            return (
                                !this.Ch0Active || (this.Ch0MvOffset.HasValue && this.Ch0TempOffset.HasValue)) &&
                                (!this.Ch1Active || (this.Ch1MvOffset.HasValue && this.Ch1TempOffset.HasValue));
                        });
                return this._writeCommand;
            }
        }

        public ViewModelOffsetAdjust()
        {
            // Copies only the PlaceName of each cached entry, then assigns the finished dictionary
            // through the property so the view gets a single change notification.
            Dictionary<Places, string> placeInformation = new Dictionary<Places, string>();

            foreach (var item in ServiceCache.PlaceInformation)
            {
                placeInformation.Add(item.Key, item.Value.PlaceName);
            }
            this.PlaceInformation = placeInformation;
        }

    }
}
