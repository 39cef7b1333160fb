namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// Class defining a predefined parameter set for a place
    /// </summary>
    [KnownType(typeof(ChannelInputPreset))]
    [KnownType(typeof(PlaceType))]
    public class PlaceInputPreset : DataEntityBase
    {
        #region properties
        /// <summary>
        /// The place input preset ID
        /// </summary>
        private int _placeInputPresetId;

        /// <summary>
        /// The description
        /// </summary>
        private string _description;

        /// <summary>
        /// The port number
        /// </summary>
        private int _portNumber;

        /// <summary>
        /// The wired wireless
        /// </summary>
        private PlaceType _wiredWireless;
        #endregion properties

        /// <summary>
        /// The _input source string
        /// </summary>
        private string _inputSourceString;

        /// <summary>
        /// Gets or sets PlaceInputPresetId
        /// </summary>
        public int PlaceInputPresetId
        {
            get
            {
                return this._placeInputPresetId;
            }

            set
            {
                this._placeInputPresetId = value;
                this.OnPropertyChanged("PlaceInputPresetId");
            }
        }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description
        {
            get
            {
                return this._description;
            }

            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets PortNumber
        /// </summary>
        public int PortNumber
        {
            get
            {
                return this._portNumber;
            }

            set
            {
                this._portNumber = value;
                this.OnPropertyChanged("PortNumber");
            }
        }

        /// <summary>
        /// Gets or sets WiredWireless
        /// </summary>
        public PlaceType WiredWireless
        {
            get
            {
                return this._wiredWireless;
            }

            set
            {
                this._wiredWireless = value;
                this.OnPropertyChanged("WiredWireless");
            }
        }

        /// <summary>
        /// Gets or sets ChannelPresets
        /// </summary>
        public List<ChannelInputPreset> ChannelPresets { get; set; }

        /// <summary>
        /// Gets or sets the input source string.
        /// </summary>
        /// <value>
        /// The input source string.
        /// </value>
        public string InputSourceString
        {
            get
            {
                return this._inputSourceString;
            }

            set
            {
                this._inputSourceString = value;
                this.OnPropertyChanged("InputSourceString");
            }
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">
        /// The object to compare.
        /// </param>
        /// <returns>
        /// True if both objects have the same placeinputpresetid.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Two presets are equal exactly when their ids match; the other fields are ignored.
            if (obj is PlaceInputPreset)
            {
                return ((PlaceInputPreset)obj).PlaceInputPresetId == this.PlaceInputPresetId;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses only the id, which keeps it in line with Equals. For example, id 5
            // gives 17 ^ 5 = 20.
            return 17 ^ this.PlaceInputPresetId;
        }
        
        #region database methods

        /// <summary>
        /// Selects all.
        /// </summary>
        /// <returns>
        /// List of place input presets.
        /// </returns>
        public static List<PlaceInputPreset> SelectAll()
        {
            List<PlaceInputPreset> presets = null;

            using (DataManager dm = new DataManager())
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT PlaceInputPresetId, Description, PortNumber, WiredWireless, InputSourceString ");
                sql.Append("FROM PlaceInputPreset ORDER BY PlaceInputPresetId ");
                presets = dm.ExecuteSelect<PlaceInputPreset>(
                    sql.ToString(),
                    null /* parameterDictionary */);

                // The channel presets are loaded before the DataManager is disposed, one query per
                // preset.
                presets.ForEach(p => p.ChannelPresets = ChannelInputPreset.SelectByPlaceInputPresetId(dm, p.PlaceInputPresetId));
            }

            return presets;
        }

        /// <summary>
        /// Selects the preset with the given id.
        /// </summary>
        /// <param name="dm">
        /// The data manager.
        /// </param>
        /// <param name="id">
        /// The ID.
        /// </param>
        /// <returns>
        /// Returns the place input preset.
        /// </returns>
        [CLSCompliant(false)]
        public static PlaceInputPreset SelectById(DataManager dm, int id)
        {
            // A null dm makes this method create its own DataManager and dispose of it. A
            // DataManager passed in is never disposed here.
            bool dispose = false;
            if (dm == null)
            {
                dm = new DataManager();
                dispose = true;
            }

            PlaceInputPreset preset = null;
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT PlaceInputPresetId, Description, PortNumber, WiredWireless, InputSourceString ");
            sql.Append("FROM PlaceInputPreset WHERE PlaceInputPresetId = @id ");
            preset = dm.ExecuteSelectToObject<PlaceInputPreset>(
                sql.ToString(),
                new SerializableDictionary<string, object>
                    {
                        { "@id", id }
                    });
            // If no row matches the id, preset is expected to be null and this line would throw.
            // The Dispose call below is then skipped, since there is no try/finally.
            preset.ChannelPresets = ChannelInputPreset.SelectByPlaceInputPresetId(dm, preset.PlaceInputPresetId);
            if (dispose)
            {
                dm.Dispose();
            }

            return preset;
        }
        #endregion database methods
    }
}
