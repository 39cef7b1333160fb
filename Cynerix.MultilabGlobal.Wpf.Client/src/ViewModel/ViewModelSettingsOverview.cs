using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The settings overview of the set being edited (SettingEditor.CurrentEditedSetViewModel): it
    /// opens the page of a communication or of a place's application (after loading that
    /// application's configuration from the place's parameters) and the other settings pages.
    /// </summary>
    public class ViewModelSettingsOverview : ViewModelBase
    {
        private const string Pages = "pack://application:,,,/View/Mockup/";

        private static readonly Dictionary<CommunicationType, string> CommunicationPages = new Dictionary<CommunicationType, string>
        {
            { CommunicationType.Serial, "PageCommunicationOutputSerial.xaml" },
            { CommunicationType.ModbusRtu1, "PageCommunicationOutputModbusRtu.xaml" },
            { CommunicationType.ModbusRtu2, "PageCommunicationOutputModbusRtu.xaml" },
            { CommunicationType.Profibus1, "PageCommunicationOutputProfibus.xaml" },
            { CommunicationType.Profibus2, "PageCommunicationOutputProfibus.xaml" },
            { CommunicationType.Ethernet, "PageCommunicationOutputEthernet.xaml" },
            { CommunicationType.EthernetIp, "PageCommunicationOutputEthernetIp.xaml" },
            { CommunicationType.ModbusTcp, "PageCommunicationOutputModbusTCP.xaml" },
            { CommunicationType.Profinet1, "PageCommunicationOutputProfinet.xaml" },
            { CommunicationType.Profinet2, "PageCommunicationOutputProfinet.xaml" },
            { CommunicationType.MaOut1, "PageCommunicationOutputMilliAmpOut.xaml" },
            { CommunicationType.MaOut2, "PageCommunicationOutputMilliAmpOut.xaml" },
            { CommunicationType.BCD1, "PageCommunicationOutputBcd.xaml" },
            { CommunicationType.BCD2, "PageCommunicationOutputBcd.xaml" },
            { CommunicationType.MaIn1, "PageCommunicationInputMiliAmpIn.xaml" },
            { CommunicationType.DigitalIn, "PageCommunicationDigitalIn.xaml" }
        };

        private string _place1LocationId;
        private string _place2LocationId;
        private string _place1InputSource;
        private string _place2InputSource;
        private ICommand _openCommunicationCommand;
        private ICommand _openApplicationCommand;
        private ICommand _openPageCommand;
        private ICommand _saveCommand;

        public ViewModelSettingsOverview(ModelSettingsOverview model)
        {
            Model = model;
            OwnerModel = model;
            SelectedPlace = Places.Place1;
        }

        public ModelSettingsOverview Model { get; private set; }

        public NavigationService NavService { get; set; }

        public ApplicationDetails CurrentEditedApplication
        {
            get { return Model.CurrentEditedApplication; }
        }

        public bool ModelHasChanges
        {
            get { return Model.HasChanges || Model.SettingsDetails.HasChanges; }
        }

        /// <summary>Saves the edited set as a new version (asks for its name); false when cancelled.</summary>
        public bool SaveSettingsVersion()
        {
            return SettingEditor.SaveSettingsVersion();
        }

        public string Place1LocationId
        {
            get { return _place1LocationId; }
            set { _place1LocationId = value; OnPropertyChanged(() => Place1LocationId); }
        }

        public string Place2LocationId
        {
            get { return _place2LocationId; }
            set { _place2LocationId = value; OnPropertyChanged(() => Place2LocationId); }
        }

        public string Place1InputSource
        {
            get { return _place1InputSource; }
            set { _place1InputSource = value; OnPropertyChanged(() => Place1InputSource); }
        }

        public string Place2InputSource
        {
            get { return _place2InputSource; }
            set { _place2InputSource = value; OnPropertyChanged(() => Place2InputSource); }
        }

        /// <summary>The applications of place 1 and place 2.</summary>
        public List<ApplicationDetails> ApplicationsPlace1
        {
            get { return Applications(Places.Place1); }
        }

        public List<ApplicationDetails> ApplicationsPlace2
        {
            get { return Applications(Places.Place2); }
        }

        private List<ApplicationDetails> Applications(Places place)
        {
            List<ApplicationDetails> applications;
            return Model.SettingsDetails.Applications != null && Model.SettingsDetails.Applications.TryGetValue(place, out applications)
                       ? applications
                       : new List<ApplicationDetails>();
        }

        /// <summary>Opens the page of the communication given as parameter.</summary>
        public ICommand OpenCommunicationCommand
        {
            get
            {
                return _openCommunicationCommand ?? (_openCommunicationCommand =
                    new RelayCommand<object>(o => OpenCommunication((Communication)o),
                                             o => o is Communication && CommunicationPages.ContainsKey(((Communication)o).CommunicationType)));
            }
        }

        /// <summary>Opens the configuration page of the application given as parameter.</summary>
        public ICommand OpenApplicationCommand
        {
            get
            {
                return _openApplicationCommand ?? (_openApplicationCommand =
                    new RelayCommand<object>(o => OpenApplication((ApplicationDetails)o), o => o is ApplicationDetails));
            }
        }

        /// <summary>Opens another settings page; the parameter is its file name under View/Mockup or View/Pages.</summary>
        public ICommand OpenPageCommand
        {
            get
            {
                return _openPageCommand ?? (_openPageCommand = new RelayCommand<object>(o => OpenPage((string)o), o => o is string));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new RelayCommand<object>(o =>
                {
                    if (SettingEditor.SaveSettingsVersion())
                        NavService.Navigate(new Uri(Pages + "PageSettingsList.xaml"));
                }, o => !HasValidationErrors));
            }
        }

        public void ShowTitle()
        {
            App.Current.ViewTitle = Assets.Enums.ViewTitle.Settings;
            ViewTitleDetail = Model.SettingsVersion.Name;
        }

        public void OpenCommunication(Communication communication)
        {
            Model.SelectedCommunication = communication;
            NavService.Navigate(new Uri(Pages + CommunicationPages[communication.CommunicationType]));
        }

        /// <summary>
        /// Loads the application's configuration from its place's parameters (preset from the
        /// preset parameter where the application has presets) and opens its page.
        /// </summary>
        public void OpenApplication(ApplicationDetails application)
        {
            SelectedPlace = application.Place;
            Model.CurrentEditedApplication = application;
            SerializableDictionary<int, UsedParameter> parameters = Model.SettingsDetails.Parameters[application.Place];
            string page;
            switch ((AppType)application.ApplicationTypeId)
            {
                case AppType.TempCelox:
                    var celox = new CeloxOxygenConfiguration();
                    celox.BeginEdit(ref parameters, parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue ?? 0);
                    SettingEditor.CurrentEditedApplicationConfiguration = Model.CeloxOxgenConfiguration = celox;
                    page = "PageTempOxygenConfiguration.xaml";
                    break;
                case AppType.TapTip:
                    var tempCarbon = new TempCarbonConfiguration();
                    tempCarbon.BeginEdit(ref parameters, parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue ?? 0);
                    SettingEditor.CurrentEditedApplicationConfiguration = Model.TempCarbonConfiguration = tempCarbon;
                    page = "PageTempCarbonConfiguration.xaml";
                    break;
                case AppType.Slac:
                    var slagOxygen = new SlagOxygenConfiguration();
                    slagOxygen.BeginEdit(ref parameters);
                    SettingEditor.CurrentEditedApplicationConfiguration = slagOxygen;
                    page = "PageSlagOxygenConfiguration.xaml";
                    break;
                case AppType.DDL:
                    var slagThickness = new SlagThicknessConfiguration();
                    slagThickness.BeginEdit(ref parameters);
                    SettingEditor.CurrentEditedApplicationConfiguration = slagThickness;
                    page = "PageSlagThickness.xaml";
                    break;
                case AppType.Carbon:
                    var carbon = new CarbonConfiguration();
                    carbon.BeginEdit(ref parameters);
                    SettingEditor.CurrentEditedApplicationConfiguration = carbon;
                    page = "PageCarbonConfiguration.xaml";
                    break;
                default:
                    page = "PageApplicationDisplay.xaml";
                    break;
            }
            NavService.Navigate(new Uri(Pages + page));
        }

        /// <summary>
        /// The check mate and bath level pages edit configurations of all places, loaded here from
        /// the set's parameters.
        /// </summary>
        public void OpenPage(string page)
        {
            SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters = Model.SettingsDetails.Parameters;
            if (page == "PageCheckmate.xaml")
            {
                SettingEditor.CurrentEditedCheckMateConfiguration = new CheckmateConfiguration();
                SettingEditor.CurrentEditedCheckMateConfiguration.BeginEdit(ref parameters);
            }
            else if (page == "PageBathLevelOptions.xaml")
            {
                SettingEditor.CurrentEditedBathlevelConfiguration = new BathlevelConfiguration();
                SettingEditor.CurrentEditedBathlevelConfiguration.BeginEdit(ref parameters);
            }
            string folder = page == "PageCheckmate.xaml" || page == "PageBathLevelOptions.xaml" || page == "PageSetup.xaml"
                                ? "pack://application:,,,/View/Pages/"
                                : Pages;
            NavService.Navigate(new Uri(folder + page));
        }
    }
}
