/*
 * Builds the list of place entries shown for a digital-input communication and holds that
 * communication with its DigitalInSetting. The constructor picks places by instrument mode:
 * single-station mode yields one entry from the default place, and any other mode yields one entry
 * per known place. Each of the latter re-raises the PlaceInformationList notification when its
 * selection changes. Fields are assigned directly in the constructor, so no notifications fire
 * during construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicationOutputDigitalIn : ModelBase
	{
		#region Members
		ObservableCollection<PlaceInformationWrapper> _placeInformationList = new ObservableCollection<PlaceInformationWrapper>();
		private DigitalInSetting _communicationSettings;
		private Communication _selectedCommunication;

		#endregion
		#region Properties
		/// <summary>
		/// List of <see cref="PlaceInformationWrapper"/>
		/// </summary>
		public ObservableCollection<PlaceInformationWrapper> PlaceInformationList
		{
			get { return _placeInformationList; }
			// Replacing the collection drops nothing from the old wrappers; the selection handlers
			// wired in the constructor stay attached to them only.
			set
			{
				_placeInformationList = value;
				OnPropertyChanged(() => PlaceInformationList);
			}
		}

		public Communication SelectedCommunication
		{
			get { return _selectedCommunication; }
			set
			{
				// Compares by CommunicationId: the first assignment always goes through, while a
				// different object with the same id is ignored and raises nothing.
				if (_selectedCommunication == null || _selectedCommunication.CommunicationId != value.CommunicationId)
				{
					_selectedCommunication = value;
					OnPropertyChanged(() => SelectedCommunication);
				}
			}
		}

		public DigitalInSetting CommunicationSettings
		{
			get { return _communicationSettings; }
			set
			{
				_communicationSettings = value;
				OnPropertyChanged(() => CommunicationSettings);
			} 
		}
		#endregion

		#region Constructor
		public ModelCommunicationOutputDigitalIn(Communication communication, InstrumentMode stationMode)
		{
			//Don't watch outputLog for changes. It contains a list of delegates which have a reference back to the viewmodel
			//So the viewmodel can't be removed from garbage Collection
			AddIgnoredProperty("OutputLog");

			// A direct cast, so DetailSettings of any other type throws InvalidCastException here.
			_communicationSettings = (DigitalInSetting)communication.DetailSettings;
			_selectedCommunication = communication;

			switch (stationMode)
			{
				case InstrumentMode.SingleStationMode:
					// This single entry gets no SelectionChangedEvent handler, so selecting it
					// raises no list notification.
					var placeInformationList = new ModelPlace().DefaultPlace;
					PlaceInformationWrapper placeListElement = new PlaceInformationWrapper(Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetPlaceInformation(placeInformationList));
					_placeInformationList.Add(placeListElement);
					break;
				// DualStationMode and any mode not listed fall through to this branch.
				case InstrumentMode.DualStationMode:
				default:

					ModelPlace.GetPlaces().ForEach(x =>
					{
						var placeListElement = new PlaceInformationWrapper(Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetPlaceInformation(x));
						// Raising PlaceInformationList for the same collection makes bindings
						// re-read it after a selection change; each anonymous handler holds a
						// reference back to this model.
						placeListElement.SelectionChangedEvent += delegate
						{
							OnPropertyChanged("PlaceInformationList");
						};
						_placeInformationList.Add(placeListElement);
					});

					break;
			}



		}
		#endregion

		#region Methods

		#endregion

		#region Overrides

		/// <summary>
		/// Left empty: this model needs no setup beyond what the constructor does.
		/// </summary>
		protected override void InitializeModel()
		{
		}

		#endregion

	}
}
