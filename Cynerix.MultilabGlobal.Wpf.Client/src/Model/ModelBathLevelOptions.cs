/*
 * Builds the choices for a bath level options screen from a BathlevelConfiguration and
 * SettingsDetails. The choices are lance input devices (a "Disabled" entry plus usable Ethernet or
 * Serial communications sorted by name), the communication places allowed by the station mode and
 * chosen device, and three evaluation methods. The constructor puts every communication setting
 * into edit mode and clears UseForLanceInput on all of them when more than one was set. It then
 * assigns the device type, whose setter moves the lance input flag to the chosen device, rebuilds
 * the options and notifies the warning properties. Details must be set before the type is
 * assigned, because the setter and BuildOptions read it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelBathLevelOptions : ModelBase
    {
        private BathlevelConfiguration _bathLevelConfig;
        private SettingsDetails _details;
        /// <summary>
        /// CommunicationType.Unknown here stands for the "Disabled" entry, meaning no communication
        /// is used for lance input.
        /// </summary>
        private CommunicationType _selectedLanceInputDeviceType;

        /// <summary>
        /// Raises a change on every assignment, with no equality check.
        /// </summary>
        public BathlevelConfiguration BathLevelConfig
        {
            get { return _bathLevelConfig; }
            set
            {
                _bathLevelConfig = value;
                OnPropertyChanged("BathLevelConfig");
            }
        }

        public SettingsDetails Details
        {
            get { return _details; }
            set
            {
                _details = value;
                OnPropertyChanged("Details");
            }
        }

        /// <summary>
        /// Built once in the constructor. Its first entry is always the Disabled item, with type
        /// Unknown and a null Communication.
        /// </summary>
        public LanceInputDeviceSelectionItem[] AvailableLanceInputDevices { get; set; }


        public CommunicationType SelectedLanceInputDeviceType
        {
            get { return _selectedLanceInputDeviceType; }
            set
            {
                _selectedLanceInputDeviceType = value;
                // SingleOrDefault gives null when no communication has the selected type and
                // throws when more than one has it. So each communication type may appear at most
                // once in Details.
                SelectedLanceInputDevice = Details.CommunicationSettings.SingleOrDefault(c => c.CommunicationType == _selectedLanceInputDeviceType);
                // Rerun on every type change because the all-stations place is offered only when
                // the device type is not Serial.
                BuildOptions();

                // Only one communication device can be used for lance input
                foreach (Communication communication in Details.CommunicationSettings)
                {
                    // Clears the flag on every communication of another type. When Unknown is
                    // selected, this clears it on every communication whose type is not Unknown.
                    if (communication.CommunicationType != _selectedLanceInputDeviceType && communication.UseForLanceInput)
                    {
                        communication.UseForLanceInput = false;
                    }
                }

                // With Unknown nothing is flagged, so choosing Disabled leaves no communication
                // used for lance input. Any other type must match a communication in Details,
                // because SelectedLanceInputDevice is dereferenced here.
                if (SelectedLanceInputDeviceType != CommunicationType.Unknown && !SelectedLanceInputDevice.UseForLanceInput)
                {
                    SelectedLanceInputDevice.UseForLanceInput = true;
                }

                // The warning properties have no setters, so they are notified here whenever the
                // selection changes.
                OnPropertyChanged(() => SelectedLanceInputDeviceType);
                OnPropertyChanged(() => SelectedLanceInputDevice);
                OnPropertyChanged(() => ShowRegisterInputWarning);
                OnPropertyChanged(() => ShowLanceInputDeviceNotActiveWarning);
            }
        }

        /// <summary>
        /// Set only through the SelectedLanceInputDeviceType setter in this class. It is null when
        /// Disabled is chosen.
        /// </summary>
        public Communication SelectedLanceInputDevice { get; set; }

        /// <summary>
        /// True when a Serial or Ethernet device is chosen whose InputType is not Register. It is
        /// false when Disabled is chosen. For example, an Ethernet device with a non-Register input
        /// type shows the warning.
        /// </summary>
        public bool ShowRegisterInputWarning
        {
            get
            {
                if (SelectedLanceInputDeviceType == CommunicationType.Unknown)
                    return false;

                CommunicationType[] asciiSupported = { CommunicationType.Serial, CommunicationType.Serial, CommunicationType.Serial, CommunicationType.Serial, CommunicationType.Ethernet };

                // Contains only checks membership, so only Serial and Ethernet can trigger the
                // warning.
                if (asciiSupported.Contains(SelectedLanceInputDeviceType) && SelectedLanceInputDevice.InputType != TelegramInputType.Register)
                {
                    return true;
                }

                return false;
            }

        }

        /// <summary>
        /// True only when a device is chosen and that communication is not active. It is false for
        /// Disabled.
        /// </summary>
        public bool ShowLanceInputDeviceNotActiveWarning
        {
            get
            {
                if (SelectedLanceInputDeviceType == CommunicationType.Unknown)
                    return false;

                if (!SelectedLanceInputDevice.IsActive)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Created once and refilled by BuildOptions with Clear and Add, so bound views keep the
        /// same collection instance.
        /// </summary>
        public ObservableCollection<CommunicationPlaceSelectionItem> AvailableCommunicationPlaces { get; set; }

        /// <summary>
        /// Replaced by a new three-entry array on each BuildOptions call.
        /// </summary>
        public EvaluationMethodSelectionItem[] AvailableEvaluationMethods { get; set; }

        public ModelBathLevelOptions(BathlevelConfiguration configuration, SettingsDetails details)
        {

            // Must exist before SelectedLanceInputDeviceType is assigned below, because that
            // setter calls BuildOptions, which clears this collection.
            AvailableCommunicationPlaces = new ObservableCollection<CommunicationPlaceSelectionItem>();

            BathLevelConfig = configuration;
            // Details is set before the type assignment below, since the type setter reads
            // Details.CommunicationSettings.
            Details = details;

            // Only Ethernet and Serial communications can be offered as lance input devices.
            CommunicationType[] supportedTypes = {CommunicationType.Ethernet, CommunicationType.Serial, CommunicationType.Serial, 
                CommunicationType.Serial, CommunicationType.Serial, CommunicationType.Serial, CommunicationType.Serial};

            // Every communication enters edit mode before any UseForLanceInput flag is changed,
            // whether by the constructor or by the type setter.
            foreach (var communication in details.CommunicationSettings)
            {
                communication.BeginEdit();
            }

            var noInputDevice = new LanceInputDeviceSelectionItem
            {
                CommunicationType = CommunicationType.Unknown,
                Communication = null,
                Description = LocalizationManager.GetTranslatedText("Disabled")
            };

            // Deferred query: only usable communications of a supported type, ordered by Name. It
            // is evaluated once by ToArray below.
            var availableDevice = from c in details.CommunicationSettings
                                  where c.Usable && supportedTypes.Contains(c.CommunicationType)
                                  orderby c.Name
                                  select new LanceInputDeviceSelectionItem
                                             {
                                                 CommunicationType = c.CommunicationType,
                                                 Description = c.Name,
                                                 Communication = c
                                             };


            // Puts Disabled first, followed by the filtered devices.
            AvailableLanceInputDevices = new[] { noInputDevice }.Concat(availableDevice).ToArray();

            // If two or more communications claim lance input, all are cleared. For example, with
            // Serial and Ethernet both flagged, both are reset and the selection falls to
            // Disabled.
            if (details.CommunicationSettings.Count(c => c.UseForLanceInput) > 1)
            {
                details.CommunicationSettings.ForEach(c => c.UseForLanceInput = false);
            }

            // Exactly one flagged communication gives its type, and none gives Unknown. Assigning
            // the property runs the full setter, including BuildOptions and the flag rules.
            SelectedLanceInputDeviceType = details.CommunicationSettings.SingleOrDefault(c => c.UseForLanceInput)?.CommunicationType ?? CommunicationType.Unknown;

            // Runs BuildOptions once more after the setter above has already built the options.
            BuildOptions();
        }

        /// <summary>
        /// Place A, named after Place1's input settings, is always present. In any mode other than
        /// SingleStationMode, Place B is added. The all-stations entry (AB) is added only when the
        /// device type is not Serial. For example, in multi-station mode Serial gives A and B,
        /// while Ethernet or Disabled gives A, B and AB. Evaluation methods are always Q1, Q2 and
        /// Q1 + Q2.
        /// </summary>
        private void BuildOptions()
        {
            AvailableCommunicationPlaces.Clear();
            AvailableCommunicationPlaces.Add(
                new CommunicationPlaceSelectionItem()
                    {
                        CommunicationPlace = CommunicationPlace.CommunicationPlaceA,
                        Description = Details.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].Name
                    }
                );

            if (Details.BasicInstrumentSetup.StationMode == InstrumentMode.SingleStationMode) //Off
            {
                // SingleUser mode
                // only place1 needed
            }
            else
            {
                AvailableCommunicationPlaces.Add(
                    new CommunicationPlaceSelectionItem()
                        {
                            CommunicationPlace = CommunicationPlace.CommunicationPlaceB,
                            Description = Details.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].Name
                        }
                );

                if (SelectedLanceInputDeviceType != CommunicationType.Serial)
                {
                    AvailableCommunicationPlaces.Add(
                        new CommunicationPlaceSelectionItem()
                            {
                                CommunicationPlace = CommunicationPlace.CommunicationPlaceAB,
                                Description = LocalizationManager.GetTranslatedText("AllStations")
                            }
                    );
                }
            }


            AvailableEvaluationMethods = new[]
                {
                    new EvaluationMethodSelectionItem()
                        {
                            EvaluationMethod = BathLevelEmfEvaluationMethod.Quality1,
                            Description = "Q1"
                        },
                    new EvaluationMethodSelectionItem()
                        {
                            EvaluationMethod = BathLevelEmfEvaluationMethod.Quality2,
                            Description = "Q2"
                        },
                    new EvaluationMethodSelectionItem()
                        {
                            EvaluationMethod = BathLevelEmfEvaluationMethod.Quality1AndQuality2,
                            Description = "Q1 + Q2"
                        },
                        
                };
        }
    }

    public class CommunicationPlaceSelectionItem
    {
        public CommunicationPlace CommunicationPlace { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Display item for the lance input device list. Communication is null for the Disabled entry.
    /// </summary>
    public class LanceInputDeviceSelectionItem
    {
        public CommunicationType CommunicationType { get; set; }
        public string Description { get; set; }
        public Communication Communication { get; set; }
    }

    public class EvaluationMethodSelectionItem
    {
        public BathLevelEmfEvaluationMethod EvaluationMethod { get; set; }
        public string Description { get; set; }
    }
}
