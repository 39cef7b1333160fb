/*
 * Represents one configured communication channel and reads and writes it with SQL, run through
 * DataManager or through a TransactionalExecuter passed in by the caller. The static select
 * methods read rows from the Communication table. Of these, only SelectByVersionId also loads each
 * row's register, lance input settings and type-specific detail settings; SelectAll, SelectById
 * and SelectCurrent leave those unset. SaveNewSet stores a whole list as a new communication set
 * and writes the generated ids back onto the objects. CustomEquals compares two channels and reads
 * missing detail settings from the database when needed, while MapHardwareResults copies install
 * and operational state from the matching hardware component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The XmlInclude and KnownType lists let the XML and data contract serializers handle the
    /// concrete setting classes that are stored in properties typed as DataEntityBase, such as
    /// DetailSettings, and the enum and list types this entity carries.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof (EthernetSetting))]
    [XmlInclude(typeof (SerialSetting))]
    [XmlInclude(typeof (ProfibusSetting))]
    [XmlInclude(typeof (DigitalInSetting))]
    [XmlInclude(typeof (EthernetIpSetting))]
    [XmlInclude(typeof (MilliAmpOutSetting))]
    [XmlInclude(typeof (ModbusRtuSetting))]
    [XmlInclude(typeof (BcdOutputSettings))]
    [XmlInclude(typeof (ProfinetSetting))]
    [XmlInclude(typeof (ModbusTcpSetting))]
    [XmlInclude(typeof (Register))]
    [XmlInclude(typeof (MilliAmpInSetting))]
    [KnownType(typeof (CommunicationType))]
    [KnownType(typeof (Places))]
    [KnownType(typeof (SerialSetting))]
    [KnownType(typeof (ProfibusSetting))]
    [KnownType(typeof (EthernetSetting))]
    [KnownType(typeof (EthernetIpSetting))]
    [KnownType(typeof (ModbusTcpSetting))]
    [KnownType(typeof (List<Places>))]
    [KnownType(typeof (List<InstallState>))]
    [KnownType(typeof (List<OperationalState>))]
    [KnownType(typeof (ApplicationTelegram))]
    [KnownType(typeof (MilliAmpOutSetting))]
    [KnownType(typeof (BcdOutputSettings))]
    [KnownType(typeof (ModbusRtuSetting))]
    [KnownType(typeof (ProfinetSetting))]
    [KnownType(typeof (DigitalInSetting))]
    [KnownType(typeof (Register))]
    [KnownType(typeof (MilliAmpInSetting))]
    [SuppressMessage("Microsoft.Design",
        "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
    public class Communication : DataEntityBase
    {
        /// <summary>
        /// Backing fields for the properties that raise change notifications; CustomEquals reads
        /// several of them directly on both instances.
        /// </summary>
        private string _name;
        private bool _isActive;
        private TelegramInputType _inputType;
        private TelegramOutputType _outputTelegramType;
        private bool _useForLanceInput;
        private CommunicationPlace _lanceInputStation;
        private InstallState _communicationInstallState;
        private OperationalState _communicationOperationalState;
        /// <summary>
        /// Telegram register linked to this channel. SaveNewSet and CustomEquals use it only when
        /// OutputTelegramType is not NotSupported.
        /// </summary>
        private Register _register;
        private ByteOrder _inputRegisterByteOrder;


        /// <summary>
        /// Database identity with no change notification. SaveNewSet overwrites it with the id
        /// generated for the inserted row, and the detail and hardware lookups use it as their key.
        /// </summary>
        public int CommunicationId { get; set; }

        /// <summary>
        /// Validation attribute that requires a name. The SELECT queries order by this value and
        /// CustomEquals compares it.
        /// </summary>
        [IsRequired("Communication name is required")]
        public string Name
        {
            get { return _name; }
            set
            {
                // Notification is raised only when the value actually changes, so assigning the
                // same name again does not fire PropertyChanged.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Stored as an int column; SaveNewSet casts it before binding the parameter.
        /// </summary>
        public TelegramInputType InputType
        {
            get { return _inputType; }
            set
            {
                if (_inputType != value)
                {
                    _inputType = value;
                    OnPropertyChanged("InputType");
                }
            }
        }

        /// <summary>
        /// Together with the register link, this decides whether SaveNewSet writes a
        /// CommunicationRegister row and whether CustomEquals compares registers.
        /// </summary>
        public TelegramOutputType OutputTelegramType
        {
            get { return _outputTelegramType; }
            set
            {
                if (_outputTelegramType != value)
                {
                    _outputTelegramType = value;
                    OnPropertyChanged("OutputTelegramType");
                }
            }
        }

        ///<summary>
        ///Get or sets the UseForLanceInput
        ///</summary>
        public bool UseForLanceInput
        {
            get { return _useForLanceInput; }
            // Unlike the guarded setters, this one raises PropertyChanged on every assignment,
            // even when the value stays the same.
            set
            {
                _useForLanceInput = value;
                OnPropertyChanged("UseForLanceInput");
            }
        }

        ///<summary>
        ///Gets or sets the LanceInputStation 
        ///</summary>
        public CommunicationPlace LanceInputStation
        {
            get { return _lanceInputStation; }
            // Raises notification on every assignment. SaveNewSet binds the value directly as
            // @stationInput, without an int cast.
            set
            {
                _lanceInputStation = value;
                OnPropertyChanged("LanceInputStation");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
            Justification = "Does not apply for Silverlight.")]
        public ByteOrder InputRegisterByteOrder
        {
            get { return _inputRegisterByteOrder; }
            // Always raises notification, using the expression-based OnPropertyChanged overload
            // instead of a string name.
            set
            {
                _inputRegisterByteOrder = value;
                OnPropertyChanged(() => InputRegisterByteOrder);
            }
        }


        /// <summary>
        /// Plain auto property with no notification. It selects the branch in GetDetails,
        /// SelectByVersionId, CustomEquals and MapHardwareResults, and is cast to int for the
        /// CommunicationTypeId column.
        /// </summary>
        public CommunicationType CommunicationType { get; set; }

        public InstallState CommunicationInstallState
        {
            get { return _communicationInstallState; }
            set
            {
                if (_communicationInstallState != value)
                {
                    _communicationInstallState = value;
                    OnPropertyChanged("CommunicationInstallState");
                }
            }
        }

        public OperationalState CommunicationOperationalState
        {
            get { return _communicationOperationalState; }
            set
            {
                // Usable is computed from this state, so both names are raised together; otherwise
                // bindings to Usable would never refresh.
                if (_communicationOperationalState != value)
                {
                    _communicationOperationalState = value;
                    OnPropertyChanged("CommunicationOperationalState");
                    OnPropertyChanged("Usable");
                }
            }
        }

        /// <summary>
        /// True only for OperationalState.Operational. Every other state, including the default
        /// before MapHardwareResults has run, gives false.
        /// </summary>
        public bool Usable
        {
            get { return CommunicationOperationalState == OperationalState.Operational; }
        }


        //contains the details depening on the communication type for this communication instance
        public DataEntityBase DetailSettings { get; set; }


        /// <summary>
        /// Optional. SaveNewSet saves it only when it is non-null, and only SelectByVersionId loads
        /// it.
        /// </summary>
        public LanceInputSettings LanceInputSettings { get; set; }

        public Register Register
        {
            get { return _register; }
            set
            {
                // Reference comparison guard. Assigning a different Register object with equal
                // content still raises notification.
                if ((_register != value))
                {
                    _register = value;
                    OnPropertyChanged("Register");
                }
            }
        }


        /// <summary>
        /// Selects all communications 
        /// </summary>
        /// <returns>list of communications</returns>
        public static List<Communication> SelectAll()
        {
            // Loads every communication of every set, sorted by name, with no related data.
            // Register, LanceInputSettings and DetailSettings stay unset on the results.
            List<Communication> result = null;
            var builder = new StringBuilder();
            // The alias CommunicationTypeId CommunicationType makes the column name match the
            // CommunicationType property, so the mapper can fill it.
            builder.Append("SELECT CommunicationId, Name, CommunicationTypeId CommunicationType, IsActive, InputType, OutputTelegramType,UseForLanceInput, LanceInputStation, InputRegisterByteOrder ");
            builder.Append("FROM Communication ");
            builder.Append("ORDER BY Name ");
            // The DataManager is disposed as soon as the query returns; no transaction is passed.
            using (var dataManager = new DataManager())
                result = dataManager.ExecuteSelect<Communication>(builder.ToString(), transaction: null);
            return result;
        }

        public static Communication SelectById(int communicationId)
        {
            Communication result = null;
            // Returns a single entity by primary key through ExecuteSelectToObject. Like
            // SelectAll, it loads no detail settings, register or lance settings.
            var builder = new StringBuilder();
            builder.Append(
                "SELECT CommunicationId, Name, CommunicationTypeId CommunicationType, IsActive, InputType, OutputTelegramType,UseForLanceInput, LanceInputStation,InputRegisterByteOrder ");
            builder.Append("FROM Communication ");
            builder.Append("WHERE CommunicationId = @id ");
            // The id is bound as a parameter rather than concatenated into the SQL text.
            var parameters = new SerializableDictionary<string, object>
            {
                {"@id", communicationId}
            };
            using (var dataManager = new DataManager())
                result = dataManager.ExecuteSelectToObject<Communication>(builder.ToString(), parameters);
            return result;
        }

        /// <summary>
        /// Loads the type-specific settings for this channel from the database on each call, keyed
        /// by CommunicationId. The caller must pick T to match CommunicationType; for example, an
        /// Ethernet channel needs T to be EthernetSetting or a base type of it, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public T GetDetails<T>()
        {
            // Stays as default(T), meaning null for reference types, when CommunicationType has no
            // case below.
            T result = default(T);
            switch (CommunicationType)
            {
                case CommunicationType.Serial:
                    // The double cast through object is needed because C# cannot convert a
                    // concrete class straight to an unconstrained generic parameter. Serial uses
                    // SelectById, but it still receives the communication id.
                    result = (T) (object) SerialSetting.SelectById(CommunicationId);
                    break;
                case CommunicationType.Ethernet:
                    result = (T) (object) EthernetSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.Profibus1:
                case CommunicationType.Profibus2:
                    // Both Profibus channels share one settings class; the communication id tells
                    // their rows apart. The same holds for the paired MaOut, Profinet and BCD
                    // types.
                    result = (T) (object) ProfibusSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.EthernetIp:
                    result = (T) (object) EthernetIpSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.ModbusTcp:
                    result = (T) (object) ModbusTcpSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.MaOut1:
                case CommunicationType.MaOut2:
                    result = (T) (object) MilliAmpOutSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.Profinet1:
                case CommunicationType.Profinet2:
                    result = (T) (object) ProfinetSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.BCD1:
                case CommunicationType.BCD2:
                    result = (T) (object) BcdOutputSettings.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.MaIn1:
                    result = (T) (object) MilliAmpInSetting.SelectByCommunicationId(CommunicationId);
                    break;
                case CommunicationType.DigitalIn:
                    result = (T) (object) DigitalInSetting.SelectByCommunicationId(CommunicationId);
                    break;
            }
            // Nothing is cached; DetailSettings is not updated here.
            return result;
        }

        /// <summary>
        /// Select all communication setting instances for a given communication version id
        /// </summary>
        /// <param name="versionId">the communication version id</param>
        /// <returns></returns>
        public static List<Communication> SelectByVersionId(int versionId)
        {
            // Loads every communication in the set bound to the given version, then fills in each
            // entity's related data. This is the only select here that returns fully populated
            // objects.
            List<Communication> result = null;
            var builder = new StringBuilder();
            builder.Append(
                "SELECT  c.CommunicationId, c.CommunicationSetId, c.Name, c.CommunicationTypeId CommunicationType, c.IsActive, c.InputType, c.OutputTelegramType, c.UseForLanceInput, c.LanceInputStation, c.InputRegisterByteOrder ");
            builder.Append("FROM    Communication AS c INNER JOIN ");
            // The join follows CommunicationSetId from the version record to its communications.
            // The table name is used exactly as spelled in the query.
            builder.Append("        InstrumentParamNamedSetVerion AS v ON v.CommunicationSetId = c.CommunicationSetId ");
            builder.Append("WHERE   v.VersionSetId = @versionId ");
            using (var dataManager = new DataManager())
            {
                // The parameter name @versionId must match the placeholder in the WHERE clause
                // above.
                result = dataManager.ExecuteSelect<Communication>(builder.ToString(), new SerializableDictionary<string, object>
                {
                    {"@versionId", versionId}
                });

                // Runs inside the using block but issues further queries per row through other
                // classes. A set of n channels therefore costs the main select plus at least two
                // more lookups per channel.
                result.ForEach(c =>
                {
                    // Register and lance settings are loaded for every row, whatever its
                    // OutputTelegramType, so they may be null when no linked row exists.
                    c.Register = Register.GetRegisterByCommunicationId(c.CommunicationId);
                    c.LanceInputSettings = LanceInputSettings.GetByCommunicationId(c.CommunicationId);
                    // The same type-to-settings mapping as GetDetails, plus a ModbusRtu1 branch.
                    // Types with no case leave DetailSettings null.
                    switch (c.CommunicationType)
                    {
                        case CommunicationType.Serial:
                            c.DetailSettings = SerialSetting.SelectById(c.CommunicationId);
                            break;
                        case CommunicationType.Ethernet:
                            c.DetailSettings = EthernetSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.Profibus1:
                        case CommunicationType.Profibus2:
                            c.DetailSettings = ProfibusSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.Profinet1:
                        case CommunicationType.Profinet2:
                            c.DetailSettings = ProfinetSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.EthernetIp:
                            c.DetailSettings = EthernetIpSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.ModbusTcp:
                            c.DetailSettings = ModbusTcpSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.MaOut1:
                        case CommunicationType.MaOut2:
                            c.DetailSettings = MilliAmpOutSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.ModbusRtu1:
                            // ModbusRtu1 goes through SelectById, called with the communication
                            // id.
                            c.DetailSettings = ModbusRtuSetting.SelectById(c.CommunicationId);
                            break;
                        case CommunicationType.BCD1:
                        case CommunicationType.BCD2:
                            c.DetailSettings = BcdOutputSettings.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.MaIn1:
                            c.DetailSettings = MilliAmpInSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                        case CommunicationType.DigitalIn:
                            c.DetailSettings = DigitalInSetting.SelectByCommunicationId(c.CommunicationId);
                            break;
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// Select all communication settings for the current configuration
        /// </summary>
        /// <returns></returns>
        public static List<Communication> SelectCurrent()
        {
            // Returns the communications of the parameter version that the configuration row
            // marked as currently active points to. Related data is not loaded, so DetailSettings
            // stays null until CustomEquals or GetDetails reads it.
            List<Communication> result = null;
            var builder = new StringBuilder();
            builder.Append(
                "SELECT  c.CommunicationId, c.CommunicationSetId, c.Name, c.CommunicationTypeId CommunicationType, c.IsActive, c.InputType, c.OutputTelegramType, c.UseForLanceInput, c.LanceInputStation, c.InputRegisterByteOrder ");
            builder.Append("FROM    Communication AS c INNER JOIN ");
            builder.Append("        InstrumentParamNamedSetVerion AS v ON v.CommunicationSetId = c.CommunicationSetId ");
            // Config.CurrentParamVersionId is matched to the version set, chaining configuration
            // to version to communication set.
            builder.Append("        JOIN Config cf ON cf.CurrentParamVersionId = v.VersionSetId ");
            // If no config row has IsCurrentlyActive = 1, the join yields no rows. If several do,
            // their communications are all returned together.
            builder.Append("WHERE  cf.IsCurrentlyActive = 1 ");
            using (var dataManager = new DataManager())
            {
                // No parameters are needed, because the filter is a constant in the SQL text.
                result = dataManager.ExecuteSelect<Communication>(builder.ToString());
            }
            return result;
        }

        /// <summary>
        /// Saves the given list of communication setting instances as a new communication set 
        /// to the database, using the given transactional executer.
        /// </summary>
        /// <param name="executer">The executer used for all queries that are executed against the database.</param>
        /// <param name="communicationSettings">The communication setting instances to save to the database.</param>
        /// <returns>The Communication set id of the newly created communication set.</returns>
        [CLSCompliant(false)]
        public static int SaveNewSet(TransactionalExecuter executer, List<Communication> communicationSettings)
        {
            // Replaced straight away by the identity of the inserted set row; -1 is never returned
            // once the first insert succeeds.
            int setId = -1;

            StringBuilder createSet = new StringBuilder();
            createSet.Append("INSERT INTO CommunicationSet (CreateDt) ");
            createSet.Append(" VALUES (GetDate() ) ");
            // The set row must be inserted and its identity read before any communication is
            // written, because every communication insert binds @setId.
            executer.ExecuteSave(createSet.ToString(), null);
            // GetScopeIdentity has to follow its INSERT immediately; another insert through the
            // same executer in between would change the value returned.
            setId = executer.GetScopeIdentity();

            StringBuilder createCommunication = new StringBuilder();
            // The SQL strings are built once and reused for every item in the loop; only the
            // parameter dictionaries change.
            createCommunication.Append(
                    "INSERT INTO Communication(Name,CommunicationTypeId, CommunicationSetId,IsActive,InputType,OutputTelegramType, UseForLanceInput, LanceInputStation, InputRegisterByteOrder) ");
            createCommunication.Append(
                    " VALUES (@name, @commType, @setId, @isActive, @inputType, @outputTelegramType,@useInput, @stationInput, @InputRegisterByteOrder ) ");

            StringBuilder linkRegister = new StringBuilder();
            linkRegister.Append(
                "INSERT INTO CommunicationRegister(CommunicationId, RegisterId) ");
            linkRegister.Append(
                " VALUES (@communicationid, @registerid ) ");

            // Items are saved one after another in list order on the caller's executer, so the
            // caller decides whether to commit or roll back the whole set. An empty list still
            // creates an empty CommunicationSet row.
            communicationSettings.ForEach(c =>
            {
                // Enum values are cast to int for their columns. InputRegisterByteOrder and
                // LanceInputStation are passed as they are.
                executer.ExecuteSave(createCommunication.ToString(), new SerializableDictionary<string, object>
                    {
                        {"@name", c.Name},
                        {"@commType", (int) c.CommunicationType},
                        {"@setId", setId},
                        {"@isActive", c.IsActive},
                        {"@inputType", (int) c.InputType},
                        {"@outputTelegramType", (int) c.OutputTelegramType},
                        {"@useInput", c.UseForLanceInput},
                        {"@stationInput", c.LanceInputStation},
                        {"@InputRegisterByteOrder", c.InputRegisterByteOrder}
                    });

                // Read right after the communication insert and before the detail saves, which
                // insert rows of their own.
                int communicationId = executer.GetScopeIdentity();
                // The caller's object is changed in place, so after the call each item carries its
                // new database id.
                c.CommunicationId = communicationId;

                //save detail settings per communication type
                c.DetailSettings.Save(executer, new SerializableDictionary<string, object>
                {
                    {"commId", communicationId}
                });
                // DetailSettings is called without a null check and must be set on every item.
                // Lance settings are optional. Both receive the new id under the key commId, with
                // no @ prefix.
                if (c.LanceInputSettings != null)
                    c.LanceInputSettings.Save(executer, new SerializableDictionary<string, object>
                    {
                        {"commId", communicationId}
                    });

                //if this is a telegram out communication, save the link to the telegram register
                if (c.OutputTelegramType != TelegramOutputType.NotSupported)
                    executer.ExecuteSave(linkRegister.ToString(), new SerializableDictionary<string, object>
                    {
                        {"@communicationid", c.CommunicationId},
                        {"@registerid", c.Register.RegisterId}
                    });
            });

            // Set id of the new CommunicationSet row, which a version record can then reference.
            return setId;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>. 
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>. </param>
        public override bool CustomEquals(object obj)
        {
            // Defaults to comparing telegram registers as well, by passing CompareTelegram set to
            // true down to Register and detail setting comparisons.
            return CustomEquals(obj, new Dictionary<string, object> {{"CompareTelegram", true}});
        }

        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            // The same compareParameters dictionary is forwarded unchanged to
            // Register.CustomEquals and to the detail settings' CustomEquals.
            if (compareParameters.ContainsKey("CompareTelegram"))
            {
                var v = (bool) compareParameters["CompareTelegram"];
            }
            // Null and same-reference checks come before any field or database access, so
            // comparing an object with itself never queries the database.
            if (obj == null)
                return false;
            if (obj == this)
                return true;
            var cast = obj as Communication;
            if (cast == null)
                return false;
            // Compares only active flag, name, type, input type, output type, register and detail
            // settings. CommunicationId, UseForLanceInput, LanceInputStation,
            // InputRegisterByteOrder and LanceInputSettings do not affect the result.
            if (cast._isActive != _isActive)
                return false;
            if (cast._name != _name)
                return false;
            if (cast.CommunicationType != CommunicationType)
                return false;
            if (cast._inputType != _inputType)
                return false;
            if (cast._outputTelegramType != _outputTelegramType)
                return false;
            // Registers count only for telegram-out channels and only when both sides have one. If
            // either Register is null, this check is skipped rather than failing.
            if (cast._outputTelegramType != TelegramOutputType.NotSupported)
                if ((_register != null) && (cast._register != null))
                {
                    if (!_register.CustomEquals(cast._register, compareParameters))
                        return false;
                }

            // Local copies are used so that settings loaded from the database for the comparison
            // are not stored on either instance.
            var thisSubsetting = DetailSettings;
            var castSubSetting = cast.DetailSettings;
            // When an instance was loaded without details, for example by SelectCurrent, its
            // settings are read from the database by CommunicationId. A comparison can therefore
            // run up to two queries.
            if (thisSubsetting == null)
            {
                switch (CommunicationType)
                {
                    case CommunicationType.Serial:
                        thisSubsetting = SerialSetting.SelectById(CommunicationId);
                        break;
                    case CommunicationType.Ethernet:
                        thisSubsetting = EthernetSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.Profibus1:
                    case CommunicationType.Profibus2:
                        thisSubsetting = ProfibusSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.EthernetIp:
                        thisSubsetting = EthernetIpSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.ModbusTcp:
                        thisSubsetting = ModbusTcpSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.MaOut1:
                    case CommunicationType.MaOut2:
                        thisSubsetting = MilliAmpOutSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.Profinet1:
                    case CommunicationType.Profinet2:
                        thisSubsetting = ProfinetSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.BCD1:
                    case CommunicationType.BCD2:
                        thisSubsetting = BcdOutputSettings.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.ModbusRtu1:
                        thisSubsetting = ModbusRtuSetting.SelectById(CommunicationId);
                        break;
                    case CommunicationType.MaIn1:
                        thisSubsetting = MilliAmpInSetting.SelectByCommunicationId(CommunicationId);
                        break;
                    case CommunicationType.DigitalIn:
                        thisSubsetting = DigitalInSetting.SelectByCommunicationId(CommunicationId);
                        break;
                }
            }
            if (castSubSetting == null)
            {
                // Switches on this instance's CommunicationType; that is sound because the earlier
                // check already returned false if the two types differed.
                switch (CommunicationType)
                {
                    case CommunicationType.Serial:
                        castSubSetting = SerialSetting.SelectById(cast.CommunicationId);
                        break;
                    case CommunicationType.Ethernet:
                        castSubSetting = EthernetSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.Profibus1:
                    case CommunicationType.Profibus2:
                        castSubSetting = ProfibusSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.EthernetIp:
                        castSubSetting = EthernetIpSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.ModbusTcp:
                        castSubSetting = ModbusTcpSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.MaOut1:
                    case CommunicationType.MaOut2:
                        castSubSetting = MilliAmpOutSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.Profinet1:
                    case CommunicationType.Profinet2:
                        castSubSetting = ProfinetSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.BCD1:
                    case CommunicationType.BCD2:
                        castSubSetting = BcdOutputSettings.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.ModbusRtu1:
                        castSubSetting = ModbusRtuSetting.SelectById(cast.CommunicationId);
                        break;
                    case CommunicationType.MaIn1:
                        castSubSetting = MilliAmpInSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                    case CommunicationType.DigitalIn:
                        castSubSetting = DigitalInSetting.SelectByCommunicationId(cast.CommunicationId);
                        break;
                }
            }
            // One side with settings and the other without makes the objects unequal. Both null
            // counts as equal here.
            if ((thisSubsetting == null) && (castSubSetting != null))
                return false;
            if ((thisSubsetting != null) && (castSubSetting == null))
                return false;

            // At this point castSubSetting is non-null whenever thisSubsetting is, so the detail
            // class's CustomEquals always receives an object.
            if ((thisSubsetting != null) && !thisSubsetting.CustomEquals(castSubSetting, compareParameters))
                return false;


            // Reached only when every compared field, the register where it applies, and the
            // detail settings match.
            return true;
        }

        public void MapHardwareResults(List<Hardware.HardwareComponent> components)
        {
            // Stays null if the list has no component of the required type, in which case the
            // states below are left as they were.
            Hardware.HardwareComponent hardwareComponent = null;
            // Each communication type maps to one hardware component type, and the first match in
            // the list wins.
            switch (CommunicationType)
            {
                case CommunicationType.Ethernet:
                    // Plain Ethernet depends on another component. If ETHERNET_0 is present and
                    // Installed, the EtherCAT adapter is used; otherwise, including when
                    // ETHERNET_0 is missing, the LAN adapter is used.
                    Hardware.HardwareComponent c =
                        components.Where(c1 => c1.HardwareComponentType == Hardware.HardwareComponentType.ETHERNET_0).FirstOrDefault();
                    if (c != null && c.InstallState == InstallState.Installed)
                    {
                        hardwareComponent =
                            components.Where(c1 => c1.HardwareComponentType == Hardware.HardwareComponentType.EthercatAdapter)
                                      .FirstOrDefault();
                    }
                    else
                    {
                        hardwareComponent =
                            components.Where(c1 => c1.HardwareComponentType == Hardware.HardwareComponentType.LanAdapter)
                                      .FirstOrDefault();
                    }
                    break;
                case CommunicationType.Profibus1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.PROFIBUS_0).FirstOrDefault();
                    break;
                case CommunicationType.Profibus2:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.PROFIBUS_1).FirstOrDefault();
                    break;
                case CommunicationType.Serial:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.RS232_0).FirstOrDefault();
                    break;
                // EthernetIp reads ETHERNET_0 directly, the same component that only serves as a
                // condition in the Ethernet branch above.
                case CommunicationType.EthernetIp:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.ETHERNET_0).FirstOrDefault();
                    break;
                case CommunicationType.ModbusTcp:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.MODBUSTCP_0).FirstOrDefault();
                    break;
                case CommunicationType.MaOut1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.MAOUT_0).FirstOrDefault();
                    break;
                case CommunicationType.MaOut2:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.MAOUT_1).FirstOrDefault();
                    break;
                case CommunicationType.ModbusRtu1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.MODBUSRTU_0)
                                  .FirstOrDefault();
                    break;
                case CommunicationType.Profinet1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.PROFINET_0).FirstOrDefault();
                    break;
                case CommunicationType.Profinet2:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.PROFINET_1).FirstOrDefault();
                    break;
                case CommunicationType.BCD1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.BCD_GROUP1_0).FirstOrDefault();
                    break;
                case CommunicationType.BCD2:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.BCD_GROUP2_0).FirstOrDefault();
                    break;
                case CommunicationType.MaIn1:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.MA_IN_0).FirstOrDefault();
                    break;
                case CommunicationType.DigitalIn:
                    hardwareComponent =
                        components.Where(c => c.HardwareComponentType == Hardware.HardwareComponentType.DIN_0).FirstOrDefault();
                    break;
            }
            // Both states are copied from the same component. The operational state setter also
            // refreshes Usable, so a component reported as Operational makes this channel Usable.
            if (hardwareComponent != null)
            {
                CommunicationInstallState = hardwareComponent.InstallState;
                CommunicationOperationalState = hardwareComponent.OperationalState;
            }
        }
    }
}
