/*
 * Tracks edits to an instrument's LAN settings and name, setting HasChanges whenever either is
 * assigned or the settings object reports its own changes. Because the constructor assigns both
 * through their setters, HasChanges and InstrumentNameChanged are already true after construction.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.LAN;
using System.ComponentModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
   public class ModelInstrumentLanSetting : ModelBase
    {
        private LANSettings _setup;
        private string _instrumentName;

        public LANSettings Setup
        {
            get { return _setup; }
            set
            {
                // The old settings object is unsubscribed before it is replaced, so it no longer
                // marks this model as changed. A null old or new value skips the unsubscribe or
                // subscribe step.
                if( _setup != null )
                {
                    Setup.PropertyChanged -= Setup_PropertyChanged;
                }
                this._setup = value;
                OnPropertyChanged("Setup");
                HasChanges = true;

                if( _setup != null )
                {
                    Setup.PropertyChanged += Setup_PropertyChanged;
                }
            }
        }


        void Setup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasChanges is only set to true here, never cleared, and only when the settings
            // object itself reports changes.
            if( Setup.HasChanges )
            {
                HasChanges = true;
            }
        }

        public string InstrumentName
        {
            get { return _instrumentName; }
            set
            {
                this._instrumentName = value;
                InstrumentNameChanged = true;
                OnPropertyChanged("InstrumentName");
                HasChanges = true;
            }
        }

        private bool _instrumentNameChanged;

        public bool InstrumentNameChanged
        {
            get { return _instrumentNameChanged; }
            set { this._instrumentNameChanged = value; OnPropertyChanged("InstrumentNameChanged"); }
        }

		public ModelInstrumentLanSetting( LANSettings setup, string instrumentName )
        {
            Setup = setup;
            InstrumentName = instrumentName;
        }
    }
}
