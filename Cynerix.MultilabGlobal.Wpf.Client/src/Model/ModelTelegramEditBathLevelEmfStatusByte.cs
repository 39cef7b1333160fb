/*
 * Lets a user edit the bath level EMF info value of a test telegram, one bit section at a time.
 * Assigning EditModel copies that value into a BitVector32, and each integer property reads or
 * writes one BathLevelEmfInfoByte section of that copy. Nothing here writes the vector back to the
 * telegram data; the edited value is read through Vector.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.Status;
using System.Collections.Specialized;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelTelegramEditBathLevelEmfStatusByte : ModelBase
    {
		#region Properties
		
        ModelTelegramEditTestData _editModel;
        public ModelTelegramEditTestData EditModel
        {
            get { return _editModel; }
            set 
            { 
                if(_editModel != value)
                {
                    this._editModel = value;
                    // Requires EditModel and its TelegramData to be non-null. Assigning the same
                    // model again keeps any edits already made to the vector. Only EditModel is
                    // announced, not the section properties.
                    _vector = new BitVector32(EditModel.TelegramData.BathLevelEmfInfo);
                    this.OnPropertyChanged("EditModel");
                }
            }
        }

        BitVector32 _vector;
        public BitVector32 Vector
        {
            // BitVector32 is a struct, so callers get a copy of the current bits, and changing
            // that copy does not affect this model.
            get { return _vector; }
        }

		public int NotEvaluated
		{
			// The section indexer returns only that section's bits, shifted down to start at bit
			// zero.
			get { return _vector[BathLevelEmfInfoByte.SectionNoEvaluation]; }
			set { _vector[BathLevelEmfInfoByte.SectionNoEvaluation] = value; this.OnPropertyChanged("NotEvaluated"); }
		}

		public int Quality1
		{
			get { return _vector[BathLevelEmfInfoByte.SectionQuality1]; }
			set { _vector[BathLevelEmfInfoByte.SectionQuality1] = value; this.OnPropertyChanged("Quality1"); }
		}

		public int Quality2
		{
			get { return _vector[BathLevelEmfInfoByte.SectionQuality2]; }
			set { _vector[BathLevelEmfInfoByte.SectionQuality2] = value; this.OnPropertyChanged("Quality2"); }
		}

		public int ReservedBit3
		{
			get { return _vector[BathLevelEmfInfoByte.SectionBit3]; }
			set { _vector[BathLevelEmfInfoByte.SectionBit3] = value; this.OnPropertyChanged("ReservedBit3"); }
		}

		public int ReservedBit4
		{
			get { return _vector[BathLevelEmfInfoByte.SectionBit4]; }
			set { _vector[BathLevelEmfInfoByte.SectionBit4] = value; this.OnPropertyChanged("ReservedBit4"); }
		}

		public int ReservedBit5
		{
			get { return _vector[BathLevelEmfInfoByte.SectionBit5]; }
			set { _vector[BathLevelEmfInfoByte.SectionBit5] = value; this.OnPropertyChanged("ReservedBit5"); }
		}

		public int ReservedBit6
		{
			get { return _vector[BathLevelEmfInfoByte.SectionBit6]; }
			set { _vector[BathLevelEmfInfoByte.SectionBit6] = value; this.OnPropertyChanged("ReservedBit6"); }
		}

		public int ReservedBit7
		{
			get { return _vector[BathLevelEmfInfoByte.SectionBit7]; }
			set { _vector[BathLevelEmfInfoByte.SectionBit7] = value; this.OnPropertyChanged("ReservedBit7"); }
		}
		#endregion
	}
}
