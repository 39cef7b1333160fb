using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Entity class representing instance of MilliAmpOutputMapping in database
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class has many properties")]
    [KnownType(typeof(Places))]
    public class MilliAmpOutMapping : DataEntityBase
    {
        #region private member
        /// <summary>
        /// Holds one threshold mapping for a single place. It carries no communication id, so the
        /// owning setting has to supply it through the parameters passed to Save.
        /// </summary>
        private Places _place;
        private string _displayName;
        private double? _minThreshold;
        private double? _maxThreshold;
        #endregion

        #region public properties
        /// <summary>
        /// Property <see cref="Places" /> according to column <see cref="SqlVariables.PLACEID" />
        /// </summary>
        public Places Place
        {
            get { return _place; }
            set
            {
                // The equality guard keeps change notifications from firing when a binding writes
                // back the same value.
                if (_place != value)
                {
                    _place = value;
                    OnPropertyChanged("Place");
                }
            }
        }

        /// <summary>
        /// Property <see cref="string" /> according to column <see cref="SqlVariables.DISPLAYNAME" />
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    // Raising MinThreshold and MaxThreshold here as well makes any bound
                    // validation on the two thresholds run again after the name changes.
                    OnPropertyChanged("DisplayName");
                    OnPropertyChanged("MinThreshold");
                    OnPropertyChanged("MaxThreshold");
                }
            }
        }

        /// <summary>
        /// Property <see cref="double" /> according to column <see cref="SqlVariables.MINTHRESHOLD" />
        /// </summary>
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen,"MaxThreshold")]
        public double? MinThreshold
        {
            get { return _minThreshold; }
            set
            {
                if (_minThreshold != value)
                {
                    // Both thresholds are re-announced because the relation attributes tie them
                    // together. A change to one can make the other valid or invalid, and the
                    // listeners need to re-check both.
                    _minThreshold = value;
                    OnPropertyChanged("MinThreshold");
                    OnPropertyChanged("MaxThreshold");
                }
            }
        }

        /// <summary>
        /// Property <see cref="double" /> according to column <see cref="SqlVariables.MAXTHRESHOLD" />
        /// </summary>
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen,"MinThreshold")]
        public double? MaxThreshold
        {
            get { return _maxThreshold; }
            set
            {
                if (_maxThreshold != value)
                {
                    // Both names are raised, in the same order as in the MinThreshold setter, so
                    // that bound validation re-evaluates the Min less than Max relation from
                    // either side.
                    _maxThreshold = value;
                    OnPropertyChanged("MinThreshold");
                    OnPropertyChanged("MaxThreshold");
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Creates list of <see cref="MilliAmpOutMapping" /> using <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </summary>
        /// <param name="communicationId">
        /// Value of <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </param>
        /// <returns>
        /// <see cref="ObservableCollection{T}" /> of <see cref="MilliAmpOutMapping" /> containing all entities
        /// associated to the specified <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </returns>
        public static ObservableCollection<MilliAmpOutMapping> SelectByCommunicationId(int communicationId)
        {
            ObservableCollection<MilliAmpOutMapping> result = null;

            var sqlStatement = new StringBuilder();
            // The alias "Place" maps the PlaceId column onto the Place property by name. Renaming
            // the property or the alias breaks that mapping.
            sqlStatement.Append("SELECT ma.PlaceId Place, ma.DisplayName, ma.MinThreshold, ma.MaxThreshold ");
            sqlStatement.Append("FROM MilliAmpOutputMapping ma ");
            sqlStatement.Append("WHERE ma.CommunicationId = @id ");
            var parameters = new SerializableDictionary<string, object> { { "@id", communicationId } };

            using (var manager = new DataManager())
            {
                // When no row matches, the result is an empty collection rather than null, as long
                // as ExecuteSelect yields an empty sequence.
                result = new ObservableCollection<MilliAmpOutMapping>(manager.ExecuteSelect<MilliAmpOutMapping>(sqlStatement.ToString(), parameters));
            }

            return result;
        }

        /// <summary>
        /// Saves <see cref="MilliAmpOutMapping" /> using definition from <see cref="DataEntityBase.Save(TransactionalExecuter, SerializableDictionary{string, object})" />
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
            var statement = new StringBuilder();
            statement.Append("INSERT INTO MilliAmpOutputMapping(CommunicationId,PlaceId,DisplayName,MinThreshold,MaxThreshold) ");
            statement.Append(" VALUES (@commId, @place, @disp, @min ,@max) ");

            // parameters["commId"] throws when parameters is null or has no "commId" key, even
            // though the argument is optional. Callers must always pass the owner's id.
            executer.ExecuteSave(statement.ToString(), new SerializableDictionary<string, object>()
            {
                {"@commId",parameters["commId"]},{"@place",(int)Place},{"@disp",DisplayName},{"@min",MinThreshold},{"@max",MaxThreshold}
            }
            );
        }
        #endregion
    }
}
