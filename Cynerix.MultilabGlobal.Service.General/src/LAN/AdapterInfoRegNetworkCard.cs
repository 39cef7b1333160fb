/*
 * Reads every subkey under the NetworkCards key of HKEY_LOCAL_MACHINE and returns one
 * AdapterInfoRegNetworkCard per card key that can be opened, carrying its service name,
 * description and full key path. The result is empty when the NetworkCards key itself cannot be
 * opened.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    /// <summary>
    /// see HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards
    /// </summary>
    public class AdapterInfoRegNetworkCard
    {
        public string RegKeyPath { get; set; }
        public string ServiceName { get; set; }
        public string Description { get; set; }

        public static List<AdapterInfoRegNetworkCard> FindAll()
        {
            var netIntList = new List<AdapterInfoRegNetworkCard>();
            RegistryKey regRoot = Registry.LocalMachine;
            string regNetworkCardsPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards";
            RegistryKey regNetworkCards = regRoot.OpenSubKey(regNetworkCardsPath);
            if (regNetworkCards != null)
            {
                // Subkey names are copied before the parent key is closed; each card is then
                // opened by its full path from the machine root.
                var cardSubKeyNames = regNetworkCards.GetSubKeyNames();
                regNetworkCards.Close();
                foreach (var cardSubKeyName in cardSubKeyNames)
                {
                    string regAdapterCardPath = regNetworkCardsPath + @"\" + cardSubKeyName;
                    RegistryKey regAdapterCard = regRoot.OpenSubKey(regAdapterCardPath);
                    if (regAdapterCard != null)
                    {
                        // A value missing from the card key leaves the matching property null.
                        var serviceName = (string)regAdapterCard.GetValue("ServiceName");
                        var description = (string)regAdapterCard.GetValue("Description");
                        // RegKeyPath takes the key's full name, which starts with the hive name
                        // rather than the relative path used to open it.
                        var adapterInfo = new AdapterInfoRegNetworkCard() { Description = description, ServiceName = serviceName, RegKeyPath = regAdapterCard.Name };
                        netIntList.Add(adapterInfo);
                        regAdapterCard.Close();
                    }

                }
            }
            regRoot.Close();
            return netIntList;
        }
    }
}
