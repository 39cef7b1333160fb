/*
 * Holds one border color detector output channel entry, which pairs a place with a display name,
 * and moves it to and from the BcdOutputMapping table. The static select reads all rows for a
 * communication id as a group. Each instance inserts itself through a transactional executer
 * passed in by its caller, and the caller also supplies the communication id.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities {
    /// <summary>
    /// One border color detector output channel configuration
    /// </summary>
    [KnownType(typeof(Place.Places))]
    public class BcdOutputMapping : DataEntityBase {

        #region Properties

        /// <summary>
        /// Setting a value equal to the current one raises no change notification; the display name
        /// setter below follows the same rule.
        /// </summary>
        private Place.Places _place;
        public Place.Places Place {
            get { return _place; }
            set {
                if (_place != value) {
                    _place = value;
                    OnPropertyChanged("Place");
                }
            }
        }

        private string _displayName;
        public string DisplayName {
            get { return _displayName; }
            set {
                if (_displayName != value) {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Returns every mapping row for the given communication id, wrapped in a new observable
        /// collection; the DataManager is disposed before the collection is returned.
        /// </summary>
        public static ObservableCollection<BcdOutputMapping> SelectByCommunicationId(int communicationId) {
            ObservableCollection<BcdOutputMapping> resultList = null;
            StringBuilder sb = new StringBuilder();
            // The PlaceId column is aliased to Place so that each result row maps onto the Place
            // property.
            sb.Append("SELECT ma.PlaceId Place, ma.DisplayName  ");
            sb.Append("FROM BcdOutputMapping ma ");
            sb.Append("WHERE ma.CommunicationId = @id ");
            SerializableDictionary<string, object> p = new SerializableDictionary<string, object> { { "@id", communicationId } };
            using (DataManager dm = new DataManager()) {
                resultList = new ObservableCollection<BcdOutputMapping>(
                    dm.ExecuteSelect<BcdOutputMapping>(sb.ToString(), p));
            }
            return resultList;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the object
        /// </summary>
        /// <param name="executer">The executioner</param>
        /// <param name="parameters">Additional parameters</param>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null) {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO BcdOutputMapping(CommunicationId,PlaceId,DisplayName) ");
            sb.Append(" VALUES (@commId, @place, @disp) ");

            // The caller must pass a parameters dictionary holding a commId entry; the place is
            // written as its integer enum value.
            executer.ExecuteSave(sb.ToString(), new SerializableDictionary<string, object> {
                { "@commId", parameters["commId"] },
                { "@place", (int)Place },
                { "@disp", DisplayName }
            });
        }

        #endregion
    }
}
