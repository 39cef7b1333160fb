/*
 * Lets a user edit the error byte of a test telegram, one flag at a time. Assigning EditModel
 * widens the byte into a BitVector32. Each integer property reads or writes one ErrorByte section
 * of that copy and raises its own change notification. Until EditModel is set, the vector is all
 * zero and every property reads 0.
 */
using System;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using System.Collections.Specialized;
using Cynerix.MultilabGlobal.Service.General.Status;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelTelegramEditErrorByte : ModelBase
    {
		#region Properties
		
        public int NoCJC
        {
            get { return _statusVector[ErrorByte.NoCJC]; }
            set { _statusVector[ErrorByte.NoCJC] = value; this.OnPropertyChanged("NoCJC"); }
        }

        public int TCBreak
        {
            get { return _statusVector[ErrorByte.TCBreak]; }
            set { _statusVector[ErrorByte.TCBreak] = value; this.OnPropertyChanged("TCBreak"); }
        }

        public int OOR
        {
            get { return _statusVector[ErrorByte.OOR]; }
            set { _statusVector[ErrorByte.OOR] = value; this.OnPropertyChanged("OOR"); }
        }

        public int HWERR
        {
            get { return _statusVector[ErrorByte.HWERR]; }
            set { _statusVector[ErrorByte.HWERR] = value; this.OnPropertyChanged("HWERR"); }
        }

        /// <summary>
        /// RFLink is stored in the WirelessError section, so the property name and the section name
        /// differ.
        /// </summary>
        public int RFLink
        {
            get { return _statusVector[ErrorByte.WirelessError]; }
            set { _statusVector[ErrorByte.WirelessError] = value; this.OnPropertyChanged("RFLink"); }
        }

		/// <summary>
		/// BadReception is stored in the section named Reserved.
		/// </summary>
		public int BadReception
		{
			get { return _statusVector[ErrorByte.Reserved]; }
			set { _statusVector[ErrorByte.Reserved] = value; this.OnPropertyChanged("BadReception"); }
		}

		public int NoEval
		{
			get { return _statusVector[ErrorByte.NoEval]; }
			set { _statusVector[ErrorByte.NoEval] = value; this.OnPropertyChanged("NoEval"); }
		}

		public int B400
		{
			get { return _statusVector[ErrorByte.B400]; }
			set { _statusVector[ErrorByte.B400] = value; this.OnPropertyChanged("B400"); }
		}

        private ModelTelegramEditTestData _editModel;
        public ModelTelegramEditTestData EditModel
        {
            get { return _editModel; }
            set 
            { 
                if(_editModel != value)
                {
                    this._editModel = value;
                    // The byte is placed first in a four-byte array and read with BitConverter,
                    // which uses machine byte order. On a little-endian machine, an error byte of
                    // 5 gives a vector value of 5.
                    _statusVector = new BitVector32(BitConverter.ToInt32(new byte[] { EditModel.TelegramData.ErrorByte, 0, 0, 0}, 0));
                    this.OnPropertyChanged("EditModel");
                }
            }
        }
        
        BitVector32 _statusVector;
        public BitVector32 StatusVector
        {
            get { return _statusVector; }
        }
		#endregion
	}
}
