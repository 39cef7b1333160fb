/*
 * Defines the concrete register telegram blocks. Each block pulls one value out of a Level2 data
 * object: a place property, a channel property, a named result, the latest sample, or the
 * measurement timestamp converted to text or numbers. The base class's CheckForChanges calls
 * GetTrackedItem. A returned DataState marks the block with that state, and any other value is
 * passed to SetValue. Each constructor declares the block's value type through ChangeType, and
 * string blocks also set Capacity. Several blocks override ShouldReset to return false, so a
 * telegram reset leaves their last value in place until it is sent.
 */
using System;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks
{
    /// <summary>
    /// Place-level byte block that reports the place error property; the inherited checks make it
    /// read only data whose PlaceId equals this block's PlaceId.
    /// </summary>
    public class ErrorBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public ErrorBlock()
            : base()
        {
            this.ChangeType(TypeCode.Byte);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            // TryGetProperty yields both a state and a value. Any state other than Valid is
            // returned instead of the value, so CheckForChanges clears the tracked item and marks
            // the block with that state.
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceError.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        #endregion

        #region protected properties

        /// <summary>
        /// The base constructor builds Name from ToString, which reads TypeId before this class's
        /// fields are set, so TypeId must stay a constant that depends on no instance state.
        /// </summary>
        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Error; } }

        #endregion
    }

    /// <summary>
    /// Place-level string block for the heat number property, with the same Valid-or-state pattern
    /// as ErrorBlock.
    /// </summary>
    public class HeatNumberBlock : RegisterTelegramPlaceBlock
    {
        public HeatNumberBlock()
            : base()
        {
            this.ChangeType(TypeCode.String);
            // Eight is the character capacity declared for the heat number string.
            this.Capacity = 8;
        }

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceHeatNumber.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.HeatNumber; } }
    }

    /// <summary>
    /// Channel-level byte block; the property lookup is keyed by both the property name and this
    /// block's ChannelId.
    /// </summary>
    public class InfoBlock : RegisterTelegramChannelBlock
    {
        #region constructor

        public InfoBlock()
            : base()
        {
            this.ChangeType(TypeCode.Byte);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            // ChannelId defaults to -1 until it is configured, so an unconfigured block asks for
            // channel -1.
            DataState dataState = data.TryGetProperty(KnownProperties.ChannelInfo.ToString(), ChannelId, out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Info; } }

        #endregion
    }
    
    /// <summary>
    /// Place-level byte block for the bath level EMF info property, which keeps its value across
    /// resets.
    /// </summary>
    public class BathLevelEmfInfoBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public BathLevelEmfInfoBlock()
            : base()
        {
            this.ChangeType(TypeCode.Byte);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceBathLevelEmfInfo.ToString(), out value);

            // Same rule as the other property blocks, written as one expression: the value only
            // when the state is Valid, otherwise the state itself.
            return dataState == DataState.Valid ? value : dataState;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the BathLevelEmfInfo-Block from being reset and thus lose its button-press-value before the value can be written to the anybus.
        /// </summary>
        /// <param name="data">Ignored.</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Returning false replaces the place-matching check, so Reset never clears the tracked
            // item or marks this block Unused, even for data of its own place.
            return false;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.BathLevelEmfInfo; } }

        #endregion
    }

    /// <summary>
    /// Place-level string block that sends the date part of the measurement timestamp as text.
    /// </summary>
    public class MeasurementAsciiDateBlock : RegisterTelegramPlaceBlock
    {
        /// <summary>
        /// The pattern yields eight characters, and Capacity is taken from its length so the two
        /// cannot drift apart.
        /// </summary>
        private const string FORMAT = "ddMMyyyy";
        /// <summary>
        /// A fixed culture keeps digits and calendar independent of the machine's current culture.
        /// </summary>
        private static readonly IFormatProvider FORMAT_PROVIDER = new CultureInfo("en-US");

        #region constructor

        public MeasurementAsciiDateBlock()
            : base()
        {
            this.ChangeType(TypeCode.String);
            this.Capacity = FORMAT.Length;
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceMeasurementTimeStamp.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            // A timestamp property of any other type becomes Invalid instead of causing an
            // exception in the cast.
            if (!(value is DateTime))
            {
                return DataState.Invalid;
            }

            return FormatDateTime((DateTime)value);
        }

        private string FormatDateTime(DateTime dateTime)
        {
            // ToLocalTime converts Utc and Unspecified kinds to local time and leaves Local values
            // as they are. After that, the fifth of March of any year is written as "0503"
            // followed by the four-digit year.
            return dateTime.ToLocalTime().ToString(FORMAT, FORMAT_PROVIDER);
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.MeasurementAsciiDate; } }

        #endregion
    }

    /// <summary>
    /// Place-level string block that sends the time part of the measurement timestamp as six
    /// characters on a 24-hour clock.
    /// </summary>
    public class MeasurementAsciiTimeBlock : RegisterTelegramPlaceBlock
    {
        private const string FORMAT = "HHmmss";
        private static readonly IFormatProvider FORMAT_PROVIDER = new CultureInfo("en-US");

        #region constructor

        public MeasurementAsciiTimeBlock()
            : base()
        {
            this.ChangeType(TypeCode.String);
            this.Capacity = FORMAT.Length;
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceMeasurementTimeStamp.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            if (!(value is DateTime))
            {
                return DataState.Invalid;
            }

            return FormatDateTime((DateTime)value);
        }

        private string FormatDateTime(DateTime dateTime)
        {
            // Like the date block, this converts to local time first, so both text blocks describe
            // the same local instant. For example, 14:05:09 local becomes "140509".
            return dateTime.ToLocalTime().ToString(FORMAT, FORMAT_PROVIDER);
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.MeasurementAsciiTime; } }

        #endregion
    }

    /// <summary>
    /// Place-level UInt16 block that sends the measurement date as whole days elapsed since a fixed
    /// UTC reference date.
    /// </summary>
    public class MeasurementUtcDateBlock : RegisterTelegramPlaceBlock
    {
        private static readonly DateTime REFERENCE_DATE = new DateTime(1990, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);

        #region constructor

        public MeasurementUtcDateBlock()
            : base()
        {
            this.ChangeType(TypeCode.UInt16);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceMeasurementTimeStamp.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            if (!(value is DateTime))
            {
                return DataState.Invalid;
            }

            return FormatDateTime((DateTime)value);
        }

        private UInt16 FormatDateTime(DateTime dateTime)
        {
            // The subtraction uses raw ticks and ignores DateTimeKind, so no UTC conversion
            // happens here. Days truncates toward zero, so 36 hours after the reference gives 1. A
            // negative result or one above 65535 makes Convert.ToUInt16 throw. CheckForChanges
            // catches that and marks the block Invalid.
            return Convert.ToUInt16((dateTime - REFERENCE_DATE).Days);
        }

        /// <summary>
        /// Writes a day count directly through SetValue, bypassing CheckForChanges and the tracked
        /// item. Here an out-of-range date throws to the caller instead of being caught.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            SetValue(FormatDateTime(dateTime));
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.MeasurementUtcDate; } }

        #endregion
    }

    /// <summary>
    /// Place-level UInt32 block that sends the time of day of the measurement as milliseconds since
    /// midnight.
    /// </summary>
    public class MeasurementUtcTimeBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public MeasurementUtcTimeBlock()
            : base()
        {
            this.ChangeType(TypeCode.UInt32);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceMeasurementTimeStamp.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            if (!(value is DateTime))
            {
                return DataState.Invalid;
            }

            return FormatDateTime((DateTime)value);
        }

        private UInt32 FormatDateTime(DateTime dateTime)
        {
            // Uses the stored clock components with no time zone conversion. For example,
            // 01:02:03.004 gives 3,600,000 + 120,000 + 3,000 + 4 = 3,723,004. The largest possible
            // result, 86,399,999, fits in both int arithmetic and UInt32.
            return Convert.ToUInt32(dateTime.Hour * 60 * 60 * 1000
                                    + dateTime.Minute * 60 * 1000
                                    + dateTime.Second * 1000
                                    + dateTime.Millisecond);
        }

        /// <summary>
        /// Direct write path like the date block's SetDateTime; the computation cannot overflow, so
        /// it does not throw for any DateTime.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            SetValue(FormatDateTime(dateTime));
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.MeasurementUtcTime; } }

        #endregion
    }

    /// <summary>
    /// Place-level byte block that sends the place id itself and keeps it across resets.
    /// </summary>
    public class PlaceIdBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public PlaceIdBlock()
            : base()
        {
            this.ChangeType(TypeCode.Byte);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // CheckForChanges calls this only when data.PlaceId equals this block's PlaceId, so
            // the value sent is always the configured place id.
            return data.PlaceId;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the PlaceId-Block from being reset to -1 before the value can be written to the anybus.
        /// </summary>
        /// <param name="data">Ignored.</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Keeps the place id in place across a reset.
            return false;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.PlaceId; } }

        #endregion
    }

    /// <summary>
    /// Place-level byte block for the probe type property; it follows the Valid-or-state pattern
    /// and is never reset.
    /// </summary>
    public class ProbeTypeBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public ProbeTypeBlock()
            : base()
        {
            this.ChangeType(TypeCode.Byte);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceProbeType.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the ProbeType-Block from being reset to -1 before the value can be
        /// written to the anybus.
        /// </summary>
        /// <param name="data">Ignored.</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Keeps the probe type across a reset.
            return false;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.ProbeType; } }

        #endregion
    }

    /// <summary>
    /// Channel-level Single block for the channel resistance property, read with this block's
    /// ChannelId and never reset.
    /// </summary>
    public class ResistanceBlock : RegisterTelegramChannelBlock
    {
        #region constructor

        public ResistanceBlock()
            : base()
        {
            this.ChangeType(TypeCode.Single);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.ChannelResistance.ToString(), ChannelId, out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the channel resistance block from being reset first.
        /// </summary>
        /// <param name="data">Ignored</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Keeps the resistance value across a reset.
            return false;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Resistance; } }

        #endregion
    }

    /// <summary>
    /// Place-level Single block that sends the value of one named result and translates the
    /// result's state into a DataState.
    /// </summary>
    public class ResultBlock : RegisterTelegramPlaceBlock
    {
        #region fields
        
        /// <summary>
        /// Null until configured. With a null name, string.Equals matches only results whose own
        /// Name is null.
        /// </summary>
        private string _resultName;

        #endregion

        #region properties

        public string ResultName
        {
            get { return _resultName; }
            set
            {
                // Notifies listeners only on an actual change, so assigning the same name again
                // raises no event.
                if (_resultName != value)
                {
                    _resultName = value;
                    OnPropertyChanged("ResultName");
                }
            }
        }

        #endregion

        #region constructor

        public ResultBlock()
            : base()
        {
            // Single is the declared value type for the result value.
            this.ChangeType(TypeCode.Single);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // The name comparison ignores case. If several results share a name, the first one
            // wins.
            var result = data.Results.FirstOrDefault(r => string.Equals(r.Name, ResultName, StringComparison.OrdinalIgnoreCase));

            if (result != null)
            {
                // Valid gives the value. BelowRange, Unkown and Error give Unused. AboveRange and
                // Exception give Invalid. Any other state falls through to Unused below.
                switch (result.State)
                {
                    case ResultState.Valid:
                        return result.Value;

                    case ResultState.BelowRange:
                    case ResultState.Unkown:
                        return DataState.Unused;
                    case ResultState.AboveRange:
                        return DataState.Invalid;

                    case ResultState.Error:
                        return DataState.Unused;
                    case ResultState.Exception:
                        return DataState.Invalid;
                }
            }

            // Reached when no result matches the name or its state is not listed above.
            return DataState.Unused;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Result; } }

        #endregion
    }

    /// <summary>
    /// Channel-level Single block that sends the value of the most recent sample. It matches the
    /// sample's channel when the sample type supports that, and otherwise takes the last sample
    /// overall.
    /// </summary>
    public class SampleBlock : RegisterTelegramChannelBlock
    {
        /// <summary>
        /// Remembers whether sample objects can be filtered by ChannelId. Once it becomes false, it
        /// stays false for the life of this block.
        /// </summary>
        private bool _hasChannelNumber = true;

        #region constructor

        public SampleBlock()
            : base()
        {
            this.ChangeType(TypeCode.Single);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            var sample = GetSample(data);

            // With no sample found, the block reports Unused. Value is resolved at run time on
            // whatever type the sample has.
            return sample != null ? sample.Value : (object)DataState.Unused;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the sample block from being reset to -1 before a sample is determined.
        /// </summary>
        /// <param name="level2Data">Ignored</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            // A reset does not clear the last sample value.
            return false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns the last sample in Samples whose dynamic ChannelId equals this block's
        /// ChannelId, or the last sample of any channel once channel matching has failed.
        /// </summary>
        private dynamic GetSample(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            if (_hasChannelNumber)
            {
                try
                {
                    // The lambda runs only when Samples has elements, so an empty list returns
                    // null and keeps the flag true. Any run-time binding failure inside the
                    // lambda, such as a missing ChannelId member, throws RuntimeBinderException.
                    var sample = data.Samples.LastOrDefault(s => ((dynamic)s).ChannelId == this.ChannelId);
                    _hasChannelNumber = true;

                    return sample;
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Clearing the flag first makes the recursive call take the fallback branch,
                    // so it recurses at most once.
                    _hasChannelNumber = false;
                    return GetSample(data);
                }
            }
            else
            {
                // Fallback without channel filtering: any channel's latest sample is used.
                return data.Samples.LastOrDefault();
            }
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Sample; } }

        #endregion
    }

    /// <summary>
    /// Channel-level Single block that sends the SampleIndex of the most recent sample, found by
    /// the same lookup as SampleBlock.
    /// </summary>
    public class SampleIndexBlock : RegisterTelegramChannelBlock
    {
        private bool _hasChannelNumber = true;

        #region constructor

        public SampleIndexBlock()
            : base()
        {
            this.ChangeType(TypeCode.Single);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            var sample = GetSample(data);

            // SampleIndex is also bound at run time. A sample without it throws outside
            // GetSample's catch, and CheckForChanges then marks the block Invalid.
            return sample != null ? sample.SampleIndex : (object)DataState.Unused;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the sample block from being reset to -1 before a sample is determined.
        /// </summary>
        /// <param name="level2Data">Ignored</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data level2Data)
        {
            return false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Identical lookup to SampleBlock.GetSample, with its own flag per block instance.
        /// </summary>
        private dynamic GetSample(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            if (_hasChannelNumber)
            {
                try
                {
                    var sample = data.Samples.LastOrDefault(s => ((dynamic)s).ChannelId == this.ChannelId);
                    _hasChannelNumber = true;

                    return sample;
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // Switches this instance to the unfiltered branch for every later call.
                    _hasChannelNumber = false;
                    return GetSample(data);
                }
            }
            else
            {
                return data.Samples.LastOrDefault();
            }
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.SampleIndex; } }

        #endregion
    }

    /// <summary>
    /// Place-level UInt32 block for the place status property, which keeps its value across resets.
    /// </summary>
    public class StatusBlock : RegisterTelegramPlaceBlock
    {
        #region constructor

        public StatusBlock()
            : base()
        {
            this.ChangeType(TypeCode.UInt32);
        }

        #endregion

        #region base overrides

        protected override object GetTrackedItem(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            object value = null;
            DataState dataState = data.TryGetProperty(KnownProperties.PlaceStatus.ToString(), out value);

            if (dataState != DataState.Valid)
            {
                return dataState;
            }

            return value;
        }

        /// <summary>
        /// Overwrite default behavior to prevent the StatusBlock from being reset first.
        /// </summary>
        /// <param name="data">Ignored</param>
        /// <returns></returns>
        protected override bool ShouldReset(Cynerix.iM2.Level2.DataLayer.Data data)
        {
            // Keeps the status across a reset.
            return false;
        }

        #endregion

        #region protected properties

        public override RegisterTelegramBlockTypes TypeId { get { return RegisterTelegramBlockTypes.Status; } }

        #endregion
    }
}
