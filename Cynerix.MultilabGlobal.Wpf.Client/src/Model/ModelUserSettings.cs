/*
 * Holds one user's display and regional preferences, each with a default, for binding to a
 * settings view. Most setters raise a notification only when the value actually changes.
 * ShowLiveLancePosition and GridSplitterPositionViewMain notify on every assignment. The language
 * is looked up by id in ServiceCache.Languages. ToString writes the settings as name and value
 * lines for diagnostics.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelUserSettings : ModelBase
    {
        public ModelUserSettings()
        {
            // Goes through the setter, so Configuration starts non-null and its notification is
            // raised once during construction.
            this.Configuration = new ScreenDisplayConfiguration();
        }

        private ScreenDisplayConfiguration _configuration;
        public ScreenDisplayConfiguration Configuration 
        {
            get { return _configuration; }
            set
            {
                // Compared with the != operator, so assigning the same instance does nothing.
                if (_configuration != value)
                {
                    _configuration = value;
                    this.OnPropertyChanged("Configuration");
                }
            }
        }

        #region Properties

        /// <summary>
        /// Defaults: zoom buttons hidden, bath level found-at shown when logged in, live values and
        /// live lance position off, station auto switch on.
        /// </summary>
        private bool _showGraphZoomButtons = false;
        public bool ShowGraphZoomButtons
		{
			get { return _showGraphZoomButtons; }
            set 
            {
                if (_showGraphZoomButtons != value)
                {
                    _showGraphZoomButtons = value;
                    this.OnPropertyChanged("ShowGraphZoomButtons");
                }
            }
		}

        private bool _showBathLevelFoundAtWhenLoggedIn = true;
        public bool ShowBathLevelFoundAtWhenLoggedIn
		{
			get { return _showBathLevelFoundAtWhenLoggedIn; }
            set
            {
                if (_showBathLevelFoundAtWhenLoggedIn != value)
                {

                    _showBathLevelFoundAtWhenLoggedIn = value;
                    this.OnPropertyChanged("ShowBathLevelFoundAtWhenLoggedIn");
                }
            }
		}

        private bool _showLiveValues = false;
        public bool ShowLiveValues
		{
			get { return _showLiveValues; }
            set
            {
                if (_showLiveValues != value)
                {
                    _showLiveValues = value;
                    this.OnPropertyChanged("ShowLiveValues");
                }
            }
		}

        private bool _showLiveLancePosition;
        public bool ShowLiveLancePosition
        {
            get { return _showLiveLancePosition; }
            set
            {
                _showLiveLancePosition = value;
                // Passes an expression naming the property instead of a string. It notifies on
                // every assignment, even of the same value.
                this.OnPropertyChanged(() => ShowLiveLancePosition);
            }
        }


        private bool _autoSwich = true;
        /// <summary>
        /// Both the notification and ToString use the property name StationAutoSwich, not the field
        /// name.
        /// </summary>
        public bool StationAutoSwich
        {
            get { return _autoSwich; }
            set
            {
                if (_autoSwich != value)
                {
                    _autoSwich = value;
                    this.OnPropertyChanged("StationAutoSwich");
                }
            }
        }

        /// <summary>
        /// KeyboardLayout and DateFormat are plain integers that start at 1 and are not
        /// range-checked here.
        /// </summary>
        private int _keyboardLayout = 1;
        public int KeyboardLayout
        {
            get { return _keyboardLayout; }
            set
            {
                if (_keyboardLayout != value)
                {
                    _keyboardLayout = value;
                    this.OnPropertyChanged("KeyboardLayout");
                }
            }
        }

        /// <summary>
        /// Runs at construction, so ServiceCache.Languages must already be loaded. If no entry has
        /// LanguageId 1, Find's result is stored as is, and a null result makes the LanguageId
        /// getter throw.
        /// </summary>
        private Cynerix.MultilabGlobal.Service.General.DataEntities.Language _language = ServiceCache.Languages.Find(l=>l.LanguageId == 1);
        public Cynerix.MultilabGlobal.Service.General.DataEntities.Language Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    this.OnPropertyChanged("Language");
                }
            }
        }

        /// <summary>
        /// Reads through the stored Language, so it throws when Language is null.
        /// </summary>
        public int LanguageId
        {
            get { return _language.LanguageId; }
            // Goes through the Language setter, so the raised notification is Language, not
            // LanguageId. An id with no matching entry stores whatever Find returns when nothing
            // matches.
            set { Language = ServiceCache.Languages.Find(l => l.LanguageId == value); }
        }

        /// <summary>
        /// Defaults are a dot decimal separator and 24-hour time.
        /// </summary>
        private Cynerix.MultilabGlobal.Service.General.Enums.DecimalSeparator _separator = DecimalSeparator.Dot;
        public Cynerix.MultilabGlobal.Service.General.Enums.DecimalSeparator Separator
        {
            get { return _separator; }
            set
            {
                if (_separator != value)
                {
                    _separator = value;
                    this.OnPropertyChanged("Separator");
                }
            }
        }

        private Cynerix.MultilabGlobal.Service.General.Enums.TimeFormat _timeFormatting = TimeFormat.TwentyFourHours;
        public Cynerix.MultilabGlobal.Service.General.Enums.TimeFormat TimeFormatting
        {
            get { return _timeFormatting; }
            set
            {
                if (_timeFormatting != value)
                {
                    _timeFormatting = value;
                    this.OnPropertyChanged("TimeFormatting");
                }
            }
        }

        private int _dateFormat = 1;
        public int DateFormat
        {
            get { return _dateFormat; }
            set
            {
                if (_dateFormat != value)
                {
                    _dateFormat = value;
                    this.OnPropertyChanged("DateFormat");
                }
            }
        }

        /// <summary>
        /// Measurement interval display and frozen zoom both start off.
        /// </summary>
        private bool _displayMeasurementInterval = false;
        public bool DisplayMeasurementInterval
        {
            get { return _displayMeasurementInterval; }
            set
            {
                if (_displayMeasurementInterval != value)
                {
                    _displayMeasurementInterval = value;
                    this.OnPropertyChanged("DisplayMeasurementInterval");
                }
            }
        }
        
        private bool _freezeZoom = false;
		public bool FreezeZoom
        {
            get { return _freezeZoom; }
            set
            {
                if (_freezeZoom != value)
                {
                    _freezeZoom = value;
                    this.OnPropertyChanged("FreezeZoom");
                }
            }
        }

        private double _gridSplitterPositionViewMain;
        public double GridSplitterPositionViewMain
        {
            get { return _gridSplitterPositionViewMain; }
            set
            {
                // There is no equality check, so every assignment notifies, even of the same
                // position. The position starts at 0.
                _gridSplitterPositionViewMain = value;
                this.OnPropertyChanged("GridSplitterPositionViewMain");
            }
        }

		#endregion

		/// <summary>
		/// Builds the runtime type name and " [", for example "ModelUserSettings [", then one
		/// Name=Value line per setting, then a closing bracket. With default settings, one of these
		/// lines reads "DateFormat=1". Any exception while reading a setting returns the type name
		/// followed by "[failed getting details]" instead.
		/// </summary>
		public override string ToString()
		{
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder(this.GetType().Name + " [");

				// Configuration and Language print NULL when unset instead of throwing.
				sb.AppendFormat("{0}={1}{2}", "Configuration", Configuration == null ? "NULL" : Configuration.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "DateFormat", DateFormat.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "KeyboardLayout", KeyboardLayout.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "Language", Language == null ? "NULL" : Language.ToString(), Environment.NewLine);
				// With a null Language this line throws, so the whole result falls back to the
				// catch text.
				sb.AppendFormat("{0}={1}{2}", "LanguageId", LanguageId.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "Separator", Separator.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "StationAutoSwich", StationAutoSwich.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "TimeFormatting", TimeFormatting.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "DisplayMeasurementInterval", DisplayMeasurementInterval.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "FreezeZoom", FreezeZoom.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "ShowBathLevelFoundAtWhenLoggedIn", ShowBathLevelFoundAtWhenLoggedIn.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "ShowGraphZoomButtons", ShowGraphZoomButtons.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "ShowLiveValues", ShowLiveValues.ToString(), Environment.NewLine);
				sb.AppendFormat("{0}={1}{2}", "ShowLiveLancePosition", ShowLiveLancePosition.ToString(), Environment.NewLine);
				// Each line, including the last one, ends with Environment.NewLine, so the closing
				// bracket stands on its own line.
				sb.Append("]");

				return sb.ToString();
			}
			catch
			{
				return this.GetType().Name + " [failed getting details]";
			}
		}
	}
}
