/*
 * Represents the border color detector settings for one communication id: a pulse time with its
 * allowed range, an inverse logic flag and the list of output mappings. The static select fills
 * the settings from BcdOutputConfiguration and then attaches the mappings read through
 * BcdOutputMapping. Saving inserts the configuration row first and then has each mapping insert
 * itself through the same executer and parameters, so all rows share one commId.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities {
    /// <summary>
    /// General settings for the border color detector
    /// </summary>
    [KnownType(typeof(BcdOutputMapping))]
    public class BcdOutputSettings : DataEntityBase {
        #region Properties

        /// <summary>
        /// The default and the two bounds start at 0.1, 0.1 and 5.0; the select query returns no
        /// columns for them.
        /// </summary>
        private double _validPulseTimeDefault = 0.1;
        public double ValidPulseTimeDefault {
            get { return _validPulseTimeDefault; }
            set { _validPulseTimeDefault = value; }
        }

        private double _validPulseTimeMin = 0.1;
        public double ValidPulseTimeMin {
            get { return _validPulseTimeMin; }
            set { _validPulseTimeMin = value; }
        }

        private double _validPulseTimeMax = 5.0d;
        public double ValidPulseTimeMax {
            get { return _validPulseTimeMax; }
            set { _validPulseTimeMax = value; }
        }

        /// <summary>
        /// The IsInRange attribute names the min and max properties as its range, so with the
        /// initial bounds a value of 0.05 or 6 lies outside 0.1 to 5.0.
        /// </summary>
        private double _validPulseTime;
        /// <summary>
        /// The valid pulse time
        /// </summary>
        [IsInRange("ValidPulseTimeMin", "ValidPulseTimeMax")]
        public double ValidPulseTime {
            get { return _validPulseTime; }
            set {
                if (_validPulseTime != value) {
                    _validPulseTime = value;
                    OnPropertyChanged("ValidPulseTime");
                }
            }
        }

        private bool _useInverseLogic;
        /// <summary>
        /// Use inverse logic?
        /// </summary>
        public bool UseInverseLogic {
            get { return _useInverseLogic; }
            set {
                // Unlike ValidPulseTime, this setter raises a change notification even when the
                // value is unchanged.
                _useInverseLogic = value;
                OnPropertyChanged("UseInverseLogic");
            }
        }

        private ObservableCollection<BcdOutputMapping> _mappings;
        public ObservableCollection<BcdOutputMapping> Mappings {
            get { return _mappings; }
            set {
                _mappings = value;
                OnPropertyChanged("Mappings");
            }
        }

        #endregion

        #region Static methods

        public static BcdOutputSettings SelectByCommunicationId(int communicationId) {
            BcdOutputSettings result = new BcdOutputSettings();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT b.ValidPulseTime, b.UseInverseLogic ");
            sb.Append("FROM BcdOutputConfiguration b ");
            sb.Append("WHERE b.CommunicationId = @id ");

            var p = new SerializableDictionary<string, object> { { "@id", communicationId } };
            using (var dm = new DataManager()) {
                // The instance created above is replaced by the one the query builds.
                result = dm.ExecuteSelectToObject<BcdOutputSettings>(sb.ToString(), p);
                // Mappings are read with a separate query that opens its own DataManager.
                result.Mappings = BcdOutputMapping.SelectByCommunicationId(communicationId);
            }

            return result;
        }

        #endregion

        #region Methods

        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null) {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO BcdOutputConfiguration(CommunicationId, ValidPulseTime, UseInverseLogic) ");
            sb.Append(" VALUES (@commId, @pulse, @UseInverseLogic) ");

            executer.ExecuteSave(sb.ToString(), new SerializableDictionary<string, object> {
                { "@commId", parameters["commId"] },
                { "@pulse", ValidPulseTime },
                { "@UseInverseLogic", UseInverseLogic },
            });

            // Mappings must be non-null here; each mapping is inserted after the configuration row
            // and receives the same parameters, so it finds the same commId.
            foreach (var mapping in Mappings) {
                mapping.Save(executer, parameters);
            }
        }
        #endregion
    }
}
