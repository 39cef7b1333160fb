/*
 * Holds the cloud gateway settings as one change-notifying entity that is loaded from and saved to
 * the CloudCommunicationSettings table. RetrieveSettings opens its own DataManager, reads a single
 * row and maps it to an instance. SaveSettings writes the current property values back inside a
 * read-committed transaction. Setters call OnPropertyChanged only when the value changes.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System.Data;
    using Validation.Attributes;
    using CustomCollections;
    using DataEngine;

    public class CloudCommunicationSettings : DataEntityBase
    {
        private int _id;
        private bool _isEnabled;
        private int _gatewayPort;
        private string _deviceName;
        private string _gatewayAddress;
        private CloudCommunicationProtocol _protocol;

        public int Id
        {
            get { return _id; }
            set
            {
                if (value == _id)
                    return;

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        [IsIpAddress]
        public string GatewayAddress
        {
            get { return _gatewayAddress; }
            set
            {
                if (value == _gatewayAddress)
                    return;

                _gatewayAddress = value;
                OnPropertyChanged("GatewayAddress");
            }
        }

        /// <summary>
        /// The bounds are 0 and ushort.MaxValue, which is 65535, the largest TCP/UDP port number.
        /// </summary>
        [IsInRange(minValue: 0, maxValue: ushort.MaxValue)]
        public int GatewayPort
        {
            get { return _gatewayPort; }
            set
            {
                if (value == _gatewayPort)
                    return;

                _gatewayPort = value;
                OnPropertyChanged("GatewayPort");
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                if (value == _deviceName)
                    return;

                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        public CloudCommunicationProtocol Protocol
        {
            get { return _protocol; }
            set
            {
                if (value == _protocol)
                    return;

                _protocol = value;
                OnPropertyChanged("Protocol");
            }
        }

        public static CloudCommunicationSettings RetrieveSettings()
        {
            using (var dataManager = new DataManager())
            {
                // TOP 1 limits the result to a single row, and the using block disposes the
                // DataManager once the object is returned.
                const string retrieveSettingsQuery = "SELECT TOP 1 * FROM CloudCommunicationSettings";

                return dataManager.ExecuteSelectToObject<CloudCommunicationSettings>(retrieveSettingsQuery);
            }
        }

        public void SaveSettings()
        {
            // The update runs under ReadCommitted isolation through the TransactionalExecuter,
            // which the using block disposes afterwards.
            using (var transaction = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                // The UPDATE has no WHERE clause, so it sets these columns on every row of the
                // table; Id is neither written nor used to pick a row.
                const string saveCloudCmQuery = @"UPDATE CloudCommunicationSettings
    SET IsEnabled = @IsEnabled
		, GatewayAddress = @GatewayAddress
        , GatewayPort = @GatewayPort
        , DeviceName = @DeviceName
        , Protocol = @Protocol";
                var saveCloudCmParameters = new SerializableDictionary<string, object>
                {
                    {"@IsEnabled", IsEnabled},
                    {"@GatewayPort", GatewayPort},
                    {"@GatewayAddress", GatewayAddress},
                    {"@DeviceName", DeviceName},
                    {"@Protocol", (int)Protocol}
                };
                transaction.ExecuteNonQuery(saveCloudCmQuery, saveCloudCmParameters);

                // Commit is reached only when ExecuteNonQuery returns without throwing.
                transaction.Commit();
            }
        }
    }
}
