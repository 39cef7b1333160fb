/*
 * Lets a user edit one evaluation byte of a test telegram, one bit section at a time. Channel
 * picks which byte is loaded when EditModel is assigned. Each integer property then reads or
 * writes one EvaluationByte section of the local BitVector32 copy.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using System.Collections.Specialized;
using Cynerix.MultilabGlobal.Service.General.Status;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelTelegramEditEvaluationByte : ModelBase
    {
        /// <summary>
        /// Must be set before EditModel. Changing it later does not reload the vector, and it
        /// raises no notification.
        /// </summary>
        public int Channel
        {
            get;
            set;
        }

        ModelTelegramEditTestData _editModel;
        public ModelTelegramEditTestData EditModel
        {
            get { return _editModel; }
            set 
            { 
                if(_editModel != value)
                {
                    this._editModel = value;

                    // Channel 0 loads EvaluationByteChannel0; any other value, for example 1 or 2,
                    // loads EvaluationByteChannel1.
                    if(Channel == 0)
                        _vector = new BitVector32(EditModel.TelegramData.EvaluationByteChannel0);
                    else
                        _vector = new BitVector32(EditModel.TelegramData.EvaluationByteChannel1);

                    // Only EditModel is announced, so bound section properties are not notified of
                    // the newly loaded bits.
                    this.OnPropertyChanged("EditModel");
                }
            }

        }

        BitVector32 _vector;
        public BitVector32 Vector
        {
            // Returns a copy of the struct holding the edited bits; nothing here writes them back
            // to the telegram data.
            get { return _vector; }
        }

		public int Evaluation0
		{
			get { return _vector[EvaluationByte.Ev0]; }
			set { _vector[EvaluationByte.Ev0] = value; this.OnPropertyChanged("Evaluation0"); }
		}

		public int Evaluation1
		{
			get { return _vector[EvaluationByte.Ev1]; }
			set { _vector[EvaluationByte.Ev1] = value; this.OnPropertyChanged("Evaluation1"); }
		}

		public int Evaluation2
		{
			get { return _vector[EvaluationByte.Ev2]; }
			set { _vector[EvaluationByte.Ev2] = value; this.OnPropertyChanged("Evaluation2"); }
		}

		public int Evaluation3
		{
			get { return _vector[EvaluationByte.Ev3]; }
			set { _vector[EvaluationByte.Ev3] = value; this.OnPropertyChanged("Evaluation3"); }
		}

		public int Reserved4
		{
			get { return _vector[EvaluationByte.RESERVED_4]; }
			set { _vector[EvaluationByte.RESERVED_4] = value; this.OnPropertyChanged("Reserved4"); }
		}

		public int Reserved5
		{
			get { return _vector[EvaluationByte.RESERVED_5]; }
			set { _vector[EvaluationByte.RESERVED_5] = value; this.OnPropertyChanged("Reserved5"); }
		}

		public int NotEvaluated
		{
			get { return _vector[EvaluationByte.NE]; }
			set { _vector[EvaluationByte.NE] = value; this.OnPropertyChanged("NotEvaluated"); }
		}

		public int CheckMate
		{
			get { return _vector[EvaluationByte.CM]; }
			set { _vector[EvaluationByte.CM] = value; this.OnPropertyChanged("CheckMate"); }
		}
    }
}
