/*
 * Backs a dialog that edits an instrument's wireless safety lock and the module paired on each of
 * two places. The instrument comes in through the constructor and can later be replaced by the
 * wireless-safety event of the Place1 measurement callback handler. InitializeViewModel subscribes
 * to that event and Dispose unsubscribes from it. Setting ModelPlace rebuilds the two localized
 * instruction strings from the place names. Saving clears both pairings when the lock is off,
 * persists the instrument through Utils and closes with true, while closing without saving reports
 * false.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelConfigureWirelessSafetyMode : ViewModelBase
    {
        /// <summary>
        /// The Instrument setter keeps exactly one PropertyChanged subscription, on whichever
        /// instance is held here.
        /// </summary>
        private InstrumentEntity _instrument = null;
        private ModelPlace _modelPlace = null;
        private ICommand _closeCommand = null;
        private ICommand _saveCommand = null;
        private ICommand _unpairCommand = null;
        /// <summary>
        /// Localized texts built from the place names in ModelPlace; both stay null while
        /// ModelPlace is null.
        /// </summary>
        private string _place1Instructions = null;
        private string _place2Instructions = null;

        public ViewModelConfigureWirelessSafetyMode(InstrumentEntity instrument)
        {
            // Assigning through the property rejects null and hooks the instrument's
            // PropertyChanged before AcceptChanges runs.
            Instrument = instrument;

            AcceptChanges();
        }

        public string Place1Instructions
        {
            get
            {
                return _place1Instructions;
            }
        }

        public string Place2Instructions
        {
            get
            {
                return _place2Instructions;
            }
        }

        public ModelPlace ModelPlace
        {
            get
            {
                return _modelPlace;
            }
            set
            {
                if(value != _modelPlace)
                {
                    // Clearing both strings first means a null ModelPlace leaves them null, and a
                    // new place never shows the previous place's names.
                    _place1Instructions = null;
                    _place2Instructions = null;

                    _modelPlace = value;

                    OnPropertyChanged(() => ModelPlace);

                    if(value != null)
                    {
                        // Each string is the CurrentPairedModulePlace text with the PlaceName of
                        // the matching PlacesInformation entry passed in, and that entry is found
                        // by its Places value.
                        _place1Instructions = LocalizationManager.
                            GetTranslatedText("CurrentPairedModulePlace", 
                                _modelPlace.PlacesInformation.Find(p => p.Place == Places.Place1).PlaceName);

                        _place2Instructions = LocalizationManager.
                            GetTranslatedText("CurrentPairedModulePlace",
                                _modelPlace.PlacesInformation.Find(p => p.Place == Places.Place2).PlaceName);
                    }
                    
                    // Raised after both strings are rebuilt, including when they were reset to
                    // null, so bindings read the new values.
                    OnPropertyChanged(() => Place1Instructions);
                    OnPropertyChanged(() => Place2Instructions);
                }
            }
        }

        public InstrumentEntity Instrument
        {
            get
            {
                return _instrument;
            }
            set
            {
                // Refusing null lets the rest of the class read Instrument without null checks
                // until Dispose clears the field.
                if(value == null)
                {
                    throw new ArgumentNullException("Instrument");
                }
                if (value != _instrument)
                {
                    // Detaching from the old instance first stops it from raising Instrument
                    // notifications after it is replaced, and keeps handlers from piling up when
                    // the wireless-safety event swaps instruments.
                    if (_instrument != null)
                    {
                        _instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                    }

                    _instrument = value;
                    _instrument.PropertyChanged += OnInstrumentPropertyChanged;

                    OnPropertyChanged(() => Instrument);
                }
            }
        }

        /// <summary>
        /// Any change inside the instrument is reported as a change of Instrument itself, so
        /// bindings on nested paths such as the pairing identifiers refresh.
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(() => Instrument);
        }

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
            {
                Closed(dialogResult);
            }
        }

        private void Save()
        {
            // With the wireless lock off, no module stays paired, so both identifiers are cleared
            // before Utils persists the instrument.
            if(!Instrument.UseWirelessLock)
            {
                Instrument.CurrentModuleIdentifierPlace1 = null;
                Instrument.CurrentModuleIdentifierPlace2 = null;
            }

            Utils.UpdateWirelessSafetyModeAndPairings(Instrument);

            // Reached only after UpdateWirelessSafetyModeAndPairings returns; if that call throws,
            // changes are not accepted and SaveCommand does not close the dialog.
            AcceptChanges();
        }

        /// <summary>
        /// Any Places value other than Place1 and Place2 yields false.
        /// </summary>
        private bool CanUnpair(Places place)
        {
            if (place == Places.Place1)
            {
                return Instrument.CurrentModuleIdentifierPlace1.HasValue;
            }
            if(place == Places.Place2)
            {
                return Instrument.CurrentModuleIdentifierPlace2.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Only the instrument in memory changes here; nothing is persisted until Save runs.
        /// </summary>
        private void Unpair(Places place)
        {
            if (place == Places.Place1)
            {
                Instrument.CurrentModuleIdentifierPlace1 = null;
            }
            else if (place == Places.Place2)
            {
                Instrument.CurrentModuleIdentifierPlace2 = null;
            }
        }

        public ICommand UnpairCommand
        {
            get
            {
                if (_unpairCommand == null)
                    _unpairCommand = new RelayCommand<string>((string place) =>
                     {
                         this.Unpair((Places)int.Parse(place));
                     },
                        (string place) =>
                        {
                            return CanUnpair((Places)int.Parse(place));
                        });
                return _unpairCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>((object o) =>
                         {
                             // Save runs first, so the pairings are already persisted when Closed
                             // fires with true.
                             Save();
                             OnClosed(o, true);
                         },
                        (object o) =>
                        {
                            // Enabled only when changes are reported and there are no validation
                            // errors.
                            return HasChanges && !HasValidationErrors;
                        });
                return _saveCommand;
            }
        }
    
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>((object o) =>
                         {
                             // Closes with false without saving, and edits already made to
                             // Instrument are not reverted here.
                             OnClosed(o, false);
                         },
                        (object o) =>
                        {
                            return true;
                        });
                return _closeCommand;
            }
        }

        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();

            // Fetched with the same arguments as in Dispose, so the unsubscribe there removes this
            // handler from the same event.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).WirelessSafetyChangedEventHandler += ViewModelConfigureWirelessSafetyMode_WirelessSafetyChangedEventHandler;
            // Without an application instance, ModelPlace and both instruction strings stay null.
            if(App.Current != null)
            {
                ModelPlace = App.Current.ViewModelMain.ModelPlace;
            }
        }

        private void ViewModelConfigureWirelessSafetyMode_WirelessSafetyChangedEventHandler(InstrumentEntity instrumentEntity)
        {
            // The Instrument setter moves the property-change subscription to the delivered
            // instance and throws if the event passes null.
            Instrument = instrumentEntity;
        }

        public override void Dispose()
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).WirelessSafetyChangedEventHandler -= ViewModelConfigureWirelessSafetyMode_WirelessSafetyChangedEventHandler;
            base.Dispose();
            // Cleared after unsubscribing, so the view model no longer holds the place model, the
            // instrument or the texts.
            _modelPlace = null;
            _instrument = null;
            _place1Instructions = null;
            _place2Instructions = null;
        }
    }
}
