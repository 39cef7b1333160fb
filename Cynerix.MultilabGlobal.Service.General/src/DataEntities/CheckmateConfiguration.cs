/*
 * Edits three Checkmate-related settings that are held as UsedParameter entries under keys 232,
 * 233 and 234 of a per-place parameter dictionary, and presents them as three bindable properties.
 * BeginEdit copies the Place1 values into the properties, then opens an edit on all six entries
 * (three keys each for Place1 and Place2) and on the entity itself. EndEdit writes the properties
 * back to both places so they end up identical, then ends every edit. CancelEdit cancels the same
 * edits without copying anything. The properties only hold the dictionary's values after
 * BeginEdit, so calls pair up: BeginEdit first, then either EndEdit or CancelEdit on the same
 * dictionary.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
    using Cynerix.MultilabGlobal.Service.General.Place;

    public class CheckmateConfiguration : DataEntityBase
    {
        private bool _enableCheckmateDetection;
        private bool _suppressCheckmateCommunication;
        private string _heatnumberCheckmateIdentifier;

        public bool EnableCheckmateDetection
        {
            get { return _enableCheckmateDetection; }
            set
            {
                if (value != _enableCheckmateDetection)
                {
                    _enableCheckmateDetection = value;
                    OnPropertyChanged("EnableCheckmateDetection");
                }
            }
        }

        public bool SupressCheckmateCommunication
        {
            get { return _suppressCheckmateCommunication; }
            set
            {
                if (value != _suppressCheckmateCommunication)
                {
                    _suppressCheckmateCommunication = value;
                    OnPropertyChanged("SupressCheckmateCommunication");
                }
            }
        }

        [IsRequired("Heatnumber identifier is mandatory")]
        public string HeatnumberCheckmateIdentifier
        {
            get { return _heatnumberCheckmateIdentifier; }
            set
            {
                if (value != _heatnumberCheckmateIdentifier)
                {
                    _heatnumberCheckmateIdentifier = value;
                    OnPropertyChanged("HeatnumberCheckmateIdentifier");
                }
            }
        }

        public void BeginEdit(ref SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // Values come from Place1 only, so if Place1 and Place2 differ, the Place2 values are
            // overwritten once EndEdit runs.
            EnableCheckmateDetection = paramDictionary[Places.Place1][232].ParamBitValue.Value;
            SupressCheckmateCommunication = paramDictionary[Places.Place1][233].ParamBitValue.Value;
            HeatnumberCheckmateIdentifier = paramDictionary[Places.Place1][234].ParamAlphanumericValue;

            // Edits are opened on both places because EndEdit writes to both.
            paramDictionary[Places.Place1][232].BeginEdit();
            paramDictionary[Places.Place1][233].BeginEdit();
            paramDictionary[Places.Place1][234].BeginEdit();

            paramDictionary[Places.Place2][232].BeginEdit();
            paramDictionary[Places.Place2][233].BeginEdit();
            paramDictionary[Places.Place2][234].BeginEdit();

            // The base BeginEdit runs last, after the properties have been loaded from the
            // dictionary.
            BeginEdit();
        }

        public void EndEdit(ref SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // Both places receive the same three values; for example, enabling detection sets key
            // 232 to true under Place1 and Place2 alike.
            paramDictionary[Places.Place1][232].ParamBitValue = EnableCheckmateDetection;
            paramDictionary[Places.Place1][233].ParamBitValue = SupressCheckmateCommunication;
            paramDictionary[Places.Place1][234].ParamAlphanumericValue = HeatnumberCheckmateIdentifier;

            paramDictionary[Places.Place2][232].ParamBitValue = EnableCheckmateDetection;
            paramDictionary[Places.Place2][233].ParamBitValue = SupressCheckmateCommunication;
            paramDictionary[Places.Place2][234].ParamAlphanumericValue = HeatnumberCheckmateIdentifier;

            // All values are assigned before any EndEdit call, so each parameter's edit ends with
            // its new value already in place.
            paramDictionary[Places.Place1][232].EndEdit();
            paramDictionary[Places.Place1][233].EndEdit();
            paramDictionary[Places.Place1][234].EndEdit();

            paramDictionary[Places.Place2][232].EndEdit();
            paramDictionary[Places.Place2][233].EndEdit();
            paramDictionary[Places.Place2][234].EndEdit();

            EndEdit();
        }

        public void CancelEdit(ref SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> paramDictionary)
        {
            // The entity's own properties are not reset here; only the six parameters and the base
            // CancelEdit below are asked to cancel.
            paramDictionary[Places.Place1][232].CancelEdit();
            paramDictionary[Places.Place1][233].CancelEdit();
            paramDictionary[Places.Place1][234].CancelEdit();

            paramDictionary[Places.Place2][232].CancelEdit();
            paramDictionary[Places.Place2][233].CancelEdit();
            paramDictionary[Places.Place2][234].CancelEdit();

            CancelEdit();
        }
    }
}
