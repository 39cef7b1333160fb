/*
 * Backs a form for adding a communication device, where the chosen protocol label decides which
 * device labels are offered. Setting SelectedProtocol rebuilds Devices from a static table, and
 * setting Devices selects its first entry. One protocol change therefore raises SelectedProtocol,
 * Devices and SelectedDevice notifications, in that order. InitializeModel fills the backing
 * fields directly, with the first protocol and its first device, and raises no notifications.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelAddCommunicationDevice : ModelBase
    {
        private const string PROTOCOL0 = "Serial Telegram";
        private const string PROTOCOL1 = "Fieldbus";

        private string _communicationName;

        /// <summary>
        /// Row 0 holds the devices for PROTOCOL0 and row 1 those for PROTOCOL1. Each use copies a
        /// row into a new list, so changes made to Devices never reach this table.
        /// </summary>
        private static readonly string[][] _protocolDevices = new string[][] {
            new string[] { "Serial RS232 / TTY 1", "Serial RS232 / TTY 2", "LAN (Tcp/Ip)", "Profibus" },
            new string[] { "Profibus 1", "Ethernet/Ip on RT Ethernet" }
        };

        private string _selectedProtocol;
        private string _selectedDevice;
        private List<string> _protocols;
        private List<string> _devices;

        /// <summary>
        /// A protocol matching neither constant, including null, gives an empty list. The Devices
        /// setter then leaves SelectedDevice at its previous value.
        /// </summary>
        private void UpdateProtocolDevices()
        {
            if (PROTOCOL0.Equals(_selectedProtocol))
                Devices = new List<string>(_protocolDevices[0]);
            else if (PROTOCOL1.Equals(_selectedProtocol))
                Devices = new List<string>(_protocolDevices[1]);
            else
                Devices = new List<string>();
        }

        public string SelectedProtocol
        {
            get
            {
                return _selectedProtocol;
            }
            set
            {
                if (_selectedProtocol != value)
                {
                    _selectedProtocol = value;
                    OnPropertyChanged("SelectedProtocol");

                    // Runs after the protocol notification, so listeners see the new protocol
                    // before Devices and SelectedDevice change.
                    UpdateProtocolDevices();
                }
            }
        }

        public string SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    OnPropertyChanged("SelectedDevice");
                }
            }
        }

        public List<string> Protocols
        {
            get
            {
                return _protocols;
            }
            set
            {
                _protocols = value;
                OnPropertyChanged("Protocols");
            }
        }

        public List<string> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                _devices = value;
                OnPropertyChanged("Devices");

                // For example, setting SelectedProtocol to "Fieldbus" gives two devices and
                // selects "Profibus 1". A null or empty list keeps the current selection.
                if (_devices != null && _devices.Count > 0)
                {
                    SelectedDevice = _devices[0];
                }
            }
        }

        public string CommunicationName
        {
            get
            {
                return _communicationName;
            }
            set
            {
                if (_communicationName != value)
                {
                    _communicationName = value;
                    OnPropertyChanged("CommunicationName");
                }
            }
        }

        protected override void InitializeModel()
        {
            // Assigns the fields directly, so no notifications are raised and
            // UpdateProtocolDevices is not called. The table is still copied here.
            _protocols = new List<string>(new[] { PROTOCOL0, PROTOCOL1 });
            _selectedProtocol = _protocols[0];
            _devices = new List<string>(_protocolDevices[0]);
            _selectedDevice = _devices[0];
        }
    }
}
