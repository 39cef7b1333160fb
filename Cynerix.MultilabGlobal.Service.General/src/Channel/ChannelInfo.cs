/*
 * Describes one plotted channel of a measurement and builds a measurement's channel list from its
 * parameter set in the database. GetChannelMeasurementId picks a SQL text by probe type and runs
 * it with the measurement id. For Temperature, Celox, Taptip and Ddl it also inserts a lance
 * channel, numbered 2 and set to the right axis, at list index 1, with its range read from the two
 * lance limit parameters. Each query builds one row per channel by joining the measurement to one
 * parameter value per column from the parameter set the measurement used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.Channel
{
    /// <summary>
    /// provides basic information on measurement channels
    /// </summary>
    [Serializable()]
    [KnownType(typeof(ChannelAxisType))]
    public class ChannelInfo
    {
        /// <summary>
        /// Number of the channel used by sample pool, sample data, ...
        /// </summary>
        int _channelNumber;
        /// <summary>
        /// Number of the channel used by sample pool, sample data, ...
        /// </summary>
        public int ChannelNumber
        {
            // The queries select 0 and 1 as channel numbers, and the inserted lance channel uses
            // 2.
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        /// <summary>
        /// Name of the channel/measuring quantity presented to the user
        /// </summary>
        string _displayName;
        /// <summary>
        /// Name of the channel/measuring quantity presented to the user
        /// </summary>
        public string DisplayName
        {
            // Filled from the disp parameter by the queries, or set to "Lance" for the inserted
            // channel.
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// Filled from the unit parameter by every query; the lance channel gets an empty string.
        /// </summary>
        string _unitName;

        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        /// <summary>
        /// Every channel built here gets "0.0", both from the queries and for the lance channel.
        /// </summary>
        string _format;
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        /// <summary>
        /// the minlevel value for the channel
        /// </summary>
        double _minLevel;
        /// <summary>
        /// the minlevel value for the channel
        /// </summary>
        public double MinLevel
        {
            // Filled from the min parameter by the queries; for the lance channel it is the lance
            // lower limit.
            get { return _minLevel; }
            set { _minLevel = value; }
        }

        /// <summary>
        /// the maxlevel value for the channel
        /// </summary>
        double _maxLevel;
        /// <summary>
        /// the maxlevel value for the channel
        /// </summary>
        public double MaxLevel
        {
            // Filled from the max parameter by the queries; for the lance channel it is the lance
            // upper limit.
            get { return _maxLevel; }
            set { _maxLevel = value; }
        }

        /// <summary>
        /// Welche Achse wird fuer diesen Kanal benutzt
        /// </summary>
        ChannelAxisType _axisType = ChannelAxisType.Left;
        /// <summary>
        /// The field starts as Left. The queries select 0 as AxisType for channel 0 and 1 for
        /// channel 1, while the lance channel is set to Right by name.
        /// </summary>
        public ChannelAxisType AxisType
        {
            get { return _axisType; }
            set { _axisType = value; }
        }

        /// <summary>
        /// Retreives the Information as to which channels are used in a measurement. 
        /// </summary>
        [CLSCompliant(false)]
        public static List<ChannelInfo> GetChannelMeasurementId(int measurementId, ProbeType probeType, DataManager dm = null)
        {
            // Tracks ownership: only a DataManager created here is disposed at the end, and a
            // caller's instance is left open.
            bool dmihasToBeDisposed = false;
            if (dm == null)
            {
                dm = new DataManager();
                dmihasToBeDisposed = true;
            }

            // Placeholder only; each supported branch replaces it with a full query, and the
            // default branch throws.
            var builder = new StringBuilder();

            //Creates Channel Query depending on the probetype
            switch (probeType)
            {
                // Celox and Temperature share the same two-channel query.
                case ProbeType.Celox:
                case ProbeType.Temperature:
                    builder = GetCeloxPosithermCommand();
                    break;

                // The CeloxSlac query returns only channel 0, and this type gets no lance channel
                // below.
                case ProbeType.CeloxSlac:
                    builder = GetCeloxSlacCommand();
                    break;

                // Ddl has its own two-channel query and also gets the lance channel.
                case ProbeType.Ddl:
                    builder = GetDDLCommand();
                    break;

                // Taptip has its own two-channel query and also gets the lance channel.
                case ProbeType.Taptip:
                    builder = GetTapTipCommand();
                    break;

                // Like CeloxSlac, EconOCarb returns only channel 0 and gets no lance channel.
                case ProbeType.EconOCarb:
                    builder = GetEconOCarbCommand();
                    break;

                // Any other probe type throws before a query runs.
                default:
                    throw new NotImplementedException("Probetype not supported");
            }

            // Bound to @mId, which every query uses in each SELECT.
            var paramDict = new SerializableDictionary<string, object>() { { "@mId", measurementId } };

            // Yields one ChannelInfo per row. The rows also carry LineWidth and ColorString, for
            // which ChannelInfo has no property.
            var channelInfos = dm.ExecuteSelect<ChannelInfo>(builder.ToString(), paramDict);

            //Adds second template/axis depending on the manufacturer parameterset
            if (probeType == ProbeType.Temperature || probeType == ProbeType.Celox || probeType == ProbeType.Taptip || probeType == ProbeType.Ddl)
            {
                // Read only for the four probe types that receive the lance channel.
                var lanceRange = GetLanceInputRange(dm, measurementId);

                // Index 1 places the lance right after the first returned row, so rows for
                // channels 0 and 1 become [0, lance 2, 1]. List insertion at index 1 needs at
                // least one row, so an empty result throws ArgumentOutOfRangeException here.
                channelInfos.Insert(1,
                    new ChannelInfo
                    {
                        AxisType = ChannelAxisType.Right,
                        ChannelNumber = 2,
                        DisplayName = "Lance",
                        Format = "0.0",
                        MaxLevel = lanceRange.Maximum,
                        MinLevel = lanceRange.Minimum,
                        UnitName = ""
                    });
            }

            // Disposes only a DataManager that was created above.
            if (dmihasToBeDisposed)
            {
                dm.Dispose();
            }

            return channelInfos;
        }

        /// <summary>
        /// Command needed to create a channel query for channel to overview view
        /// </summary>
        private static StringBuilder GetCeloxPosithermCommand()
        {
            // Builds two SELECTs joined by UNION, one per channel, both filtered on the same
            // measurement.
            var builder = new StringBuilder();

            // Channel 0 row: LineWidth, ChannelNumber, Format and AxisType are literals, and the
            // other columns come from the joined parameter values.
            builder.Append("SELECT   2 LineWidth, 0 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("               max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 0 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            // Each derived table picks one parameter of the measurement's used parameter set by
            // ParamNameId, and its alias feeds one column: disp to DisplayName, min to MinLevel,
            // max to MaxLevel, col to ColorString, unit to UnitName. These are inner joins, so a
            // channel whose set lacks any of the five parameters produces no row.
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 38) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 39) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 40) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 42) col ON col.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 41) unit ON unit.ParamSetID = m.UsedParamSetId ");
            // @mId limits the rows to the requested measurement.
            builder.Append("WHERE     (m.MeasurementId = @mId) ");

            // UNION, unlike UNION ALL, also drops identical rows; the two halves differ in
            // ChannelNumber, so both survive.
            builder.Append("UNION ");

            // Channel 1 row: same shape with AxisType 1, reading a second group of parameter ids.
            builder.Append("SELECT   2 LineWidth, 1 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 1 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 43) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 44) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 45) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 47) col ON col .ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 46) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");
            return builder;
        }

        /// <summary>
        /// Command needed to create a channel query for channel to overview view
        /// </summary>
        private static StringBuilder GetTapTipCommand()
        {
            // Same two-channel UNION shape as the Celox and Temperature query, reading the Taptip
            // parameter ids.
            var builder = new StringBuilder();

            builder.Append("SELECT   2 LineWidth, 0 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("               max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 0 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            // Inner joins as in the other queries, so each missing parameter drops the row for its
            // channel.
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 172) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 174) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 173) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 171) col ON col.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 175) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");

            // Joins the channel 0 and channel 1 rows.
            builder.Append("UNION ");

            // Channel 1 row with AxisType 1 and its own parameter ids.
            builder.Append("SELECT   2 LineWidth, 1 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 1 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 177) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 179) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 178) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 176) col ON col .ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 180) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");
            return builder;
        }

        /// <summary>
        /// Command needed to create a channel query for channel to overview view
        /// </summary>
        private static StringBuilder GetCeloxSlacCommand()
        {
            // Only a channel 0 SELECT; with no UNION, the query has no channel 1 row.
            var builder = new StringBuilder();

            builder.Append("SELECT   2 LineWidth, 0 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("               max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 0 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            // If any of the five parameters is missing from the used set, the inner joins leave no
            // row at all.
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 105) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 107) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 106) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 109) col ON col.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 108) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");
            return builder;
        }

        /// <summary>
        /// Command needed to create a channel query for channel to overview view
        /// </summary>
        private static StringBuilder GetEconOCarbCommand()
        {
            // Single channel 0 query like the CeloxSlac one, reading the EconOCarb parameter ids.
            var builder = new StringBuilder();

            builder.Append("SELECT   2 LineWidth, 0 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("               max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 0 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            // Same inner-join rule: every parameter must exist in the measurement's used set for
            // the row to appear.
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 211) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 213) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 212) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 210) col ON col.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 214) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");
            return builder;
        }

        /// <summary>
        /// Command needed to create a channel query for channel to overview view
        /// </summary>
        private static StringBuilder GetDDLCommand()
        {
            // Two-channel UNION shape, reading the Ddl parameter ids.
            var builder = new StringBuilder();

            builder.Append("SELECT   2 LineWidth, 0 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("               max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 0 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 129) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 127) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 128) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 126) col ON col.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 130) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");

            // Joins the channel 0 and channel 1 rows.
            builder.Append("UNION ");

            // Channel 1 row with AxisType 1 and the second group of Ddl parameter ids.
            builder.Append("SELECT   2 LineWidth, 1 ChannelNumber, disp.ParamValueDefaultAlphanumeric DisplayName, '0.0' Format,  min.ParamValueDefaultDecimal MinLevel, ");
            builder.Append("max.ParamValueDefaultDecimal MaxLevel, col.ParamValueDefaultAlphanumeric ColorString, 1 AxisType, ");
            builder.Append(" unit.ParamValueDefaultAlphanumeric UnitName ");
            builder.Append("FROM         Measurement AS m  ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 134) disp ON disp.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 132) min ON min.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 133) max ON max.ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 131) col ON col .ParamSetID = m.UsedParamSetId ");
            builder.Append("JOIN (SELECT * FROM instrumentparamusedvalue v where v.ParamNameId= 135) unit ON unit.ParamSetID = m.UsedParamSetId ");
            builder.Append("WHERE     (m.MeasurementId = @mId) ");
            return builder;
        }

        /// <summary>
        /// gets the lance input range from measurement parameters
        /// </summary>
        /// <param name="dataManager">data manager</param>
        /// <param name="measurementId">measurement id</param>
        /// <returns>limit object</returns>
        private static LanceInputRange GetLanceInputRange(DataManager dataManager, int measurementId)
        {
            // Returns one row of two scalar subqueries. Each reads the default decimal value of
            // one parameter in the measurement's used parameter set. The inner join on
            // InstrumentParamSetInUse also requires that set to be listed there. A subquery that
            // finds nothing yields NULL for its column.
            var command = @"SELECT
                                (
	                                select v.ParamValueDefaultDecimal
	                                from measurement m 
	                                inner join InstrumentParamSetInUse pu on m.UsedParamSetId = pu.ParamSetId
	                                inner join InstrumentParamUsedValue v on v.ParamSetId = pu.ParamSetId
	                                where v.ParamNameId = @paramNameId_LanceLower 
	                                and m.MeasurementId = @measurementId
                                ) Minimum,
                                (
	                                select v.ParamValueDefaultDecimal
	                                from measurement m 
	                                inner join InstrumentParamSetInUse pu on m.UsedParamSetId = pu.ParamSetId
	                                inner join InstrumentParamUsedValue v on v.ParamSetId = pu.ParamSetId
	                                where v.ParamNameId = @paramNameId_LanceUpper 
	                                and m.MeasurementId = @measurementId
                                ) Maximum";

            // The parameter name ids come from ParameterName rather than being written into the
            // SQL text.
            var parameters = new SerializableDictionary<string, object>()
                                {
                                    { "@measurementId", measurementId },
                                    { "@paramNameId_LanceLower", ParameterName.LanceLowerLimit },
                                    { "@paramNameId_LanceUpper", ParameterName.LanceUpperLimit }
                                };

            // The column aliases Minimum and Maximum match the two property names of
            // LanceInputRange.
            return dataManager.ExecuteSelectToObject<LanceInputRange>(command, parameters);
        }

        /// <summary>
        /// Lance input range class
        /// </summary>
        internal class LanceInputRange
        {
            /// <summary>
            /// Lance lower limit, used as the inserted lance channel's MinLevel.
            /// </summary>
            public double Minimum { get; set; }
            /// <summary>
            /// Lance upper limit, used as the inserted lance channel's MaxLevel.
            /// </summary>
            public double Maximum { get; set; }
        }
    }
}
