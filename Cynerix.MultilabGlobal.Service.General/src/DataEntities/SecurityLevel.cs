/*
 * Represents one security level from the SecurityLevel table, together with the tasks it may
 * perform as listed in SecurityLevelTask. Reads go through the static SelectAll and
 * SelectByLevelCode, which take the rows of a join and regroup them by level code. Writes do not
 * go through instances: Save throws, and only the static ChangePin and ResetPin issue UPDATE
 * statements. An instance checks PINs against its stored hashes through SecurityHelper and answers
 * task checks by searching its task list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Declares both enum types as known types to the data contract serializer, since the entity
    /// carries a LevelCodes value and a list of Tasks.
    /// </summary>
    [KnownType(typeof(LevelCodes))]
    [KnownType(typeof(Tasks))]
    public class SecurityLevel : DataEntityBase
    {
        #region private members

        private LevelCodes code;
        private string name;
        /// <summary>
        /// These fields hold hashes, not plain PINs: VerifyPin and VerifyPinReset compare input
        /// against them, and ResetPin copies the default hash over the current one in the database.
        /// </summary>
        private string pinHash;
        private string pinResetHash;
        private string pinDefaultHash;
        private List<Tasks> tasks;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityLevel"/> class.
        /// </summary>
        public SecurityLevel()
        { }

        /// <summary>
        /// Copies the params array into a new list, so later Tasks.Add calls never touch the
        /// caller's array. No tasks, or an explicit null array, gives an empty list. The three
        /// hashes are not checked and may be null.
        /// </summary>
        public SecurityLevel(LevelCodes code, string name, string pinHash, string pinResetHash, string pinDefaultHash, params Tasks[] tasks)
        {
            this.code = code;
            this.name = name;
            this.pinHash = pinHash;
            this.pinResetHash = pinResetHash;
            this.pinDefaultHash = pinDefaultHash;
            this.tasks = tasks != null ? new List<Tasks>(tasks) : new List<Tasks>();

            // Runs after all fields are assigned. It throws ArgumentNullException for a null name
            // and ArgumentOutOfRangeException for a code or task that matches no declared member
            // of its enum; a null task list passes.
            CheckInvariant();
        }

        #region Obligatroy paramater check

        /// <summary>
        /// Checks if obligatory paramaters are set.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void CheckInvariant()
        {
            // Check for strings.
            if (this.name == null)
                throw new ArgumentNullException("'name' must be set");

            // Check code.
            if (!Enum.IsDefined(typeof(LevelCodes), this.code))
                throw new ArgumentOutOfRangeException(string.Format("no 'LevelCodes' specified with value {0}", (int)this.code));

            // Check tasks
            if (this.tasks != null)
            {
                foreach (Tasks t in this.tasks)
                {
                    if (!Enum.IsDefined(typeof(Tasks), t))
                        throw new ArgumentOutOfRangeException(string.Format("no 'Tasks' specified with value {0}", (int)t));
                }
            }
        }

        #endregion

        #region public logic

        public bool VerifyPin(string pin)
        {
            // The comparison against the stored hash is left entirely to
            // SecurityHelper.VerifyHash.
            return SecurityHelper.VerifyHash(pin, this.pinHash);
        }

        public bool VerifyPinReset(string pinReset)
        {
            return SecurityHelper.VerifyHash(pinReset, this.pinResetHash);
        }

        /// <summary>
        /// Replaces only the in-memory hash; the database is untouched, which is what ChangePin is
        /// for. Pass a hash, not a raw PIN, because VerifyPin treats this field as a hash.
        /// </summary>
        public void UpdatePin(string pinHash)
        {
            this.pinHash = pinHash;
        }

        public bool IsAuthorized(Tasks task)
        {
            // Linear search. A null list, or a task that is not in the list, yields false. On enum
            // values CompareTo compares the underlying numbers, so 0 means the same task.
            bool isAuthorized = false;

            if (this.tasks != null)
            {
                foreach (Tasks t in this.tasks)
                {
                    if (t.CompareTo(task) == 0)
                    {
                        isAuthorized = true;
                        break;
                    }
                }
            }

            return isAuthorized;
        }

        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // Always throws, so the base save path never runs for this entity.
            throw new NotSupportedException("'Save' is not allowed. Instead use 'ChangePin' or 'ResetPin'.");
        }

        #endregion

        #region public static logic

        /// <summary>
        /// Writes a new hash to the row of the given level with a parameterized UPDATE, binding the
        /// level code as its int value. SecurityLevel instances already loaded keep their old hash.
        /// </summary>
        public static void ChangePin(LevelCodes levelCode, string pinHash)
        {
            using (var dataManager = new DataManager())
            {
                SerializableDictionary<string, object> sqlParameters = new SerializableDictionary<string, object>();

                StringBuilder sb = new StringBuilder();

                sb.Append("UPDATE SecurityLevel SET PinHash = @pinhash WHERE LevelCode = @levelcode");

                sqlParameters.Add("@pinhash", pinHash);
                sqlParameters.Add("@levelcode", (int)levelCode);

                dataManager.ExecuteSaveCommand(sb.ToString(), sqlParameters);
            }
        }

        public static void ResetPin(LevelCodes levelCode)
        {
            using (var dataManager = new DataManager())
            {
                SerializableDictionary<string, object> sqlParameters = new SerializableDictionary<string, object>();

                StringBuilder sb = new StringBuilder();

                // The reset copies PinDefaultHash into PinHash inside the database, so the default
                // hash is never read into this process.
                sb.Append("UPDATE SecurityLevel SET PinHash = PinDefaultHash WHERE LevelCode = @levelcode");

                sqlParameters.Add("@levelcode", (int)levelCode);

                dataManager.ExecuteSaveCommand(sb.ToString(), sqlParameters);
            }
        }

        /// <summary>
        /// Selects all Data.
        /// </summary>
        public static List<SecurityLevel> SelectAll()
        {
            // Create dictionary to store result.
            SerializableDictionary<int, SecurityLevel> entities = new SerializableDictionary<int, SecurityLevel>();

            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT s.LevelCode, s.Name, s.PinHash, s.PinResetHash, s.PinDefaultHash, st.TaskId ");
            sb.Append("FROM SecurityLevel s ");
            // This is an inner join, so a level with no SecurityLevelTask row produces no rows and
            // is missing from the result. Each row pairs one level with one task.
            sb.Append("JOIN SecurityLevelTask st ON s.LevelCode = st.LevelCode");

            using (var dataManager = new DataManager())
            {
                foreach (SecurityLevelTask t in dataManager.ExecuteSelect<SecurityLevelTask>(sb.ToString()))
                {
                    // The first row of a level creates the entity with an empty task list, and the
                    // constructor checks run then, for example on a null name. Every row, the
                    // first included, then adds its task. For example, rows (2, task 4) and (2,
                    // task 7) give one level 2 with tasks [4, 7].
                    if (!entities.ContainsKey(t.LevelCode))
                    {
                        entities.Add(t.LevelCode, new SecurityLevel((LevelCodes)t.LevelCode, t.Name, t.PinHash, t.PinResetHash, t.PinDefaultHash));
                    }

                    entities[t.LevelCode].Tasks.Add((Tasks)t.TaskId);
                }
            }

            return new List<SecurityLevel>(entities.Values);
        }

        /// <summary>
        /// Selects one row of Data by primary keys.
        /// </summary>
        public static SecurityLevel SelectByLevelCode(LevelCodes levelCode)
        {
            // Create dictionary to store result.
            SerializableDictionary<int, SecurityLevel> entities = new SerializableDictionary<int, SecurityLevel>();
            SerializableDictionary<string, object> sqlParameters = new SerializableDictionary<string, object>();

            sqlParameters.Add("@levelcode", (int)levelCode);

            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT s.LevelCode, s.Name, s.PinHash, s.PinResetHash, s.PinDefaultHash, st.TaskId ");
            sb.Append("FROM SecurityLevel s ");
            sb.Append("JOIN SecurityLevelTask st ON s.LevelCode = st.LevelCode ");
            sb.Append("WHERE s.LevelCode = @levelcode");

            using (var dataManager = new DataManager())
            {
                foreach (SecurityLevelTask t in dataManager.ExecuteSelect<SecurityLevelTask>(sb.ToString(), sqlParameters))
                {
                    if (!entities.ContainsKey(t.LevelCode))
                    {
                        entities.Add(t.LevelCode, new SecurityLevel((LevelCodes)t.LevelCode, t.Name, t.PinHash, t.PinResetHash, t.PinDefaultHash));
                    }

                    entities[t.LevelCode].Tasks.Add((Tasks)t.TaskId);
                }
            }

            List<SecurityLevel> returnEntities = new List<SecurityLevel>(entities.Values);
            // If no rows match, the list is empty and this index throws
            // ArgumentOutOfRangeException. Otherwise the WHERE filter leaves exactly one grouped
            // entity.
            return returnEntities[0];
        }

        #endregion

        #region public properties

        public LevelCodes LevelCode
        {
            get { return code; }
            set { this.code = value; }
        }

        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        public string PinHash
        {
            get { return pinHash; }
            set { this.pinHash = value; }
        }

        public string PinResetHash
        {
            get { return pinResetHash; }
            set { this.pinResetHash = value; }
        }

        public string PinDefaultHash
        {
            get { return pinDefaultHash; }
            set { this.pinDefaultHash = value; }
        }

        /// <summary>
        /// The select methods add tasks through this getter after construction. Setting null is
        /// allowed and makes IsAuthorized return false for every task.
        /// </summary>
        public List<Tasks> Tasks
        {
            get { return tasks; }
            set { this.tasks = value; }
        }

        #endregion

        /// <summary>
        /// Flat shape of one joined row, one instance per level-and-task pair. Its properties are
        /// named like the selected columns.
        /// </summary>
        public sealed class SecurityLevelTask
        {
            public int LevelCode
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public string PinHash
            {
                get;
                set;
            }

            public string PinResetHash
            {
                get;
                set;
            }

            public string PinDefaultHash
            {
                get;
                set;
            }

            public int TaskId
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SecurityLevelTask"/> class.
            /// </summary>
            public SecurityLevelTask()
            { }
        }
    }
}
