/*
 * Holds a dual-station instrument setup and the scoreboard metadata for stations A and B, and
 * checks them. The parameterized constructor resolves the DataSource object of Place1 and Place2
 * from the setup's DataSources by id. It also copies the metadata lists of those two places into
 * observable collections. ValidateSettings then reads those collections together with the setup's
 * data sources. The parameterless constructor only creates an empty setup, leaving both metadata
 * collections null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelDualStationSetup : Base.ModelBase
	{
		#region Properties
		private BasicSetup _instrumentSetup;
		public BasicSetup InstrumentSetup
		{
			get
			{
				return _instrumentSetup;
			}
			set
			{
				_instrumentSetup = value;
				OnPropertyChanged("InstrumentSetup");
			}
		}

		private SerializableDictionary<int, string> _indexes;
		public SerializableDictionary<int, string> Indexes
		{
			get
			{
				return _indexes;
			}
			set
			{
				_indexes = value;
				OnPropertyChanged("Indexes");
			}
		}

		public ObservableCollection<ScoreboardMetadata> ScoreboardMetadataStationA { get; set; }

		public ObservableCollection<ScoreboardMetadata> ScoreboardMetadataStationB { get; set; }
		#endregion

		#region Constructor

	    public ModelDualStationSetup()
		{
			// A default n/a setup
		    _instrumentSetup = new BasicSetup();
		}
		public ModelDualStationSetup(BasicSetup setup, SerializableDictionary<Places, List<ScoreboardMetadata>> scoreboardMetadataItems)
		{
			_instrumentSetup = setup;

			// Two fixed indexes label the stations A and B.
			var indexes = new SerializableDictionary<int, string>();
			indexes.Add(0, "A");
			indexes.Add(1, "B");
			Indexes = indexes;

			// set the datasources, this is needed to set/update the userinterface
			_instrumentSetup.PlaceInputSettings[Places.Place1].DataSource =
				setup.DataSources.Single(d => d.DataSourceId == _instrumentSetup.PlaceInputSettings[Places.Place1].DataSourceId);

			// Single throws unless exactly one data source matches the place's DataSourceId; this
			// holds for each place.
			_instrumentSetup.PlaceInputSettings[Places.Place2].DataSource =
				setup.DataSources.Single(d => d.DataSourceId == _instrumentSetup.PlaceInputSettings[Places.Place2].DataSourceId);

			// If a place key is missing, FirstOrDefault returns a default pair whose Value is
			// null, and the ObservableCollection constructor throws ArgumentNullException. So both
			// places must be present.
			ScoreboardMetadataStationA = new ObservableCollection<ScoreboardMetadata>(scoreboardMetadataItems.FirstOrDefault(s => s.Key == Places.Place1).Value);
			ScoreboardMetadataStationB = new ObservableCollection<ScoreboardMetadata>(scoreboardMetadataItems.FirstOrDefault(s => s.Key == Places.Place2).Value);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Runs all three checks without stopping at the first failure. Each failure overwrites
		/// errors, so when several fail only the last message is kept. When every check passes,
		/// errors is left unchanged.
		/// </summary>
		public bool ValidateSettings(ref string errors)
		{
			var retval = true;

			var wirelessPlaces = _instrumentSetup.DataSources.Where(d => d.PlaceInputPreset.WiredWireless == PlaceType.Wireless && d.Enabled == true);
			
			// if redundancy is configured, both sources may not use the same panid
			var wirelessSources = wirelessPlaces as DataSource[] ?? wirelessPlaces.ToArray();

			// Two or more enabled wireless sources fail when all of them share one PanId. For
			// example, PanIds 5 and 5 fail, 5 and 6 pass, and a single source never fails.
			if (wirelessSources.ToArray().Count() > 1 && wirelessSources.Select(d => d.PanId).Distinct().Count() == 1)
			{
				retval = false;
				errors = LocalizationManager.GetTranslatedText("WirelessPlacesIdMustBeDifferent");
			}

			// An enabled item with AreaId -1 has no area selected, as the message below states.
			var emptyAreaIdFound = ScoreboardMetadataStationA.Any(c => c.Enabled && c.AreaId == -1) ||		// station a: empty area found
								   ScoreboardMetadataStationB.Any(c => c.Enabled && c.AreaId == -1);		// station b: empty area found

			if (emptyAreaIdFound)
			{
				retval = false;
				errors = "Select an area for the metadata";		
			}

			// Enabled items are grouped by AreaId for each station separately. Three enabled items
			// in area 4 of station A fail. Two in area 4 of A plus one in area 4 of B pass.
			var enabledItemsTooMuch = ScoreboardMetadataStationA.Where(c => c.Enabled).GroupBy(c => c.AreaId).Any(g => g.ToArray().Length > 2)   || // station a 
									   ScoreboardMetadataStationB.Where(c => c.Enabled).GroupBy(c => c.AreaId).Any(g => g.ToArray().Length > 2);    // station b				

			if (enabledItemsTooMuch)
			{
				retval = false;
				errors = "An area can contain a maximum of 2 metadata items";
			}

			return retval;
		}   
		#endregion 
	}
}
