using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Entity class representing instance of MilliAmpOutputConfiguration in database
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class has many properties")]
    [KnownType(typeof(MilliAmpErrorMode))]
    [KnownType(typeof(MilliAmpOutMapping))]
    [KnownType(typeof(MilliAmpOperationMode))]
    public class MilliAmpOutSetting : DataEntityBase
    {
        #region private members
        private MilliAmpErrorMode _errorMode;
        private MilliAmpOperationMode _operationMode;
        /// <summary>
        /// These thresholds are read from the database and used to derive OperationMode. On save,
        /// the values written are taken from OperationMode and not from these fields.
        /// </summary>
        private double _minThreshold;
        private double _maxThreshold;
        private ObservableCollection<MilliAmpOutMapping> _mappings;
        #endregion

        #region ctor
        [SuppressMessage("Microsoft.Globalization", "CA1303:CA1303: Do not pass literals as localized parameters.", Justification = "No UI elements")]
        [SuppressMessage("Microsoft.Globalization", "CA1304:CA1304: Replace... Method. The Thread.CurrentCulture property value, CultureInfo, does not match the culture of the string argument.", Justification = "All sql and Element attributes have to be display in the same format regardless UI culture.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:CA1305: Specify IFormatProvider to set the culture to use...", Justification = "All sql and Element attributes have to be display in the same format regardless UI culture.")]
        [SuppressMessage("Microsoft.Globalization", "CA1307:CA1307: Replace ToUpper with IndexOf that takes a StringComparison parameter.", Justification = "No Language or culture does contain an input datatype larger then 255 chars")]
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "No UI element")]
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "No UI element")]
        #endregion

        #region public properites
        /// <summary>
        /// Property <see cref="MilliAmpErrorMode" /> according to column <see cref="SqlVariables.ERROR_MODE" />
        /// </summary>
        public MilliAmpErrorMode ErrorMode
        {
            get { return _errorMode; }
            set
            {
                if (_errorMode != value)
                {
                    _errorMode = value;
                    OnPropertyChanged("ErrorMode");
                }
            }
        }

        /// <summary>
        /// Property <see cref="MilliAmpOperationMode" /> according to columns
        /// <see cref="SqlVariables.MIN_THRESHHOLD" /> and <see cref="SqlVariables.MAX_THRESHHOLD" />
        /// </summary>
        public MilliAmpOperationMode OperationMode
        {
            get { return _operationMode; }
            set
            {
                if (_operationMode != value)
                {
                    _operationMode = value;
                    OnPropertyChanged("OperationMode");
                }
            }
        }

        /// <summary>
        /// Property <see cref="double" /> according to column <see cref="SqlVariables.MIN_THRESHHOLD" />
        /// </summary>
        public double MinThreshold
        {
            get { return _minThreshold; }
            set
            {
                if (_minThreshold != value)
                {
                    _minThreshold = value;
                    OnPropertyChanged("MinThreshold");
                }
            }
        }

        /// <summary>
        /// Property <see cref="double" /> according to column <see cref="SqlVariables.MAX_THRESHHOLD" />
        /// </summary>
        public double MaxThreshold
        {
            get { return _maxThreshold; }
            set
            {
                if (_maxThreshold != value)
                {
                    _maxThreshold = value;
                    OnPropertyChanged("MaxThreshold");
                }
            }
        }

        /// <summary>
        /// Property <see cref="ObservableCollection{MilliAmpOutMapping}" /> related to entity
        /// <see cref="MilliAmpOutMapping" />
        /// </summary>
        public ObservableCollection<MilliAmpOutMapping> Mappings
        {
            get { return _mappings; }
            set
            {
                // There is no equality guard here, so assigning the same collection still raises a
                // notification. Setting null makes Save throw when it loops over the mappings.
                _mappings = value;
                OnPropertyChanged("Mappings");
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Creates Instance of <see cref="MilliAmpOutSetting" /> using <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </summary>
        /// <param name="communicationId">
        /// Value of <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </param>
        /// <returns>
        /// Instance of <see cref="MilliAmpOutSetting" /> containing all entities
        /// associated to the <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </returns>
        public static MilliAmpOutSetting SelectByCommunicationId(int communicationId)
        {
            MilliAmpOutSetting result = new MilliAmpOutSetting();
            var sqlStatement = new StringBuilder();
            sqlStatement.Append("SELECT ma.ErrorMode, ma.MinThreshold, ma.MaxThreshold ");
            sqlStatement.Append("FROM MilliAmpOutputConfiguration ma ");
            sqlStatement.Append("WHERE ma.CommunicationId = @id ");
            var parameters = new SerializableDictionary<string, object> { { "@id", communicationId } };

            using (var manager = new DataManager())
            {
                // The mappings are loaded after the configuration row. If no row exists and
                // ExecuteSelectToObject returns null, the assignment on the next line throws a
                // NullReferenceException.
                result = manager.ExecuteSelectToObject<MilliAmpOutSetting>(sqlStatement.ToString(), parameters);
                result.Mappings = MilliAmpOutMapping.SelectByCommunicationId(communicationId);

                // Only the two pairs 4/20 and 0/20 are recognised. For example, a stored Min 4 and
                // Max 20 gives FourToTwenty. Any other stored pair, including Min 2 and Max 20,
                // throws instead of returning a setting.
                if (result.MinThreshold == 4 && result.MaxThreshold == 20)
                    result.OperationMode = MilliAmpOperationMode.FourToTwenty;
                else if (result.MinThreshold == 0 && result.MaxThreshold == 20)
                    result.OperationMode = MilliAmpOperationMode.ZeroToTwenty;
                else
                    throw new NotImplementedException("This operation mode is not supported");
            }

            return result;
        }

        /// <summary>
        /// Saves <see cref="MilliAmpOutSetting" /> using definition from <see cref="DataEntityBase.Save(TransactionalExecuter, SerializableDictionary{string, object})" />
        /// </summary>
        /// <param name="executer">
        /// SQL executer which executes SQL statements in a single transaction. This
        /// makes an atomic change to database for one user action.
        /// </param>
        /// <param name="parameters">
        /// Dictionary yet not in use as we start a new transaction and reference Ids through variables @id
        /// </param>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // Save writes the configuration row first and then each mapping, all through the same
            // executer. This keeps them in one transaction.
            var statement = new StringBuilder();
            statement.Append("INSERT INTO MilliAmpOutputConfiguration(CommunicationId, ErrorMode, MinThreshold, MaxThreshold) ");
            statement.Append(" VALUES (@commId, @err, @min ,@max) ");

            executer.ExecuteSave(statement.ToString(), new SerializableDictionary<string, object>()
            {
                {"@commId",parameters["commId"]},
                {"@err",ErrorMode},
                {"@min",(OperationMode==MilliAmpOperationMode.ZeroToTwenty?0:4)},
                {"@max",(OperationMode==MilliAmpOperationMode.ZeroToTwenty?20:20)}
            }
            );

            // The same parameters dictionary is passed on so each mapping can read "commId" for
            // its own insert.
            foreach (var mapping in Mappings)
            {
                mapping.Save(executer, parameters);
            }
        }
        #endregion
    }
}
