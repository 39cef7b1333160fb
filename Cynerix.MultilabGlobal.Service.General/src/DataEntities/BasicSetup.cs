using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The basic instrument setup of a settings version (table BasicSetup): station mode, temperature
    /// mode, blue lamp, plus the instrument name, the data sources and the station input settings.
    /// </summary>
    public class BasicSetup : DataEntityBase
    {
        private InstrumentMode _stationMode;
        private TemperatureModeEnum _temperatureMode;
        private bool _blueLampEnabled;

        public int BasicSetupId { get; set; }

        public string InstrumentName { get; set; }

        public InstrumentMode StationMode
        {
            get { return _stationMode; }
            set
            {
                _stationMode = value;
                OnPropertyChanged("StationMode");
            }
        }

        public TemperatureModeEnum TemperatureMode
        {
            get { return _temperatureMode; }
            set
            {
                _temperatureMode = value;
                OnPropertyChanged("TemperatureMode");
            }
        }

        /// <summary>
        /// The description of the temperature mode, for display.
        /// </summary>
        public string TemperatureModeDisplay { get; set; }

        public bool BlueLampEnabled
        {
            get { return _blueLampEnabled; }
            set
            {
                _blueLampEnabled = value;
                OnPropertyChanged("BlueLampEnabled");
            }
        }

        public List<DataSource> DataSources { get; set; }

        public SerializableDictionary<Places, PlaceInputSetting> PlaceInputSettings { get; set; }

        public static BasicSetup GetCurrentSetup()
        {
            return GetByVersionId(SettingsVersion.GetCurrentVersionId());
        }

        public static BasicSetup GetByVersionId(int versionId)
        {
            BasicSetup setup;
            using (DataManager dm = new DataManager())
            {
                // The alias gives the column the property's name. The version reaches its setup
                // through InstrumentParamNamedSetVerion.
                setup = dm.ExecuteSelectToObject<BasicSetup>(
                    "SELECT b.BasicSetupId, b.StationMode, b.TemperatureModeId TemperatureMode, b.BlueLampEnabled " +
                    "FROM BasicSetup b JOIN InstrumentParamNamedSetVerion v ON v.BasicSetupId = b.BasicSetupId WHERE v.VersionSetId = @id",
                    new SerializableDictionary<string, object> { { "@id", versionId } });
            }

            // When the version has no setup row, the result is null and the lists below are never
            // read.
            if (setup == null)
                return null;

            // The instrument name comes from the current instrument, even when an older version is
            // read.
            InstrumentEntity instrument = InstrumentEntity.GetCurrentInstrument();
            setup.InstrumentName = instrument != null ? instrument.Name : null;
            // The type is qualified because the TemperatureMode property hides its name here.
            // Without a matching row, the enum name is shown instead.
            TemperatureMode mode = DataEntities.TemperatureMode.GetById((int)setup.TemperatureMode);
            setup.TemperatureModeDisplay = mode != null ? mode.Description : setup.TemperatureMode.ToString();
            setup.DataSources = DataSource.SelectByVersionId(versionId);
            setup.PlaceInputSettings = PlaceInputSetting.SelectByVersionId(versionId);
            // This comes last because the StationMode, TemperatureMode and BlueLampEnabled setters
            // mark the entity changed, and a freshly loaded setup must start unchanged.
            setup.HasChanges = false;
            return setup;
        }
    }
}
