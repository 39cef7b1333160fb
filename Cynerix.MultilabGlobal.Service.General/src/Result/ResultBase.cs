using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Result
{
    /// <summary>
    /// 
    /// A result base class which is used to display measured results and 
    /// to export measured results. A result base class only contains those 
    /// values which are visible in the results dialog, which can be exported 
    /// and are stored in the database. 
    /// 
    /// If further measuring results are required (in the measuring dialog for 
    /// instance) those should be included in the measuring class
    /// 
    /// </summary>
    [KnownType(typeof(Unit))]
    [KnownType(typeof(EvaluationTypeEntity))]
    [KnownType(typeof(ResultState))]

    public abstract class ResultBase : DataEntityBase
    {
        private string mName;
        private string mDisplayName;
        private double mValue;
        private Unit mUnit;
        private ResultState mState;
        private int mUiBlockIdentifier;
        private int mDisplayPosition;

        /// <summary>
        /// 
        /// Gets/sets the number of decimals. The measured value will be
        /// displayed and exported rounded to the specified number of decimals
        /// 
        ///  </summary>

        public int NumberOfDecimals { get; set; }

        /// <summary>
        /// 
        /// Gets/sets the measurement ID. If exported, each measuring value 
        /// can be associated to other results belonging to the same 
        /// measurement by a unique measurement ID. Each measurement has a unique
        /// measurement ID.
        /// 
        ///  </summary>

        public int MeasurementID { get; set; }

        /// <summary>
        /// 
        /// Gets/sets the name of the probe. The probe name is set in the method 
        /// definition and should be a unique key. 
        /// 
        ///  </summary>

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// 
        /// Gets/sets the display name of the result. The display name is set in the method 
        /// definition and may contain additional informations
        /// 
        ///  </summary>

        public string DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; }
        }

        /// <summary>
        /// 
        /// Gets/sets the measured value. The value is displayed and exported 
        /// formatted to the specified number of decimals and is stored in the database.
        /// 
        ///  </summary>

        public double Value
        {
            // Reading never raises a notification; only the setter does.
            get { return mValue; }
            set
            {
                // Every assignment raises the notification, even when the new value equals the old
                // one, so bound views refresh on each set.
                mValue = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// 
        /// Gets/sets the unit of the value.
        /// 
        ///  </summary>

        public Unit Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        /// <summary>
        /// 
        /// Gets/sets the state. The state is displayed by the graphical user interface and
        /// exported.
        /// 
        ///  </summary>

        public ResultState State
        {
            get { return mState; }
            set
            {
                // Unlike most other properties here, the state setter notifies listeners, and does
                // so on every set.
                mState = value;
                //always notify the result state, even if it did not change
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// 
        /// Gets/sets the display position. Corresponding ui blocks are visibile in different
        /// positions of the graphical user interface
        /// 
        ///  </summary>

        public int DisplayPosition
        {
            get { return mDisplayPosition; }
            set { mDisplayPosition = value; }
        }

        /// <summary>
        /// 
        /// Gets/sets the Ui Block Identifier
        /// 
        ///  </summary>

        public int UiBlockIdentifier
        {
            get { return mUiBlockIdentifier; }
            set { mUiBlockIdentifier = value; }
        }

        /// <summary>
        /// Write-only, so XML serialization skips it; the Unit property carries the unit instead.
        /// </summary>
        [XmlIgnore]
        public int UnitId
        {
            // Resolves the unit from its id with English as the fixed language, replacing whatever
            // Unit held before.
            set { mUnit = Unit.GetUnitById(value, LanguageEnum.ENG); }
        }

        /// <summary>
        /// Paired with EvaluationTypeId below; setting one does not update the other.
        /// </summary>
        public EvaluationTypeEntity EvaluationType { get; set; }

        public int EvaluationTypeId { get; set; }

    }
}
