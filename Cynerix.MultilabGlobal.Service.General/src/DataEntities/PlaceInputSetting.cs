/*
 * Represents one station's input setting as bindable properties that raise change notifications.
 * SelectByVersionId loads all settings for a version set, keyed by place, and attaches each one's
 * data source. The edit methods run the entity's own edit cycle in step with the heat-number-mode
 * entry of a parameter dictionary. SaveNewInputSetting writes a place config row and then one
 * channel row per channel preset of the data source's preset, all through the caller's executer.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [KnownType(typeof(Place.PlaceChar))]
    [KnownType(typeof(HeatNumberMode))]
    [KnownType(typeof(PlaceInputPreset))]
    public class PlaceInputSetting : DataEntityBase
    {
        private int _basedPlaceInputPresetId;
        private PlaceInputPreset _usedPlaceInputPreset;
        private string _name;
        private int _heatNumberMode;
        private bool _enabled;
        private bool _useForAutoLance;
        private DataSource _dataSource;

        /// <summary>
        /// Starts as true, so a new instance is in quick-tap mode until it is set otherwise or
        /// filled from a query.
        /// </summary>
        private bool _isQuikTapMode = true;

        public int BasedPlaceInputPresetId
        {
            get { return _basedPlaceInputPresetId; }
            set
            {
                _basedPlaceInputPresetId = value;
                OnPropertyChanged("BasedPlaceInputPresetId");
            }
        }

        public int PlaceSequenceId { get; set; }

        [IsRequired("Station name is required")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public int HeatNumberMode
        {
            get { return _heatNumberMode; }
            set
            {
                _heatNumberMode = value;
                OnPropertyChanged("HeatNumberMode");
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public bool UseForAutoLance
        {
            get { return _useForAutoLance; }
            set
            {
                _useForAutoLance = value;
                OnPropertyChanged("UseForAutoLance");
            }
        }

        public bool IsQuikTapMode
        {
            get { return _isQuikTapMode; }
            set
            {
                _isQuikTapMode = value;
                OnPropertyChanged(() => IsQuikTapMode);
            }
        }

        public DataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                // Keeps the id in step with the assigned object; assigning null stores -1 instead
                // of throwing.
                DataSourceId = value?.DataSourceId ?? -1;
                OnPropertyChanged("DataSource");
            }
        }

        /// <summary>
        /// Plain auto-property that the select query fills directly; any later DataSource
        /// assignment overwrites it.
        /// </summary>
        public int DataSourceId { get; set; }

        #region Select

        /// <summary>
        /// The query fills properties by column alias, and the result is keyed by the place enum
        /// cast from PlaceSequenceId. Each entry then gets its full DataSource through the same
        /// data manager while it is still open.
        /// </summary>
        public static SerializableDictionary<Places, PlaceInputSetting> SelectByVersionId(int versionId)
        {
            SerializableDictionary<Places, PlaceInputSetting> inputSettings;

            using (var dataManager = new DataManager())
            {
                var strCmd =
                    @"SELECT ds.PlaceInputPreset_ID BasedPlaceInputPresetId, ds.DataSource_ID DataSourceId, p.PlaceName Name, ds.PanId UsedPanId, p.PlaceCharacterId UsedPlaceChar, p.PlaceSequenceId, p.IsEnabled Enabled, p.UseForAutoLance, p.IsQuikTapMode
                        FROM PlaceConfig p
                        INNER JOIN DataSource ds ON ds.DataSource_ID = p.DataSource_ID
                        INNER JOIN InstrumentParamNamedSetVerion v ON  v.PlaceConfigSetId = ds.PlaceConfigSet_Id
                        WHERE v.VersionSetId = @id";
                // The key selector casts the numeric sequence id, so a row with PlaceSequenceId 2
                // is stored under the Places value numbered 2.
                inputSettings = dataManager.ExecuteSelect<Places, PlaceInputSetting>(strCmd, sel => (Places)sel.PlaceSequenceId, new SerializableDictionary<string, object> { { "@id", versionId } });

                // Runs inside the using block so every lookup reuses the open manager; the
                // DataSource setter also rewrites DataSourceId from the loaded object.
                foreach (var config in inputSettings)
                    config.Value.DataSource = DataSource.SelectById(dataManager, config.Value.DataSourceId);
            }

            return inputSettings;
        }

        #endregion

        #region Edit methods

        /// <summary>
        /// The parameters dictionary must hold an entry under the HeatNumberMode parameter id. Edit
        /// starts on both objects before the parameter's integer value is copied into the property,
        /// so the property change happens inside the edit.
        /// </summary>
        public void BeginEdit(SerializableDictionary<int, UsedParameter> parameters)
        {
            base.BeginEdit();
            parameters[(int)Utils.ParameterName.HeatNumberMode].BeginEdit();
            HeatNumberMode = parameters[(int)Utils.ParameterName.HeatNumberMode].ParamIntegerValue.Value;
        }

        /// <summary>
        /// The property is written back to the parameter before the parameter's EndEdit, so the
        /// parameter commits the value edited here.
        /// </summary>
        public void EndEdit(SerializableDictionary<int, UsedParameter> parameters)
        {
            base.EndEdit();
            parameters[(int)Utils.ParameterName.HeatNumberMode].ParamIntegerValue = HeatNumberMode;
            parameters[(int)Utils.ParameterName.HeatNumberMode].EndEdit();
        }

        /// <summary>
        /// Cancels both sides; the parameter's CancelEdit handles its own value, and nothing here
        /// reassigns HeatNumberMode.
        /// </summary>
        public void CancelEdit(SerializableDictionary<int, UsedParameter> parameters)
        {
            base.CancelEdit();
            parameters[(int)Utils.ParameterName.HeatNumberMode].CancelEdit();
        }

        #endregion

		#region Insert methods

		[CLSCompliant(false)]
        public void SaveNewInputSetting(TransactionalExecuter executer, int setId)
        {
            // DataSource must be set, because its id is read here. The one sequence id picks the
            // place name in the description and also the place character.
            var placeConfig = new PlaceConfig
            {
                DataSource = DataSource,
                DataSourceId = DataSource.DataSourceId,
                Description = $"{(Places)PlaceSequenceId} configuration",
                PlaceSequenceId = PlaceSequenceId,
                PlaceName = Name,
                IsEnabled = Enabled,
                UseForAutoLance = UseForAutoLance,
                IsQuikTapMode = IsQuikTapMode,
                PlaceCharacter = (PlaceChar)PlaceSequenceId
            };

            // The returned id becomes the parent key for every channel row inserted below.
            var placeId = placeConfig.InsertPlaceConfig(executer, setId);

            // Only Wired and Wireless write channel rows; any other preset type stores the place
            // config alone.
            switch (DataSource.PlaceInputPreset.WiredWireless)
            {
                case PlaceType.Wired:

                    foreach (var channel in DataSource.PlaceInputPreset.ChannelPresets)
                    {
                        // Wired channels are identified by channel number and variable name, and
                        // each preset must carry a channel number.
                        var chConfig = new PlcChannelConfig
                        {
                            ChannelBeckhoffVariableName = channel.BeckhoffVariableName,
                            ChannelNumber = channel.ChannelNumber.Value,
                            SampleSpeed = channel.SampleSpeed
                        };

                        chConfig.InsertConfiguration(executer, placeId, setId);
                    }

                    break;

                case PlaceType.Wireless:

                    foreach (var channel in DataSource.PlaceInputPreset.ChannelPresets)
                    {
                        // Wireless channels use the place sequence id as their index group and the
                        // preset's offset within it, so all channels of one place share a group.
                        var chConfig = new DriverChannelConfig
                        {
                            ChannelBeckhoffIndexGroup = PlaceSequenceId,
                            ChannelBeckhoffIndexOffset = channel.BeckhoffIndexOffset.Value,
                            SampleSpeed = channel.SampleSpeed
                        };

                        chConfig.InsertConfiguration(executer, placeId, setId);
                    }

                    break;
            }
        }
        #endregion
    }
}
