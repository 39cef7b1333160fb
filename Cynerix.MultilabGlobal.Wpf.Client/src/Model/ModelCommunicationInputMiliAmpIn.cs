/*
 * Exposes a communication, its milliamp-input settings and the general settings details as
 * bindable properties that notify on change.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicationInputMiliAmpIn : ModelBase
	{
	
		#region Members

		private Communication _communication;

		private MilliAmpInSetting _setting;

		private SettingsDetails _settingsDetails;

		#endregion

		#region Properties

		/// <summary>
		/// <see cref="Communication"/>
		/// </summary>
		public Communication Communication
		{
			// Each setter raises its notification on every assignment, even when the same value is
			// set again.
			get { return _communication ; }
			set { _communication = value;
				OnPropertyChanged("Communication");
			}
		}

		/// <summary>
		/// <see cref="MilliAmpInSetting"/>
		/// </summary>
		public MilliAmpInSetting Setting
		{
			get { return _setting; }
			set { _setting = value;
			OnPropertyChanged("Setting");
			}
		}

		/// <summary>
		/// <see cref="SettingsDetails"/>
		/// </summary>
		public SettingsDetails SettingsDetails
		{
			get { return _settingsDetails; }
			set { _settingsDetails = value;
			OnPropertyChanged("SettingsDetails");
			}
		}

		#endregion
		#region Constructor
		public ModelCommunicationInputMiliAmpIn(Communication comm, SettingsDetails settings)
		{
			Communication = comm;
			
			// The as cast yields null when DetailSettings is not a MilliAmpInSetting, so Setting
			// can be null while Communication is set; a null comm throws here.
			Setting = comm.DetailSettings as MilliAmpInSetting;
			
			SettingsDetails = settings;

		}
		#endregion

	}
}
