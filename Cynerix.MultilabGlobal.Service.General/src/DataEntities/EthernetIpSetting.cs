using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Output settings of an EtherNet/IP communication (table EthernetIpSetting): the same send
    /// triggers and telegrams as a Modbus TCP communication.
    /// </summary>
    public class EthernetIpSetting : ModbusTcpSetting
    {
        /// <summary>
        /// Hides the base method with new, so a call through a ModbusTcpSetting reference runs the
        /// Modbus query instead. Returns null when the communication has no row.
        /// </summary>
        public new static EthernetIpSetting SelectByCommunicationId(int communicationId)
        {
            using (var manager = new DataManager())
            {
                EthernetIpSetting result = manager.ExecuteSelectToObject<EthernetIpSetting>(
                    "SELECT e.CommunicationId, e.OnStatusChange, e.OnSample, e.AfterEvaluation, e.AfterCalculation FROM EthernetIpSetting e WHERE e.CommunicationId = @id",
                    new SerializableDictionary<string, object> { { "@id", communicationId } });
                if (result != null)
                {
                    ObservableCollection<ApplicationTelegram> tels = ApplicationTelegram.GetByCommunicationId(communicationId, manager);
                    // If any telegram applies to all applications, the whole list goes to
                    // SingleTelegramSettings and TelegramSettings is empty. Otherwise it is the
                    // reverse, so exactly one of the two lists holds the telegrams.
                    result.UseSingleTelegram = tels.Any(t => t.ApplicationType == Enums.TelegramApplicationType.ApplicationTypeAllApplications);
                    result.SingleTelegramSettings = result.UseSingleTelegram ? tels : new ObservableCollection<ApplicationTelegram>();
                    result.TelegramSettings = result.UseSingleTelegram ? new ObservableCollection<ApplicationTelegram>() : tels;
                }
                return result;
            }
        }

        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // Inserts only for a new communication (id 0) or when the caller passes "commId". In
            // every other case Save writes nothing. The row id always comes from
            // parameters["commId"], never from CommunicationId.
            if (CommunicationId == 0 || (parameters != null && parameters.ContainsKey("commId")))
            {
                executer.ExecuteSave(
                    "INSERT INTO EthernetIpSetting (CommunicationId, OnStatusChange, OnSample, AfterEvaluation, AfterCalculation) " +
                    "VALUES (@commId, @onstatus, @onsample, @aftereval, @aftercalc)",
                    new SerializableDictionary<string, object>
                    {
                        { "@commId", parameters["commId"] },
                        { "@onstatus", OnStatusChange },
                        { "@onsample", OnSample },
                        { "@aftereval", AfterEvaluation },
                        { "@aftercalc", AfterCalculation }
                    });
                // Only the list in use is stored, matching the split made when loading.
                ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], UseSingleTelegram ? SingleTelegramSettings : TelegramSettings);
            }
        }
    }
}
