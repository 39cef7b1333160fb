/*
 * Maps the Instrument table onto a change-notifying object and offers static calls that read the
 * instrument row and write single columns of it. GetCurrentInstrument loads the row with the
 * highest InstrumentId through a DataManager. Every update statement here has no WHERE clause, so
 * it sets its columns on all rows of Instrument. Heat numbers are written with a plain non-query.
 * The wireless and customer updates each run in their own read-committed TransactionalExecuter,
 * which is rolled back and the exception rethrown on any failure. UpdateWirelessSettings chains
 * three of these transactions under one static lock.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class InstrumentEntity : DataEntityBase
    {
        #region Properties

        public int InstrumentId { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Customer { get; set; }
        public string City { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// These two are filled from the MaxNumberOfMeasurements and MaxDatabaseLogFileSize columns
        /// through the aliases in GetCurrentInstrument's query.
        /// </summary>
        public int MaximumNumbersOfMeasurements { get; set; }
        public int MaximumDatabaseLogFileSize { get; set; }

        /// <summary>
        /// Unlike the compare-first setters in the other entities, the setters below raise change
        /// notification on every assignment, even when the value is unchanged.
        /// </summary>
        private string _currentHeatNumberPlace1;
        public string CurrentHeatNumberPlace1
        {
            get { return _currentHeatNumberPlace1; }
            set
            {
                _currentHeatNumberPlace1 = value;
                OnPropertyChanged("CurrentHeatNumberPlace1");
            }
        }

        private string _currentHeatNumberPlace2;
        public string CurrentHeatNumberPlace2
        {
            get { return _currentHeatNumberPlace2; }
            set
            {
                _currentHeatNumberPlace2 = value;
                OnPropertyChanged("CurrentHeatNumberPlace2");
            }
        }

        private bool _useWirelessLock;
        public bool UseWirelessLock
        {
            get { return _useWirelessLock; }
            set
            {
                _useWirelessLock = value;
                OnPropertyChanged("UseWirelessLock");
            }
        }

        /// <summary>
        /// Null when no module identifier is stored for place 1; UpdateWirelessModuleIdentifier
        /// writes it back to the database.
        /// </summary>
        private long? _currentModuleIdentifierPlace1;
        public long? CurrentModuleIdentifierPlace1
        {
            get { return _currentModuleIdentifierPlace1; }
            set
            {
                _currentModuleIdentifierPlace1 = value;
                OnPropertyChanged("CurrentModuleIdentifierPlace1");
            }
        }

        private long? _currentModuleIdentifierPlace2;
        public long? CurrentModuleIdentifierPlace2
        {
            get { return _currentModuleIdentifierPlace2; }
            set
            {
                _currentModuleIdentifierPlace2 = value;
                OnPropertyChanged("CurrentModuleIdentifierPlace2");
            }
        }

        #endregion

        #region Selects
        public static InstrumentEntity GetCurrentInstrument()
        {
            InstrumentEntity result = null;
            using (var dataManager = new DataEngine.DataManager())
            {
                StringBuilder sqlExec = new StringBuilder();
                // TOP(1) with a descending InstrumentId picks the newest row, and each aliased
                // column carries the exact name of the property it fills.
                sqlExec.Append("SELECT TOP(1) i.InstrumentId, i.Version, i.Name, i.MaxNumberOfMeasurements MaximumNumbersOfMeasurements, i.MaxDatabaseLogFileSize MaximumDatabaseLogFileSize, i.CurrentHeatNumberPlace1, i.CurrentHeatNumberPlace2, i.UseWirelessLock, i.CurrentModuleIdentifierPlace1, i.CurrentModuleIdentifierPlace2, i.Customer, i.City, i.Location ");
                sqlExec.Append("FROM Instrument i ");
                sqlExec.Append("ORDER BY i.InstrumentID DESC ");             
                
                result = dataManager.ExecuteSelectToObject<InstrumentEntity>(sqlExec.ToString());
            }
            return result;
        }

        #endregion

        #region Update

        /// <summary>
        /// Taken only by UpdateWirelessSettings, so two concurrent calls of it can't interleave
        /// their three writes; the other update methods don't take it.
        /// </summary>
        private static readonly object _updateLock = new object();

        /// <summary>
        /// Any Places value other than Place1 or Place2 throws ArgumentException before a
        /// DataManager is created.
        /// </summary>
        public static void UpdateHeatNumber(string heatNumber, Place.Places place)
        {
            if (place != Place.Places.Place1 && place != Place.Places.Place2)
            {
                throw new ArgumentException($"Invalid place to update heat number for: {place}");
            }

            // The column name is one of two fixed literals, so the interpolated SQL can take only
            // two forms; the heat number itself goes in as a parameter.
            string heatNumberColumnName = place == Place.Places.Place1 ? "CurrentHeatNumberPlace1" : "CurrentHeatNumberPlace2";

            using (var dataManager = new DataEngine.DataManager())
            {
                // With no WHERE clause, every row of Instrument receives the new heat number.
                string sqlUpdate = $"UPDATE Instrument SET {heatNumberColumnName} = @heatNumber";
                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
                {
                    { "@heatNumber", heatNumber }
                };
                
                dataManager.ExecuteNonQuery(sqlUpdate, parameters);
            }
        }

        public static void UpdateWirelessModuleIdentifier(long? identifier, Place.Places place)
        {
            TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted);

            if (place != Place.Places.Place1 && place != Place.Places.Place2)
            {
                throw new ArgumentException("Invalid place to update heat number for: " + place.ToString());
            }

            string columnName = place == Place.Places.Place1 ? "CurrentModuleIdentifierPlace1" : "CurrentModuleIdentifierPlace2";
            // Boxes the value as a long, or holds a null reference when the identifier has no
            // value: 42 becomes a boxed 42L, while null stays null.
            object safeIdentifiaer = identifier != null ? (long)identifier : (long?)null;

            try
            {
                executer.BeginTransaction();

                StringBuilder sqlUpdate = new StringBuilder();
                sqlUpdate.Append("UPDATE Instrument SET ");
                sqlUpdate.Append(columnName + " = @identifier ");
                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
                {
                    { "@identifier", safeIdentifiaer }
                };

                executer.ExecuteSave(sqlUpdate.ToString(), parameters);
                executer.Commit();
            }
            catch (System.Exception)
            {
                // A failure in either the save or the commit lands here; throw without an argument
                // keeps the original stack trace.
                executer.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Stores the lock flag on every Instrument row in its own transaction, independent of any
        /// transaction a caller may hold.
        /// </summary>
        public static void SetWirelessLockEnabled(bool enabled)
        {
            TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted);

            try
            {
                executer.BeginTransaction();

                StringBuilder sqlUpdate = new StringBuilder();
                sqlUpdate.Append("UPDATE Instrument SET ");
                sqlUpdate.Append("UseWirelessLock = @enabled ");

                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
                {
                    { "@enabled", enabled }
                };

                executer.ExecuteSave(sqlUpdate.ToString(), parameters);
                executer.Commit();
            }
            catch (System.Exception)
            {
                executer.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Each of the three calls commits separately. If the second identifier update fails, the
        /// flag and the first identifier stay committed while the exception propagates out of the
        /// lock.
        /// </summary>
        public static void UpdateWirelessSettings(InstrumentEntity instrument)
        {
            lock (_updateLock)
            {
                SetWirelessLockEnabled(instrument.UseWirelessLock);
                UpdateWirelessModuleIdentifier(instrument.CurrentModuleIdentifierPlace1, Place.Places.Place1);
                UpdateWirelessModuleIdentifier(instrument.CurrentModuleIdentifierPlace2, Place.Places.Place2);
            }
        }

        /// <summary>
        /// All three columns are set in one statement inside one transaction, so either all of them
        /// change or none do.
        /// </summary>
        public static void UpdateCustomerInfo(CustomerInfo customerInfo)
        {
            TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted);

            try
            {
                executer.BeginTransaction();

                StringBuilder sqlUpdate = new StringBuilder();
                sqlUpdate.Append("UPDATE Instrument SET ");
                sqlUpdate.Append("Customer = @customer, City = @city, Location = @location");

                SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
                {
                    { "@customer", customerInfo.Customer },
                    { "@city", customerInfo.City },
                    { "@location", customerInfo.Location }
                };

                executer.ExecuteSave(sqlUpdate.ToString(), parameters);
                executer.Commit();
            }
            catch (System.Exception)
            {
                executer.Rollback();
                throw;
            }
        }
        #endregion
    }
}
