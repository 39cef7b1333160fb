/*
 * Loads and carries the serializable settings used to present one measurement: name, probe type,
 * x-axis range and format, sample interval, heat number, channels and the lance-position flag.
 * GetApplicationInfoByMeasurementId builds three SQL texts and opens one DataManager. Through it,
 * the method maps the main query's row onto a new ApplicationInfo and appends that measurement's
 * channels. It then reads communication rows, a bit parameter and the place sequence id, and feeds
 * them to ShouldVisualizeLancePositionCurve. The KnownType attributes let data contract
 * serialization handle ChannelInfo, ProbeType and the ResultBase subclasses carried by an
 * instance.
 */
namespace Cynerix.MultilabGlobal.Service.General.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Channel;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Probe;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Result;

    /// <summary>
    /// Contains all parameters for an application.
    /// </summary>
    [KnownType(typeof(ChannelInfo))]
    [KnownType(typeof(ProbeType))]
    [KnownType(typeof(ResultBase))]
    [KnownType(typeof(CalculatedResult))]
    [KnownType(typeof(EvaluatedResult))]
    [Serializable]
    public class ApplicationInfo
    {
        private string _applicationName;
        /// <summary>
        /// Created empty with the object so Channels is never null; Channels has no setter, so
        /// loaders such as GetApplicationInfoByMeasurementId add to this list in place.
        /// </summary>
        private List<ChannelInfo> _channels = new List<ChannelInfo>();
        /// <summary>
        /// Filled from the xaxismin parameter row chosen by the measurement's probe type.
        /// </summary>
        private double _xAxisMinLevel;
        private double _xAxisMaxLevel;
        /// <summary>
        /// The main query always returns the literal '0' for this column.
        /// </summary>
        private string _xAxisFormat;
        private string _heatNumber;
        /// <summary>
        /// Filled from parameter 6 of the measurement's parameter set, whatever the probe type.
        /// </summary>
        private double _sampleInterval;
        /// <summary>
        /// Taken from the measurement's ProbeTypeId; it is passed on to the channel loader.
        /// </summary>
        private ProbeType _probeType;
        /// <summary>
        /// Nullable so "no value" is distinct from zero; the query in
        /// GetApplicationInfoByMeasurementId does not select it, so it stays null there unless a
        /// caller sets it.
        /// </summary>
        private double? _bathLevelTemp;
        /// <summary>
        /// Not selected by GetApplicationInfoByMeasurementId either, so it stays null after that
        /// method unless set elsewhere.
        /// </summary>
        private string _bathLevelAbbr;

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return this._applicationName;
            }

            set
            {
                this._applicationName = value;
            }
        }

        /// <summary>
        /// Gets all channels related to this application.
        /// </summary>
        public List<ChannelInfo> Channels
        {
            get
            {
                return this._channels;
            }
        }

        /// <summary>
        /// Gets or sets the minimum xAxis level for application.
        /// </summary>
        public double XAxisMinLevel
        {
            get
            {
                return this._xAxisMinLevel;
            }

            set
            {
                this._xAxisMinLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the max xAxis level for application.
        /// </summary>
        public double XAxisMaxLevel
        {
            get
            {
                return this._xAxisMaxLevel;
            }

            set
            {
                this._xAxisMaxLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets xaxis format.
        /// </summary>
        public string XAxisFormat
        {
            get
            {
                return this._xAxisFormat;
            }

            set
            {
                this._xAxisFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets heat number.
        /// </summary>
        public string HeatNumber
        {
            get
            {
                return this._heatNumber;
            }

            set
            {
                this._heatNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the sample interval for the application.
        /// </summary>
        public double SampleInterval
        {
            get
            {
                return this._sampleInterval;
            }

            set
            {
                this._sampleInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the probetype used by the application.
        /// </summary>
        public ProbeType ProbeType
        {
            get
            {
                return this._probeType;
            }

            set
            {
                this._probeType = value;
            }
        }

        /// <summary>
        /// Gets or sets a value whether the lance position should be visualized.
        /// </summary>
        public bool VisualizeLancePositionCurve { get; set; }

        /// <summary>
        /// Gets or sets a list of available Results.
        /// </summary>
        public List<ResultBase> AvailableResults { get; set; }

        /// <summary>
        /// Gets or sets a list of scoreboard results.
        /// </summary>
        public List<ScoreboardResultInfo> ScoreboardResults { get; set; }

        /// <summary>
        /// Gets or sets bath level temperature.
        /// </summary>
        public double? BathLevelTemp
        {
            get
            {
                return this._bathLevelTemp;
            }

            set
            {
                this._bathLevelTemp = value;
            }
        }

        /// <summary>
        /// Gets or sets bath level temperature unit.
        /// </summary>
        public string BathLevelAbbr
        {
            get
            {
                return this._bathLevelAbbr;
            }

            set
            {
                this._bathLevelAbbr = value;
            }
        }

        /// <summary>
        /// Gets all application info for the measurement id.
        /// </summary>
        /// <param name="measurementID">The current measurementID.</param>
        /// <returns>The application info.</returns>
        public static ApplicationInfo GetApplicationInfoByMeasurementId(int measurementID)
        {
            // first step: load general application data.
            var selectApplicationInformation = new System.Text.StringBuilder();

            // The column aliases match this class's property names so the row can be mapped onto
            // an ApplicationInfo. Each derived table below unions one parameter row per probe type
            // and tags it with that type's number, so the join keeps only the row for the
            // measurement's own ProbeTypeId. For example, ProbeTypeId 3 takes its name from
            // parameter 102, its minimum from 103 and its maximum from 104. Probe types 1 and 2
            // read the same parameter ids.
            selectApplicationInformation.Append("SELECT   appName.ParamValueDefaultAlphanumeric ApplicationName, m.ProbeTypeid ProbeType, xaxismin.ParamValueDefaultDecimal XAxisMinLevel, xaxismax.ParamValueDefaultDecimal XAxisMaxLevel, '0' XAxisFormat,  ");
            selectApplicationInformation.Append("sampleInterval.ParamValueDefaultDecimal SampleInterval, m.HeatNumber  ");
            selectApplicationInformation.Append("FROM         Measurement AS m   ");
            selectApplicationInformation.Append("JOIN ( ");
            selectApplicationInformation.Append("\t\tSELECT        1 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 35 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        2 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 35 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        3 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 102 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        4 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 123 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        5 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 168 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        7 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 207 ");
            // Matching on both ParamSetID and ProbeType is what picks a single name row; all joins
            // are inner, so a probe type outside 1, 2, 3, 4, 5 or 7, or an absent parameter row,
            // yields no result row.
            selectApplicationInformation.Append("       ) appName ON appName.ParamSetID = m.UsedParamSetId AND appName.ProbeType = m.ProbeTypeId ");
            selectApplicationInformation.Append("JOIN ( ");
            selectApplicationInformation.Append("\t\tSELECT        1 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 36 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        2 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 36 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        3 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 103 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        4 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 124 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        5 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 169 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        7 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 208 ");
            // Same per-probe-type pattern as appName, using the next parameter id of each group.
            selectApplicationInformation.Append("       ) xaxismin ON xaxismin.ParamSetID = m.UsedParamSetId and xaxismin.probetype = m.probetypeid ");
            selectApplicationInformation.Append("JOIN ( ");
            selectApplicationInformation.Append("\t\tSELECT        1 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 37 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        2 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 37 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        3 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 104 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        4 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 125 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        5 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 170 ");
            selectApplicationInformation.Append("\t\tUNION  ");
            selectApplicationInformation.Append("\t\tSELECT        7 AS ProbeType, * ");
            selectApplicationInformation.Append("\t\tFROM            InstrumentParamUsedValue  ");
            selectApplicationInformation.Append("\t\tWHERE        ParamNameId = 209 ");
            // Same pattern again for the x-axis maximum.
            selectApplicationInformation.Append("       ) xaxismax ON xaxismax.ParamSetID = m.UsedParamSetId and xaxismax.probetype = m.probetypeid ");
            // Unlike the joins above, this one is matched on the parameter set only, with no probe
            // type filter.
            selectApplicationInformation.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 6) sampleInterval ON sampleInterval .ParamSetID = m.UsedParamSetId  ");
            // The measurement id is bound through the @mId parameter rather than written into the
            // SQL text.
            selectApplicationInformation.Append("WHERE     (m.MeasurementId = @mId)  ");

            // Finds the communication rows whose set is linked, through
            // InstrumentParamNamedSetVerion, to the measurement's place configuration set.
            var selectCommunication = new StringBuilder()
                .AppendLine("SELECT c.*")
                .AppendLine("    FROM Communication c")
                .AppendLine("INNER JOIN InstrumentParamNamedSetVerion v ON v.CommunicationSetId = c.CommunicationSetId")
                .AppendLine("INNER JOIN Measurement m ON m.UsedPlaceConfigSetId = v.PlaceConfigSetId")
                .AppendLine("WHERE m.MeasurementId = @mId")
                .ToString();

            // Reads the bit value of parameter 276 from the measurement's parameter set; it feeds
            // the lance-position decision.
            var selectVisualizeLancePosition = new StringBuilder()
                .AppendLine("SELECT v.ParamValueDefaultBit")
                .AppendLine("FROM Measurement m")
                .AppendLine("    INNER JOIN")
                .AppendLine("(")
                .AppendLine("    SELECT * FROM InstrumentParamUsedValue WHERE ParamNameId = 276")
                .AppendLine("    ) v ON v.ParamSetId = m.UsedParamSetId")
                .AppendLine("WHERE m.MeasurementId = @mId")
                .ToString();

            // One dictionary serves every query below, since each uses only @mId.
            var parameterDictionary = new SerializableDictionary<string, object>();

            parameterDictionary.Add("@mId", measurementID);

            // The using block disposes the DataManager after the return, so every query and the
            // channel load share one instance.
            using (DataManager dataManager = new DataManager())
            {
                // Must run first: the channel load on the next line needs the ProbeType read here.
                ApplicationInfo applicationInformation = dataManager.ExecuteSelectToObject<ApplicationInfo>(selectApplicationInformation.ToString(), parameterDictionary);

                // Channels are added to the list created by the field initializer, using the same
                // DataManager.
                applicationInformation.Channels.AddRange(ChannelInfo.GetChannelMeasurementId(measurementID, applicationInformation.ProbeType, dataManager));

                // ToArray materializes the rows so the helper can test and search them as an
                // array.
                Communication[] communications = dataManager.ExecuteSelect<Communication>(selectCommunication, parameterDictionary).ToArray();
                // The scalar result is read as a nullable bool; if the parameter row is missing the
                // flag is treated as false.
                bool visualizeLancePosition = dataManager.ExecuteScalar(selectVisualizeLancePosition, parameterDictionary) as bool? ?? false;

                // The scalar PlaceSequenceId is cast straight to Places and passed in with the
                // communication rows and the database flag.
                bool visualizeLancePositionCurve = ShouldVisualizeLancePositionCurve((Cynerix.MultilabGlobal.Service.General.Place.Places)dataManager.ExecuteScalar("SELECT PlaceSequenceId FROM Measurement WHERE MeasurementID = @mId", parameterDictionary), communications, visualizeLancePosition);
                // The database flag and the helper's result must both be true for the curve to be
                // shown.
                applicationInformation.VisualizeLancePositionCurve = visualizeLancePositionCurve && visualizeLancePosition;

                return applicationInformation;
            }
        }

        /// <summary>
        /// Helper function to determine if the lance position should be visualized.
        /// </summary>
        /// <param name="place">The current place of the measurement.</param>
        /// <param name="communication">The communication config of the measurement.</param>
        /// <param name="visualizeLancePosition">A parameter value from the database.</param>
        /// <returns>A value whether to visualize the lance position.</returns>
        public static bool ShouldVisualizeLancePositionCurve(Places place, Communication[] communication, bool visualizeLancePosition)
        {
            // When the database flag is off, the curve is hidden whatever the communication setup.
            if (!visualizeLancePosition)
            {
                return false;
            }

            // A null or empty communication array means no lance input, so the answer is false.
            if ((communication == null) || !communication.Any())
            {
                return false;
            }

            // Only the first active communication flagged for lance input is used; if several
            // match, row order decides which station setting counts.
            var activeLanceCommunication = communication.FirstOrDefault(c => c.IsActive && c.UseForLanceInput);
            if (activeLanceCommunication == null)
            {
                return false;
            }

            // A station of AB accepts lance input for any place.
            if (activeLanceCommunication.LanceInputStation == CommunicationPlace.CommunicationPlaceAB)
            {
                return true;
            }

            // Station A counts only for Place1; for example, station A with Place2 falls through
            // to the final false.
            if ((activeLanceCommunication.LanceInputStation == CommunicationPlace.CommunicationPlaceA) && (place == Places.Place1))
            {
                return true;
            }

            // Station B counts only for Place2.
            if ((activeLanceCommunication.LanceInputStation == CommunicationPlace.CommunicationPlaceB) && (place == Places.Place2))
            {
                return true;
            }

            // Any other combination of station and place means the curve is not visualized.
            return false;
        }
    }
}
