/*
 * Exposes the editable settings of one telegram block and its output formats as bindable
 * properties. Assigning TelegramBlock builds the SupportedFormats array from the block's advised
 * formatter types, reusing the block's current format or a matching predefined one before creating
 * a new instance, and then selects the block's current format. The typed properties cast
 * SelectedFormat or TelegramBlock to one concrete type, read or write a single member and raise
 * change notifications. When two properties share one underlying value, both are notified. The
 * edit methods forward to every non-null supported format, and EndEdit first writes the selected
 * format back into the block.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// Edits one telegram block at a time. Most typed properties assume that TelegramBlock or
    /// SelectedFormat is of the matching concrete type. An as-cast of any other type yields null,
    /// and using it throws NullReferenceException.
    /// </summary>
    public class ModelTelegramBlockProperty : ModelBase
    {
        /// <summary>
        /// Set only through the TelegramBlock setter, which also rebuilds _supportedFormats.
        /// </summary>
        private TelegramBlockBase _telegramBlock;
        /// <summary>
        /// One candidate format per advised formatter type, in the order the block returns those
        /// types. Entries can be null when an advised type is not a FormatBase.
        /// </summary>
        private FormatBase[] _supportedFormats;
        /// <summary>
        /// May hold a format of any supported type. The typed Format* properties only work when it
        /// matches their type.
        /// </summary>
        private FormatBase _selectedFormat;      
        private SettingsDetails _settingsDetails;
        /// <summary>
        /// Built lazily by Results and cached for the lifetime of this instance.
        /// </summary>
        private List<EvaluationTypeEntity> _results;
        

        /// <summary>
        /// Starts an edit on every supported format, not only the selected one, so switching
        /// formats during the edit can still be undone.
        /// </summary>
        public override void BeginEdit()
        {
            if (_supportedFormats != null)
            { 
                foreach (var format in _supportedFormats)
                {
                    if (format != null)
                    {
                        format.BeginEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the formats commit, so the block points at the chosen format whether or not
        /// that format was the block's original one. Blocks that are not TelegramBlockBaseFormat
        /// keep their state unchanged.
        /// </summary>
        public override void EndEdit()
        {
            var formatWrapper = _telegramBlock as TelegramBlockBaseFormat;
            if (formatWrapper != null && _selectedFormat != null)
            {
                formatWrapper.Format = _selectedFormat;
            }

            if (_supportedFormats != null)
            { 
                foreach (var format in _supportedFormats)
                {
                    if (format != null)
                    {
                        format.EndEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Reverts every supported format. The block's Format property is only assigned in EndEdit,
        /// so cancelling leaves it as it was.
        /// </summary>
        public override void CancelEdit()
        {
            if (_supportedFormats != null)
            { 
                foreach (var format in _supportedFormats)
                {
                    if (format != null)
                    {
                        format.CancelEdit();
                    }
                }
            }
        }
      
        public bool DoubleTextCeilOnOverflow
        {
            get
            {
                // Valid only while SelectedFormat is a DoubleText.
                return (SelectedFormat as DoubleText).CeilOnOverflow;
            }
            set
            {
                (SelectedFormat as DoubleText).CeilOnOverflow = value;
                OnPropertyChanged("DoubleTextCeilOnOverflow");
            }
        }

        public bool FormatDoubleTextSignCharacterFirst
        {
            get
            {
                return (SelectedFormat as DoubleText).SignCharFirst;
            }
            set
            {
                (SelectedFormat as DoubleText).SignCharFirst = value;
                OnPropertyChanged("FormatDoubleTextSignCharacterFirst");
            }
        } 

        public int FormatDoubleTextNumberOfDecimals
        {
            get
            {
                return (SelectedFormat as DoubleText).NrDecimals;
            }
            set
            {
                (SelectedFormat as DoubleText).NrDecimals = value;
                OnPropertyChanged("FormatDoubleTextNumberOfDecimals");
                // FormatDoubleTextFixedPrecision is derived from NrDecimals, so it is notified
                // too. Setting -1 turns it off.
                OnPropertyChanged("FormatDoubleTextFixedPrecision"); 
            }
        }

        public char FormatDoubleTextPostCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).PostChar;
            }
            set
            {
                (SelectedFormat as DoubleText).PostChar = value;
                OnPropertyChanged("FormatDoubleTextPostCharacter");
            }
        }

        public char FormatDoubleTextDecimalSeperator
        {
            get
            {
                return (SelectedFormat as DoubleText).DecSep;
            }
            set
            {
                (SelectedFormat as DoubleText).DecSep = value;
                OnPropertyChanged("FormatDoubleTextDecimalSeperator");
            }
        }

        public char FormatDoubleTextPreCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).PreChar;
            }
            set
            {
                (SelectedFormat as DoubleText).PreChar = value;
                OnPropertyChanged("FormatDoubleTextPreCharacter");
            }
        }

        public char FormatDoubleTextNegativeSignCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).NegativeSignChar;
            }
            set
            {
                (SelectedFormat as DoubleText).NegativeSignChar = value;
                OnPropertyChanged("FormatDoubleTextNegativeSignCharacter");
            }
        }

        public char FormatDoubleTextUnknownCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).UnknownChar;
            }
            set
            {
                (SelectedFormat as DoubleText).UnknownChar = value;
                OnPropertyChanged("FormatDoubleTextUnknownCharacter");
            }
        }

        public char FormatDoubleTextPositiveSignCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).PositiveSignChar;
            }
            set
            {
                (SelectedFormat as DoubleText).PositiveSignChar = value;
                OnPropertyChanged("FormatDoubleTextPositiveSignCharacter");
            }
        }

        public char FormatDoubleTextErrorCharacter
        {
            get
            {
                return (SelectedFormat as DoubleText).ErrorChar;
            }
            set
            {
                (SelectedFormat as DoubleText).ErrorChar = value;
                OnPropertyChanged("FormatDoubleTextErrorCharacter");
            }
        }

        public bool FormatDoubleTextFixedLengthEnabled
        {
            get
            {
                // FixedLength uses -1 to mean no fixed length. Any value of 0 or more counts as
                // enabled.
                return (SelectedFormat as DoubleText).FixedLength > -1;
            }
            set
            {
                // Enabling resets the length to 5 and disabling resets it to -1, so any length set
                // earlier is lost. For example, FixedLength 12 is disabled to -1 and re-enabled as
                // 5.
                if (!value)
                    (SelectedFormat as DoubleText).FixedLength = -1;
                else
                    (SelectedFormat as DoubleText).FixedLength = 5;
                OnPropertyChanged("FormatDoubleTextFixedLengthEnabled");
                // The length field changed as well, so its bound control must refresh.
                OnPropertyChanged("FormatDoubleTextLength");
            }
        }

        public bool FormatDoubleTextFixedPrecision
        {
            get
            {
                // NrDecimals of -1 means no fixed precision. For example, NrDecimals 0 still
                // counts as fixed and shows no decimals.
                return (SelectedFormat as DoubleText).NrDecimals > -1;
            }
            set
            {
                // Enabling always starts at one decimal, whatever value was held before it was
                // disabled.
                if (!value)
                    (SelectedFormat as DoubleText).NrDecimals = -1;
                else
                    (SelectedFormat as DoubleText).NrDecimals = 1;
                OnPropertyChanged("FormatDoubleTextFixedPrecision");
                OnPropertyChanged("FormatDoubleTextNumberOfDecimals");
            }
        }

        public int FormatDoubleTextLength
        {
            get
            {
                return (SelectedFormat as DoubleText).FixedLength;
            }
            set
            {
                (SelectedFormat as DoubleText).FixedLength = value;
                OnPropertyChanged("FormatDoubleTextLength");
                // Typing a length can cross the -1 boundary, so the enabled flag is re-notified.
                // For example, 3 makes it true and -1 makes it false.
                OnPropertyChanged("FormatDoubleTextFixedLengthEnabled");
            }
        }

        [CLSCompliant(false)]
        public int FormatBinaryByteOrder
        {
            get
            {
                // Exposed as int so it can bind to the int values of the ByteOrders items.
                return (int)(SelectedFormat as NumberBinary).Endianness;
            }
            set
            {
                (SelectedFormat as NumberBinary).Endianness = (Endianness)value;
                OnPropertyChanged("FormatBinaryByteOrder");
            }
        }

        [CLSCompliant(false)]
        public int FormatBinaryErrorByte
        {
            get
            {
                return (SelectedFormat as NumberBinary).ErrorByte;
            }
            set
            {
                (SelectedFormat as NumberBinary).ErrorByte = (byte)value;
                OnPropertyChanged("FormatBinaryErrorByte");
            }
        }

        [CLSCompliant(false)]
        public int FormatBinaryUnknownByte
        {
            get
            {
                return (SelectedFormat as NumberBinary).UnknownByte;
            }
            set
            {
                (SelectedFormat as NumberBinary).UnknownByte = (byte)value;
                OnPropertyChanged("FormatBinaryUnknownByte");
            }
        }
        
        public string FormatDateTimeFormatString
        {
            get
            {
                // Fully qualified because using System brings in System.DateTime, which would make
                // the short name ambiguous.
                return (SelectedFormat as Cynerix.MultilabGlobal.Telegrams.DateTime).FormatString;
            }
            set
            {
                (SelectedFormat as Cynerix.MultilabGlobal.Telegrams.DateTime).FormatString = value;
                OnPropertyChanged("FormatDateTimeFormatString");
            }
        }

        public char FormatDateTimeUnknownCharacter
        {
            get
            {
                return (SelectedFormat as Cynerix.MultilabGlobal.Telegrams.DateTime).UnknownChar;
            }
            set
            {
                (SelectedFormat as Cynerix.MultilabGlobal.Telegrams.DateTime).UnknownChar = value;
                OnPropertyChanged("FormatDateTimeUnknownCharacter");
            }
        }

        public char FormatAsciiPreCharacter
        {
            get
            {
                return (SelectedFormat as Ascii).PreChar;
            }
            set
            {
                (SelectedFormat as Ascii).PreChar = value;
                OnPropertyChanged("FormatAsciiPreCharacter");
            }
        }

        public char FormatAsciiUnknownCharacter
        {
            get
            {
                return (SelectedFormat as Ascii).UnknownChar;
            }
            set
            {
                (SelectedFormat as Ascii).UnknownChar = value;
                OnPropertyChanged("FormatAsciiUnknownCharacter");
            }
        }

        public char FormatAsciiErrorCharacter
        {
            get
            {
                return (SelectedFormat as Ascii).ErrorChar;
            }
            set
            {
                (SelectedFormat as Ascii).ErrorChar = value;
                OnPropertyChanged("FormatAsciiErrorCharacter");
            }
        }

        public bool FormatAsciiFixedLengthEnabled
        {
            get
            {
                // Same -1 sentinel as the DoubleText fixed length.
                return (SelectedFormat as Ascii).FixedLength > -1;
            }
            set
            {
                // Enabling sets a default length of 5 and disabling sets -1.
                if (!value)
                    (SelectedFormat as Ascii).FixedLength = -1;
                else
                    (SelectedFormat as Ascii).FixedLength = 5;
                OnPropertyChanged("FormatAsciiFixedLengthEnabled");
                OnPropertyChanged("FormatAsciiLength");
            }
        }

        public int FormatAsciiLength
        {
            get
            {
                return (SelectedFormat as Ascii).FixedLength;
            }
            set
            {
                (SelectedFormat as Ascii).FixedLength = value;
                OnPropertyChanged("FormatAsciiLength");
            }
        }

        public bool FormatAsciiTruncate
        {
            get
            {
                return (SelectedFormat as Ascii).Truncate;
            }
            set
            {
                (SelectedFormat as Ascii).Truncate = value;
                OnPropertyChanged("FormatAsciiTruncate");
            }
        }
     
        public char BlockControlCharacterSelectedCharacter
        {
            get
            {
                // Valid only while TelegramBlock is a ControlCharBlock.
                return (TelegramBlock as ControlCharBlock).CtrlCharacter;
            }
            set
            {
                (TelegramBlock as ControlCharBlock).CtrlCharacter = value;
                OnPropertyChanged("BlockControlCharacterSelectedCharacter");
            }
        }

        [CLSCompliant(false)]
        public EvaluationBlock.EvaluationChannels[] BlockEvaluationByteChannels
        {
            get
            {
                // Enum.GetValues returns one entry per member name, so members that share a value
                // appear twice. Distinct leaves each value once. A new array is built on every
                // read.
                return Enum.GetValues(typeof(EvaluationBlock.EvaluationChannels))
                    .Cast<EvaluationBlock.EvaluationChannels>()
                    .Distinct()
                    .ToArray();
            }
        }

        public EvaluationBlock.EvaluationChannels BlockEvaluationByteSelectedChannel
        {
            get
            {                
                // Valid only while TelegramBlock is an EvaluationBlock.
                return (TelegramBlock as EvaluationBlock).Channel;
            }
            set
            {
                (TelegramBlock as EvaluationBlock).Channel = value;
                OnPropertyChanged("BlockEvaluationByteSelectedChannel");
            }
        }

        [CLSCompliant(false)]
        public ResistanceBlock.Channels[] Channels
        {
            get
            {
                // Lists the channel values offered to the resistance, samples, sample and
                // sample-index blocks, with duplicates removed as above.
                return Enum.GetValues(typeof(ResistanceBlock.Channels))
                    .Cast<ResistanceBlock.Channels>()
                    .Distinct()
                    .ToArray();
            }
        }

        public ResistanceBlock.Channels BlockResistanceSelectedChannel
        {
            get
            {
                return (TelegramBlock as ResistanceBlock).Channel;
            }
            set
            {
                (TelegramBlock as ResistanceBlock).Channel = value;
                OnPropertyChanged("BlockResistanceSelectedChannel");
            }
        }

        public string BlockTextText
        {
            get
            {
                // Converts between TelegramText and string through explicit conversions that
                // TelegramText must define.
                return (string)(TelegramBlock as TextBlock).Text;
            }
            set
            {
                (TelegramBlock as TextBlock).Text = (TelegramText)value;
                OnPropertyChanged("BlockTextText");
            }
        }

        public int NumberOfSamples
        {
            get
            {
                // Valid only while TelegramBlock is a SamplesBlock.
                return (TelegramBlock as SamplesBlock).NrOfSamples;
            }
            set
            {
                (TelegramBlock as SamplesBlock).NrOfSamples = value;
                OnPropertyChanged("NumberOfSamples");
            }
        }

        public string Seperator
        {
            get
            {
                return (TelegramBlock as SamplesBlock).Seperator;
            }
            set
            {
                (TelegramBlock as SamplesBlock).Seperator = value;
                OnPropertyChanged("Seperator");
            }
        }

        /// <summary>
        /// Belongs to SamplesBlock. SampleSelectedChannel below targets SampleBlock, and a
        /// different block type is needed for each one.
        /// </summary>
        public ResistanceBlock.Channels SamplesSelectedChannel
        {
            get
            {
                return (TelegramBlock as SamplesBlock).Channel;
            }
            set
            {
                (TelegramBlock as SamplesBlock).Channel = value;
                OnPropertyChanged("SamplesSelectedChannel");
            }
        }

        public ResistanceBlock.Channels SampleSelectedChannel
        {
            get
            {
                // Valid only while TelegramBlock is a SampleBlock.
                return (TelegramBlock as SampleBlock).Channel;
            }
            set
            {
                (TelegramBlock as SampleBlock).Channel = value;
                OnPropertyChanged("SampleSelectedChannel");
            }
        }

        public ResistanceBlock.Channels SampleIndexSelectedChannel
        {
            get
            {
                // Valid only while TelegramBlock is a SampleIndexBlock.
                return (TelegramBlock as SampleIndexBlock).Channel;
            }
            set
            {
                (TelegramBlock as SampleIndexBlock).Channel = value;
                OnPropertyChanged("SampleIndexSelectedChannel");
            }
        }

        
        /// <summary>
        /// Cached evaluation types followed by the evaluation type of each formula, in formula
        /// order. For example, 3 cached types and 2 formulas give 5 entries.
        /// </summary>
        public List<EvaluationTypeEntity> Results
        {
            get
            {
                // Built on first read only. SettingsDetails must be set by then, because Formulas
                // dereferences it.
                if (_results == null)
                {
                    // Copies the cached list, so adding the formula types does not change
                    // ServiceCache.EvaluationTypes.
                    _results = new List<EvaluationTypeEntity>(EvaluationTypes);
                    foreach (Formula f in Formulas)
                        _results.Add(f.EvaluationType);
                }
                
                return _results;
            }
        }

        public List<Formula> Formulas
        {
            get
            {
                  // Throws while SettingsDetails is still null.
                  return SettingsDetails.Formulas; 
            }
        }

        public SettingsDetails SettingsDetails
        {
            get
            {
                return _settingsDetails;
            }
            set
            {
                // Assigning the same instance again raises no notification.
                if (_settingsDetails == value)
                    return;
                _settingsDetails = value;
                OnPropertyChanged("SettingsDetails");
            }
        }

        public List<EvaluationTypeEntity> EvaluationTypes
        {
            get
            {
                
                // Read from the shared ServiceCache on every access rather than stored here.
                return ServiceCache.EvaluationTypes;
            }
        }


        [CLSCompliant(false)]
        public FormatBase[] SupportedFormats
        {
            get
            {
                // Null until a TelegramBlock has been assigned.
                return _supportedFormats;
            }
        }

        [CLSCompliant(false)]
        public ObservableCollection<TranslatedItem> ByteOrders
        {
            get
            {
                // A new collection is built on every read. Each item pairs the enum's int value
                // with its member name.
                var enums = Enum.GetValues(typeof(Endianness)).Cast<Endianness>().Distinct().ToList();
                var items = new ObservableCollection<TranslatedItem>();
                enums.ForEach(x => items.Add(new TranslatedItem((int)x, x.ToString())));
                return items;
            }
        }

        [CLSCompliant(false)]
        public ObservableCollection<TranslatedItem> ValueThresholds
        {
            get
            {
                var enums = Enum.GetValues(typeof(Cynerix.MultilabGlobal.Service.General.Enums.ValueThresholds)).Cast<Cynerix.MultilabGlobal.Service.General.Enums.ValueThresholds>().Distinct().ToList();
                var items = new ObservableCollection<TranslatedItem>();
                // Each item's text has the form Enum_ValueThresholds_<member name>, built from the
                // enum type name and the member name.
                enums.ForEach(x => items.Add(new TranslatedItem((int)x, string.Format("Enum_{0}_{1}", typeof(Cynerix.MultilabGlobal.Service.General.Enums.ValueThresholds).Name, x.ToString()))));
                return items;
            }
        }

        [CLSCompliant(false)]
        public FormatBase SelectedFormat
        {
            get
            {                
                return _selectedFormat;
            }
            set
            {
                // Every assignment notifies, even when the value is unchanged.
                _selectedFormat = value;
                OnPropertyChanged("SelectedFormat");

                // Only the byte order is re-notified when the selection changes. Other format
                // properties are not re-notified here.
                if (SelectedFormat is NumberBinary)
                    OnPropertyChanged("FormatBinaryByteOrder");

                // A null selection keeps the parameter area visible. Otherwise the format's own
                // ParamatersVisible flag decides.
                FormatParametersVisible = value == null || value.ParamatersVisible;
            }
        }

        [CLSCompliant(false)]
        public TelegramBlockBase TelegramBlock
        {
            get
            {
                return _telegramBlock;
            }
            set
            {
                // Re-assigning the same block keeps the existing formats and any edits made to
                // them.
                if (_telegramBlock == value)
                    return;

                // The value must not be null, because GetAdvicedFormatters is called on it next.
                _telegramBlock = value;

                // Null for blocks that carry no format. Those blocks always receive newly created
                // format instances.
                var blockWrapper = value as TelegramBlockBaseFormat;
                var formatters = new List<FormatBase>();
                // If the block returns null instead of an array, the pattern fails and
                // _supportedFormats ends up empty.
                if (value.GetAdvicedFormatters() is Type[] f)
                { 
                    foreach (var t in f)
                    {
                        if (t != null)
                        {
                            // Check if format exist
                            var found = false;
                            if (blockWrapper != null)
                            {
                                // IsInstanceOfType also accepts subclasses, so a derived format
                                // satisfies a base advised type. The block's current format is
                                // preferred, so edits apply to the object the block already holds.
                                if (found = t.IsInstanceOfType(blockWrapper.Format))
                                    formatters.Add((value as TelegramBlockBaseFormat).Format);
                                else if (blockWrapper.PredefinedFormats != null)
                                {
                                    // Only reached when the current format did not match. The
                                    // first predefined format of the type wins.
                                    foreach (var formatBase in blockWrapper.PredefinedFormats)
                                    {
                                        if (found = t.IsInstanceOfType(formatBase))
                                        {
                                            formatters.Add(formatBase);
                                            // Stops at the first match so each advised type adds
                                            // at most one entry.
                                            break;
                                        }
                                    }
                                }
                            }

                            // Creates a new instance through the parameterless constructor. For
                            // example, if the advised types are [DoubleText, Ascii], the current
                            // format is Ascii and the predefined formats hold a DoubleText, the
                            // result is [that predefined DoubleText, the current Ascii].
                            if (!found)
                                formatters.Add(Activator.CreateInstance(t) as FormatBase);
                        }
                    }
                }

                // Replaces the whole array, so formats built for the previous block are dropped.
                _supportedFormats = formatters.ToArray();

                // The selected format is the same instance as the block's current format, or null
                // when the block has none. For blocks without a format, SelectedFormat keeps its
                // previous value.
                if (value is TelegramBlockBaseFormat)
                    SelectedFormat = (value as TelegramBlockBaseFormat).Format;

                // Raised after the formats and the selection are updated, so listeners see a
                // consistent state.
                OnPropertyChanged("TelegramBlock");
            }
        }

        public bool FormatParametersVisible
        {
            get
            {
                return _formatParametersVisible;
            }
            set
            {
                _formatParametersVisible = value;
                // Notifies on every assignment, including unchanged values.
                OnPropertyChanged("FormatParametersVisible");
            }
        }

        /// <summary>
        /// Starts true, so the parameters are visible before any format is selected.
        /// </summary>
        private bool _formatParametersVisible = true;
    }
}
