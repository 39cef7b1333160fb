/*
 * Loads and stores telegrams, which are named strings grouped into telegram sets. A set is reached
 * through a parameter version's CurrentTelegramSetId, and the active version comes from the Config
 * row flagged IsCurrentlyActive. Reads open a short-lived DataManager whose ExecuteSelect fills
 * Telegram objects from the selected columns. Writes go through a TransactionalExecuter: a new
 * TelegramSet row is inserted first, then each telegram row with that set's id, and the identity
 * is read after every insert. SaveTelegrams runs inside the caller's transaction, while
 * GetTelegramId opens and commits its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class Telegram : DataEntityBase
    {
        private bool _isSelected;

        public int TelegramId { get; set; }
        public String Name { get; set; }
        public String TelegramString { get; set; }

        public Telegram()
        {
            // IsSelected has no column in any query here, so it is registered as ignored with the
            // base class.
            this.AddIgnoredProperty("IsSelected");
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // The field is stored before the change is raised, so listeners read the new value.
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// Follows version set to its current telegram set, then to that set's telegrams.
        /// </summary>
        public static List<Telegram> GetByVersionId(int versionId)
        {
            List<Telegram> result = null;

            StringBuilder command = new StringBuilder();

            command.Append("SELECT TelegramId, Name, TelegramString ");
            command.Append("FROM Telegram t JOIN TelegramSet s ON t.TelegramSetId = s.TelegramSetId ");
            command.Append(" JOIN InstrumentParamNamedSetVerion v ON v.CurrentTelegramSetId = s.TelegramSetId ");
            command.Append(" WHERE v.VersionSetId = @setId");

            using (DataManager manager = new DataManager())
            {
                result = manager.ExecuteSelect<Telegram>(command.ToString(), new SerializableDictionary<string, object> { { "@setId", versionId } });
            }

            return result;
        }

        /// <summary>
        /// Uses the same join chain as GetByVersionId, but the version is the one referenced by an
        /// active Config row rather than a given id. If several Config rows are active, telegrams
        /// from every matching set are returned together.
        /// </summary>
        public static List<Telegram> GetCurrentSet()
        {
            List<Telegram> result = null;

            StringBuilder command = new StringBuilder();

            command.Append("SELECT TelegramId, Name, TelegramString ");
            command.Append("FROM Telegram t JOIN TelegramSet s ON t.TelegramSetId = s.TelegramSetId ");
            command.Append(" JOIN InstrumentParamNamedSetVerion v ON v.CurrentTelegramSetId = s.TelegramSetId ");
            command.Append(" JOIN Config AS c ON c.CurrentParamVersionId = v.VersionSetId ");
            command.Append(" WHERE c.IsCurrentlyActive = 1");

            using (DataManager manager = new DataManager())
            {
                result = manager.ExecuteSelect<Telegram>(command.ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when no Config row is active. When several rows match, only the first row's
        /// set id is used.
        /// </summary>
        public static int GetCurrentSetId()
        {
            int result = 0;
            StringBuilder command = new StringBuilder();

            command.Append(@"   select s.TelegramSetId from TelegramSet s 
                                JOIN InstrumentParamNamedSetVerion v ON v.CurrentTelegramSetId = s.TelegramSetId
                                join  Config AS c ON c.CurrentParamVersionId = v.VersionSetId 
                                WHERE c.IsCurrentlyActive = 1 ");

            using (DataManager manager = new DataManager())
            {
                DataTable table = manager.ExecuteSelect(command.ToString());
                if (table.Rows.Count > 0)
                {
                    result = (int)table.Rows[0]["TelegramSetId"];
                }
            }

            return result;            
        }


        /// <summary>
        /// Copies the given telegrams into a brand-new set and returns the new set id with a map
        /// from each telegram's old id to its new one. For example, ids 5 and 7 copied into set 12
        /// could give 12 with {5→40, 7→41}. The caller owns the transaction and must have begun it
        /// and later commit it.
        /// </summary>
        [CLSCompliant(false)]
        public static KeyValuePair<int, SerializableDictionary<int, int>> SaveTelegrams(TransactionalExecuter executer, List<Telegram> telegrams)
        {
            int setId = -1;

            StringBuilder saveSetCommand = new StringBuilder();
            saveSetCommand.Append(" INSERT INTO TelegramSet(CreateDt) ");
            saveSetCommand.Append(" VALUES (GetDate()) ");

            executer.ExecuteSave(saveSetCommand.ToString(), null);

            // The identity is read straight after the set insert, before any telegram insert, so
            // it belongs to the set row.
            setId = executer.GetScopeIdentity();

            StringBuilder telegramCommand = new StringBuilder();
            telegramCommand.Append("INSERT INTO Telegram(TelegramSetId, Name, TelegramString) ");
            telegramCommand.Append(" VALUES (@setId, @name, @string) ");

            SerializableDictionary<int, int > OldToNewIds = new SerializableDictionary<int,int >();

            telegrams.ForEach(t =>
            {
                executer.ExecuteSave(telegramCommand.ToString(), new SerializableDictionary<string, object> {
                        {"@setId", setId},
                        {"@name", t.Name},
                        {"@string", t.TelegramString}
                    });

                // Read before the next loop pass inserts another row, so each new id is paired
                // with the telegram just written.
                int newId = executer.GetScopeIdentity();
                int oldId = t.TelegramId;
                OldToNewIds.Add(oldId, newId);

            });

            return new KeyValuePair<int, SerializableDictionary<int, int>>(setId, OldToNewIds);

        }

        /// <summary>
        /// A nonzero TelegramId is returned as is, without touching the database. Otherwise a
        /// one-telegram set is created in its own ReadCommitted transaction, and the new id is
        /// written back onto the object. A second call then returns that stored id instead of
        /// inserting again.
        /// </summary>
        [CLSCompliant(false)]
        public static int GetTelegramId(Telegram telegram)
        {
            if (telegram.TelegramId != 0)
            {
                return telegram.TelegramId;
            }
            int newSetId = -1;

            StringBuilder saveSetCommand = new StringBuilder();
            saveSetCommand.Append(" INSERT INTO TelegramSet(CreateDt) ");
            saveSetCommand.Append(" VALUES (GetDate()) ");

            TransactionalExecuter tx = new TransactionalExecuter(IsolationLevel.ReadCommitted);

            tx.BeginTransaction();

            tx.ExecuteSave(saveSetCommand.ToString(), null);

            newSetId = tx.GetScopeIdentity();

            StringBuilder telegramCommand = new StringBuilder();
            telegramCommand.Append("INSERT INTO Telegram(TelegramSetId, Name, TelegramString) ");
            telegramCommand.Append(" VALUES (@setId, @name, @string) ");

            tx.ExecuteSave(telegramCommand.ToString(), new SerializableDictionary<string, object>
            {
                {"@setId", newSetId},
                {"@name", telegram.Name},
                {"@string", telegram.TelegramString}               
            });

            int newTelId = tx.GetScopeIdentity();
            // The id is assigned before Commit, so the object already holds it if the commit
            // throws.
            telegram.TelegramId = newTelId;

            tx.Commit();  

            return newTelId;

        }

        /// <summary>
        /// Returns null when no telegram has the given id; otherwise returns the first row read.
        /// </summary>
        public static Telegram GetBTelegramId(int Id) {

            Telegram tel = null;
            StringBuilder command = new StringBuilder();
            command.Append("select TelegramId,Name,TelegramString from Telegram ");
            command.Append(" WHERE TelegramId = @Id");
             

            using (DataManager manager = new DataManager())
            {
                List<Telegram> Telegramlist = manager.ExecuteSelect<Telegram>(command.ToString(), new SerializableDictionary<string, object>
                {
                    {"@Id",Id}
                });
                if (Telegramlist.Count > 0) {
                    tel = Telegramlist[0];
                }

                
            }

            return tel;
        }


        /// <summary>
        /// Matching TelegramId decides equality; any other case falls back to the base comparison.
        /// Two unsaved telegrams, both with id 0, therefore compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {           
            if (obj is Telegram && TelegramId == ((Telegram)obj).TelegramId) 
            {
                return true;
            }          
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {           
            // Depends only on TelegramId, matching Equals; for example, id 5 gives 31 ^ 5 = 26.
            return 31 ^ TelegramId;         
        }

        public override string ToString()
        {
            // Name is the text shown wherever the telegram is displayed as a string.
            return Name;
        }

        /// <summary>
        /// Compares content only: TelegramId and IsSelected are ignored, so a saved copy equals its
        /// source when TelegramString and Name match. Because string.Equals is used, two null names
        /// or strings count as equal.
        /// </summary>
        public override bool CustomEquals(object obj)
        {
            if (obj == null)
                return false;

            if (obj == this)
                return true;
            Telegram temp = obj as Telegram;
            if (temp == null)
                return false;

            if (!string.Equals(temp.TelegramString, this.TelegramString))
                return false;

            if (!string.Equals(temp.Name, this.Name))
                return false;
            return true;
        }
    }
}
