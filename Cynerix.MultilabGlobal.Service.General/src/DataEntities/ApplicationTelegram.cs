/*
 * Loads, saves and compares which telegram a communication sends for each place and application
 * type. Each instance mirrors one row of CommunicationApplicationTelegram: GetByCommunicationId
 * reads those rows through a DataManager the caller supplies, and SaveSet inserts them through a
 * transactional executer. GetTelegramString instead joins in the telegram text and folds the rows
 * into a nested dictionary keyed by Places, using AddToDictionary and AddEntryToDictionary.
 * SettingsChanged compares two such dictionaries. GenerateSimulationArgument turns one entry and
 * its communication into arguments for a simulated output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.Serialization;

using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The KnownType attributes name the types of the Place and ApplicationType members, so a data
    /// contract serializer can handle them when the entity is sent.
    /// </summary>
    [KnownType(typeof(CommunicationPlace))]
    [KnownType(typeof(TelegramApplicationType))]
    public class ApplicationTelegram: DataEntityBase
    {
        private CommunicationPlace _place;
        private TelegramApplicationType _applicationType;
        private int? _telegramId;

        /// <summary>
        /// A new entry starts with the unknown place and application and no telegram.
        /// GetTelegramString's switch skips the unknown place, so a default entry adds nothing
        /// there.
        /// </summary>
        public ApplicationTelegram()
        {
            Place = CommunicationPlace.UnknownCommunicationPlace;
            ApplicationType = TelegramApplicationType.UnknownApplicationType;
            TelegramId = null;
        }

        public CommunicationPlace Place
        {
            get { return _place; }
            set
            {
                _place = value;
                OnPropertyChanged("Place");
            }
        }

        public TelegramApplicationType ApplicationType
        {
            get { return _applicationType; }
            set
            {
                _applicationType = value;
                OnPropertyChanged("ApplicationType");
            }
        }

        public int? TelegramId
        {
            get { return _telegramId; }
            set
            {
                _telegramId = value;
                OnPropertyChanged("TelegramId");
            }
        }

        /// <summary>
        /// The column aliases are the property names of this class: Place, ApplicationType and
        /// TelegramId. The DataManager belongs to the caller and is not disposed here. The rows are
        /// copied into a new ObservableCollection, so later changes to that collection do not touch
        /// the query result.
        /// </summary>
        public static ObservableCollection<ApplicationTelegram> GetByCommunicationId(int communicationId, DataManager dm)
        {
            StringBuilder query = new StringBuilder();
            query.AppendLine(@"
                                SELECT c.CommunicationPlaceTypeId Place, c.ApplicationTelegramTypeId ApplicationType, c.TelegramId TelegramId
                                FROM CommunicationApplicationTelegram c
                                WHERE c.CommunicationId = @commId
            ");
            return new ObservableCollection<ApplicationTelegram>(dm.ExecuteSelect<ApplicationTelegram>(query.ToString(),
                                            new SerializableDictionary<string, object>() { { "@commId", communicationId } }));
        }

        /// <summary>
        /// Builds place to (application to telegram text) for one communication. Place AB fills
        /// both places. Rows are read in query order, so when two rows give the same place and
        /// application, the later row wins. Unknown places are skipped. Rows without a telegram are
        /// dropped by the inner join.
        /// </summary>
        public static Dictionary<Places, Dictionary<TelegramApplicationType, string>> GetTelegramString(int communicationId)
        {
            // Starts empty and stays empty when the query returns no table or no rows.
            Dictionary<Places, Dictionary<TelegramApplicationType, string>> retVal = new Dictionary<Places, Dictionary<TelegramApplicationType, string>>();
            StringBuilder query = new StringBuilder();
            query.AppendLine(@"
                                    SELECT c.CommunicationPlaceTypeId Place, c.ApplicationTelegramTypeId ApplicationType, t.TelegramString
                                    FROM CommunicationApplicationTelegram c JOIN Telegram t ON t.TelegramId = c.TelegramId
                                    WHERE c.communicationId = @id
                                ");
            // Unlike GetByCommunicationId, this method opens its own DataManager, and the using
            // block disposes it once the rows have been read.
            using (DataManager dm = new DataManager())
            {
                var table = dm.ExecuteSelect(query.ToString(), new SerializableDictionary<string, object>() { { "@id", communicationId } });
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow item in table.Rows)
                    {
                        // The enum casts unbox the column values directly, so the columns must
                        // hold values of the enums' underlying type.
                        CommunicationPlace place = (CommunicationPlace)item["Place"];
                        TelegramApplicationType app = (TelegramApplicationType)item["ApplicationType"];
                        string str = (string)item["TelegramString"];                        
                        switch (place)
                        {
                            case CommunicationPlace.CommunicationPlaceA:
                                AddToDictionary(ref retVal, Places.Place1, app, str);
                                break;
                            case CommunicationPlace.CommunicationPlaceB:
                                AddToDictionary(ref retVal, Places.Place2, app, str);
                                break;
                            // Example: an AB row with application X and text "T" puts X to "T"
                            // under both Place1 and Place2.
                            case CommunicationPlace.CommunicationPlaceAB:
                                AddToDictionary(ref retVal, Places.Place1, app, str);
                                AddToDictionary(ref retVal, Places.Place2, app, str);
                                break;
                            default:
                                break;
                        }
                    }

                }
            }

            return retVal;
        }

        /// <summary>
        /// Only checks entries of setA against setB. Keys that exist only in setB are not reported,
        /// so for a full comparison it has to be called with the arguments both ways round.
        /// Telegram text is compared case-sensitively, and a null value in setB throws.
        /// </summary>
        public static bool SettingsChanged(Dictionary<Places, Dictionary<TelegramApplicationType, string>> setA, Dictionary<Places, Dictionary<TelegramApplicationType, string>> setB)
        {
            // Example: setA {Place1: {X: "a"}} against setB {Place1: {X: "a"}, Place2: {Y: "b"}}
            // gives false, because Place2 exists only in setB. An empty setA always gives false.
            bool retVal = false;
            foreach (var placeItem in setA)
            {
                if (setB.ContainsKey(placeItem.Key))
                {
                    foreach (var applicationItem in placeItem.Value)
                    {
                        if (setB[placeItem.Key].ContainsKey(applicationItem.Key))
                        {
                            // Equals is called on setB's value, so a null value in setA does not
                            // throw here. It only counts as a change.
                            if (!setB[placeItem.Key][applicationItem.Key].Equals(applicationItem.Value))
                            {
                                retVal = true;
                                // This break leaves only the inner loop. The check on retVal after
                                // it stops the outer loop as well.
                                break;
                            }
                        }
                        else
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
                else
                {
                    retVal = true;
                    break;
                }
                if (retVal)
                    break;
            }
            return retVal;
        }
        private static void AddToDictionary(ref Dictionary<Places, Dictionary<TelegramApplicationType, string>> retVal,
        Places place, TelegramApplicationType app, string telegram)
        {
            // Creating the inner dictionary here, before any entry is added, lets
            // AddEntryToDictionary index retVal[place] without checking for the key.
            if (!retVal.ContainsKey(place))
            {
                retVal.Add(place, new Dictionary<TelegramApplicationType, string>());
            }
            // "All applications" is expanded into one entry for every other enum value, so lookups
            // never have to handle it. A later specific row can overwrite one of them, and the
            // reverse is also true.
            if (app == TelegramApplicationType.ApplicationTypeAllApplications)
            {
                // Enum.GetValues lists every declared value, including the unknown application
                // type. So an "all applications" row also fills the unknown application's slot.
                foreach (TelegramApplicationType item in Enum.GetValues(typeof(TelegramApplicationType)))
                {
                    if (item != TelegramApplicationType.ApplicationTypeAllApplications)
                        AddEntryToDictionary(ref retVal, place, item, telegram);
                }
            }
            else
            {
                AddEntryToDictionary(ref retVal, place, app, telegram);
            }
        }
        private static void AddEntryToDictionary(ref Dictionary<Places, Dictionary<TelegramApplicationType, string>> retVal, Places place,
            TelegramApplicationType app, string telegram)
        {
            // Adds the key, or replaces its value if the key is already there. The last write for
            // a place and application wins. This is what makes row order decide the result in
            // GetTelegramString.
            if (!retVal[place].ContainsKey(app))
            {
                retVal[place].Add(app, telegram);
            }
            else
            {
                retVal[place][app] = telegram;
            }
        }

        /// <summary>
        /// Only inserts rows and never deletes old ones. The executer's transaction decides whether
        /// all rows are committed together.
        /// </summary>
        public static void SaveSet(TransactionalExecuter executer, int communicationId, IList<ApplicationTelegram> data)
        {
            StringBuilder saveQry = new StringBuilder();
            // The same parameterized INSERT text is reused for each item, and only the parameter
            // values change.
            saveQry.AppendLine(@"INSERT INTO CommunicationApplicationTelegram(CommunicationId,TelegramId, CommunicationPlaceTypeId, ApplicationTelegramTypeId)
                                 VALUES(@commId, @telegramId, @place, @app)
                                ");
            // An empty list runs no statements. A null TelegramId is passed on as a null parameter
            // value.
            foreach (var item in data)
            {
                // Place and ApplicationType are stored as their integer values. GetTelegramString
                // casts them back to the enums.
                executer.ExecuteSave(saveQry.ToString(),
                        new SerializableDictionary<string, object>()
                        {
                            { "@commId", communicationId },
                            { "@telegramId" , item.TelegramId },
                            { "@place", (int)item.Place } ,
                            { "@app", (int)item.ApplicationType }
                        }
                );
            }
        }

        /// <summary>
        /// Builds the arguments for a simulated output from this telegram's place and application
        /// and from the communication. Output-specific data is added only for Ethernet and Serial.
        /// Other communication types get no AdditionalData.
        /// </summary>
        public MlgOperationArgumentSimulateOutput GenerateSimulationArgument(Communication communication)
        {
            // The whole communication is passed as CommunicationSettings. The output type comes
            // from the communication, not from this telegram.
            MlgOperationArgumentSimulateOutput retVal = new MlgOperationArgumentSimulateOutput()
            {
                CommunicationPlace = Place,
                OutputType = communication.CommunicationType,
                TelegramAppType = ApplicationType,
                CommunicationSettings = communication
            };
            if (communication.CommunicationType == CommunicationType.Ethernet)
            {
                // The cast with "as" yields null if the detail settings are of another type, and
                // the next line then throws.
                EthernetSetting det = communication.DetailSettings as EthernetSetting;
                retVal.AdditionalData = new System.Dynamic.ExpandoObject();
                // The ExpandoObject is filled through its IDictionary view, so each key becomes a
                // member of AdditionalData.
                IDictionary<string, object> data = retVal.AdditionalData;
                data["IPAddress"] = det.IPAddress;
                data["Port"] = det.Port;
                // EthernetMode.Server maps to the TCP server mode, and every other Ethernet mode
                // maps to client.
                data["Mode"] = det.Mode == EthernetMode.Server ? MlgOperationArgumentOutputSettingsTCP.TCPMode.Server : MlgOperationArgumentOutputSettingsTCP.TCPMode.Client;
            }
            else if (communication.CommunicationType == CommunicationType.Serial)
            {
                // As in the Ethernet branch, if DetailSettings is not a SerialSetting, det is null
                // and reading COMPort throws.
                SerialSetting det = communication.DetailSettings as SerialSetting;
                retVal.AdditionalData = new System.Dynamic.ExpandoObject();
                ((IDictionary<string, object>)retVal.AdditionalData)["COMPort"] = det.COMPort;
            }

            return retVal;
        }
    }
}
