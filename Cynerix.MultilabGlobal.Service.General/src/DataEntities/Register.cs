namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;
    using CustomCollections;
    using DataEngine;

    /// <summary>Maps the Register table</summary>
    public class Register : DataEntityBase
    {
        /// <summary>
        /// Register name used as the default telegram layout.
        /// </summary>
        public const string DefaultRegisterTelegramName = "Standard_128_2Places";
        private bool _isSelected;

        public Register()
        {
            // IsSelected is UI selection state only and is left out of persistence and change
            // tracking.
            this.AddIgnoredProperty("IsSelected");
        }

        public int RegisterId { get; set; }

        public string Name { get; set; }

        public string RegisterString { get; set; }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public static List<Register> GetByVersionId(int versionId)
        {
            // Joins through the version's CurrentRegisterSetId, so only registers of the set that
            // version currently points to are returned.
            List<Register> set = null;

            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT RegisterId, Name, RegisterString ");
            commandText.Append("FROM Register t JOIN RegisterSet s ON t.RegisterSetId = s.RegisterSetId ");
            commandText.Append(" JOIN InstrumentParamNamedSetVerion v ON v.CurrentRegisterSetId = s.RegisterSetId ");
            commandText.Append(" WHERE v.VersionSetId = @setId");

            SerializableDictionary<string, object> parameters =
                    new SerializableDictionary<string, object>();
            parameters.Add("@setId", versionId);

            using (DataManager manager = new DataManager())
            {
                set = manager.ExecuteSelect<Register>(commandText.ToString(), parameters);
            }

            return set;
        }

        /// <summary>
        /// Gets the current register set.
        /// </summary>
        /// <returns>A list of registers</returns>
        public static List<Register> GetCurrentSet()
        {
            // The result is empty when no Config row is active; with more than one active row,
            // registers from every matching set are returned.
            List<Register> telegramSet = null;

            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT RegisterId, Name, RegisterString ");
            commandText.Append("FROM Register t JOIN RegisterSet s ON t.RegisterSetId = s.RegisterSetId ");
            commandText.Append(" JOIN InstrumentParamNamedSetVerion v ON v.CurrentRegisterSetId = s.RegisterSetId ");
            commandText.Append(" JOIN Config AS c ON c.CurrentParamVersionId = v.VersionSetId ");
            commandText.Append(" WHERE c.IsCurrentlyActive = 1");

            using (DataManager manager = new DataManager())
            {
                telegramSet = manager.ExecuteSelect<Register>(commandText.ToString());
            }

            return telegramSet;
        }

        /// <summary>
        /// Gets the current register set identifier.
        /// </summary>
        /// <returns>The current register set identifier</returns>
        public static int GetCurrentSetId()
        {
            // Returns 0 when no active configuration exists; with several rows, only the first
            // row's set id is used.
            int currentSetId = 0;

            StringBuilder commandText = new StringBuilder();
            commandText.Append(@"   select s.RegisterSetId from RegisterSet s 
                                JOIN InstrumentParamNamedSetVerion v ON v.CurrentRegisterSetId = s.RegisterSetId
                                join  Config AS c ON c.CurrentParamVersionId = v.VersionSetId 
                                WHERE c.IsCurrentlyActive = 1 "
            );

            using (DataManager manager = new DataManager())
            {
                DataTable telegramSet = manager.ExecuteSelect(commandText.ToString());

                if (telegramSet.Rows.Count > 0)
                {
                    currentSetId = (int)telegramSet.Rows[0]["RegisterSetId"];
                }
            }

            return currentSetId;
        }

        /// <summary>
        /// Save a list of registers
        /// </summary>
        /// <param name="executer">An executer, previously created for the transaction</param>
        /// <param name="telegrams">A list of registers</param>
        /// <returns>The Id for the set and a map from the old to the new register ids.</returns>
        [CLSCompliant(false)]
        public static KeyValuePair<int, SerializableDictionary<int, int>> SaveRegisters(
          TransactionalExecuter executer, List<Register> telegrams)
        {
            // Every call creates a new RegisterSet; existing sets are never updated, only
            // superseded.
            int setId = -1;

            StringBuilder createCommand = new StringBuilder();
            createCommand.Append(" INSERT INTO RegisterSet(CreateDt) ");
            createCommand.Append(" VALUES (GetDate()) ");

            executer.ExecuteSave(createCommand.ToString());
            // GetScopeIdentity must follow the insert directly on the same executer to read this
            // insert's identity.
            setId = executer.GetScopeIdentity();

            StringBuilder telegramCommand = new StringBuilder();
            telegramCommand.Append("INSERT INTO Register(RegisterSetId, Name, RegisterString) ");
            telegramCommand.Append(" VALUES (@setId, @name, @string) ");

            SerializableDictionary<int, int> OldToNewIds = new SerializableDictionary<int, int>();

            // The map lets callers move references from old register ids to the new copies, e.g.
            // {5 -> 42, 6 -> 43}. Two input registers with the same RegisterId, such as two
            // unsaved ones with 0, make Add throw.
            telegrams.ForEach(t =>
                {
                    executer.ExecuteSave(telegramCommand.ToString(),
                      new SerializableDictionary<string, object> 
              {
                          {"@setId", setId},
                          {"@name", t.Name},
                          {"@string", t.RegisterString}
              });

                    var newId = executer.GetScopeIdentity();
                    var oldId = t.RegisterId;

                    OldToNewIds.Add(oldId, newId);
                });

            return new KeyValuePair<int, SerializableDictionary<int, int>>(setId, OldToNewIds);
        }

        /// <summary>
        /// Gets the id for the given register
        /// </summary>
        /// <param name="register">the register</param>
        /// <returns>An Id for the selected register</returns>
        [CLSCompliant(false)]
        public static int GetRegisterId(Register register)
        {
            //if the id is not 0, the register is already saved in the database
            if (register.RegisterId != 0)
            {
                return register.RegisterId;
            }

            int setId = -1;

            StringBuilder createCommand = new StringBuilder();
            createCommand.Append(" INSERT INTO RegisterSet(CreateDt) ");
            createCommand.Append(" VALUES (GetDate()) ");

            // This method opens and commits its own transaction, separate from any transaction the
            // caller holds, and puts the single register in a new set of its own.
            TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted);
            executer.BeginTransaction();
            executer.ExecuteSave(createCommand.ToString());
            setId = executer.GetScopeIdentity();

            StringBuilder telegramCommand = new StringBuilder();
            telegramCommand.Append("INSERT INTO Register(RegisterSetId, Name, RegisterString) ");
            telegramCommand.Append(" VALUES (@setId, @name, @string) ");

            executer.ExecuteSave(telegramCommand.ToString(),
                new SerializableDictionary<string, object> 
                    {
                        {"@setId", setId},
                        {"@name", register.Name},
                        {"@string", register.RegisterString}
                    });

            var newId = executer.GetScopeIdentity();

            //update the register with their new id             
            register.RegisterId = newId;
            executer.Commit();

            return newId;
        }

        /// <summary>
        /// Gets the register by its identifier.
        /// </summary>
        /// <param name="Id">The register identifier.</param>
        /// <returns>the register</returns>
        public static Register GetByRegisterId(int Id)
        {
            Register telegram = null;
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select RegisterId, Name, RegisterString from Register ");
            commandText.Append(" WHERE RegisterId = @Id");

            using (DataManager manager = new DataManager())
            {
                SerializableDictionary<string, object> parameters =
                        new SerializableDictionary<string, object>();
                parameters.Add("@Id", Id);

                var list = manager.ExecuteSelect<Register>(commandText.ToString(), parameters);

                // Returns null when no row matches.
                if (list.Count > 0)
                {
                    telegram = list[0];
                }
            }

            return telegram;
        }

        /// <summary>
        /// Gets the register by communication identifier.
        /// </summary>
        /// <param name="communicationId">The communication identifier.</param>
        /// <returns>A register</returns>
        public static Register GetRegisterByCommunicationId(int communicationId)
        {
            Register telegram = null;

            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT  t.RegisterId, t.Name, t.RegisterString ");
            // The WHERE on v.CommunicationId drops unmatched rows, so this works as an inner join;
            // returns null when no register is linked.
            commandText.Append("FROM    Register AS t LEFT OUTER JOIN ");
            commandText.Append("        CommunicationRegister AS v ON v.RegisterId = t.RegisterId ");
            commandText.Append("WHERE   v.CommunicationId = @communicationId ");

            using (DataManager manager = new DataManager())
            {
                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>();
                parameters.Add("@communicationId", communicationId);
                telegram = manager.ExecuteSelectToObject<Register>(commandText.ToString(), parameters);
            }

            return telegram;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Registers with the same RegisterId are equal whatever their content; all unsaved
            // registers share id 0 and so compare equal.
            if (obj is Register && this.RegisterId == ((Register)obj).RegisterId)
            {
                return true;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Depends only on RegisterId to stay consistent with Equals, e.g. id 5 gives 31 ^ 5 =
            // 26.
            return 31 ^ this.RegisterId;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Overrides the given equality check to compare with spcific properties
        /// </summary>
        /// <param name="obj">object instance</param>
        /// <returns>true or false</returns>
        public override bool CustomEquals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            var register = obj as Register;

            if (register == null)
            {
                return false;
            }

            if (!string.Equals(register.RegisterString, this.RegisterString))
            {
                return false;
            }

            if (!string.Equals(register.Name, this.Name))
            {
                return false;
            }

            return true;
        }
    }
}
