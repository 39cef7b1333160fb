/*
 * Lets a user edit the layout of a register telegram and then produces the encoded telegram
 * string. The constructors store the telegram, work out a starting TypeCode, fill the option
 * lists, and turn each block into one ModelRegisterTelegramEntry that holds its offset, type code
 * and a ResultSelectionItem describing the block. The user then changes ByteOrder, TypeCode and
 * each entry's SelectedItem. GetRegisterTelegramString walks the original blocks by index next to
 * TelegramEntries, creates new blocks or reuses old ones, and encodes the result. TelegramEntries
 * therefore has to keep the same length and order as the original block collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// The _registerTelegram field is shared by every method: the constructors and Initialize read
    /// its blocks and byte order, and GetRegisterTelegramString reads it again as the template to
    /// clone and rebuild.
    /// </summary>
    public class ViewModelRegisterTelegram : ViewModelBase
    {
        /// <summary>
        /// Builds an editable view. The starting TypeCode comes from the first ResultBlock, or from
        /// the first other adjustable block if the converted telegram has none.
        /// </summary>
        public ViewModelRegisterTelegram(Register register)
        {
            // The field has to be assigned first because GetInitialTypeCode and Initialize both
            // read _registerTelegram.
            _registerTelegram = register.Convert();
            // The field is written directly rather than through the TypeCode setter, because the
            // setter loops over TelegramEntries, which is still null at this point and would
            // throw.
            _typeCode = GetInitialTypeCode();
            Initialize();

            // Passing false lets each entry's editability follow its block type instead of being
            // forced to ReadOnly.
            TelegramEntries =
                new ObservableCollection<ModelRegisterTelegramEntry>(
                    ToModelRegisterTelegramEntry(_registerTelegram, false));
        }

        /// <summary>
        /// With readOnly set, every entry becomes ReadOnly. _typeCode starts from the telegram's
        /// blocks, as in the other constructor.
        /// </summary>
        public ViewModelRegisterTelegram(RegisterTelegram register, bool readOnly)
        {
            _registerTelegram = register;
            _typeCode = GetInitialTypeCode();
            Initialize();
            // The entries are built last, after the option lists exist, so nothing here depends on
            // TelegramEntries before it is assigned.
            TelegramEntries =
                new ObservableCollection<ModelRegisterTelegramEntry>(
                    ToModelRegisterTelegramEntry(_registerTelegram, readOnly));
        }

        /// <summary>
        /// A ResultBlock is looked for first, so its type code wins even when another block comes
        /// before it. For example, [StatusBlock, SampleBlock(Int32), ResultBlock(Single)] gives
        /// Single.
        /// </summary>
        private TypeCode GetInitialTypeCode()
        {
            var block = _registerTelegram.DataCollection.FirstOrDefault(b => b is ResultBlock)
                        ?? _registerTelegram.DataCollection.FirstOrDefault(b =>
                            b is ResistanceBlock || b is SampleIndexBlock || b is SampleBlock);
            // If no block matches, or the block found is not a DataItem, the result is
            // default(TypeCode), which is TypeCode.Empty and matches neither of the entries in
            // TypeCodeOptions.
            return (block as DataItem)?.TypeCode ?? default(TypeCode);
        }

        private void Initialize()
        {
            // This assignment goes through the property setter, so a change notification is
            // raised.
            ByteOrder = _registerTelegram.DataCollection.ByteOrder;
            AvailableResults = BuildAvailableResults();
            // Four fixed choices, for places 0 and 1. Their labels show PlaceId + 1, so PlaceId 0
            // is labelled P1.
            AvailablePlaceIdOrInfoBlockItems = new[]
            {
                new ResultSelectionItem
                {
                    PlaceId = 0,
                    Description = LocalizationManager.GetTranslatedText(BlockTypes.PlaceIdBlock.ToString()) + " P1",
                    BlockType = BlockTypes.PlaceIdBlock
                },
                new ResultSelectionItem
                {
                    PlaceId = 0,
                    ChannelNumber = 0,
                    Description = LocalizationManager.GetTranslatedText(BlockTypes.BathLevelEmfInfoBlock.ToString()) +
                                  " P1",
                    BlockType = BlockTypes.BathLevelEmfInfoBlock
                },
                new ResultSelectionItem
                {
                    PlaceId = 1,
                    Description = LocalizationManager.GetTranslatedText(BlockTypes.PlaceIdBlock.ToString()) + " P2",
                    BlockType = BlockTypes.PlaceIdBlock
                },
                new ResultSelectionItem
                {
                    PlaceId = 1,
                    ChannelNumber = 0,
                    Description = LocalizationManager.GetTranslatedText(BlockTypes.BathLevelEmfInfoBlock.ToString()) +
                                  " P2",
                    BlockType = BlockTypes.BathLevelEmfInfoBlock
                }
            };
            // Each byte order value is paired with its translated label; LittleEndian is labelled
            // as low byte first.
            ByteOrderOptions = new[]
            {
                new KeyValuePair<ByteOrder, string>(ByteOrder.LittleEndian,
                    LocalizationManager.GetTranslatedText("LowByteFirst")),
                new KeyValuePair<ByteOrder, string>(ByteOrder.BigEndian,
                    LocalizationManager.GetTranslatedText("HighByteFirst"))
            };
            // Only Single and Int32 are offered as result data types.
            TypeCodeOptions = new[]
            {
                new KeyValuePair<TypeCode, string>(TypeCode.Single,
                    LocalizationManager.GetTranslatedText("FloatBinary")),
                new KeyValuePair<TypeCode, string>(TypeCode.Int32,
                    LocalizationManager.GetTranslatedText("IntegerBinary"))
            };
        }

        /// <summary>
        /// The choices for adjustable entries, built by BuildAvailableResults.
        /// </summary>
        public ResultSelectionItem[] AvailableResults { get; set; }
        /// <summary>
        /// The choices for PlaceId and bath-level entries, set in Initialize.
        /// </summary>
        public ResultSelectionItem[] AvailablePlaceIdOrInfoBlockItems { get; set; }

        public ObservableCollection<ModelRegisterTelegramEntry> TelegramEntries { get; set; }

        public KeyValuePair<ByteOrder, string>[] ByteOrderOptions { get; set; }
        public KeyValuePair<TypeCode, string>[] TypeCodeOptions { get; set; }
        /// <summary>
        /// Changing the byte order only raises a notification; the value is applied to blocks when
        /// GetRegisterTelegramString rebuilds them.
        /// </summary>
        public ByteOrder ByteOrder {
            get => _byteOrder;
            set
            {
                _byteOrder = value;
                OnPropertyChanged(() => ByteOrder);
            }
        }

        public TypeCode TypeCode
        {
            get { return _typeCode; }
            // Changing the type code also pushes the new value onto every entry flagged
            // IsAdjustableResultBlock. PlaceId, bath-level and status entries keep their own type
            // code.
            set
            {
                _typeCode = value;
                OnPropertyChanged(() => TypeCode);
                foreach (var modelRegisterTelegramEntry in TelegramEntries)
                    if (modelRegisterTelegramEntry.IsAdjustableResultBlock)
                        modelRegisterTelegramEntry.TypeCode = value;
            }
        }

        public bool ShowByteOrder { get; set; }
        public bool ShowResultDataType { get; set; }

        /// <summary>
        /// Each evaluation type name and each application formula name is listed twice, once for
        /// PlaceId 0 and once for PlaceId 1. Ten fixed sample, resistance and sample-index items
        /// are added, and everything is sorted by Description. Duplicate names give duplicate
        /// items. The method reads CurrentEditedSetViewModel.Model, so that must already be
        /// populated.
        /// </summary>
        private ResultSelectionItem[] BuildAvailableResults()
        {
            var formulas = Utils.GetEvaluationTypes();
            var appFormulas = CurrentEditedSetViewModel.Model.ApplicationFormulasModel.ApplicationFormulas;
            // P{1} interpolates the literal 1, so formula "Cu" becomes "Cu P1" with PlaceId 0.
            // This is the same text GetName builds from a ResultBlock as PlaceId + 1.
            var resultsChannel1 = formulas.Select(e => e.Name).Concat(appFormulas.Select(f => f.Name))
                .Select(s => new ResultSelectionItem
                {
                    PlaceId = 0,
                    Description = $"{s} P{1}",
                    ResultName = s,
                    BlockType = BlockTypes.ResultBlock
                }).ToArray();
            var resultsChannel2 = formulas.Select(e => e.Name).Concat(appFormulas.Select(f => f.Name))
                .Select(s => new ResultSelectionItem
                {
                    PlaceId = 1,
                    Description = $"{s} P{2}",
                    ResultName = s,
                    BlockType = BlockTypes.ResultBlock
                }).ToArray();
            // The sample-index block is offered only on channel 0 for each place, while sample and
            // resistance blocks are offered on channels 0 and 1.
            var additionalItems = new[]
            {
                new ResultSelectionItem {BlockType = BlockTypes.SampleBlock, PlaceId = 0, ChannelNumber = 0},
                new ResultSelectionItem {BlockType = BlockTypes.SampleBlock, PlaceId = 0, ChannelNumber = 1},
                new ResultSelectionItem {BlockType = BlockTypes.ResistanceBlock, PlaceId = 0, ChannelNumber = 0},
                new ResultSelectionItem {BlockType = BlockTypes.ResistanceBlock, PlaceId = 0, ChannelNumber = 1},
                new ResultSelectionItem {BlockType = BlockTypes.SampleIndexBlock, PlaceId = 0, ChannelNumber = 0},
                new ResultSelectionItem {BlockType = BlockTypes.SampleBlock, PlaceId = 1, ChannelNumber = 0},
                new ResultSelectionItem {BlockType = BlockTypes.SampleBlock, PlaceId = 1, ChannelNumber = 1},
                new ResultSelectionItem {BlockType = BlockTypes.ResistanceBlock, PlaceId = 1, ChannelNumber = 0},
                new ResultSelectionItem {BlockType = BlockTypes.ResistanceBlock, PlaceId = 1, ChannelNumber = 1},
                new ResultSelectionItem {BlockType = BlockTypes.SampleIndexBlock, PlaceId = 1, ChannelNumber = 0}
            };
            // Descriptions come from TranslateBlock with a channel number, for example "<Sample>
            // P2 CH1" for PlaceId 1, ChannelNumber 1. The channel number is not shifted by one.
            foreach (ResultSelectionItem r in additionalItems)
                r.Description = TranslateBlock(r.BlockType, r.PlaceId, r.ChannelNumber);
            // The sort runs on translated text, so the order of the list depends on the current
            // language.
            ResultSelectionItem[] results = resultsChannel1.Concat(resultsChannel2).Concat(additionalItems)
                .OrderBy(i => i.Description).ToArray();
            return results;
        }

        /// <summary>
        /// Creates one entry per block, in collection order, with the offset taken from the
        /// collection.
        /// </summary>
        private ModelRegisterTelegramEntry[] ToModelRegisterTelegramEntry(RegisterTelegram registerTelegram,
            bool readOnly)
        {
            var returnList = new List<ModelRegisterTelegramEntry>();
            foreach (var block in registerTelegram.DataCollection)
            {
                var blockType = GetBlockType(block);
                // These four block types are the ones GetRegisterTelegramString rebuilds with the
                // view model's TypeCode. That is why they are flagged as adjustable.
                var isResultOrAdjustableBlock = blockType == BlockTypes.ResistanceBlock ||
                                                blockType == BlockTypes.SampleIndexBlock ||
                                                blockType == BlockTypes.SampleBlock ||
                                                blockType == BlockTypes.ResultBlock;
                var isSelectablePlaceOrBathInfoblock = blockType == BlockTypes.PlaceIdBlock || blockType == BlockTypes.BathLevelEmfInfoBlock;
                // ReadOnly is the default, so status blocks and unrecognised blocks stay
                // read-only. When readOnly is set it wins over any block type.
                var telegramEntryType = TelegramEntryType.ReadOnly;
                if (readOnly)
                    telegramEntryType = TelegramEntryType.ReadOnly;
                else if (isResultOrAdjustableBlock)
                    telegramEntryType = TelegramEntryType.ResultBlock;
                else if (isSelectablePlaceOrBathInfoblock)
                    telegramEntryType = TelegramEntryType.PlaceAndInfoBlock;
                // IsAdjustableResultBlock is set even in read-only mode, so the TypeCode setter
                // still updates these entries. TypeCode stays null for blocks that are not
                // RegisterTelegramBlock.
                returnList.Add(new ModelRegisterTelegramEntry
                {
                    Offset = registerTelegram.DataCollection.GetOffset(block),
                    TypeCode = (block as RegisterTelegramBlock)?.TypeCode,
                    IsAdjustableResultBlock = isResultOrAdjustableBlock,
                    TelegramEntryType = telegramEntryType,
                    SelectedItem = GetName(block)
                });
            }

            return returnList.ToArray();
        }

        /// <summary>
        /// Cases are tested top to bottom, so the RegisterTelegramPlaceBlock case only catches
        /// place blocks that none of the earlier, more specific cases matched.
        /// </summary>
        private ResultSelectionItem GetName(DataObjectBase dataObjectBase)
        {
            switch (dataObjectBase)
            {
                case ResistanceBlock resistanceBlock:
                    return new ResultSelectionItem
                    {
                        Description = TranslateBlock(BlockTypes.ResistanceBlock, resistanceBlock.PlaceId,
                            resistanceBlock.ChannelId),
                        ChannelNumber = resistanceBlock.ChannelId,
                        PlaceId = resistanceBlock.PlaceId,
                        BlockType = BlockTypes.ResistanceBlock
                    };
                case SampleBlock sampleBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            TranslateBlock(BlockTypes.SampleBlock, sampleBlock.PlaceId, sampleBlock.ChannelId),
                        ChannelNumber = sampleBlock.ChannelId,
                        PlaceId = sampleBlock.PlaceId,
                        BlockType = BlockTypes.SampleBlock
                    };
                // The description always uses channel 0, while ChannelNumber keeps the block's
                // real ChannelId. This matches the single sample-index item per place in
                // AvailableResults.
                case SampleIndexBlock sampleIndexBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            TranslateBlock(BlockTypes.SampleIndexBlock, sampleIndexBlock.PlaceId, 0),
                        ChannelNumber = sampleIndexBlock.ChannelId,
                        PlaceId = sampleIndexBlock.PlaceId,
                        BlockType = BlockTypes.SampleIndexBlock
                    };
                // No channel is passed, so the label ends in just the place, for example "... P1".
                case StatusBlock statusBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            TranslateBlock(BlockTypes.StatusBlock, statusBlock.PlaceId),
                        PlaceId = statusBlock.PlaceId,
                        BlockType = BlockTypes.StatusBlock
                    };
                // ResultName is shown untranslated and the place is shifted by one. This
                // reproduces exactly the Description that BuildAvailableResults gives the same
                // result.
                case ResultBlock resultBlock:
                    return new ResultSelectionItem
                    {
                        Description = $"{resultBlock.ResultName} P{resultBlock.PlaceId + 1}",
                        PlaceId = resultBlock.PlaceId,
                        ResultName = resultBlock.ResultName,
                        BlockType = BlockTypes.ResultBlock
                    };
                case PlaceIdBlock placeIdBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            TranslateBlock(BlockTypes.PlaceIdBlock, placeIdBlock.PlaceId),
                        PlaceId = placeIdBlock.PlaceId,
                        BlockType = BlockTypes.PlaceIdBlock
                    };
                case BathLevelEmfInfoBlock bathLevelEmfInfoBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            TranslateBlock(BlockTypes.BathLevelEmfInfoBlock, bathLevelEmfInfoBlock.PlaceId),
                        PlaceId = bathLevelEmfInfoBlock.PlaceId,
                        BlockType = BlockTypes.BathLevelEmfInfoBlock
                    };
                // PlaceId is not copied into the item, and BlockType Default sends this slot down
                // the reuse path in GetRegisterTelegramString.
                case RegisterTelegramPlaceBlock registerTelegramPlaceBlock:
                    return new ResultSelectionItem
                    {
                        Description =
                            $"{LocalizationManager.GetTranslatedText(dataObjectBase.GetType().Name)} P{registerTelegramPlaceBlock.PlaceId + 1}",
                        BlockType = BlockTypes.Default
                    };
                // A name ending in 1 or 2 has that digit removed, the rest translated, and the
                // digit appended again. For example, "Temperature2" is looked up as "Temperature";
                // if that returns "Temp", the label is "Temp2". An empty Name gives '\0' from
                // LastOrDefault and skips this step.
                default:
                    string name = null;
                    char lastChar = dataObjectBase.Name.LastOrDefault();
                    if (lastChar == '1' || lastChar == '2')
                    {
                        var translatedName = LocalizationManager.GetTranslatedText(dataObjectBase.Name.Substring(0, dataObjectBase.Name.Length - 1));
                        // A translation that starts with "[" is treated as not found, so the code
                        // falls back to the type name.
                        if (!translatedName.StartsWith("["))
                            name = translatedName + lastChar;
                    }
                    if (name == null)
                    {
                        // The type name is used as the label, except for plain DataItem instances
                        // (checked ignoring case), whose full Name is translated instead.
                        name = dataObjectBase.GetType().Name;
                        if (name.Equals("dataitem", StringComparison.CurrentCultureIgnoreCase))
                            name = LocalizationManager.GetTranslatedText(dataObjectBase.Name);
                    }
                    return new ResultSelectionItem
                    {
                        Description =
                            $"{name}",
                        BlockType = BlockTypes.Default
                    };
            }
        }

        /// <summary>
        /// The block type name is translated, and places are shifted by one. For example,
        /// (ResistanceBlock, 1, 0) gives "&lt;Resistance&gt; P2 CH0"; with channelId null the " CH"
        /// part is left out.
        /// </summary>
        private string TranslateBlock(BlockTypes blockType, int placeId, int? channelId = null)
        {
            return channelId != null
                ? $"{LocalizationManager.GetTranslatedText(blockType.ToString())} P{placeId + 1} CH{channelId}"
                : $"{LocalizationManager.GetTranslatedText(blockType.ToString())} P{placeId + 1}";
        }

        /// <summary>
        /// Mirrors the type cases in GetName, with the first match winning.
        /// RegisterTelegramPlaceBlock and any other type map to Default.
        /// </summary>
        private BlockTypes GetBlockType(DataObjectBase dataObjectBase)
        {
            if (dataObjectBase is ResistanceBlock)
                return BlockTypes.ResistanceBlock;
            if (dataObjectBase is SampleIndexBlock)
                return BlockTypes.SampleIndexBlock;
            if (dataObjectBase is SampleBlock)
                return BlockTypes.SampleBlock;
            if (dataObjectBase is ResultBlock)
                return BlockTypes.ResultBlock;
            if (dataObjectBase is StatusBlock)
                return BlockTypes.StatusBlock;
            if (dataObjectBase is BathLevelEmfInfoBlock)
                return BlockTypes.BathLevelEmfInfoBlock;
            if (dataObjectBase is PlaceIdBlock)
                return BlockTypes.PlaceIdBlock;
            return BlockTypes.Default;
        }

        /// <summary>
        /// Rebuilds the block list from the entries and returns the encoded telegram.
        /// origDataObjects is captured before the clone's collection is replaced, because status and
        /// unrecognised slots reuse those objects.
        /// </summary>
        public string GetRegisterTelegramString()
        {
            // The snapshot is indexed in step with TelegramEntries[i]; if there are fewer entries
            // than blocks, the loop throws.
            var origDataObjects = _registerTelegram.DataCollection.ToArray();
            // Working on a clone leaves _registerTelegram's collection in place, so the method can
            // be called again with the same starting blocks.
            var registerTelegram = _registerTelegram.Clone();
            // A fresh, empty collection is filled in entry order, and the chosen ByteOrder becomes
            // the collection's byte order.
            registerTelegram.DataCollection = new RegisterTelegramBlockCollection
                {Capacity = 128, ByteOrder = ByteOrder, IsCollating = false, ByteSwappingMode = ByteSwappingMode.None, IsGuarding = false};
            for (int i = 0; i < origDataObjects.Length; i++)
            {
                var entry = TelegramEntries[i];
                DataObjectBase dataObject;
                if (entry.SelectedItem.BlockType == BlockTypes.ResistanceBlock)
                {
                    // Each new block gets a GUID-based name so that names do not collide. It takes
                    // the view model's TypeCode, not the entry's.
                    dataObject = new ResistanceBlock
                    {
                        Name = $"Resistance_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        ChannelId = entry.SelectedItem.ChannelNumber,
                        TypeCode = TypeCode
                    };
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.SampleIndexBlock)
                {
                    dataObject = new SampleIndexBlock
                    {
                        Name = $"SampleIndex_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        ChannelId = entry.SelectedItem.ChannelNumber,
                        TypeCode = TypeCode
                    };
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.SampleBlock)
                {
                    dataObject = new SampleBlock
                    {
                        Name = $"Sample_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        ChannelId = entry.SelectedItem.ChannelNumber,
                        TypeCode = TypeCode
                    };
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.ResultBlock)
                {
                    dataObject = new ResultBlock
                    {
                        Name = $"Result_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        TypeCode = TypeCode,
                        ResultName = entry.SelectedItem.ResultName
                    };
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.StatusBlock)
                {
                    // Status slots keep the original object at this index and are forced to
                    // big-endian, whatever ByteOrder was chosen.
                    dataObject = origDataObjects[i];
                    dataObject.ByteOrder = ByteOrder.BigEndian;
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.PlaceIdBlock)
                {
                    // PlaceId blocks are always encoded as a single byte.
                    dataObject = new PlaceIdBlock
                    {
                        Name = $"PlaceId_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        TypeCode = System.TypeCode.Byte
                    };
                }
                else if (entry.SelectedItem.BlockType == BlockTypes.BathLevelEmfInfoBlock)
                {
                    // Bath-level info blocks are also fixed to a single byte.
                    dataObject = new BathLevelEmfInfoBlock
                    {
                        Name = $"BathLevelEmfInfoByte_{Guid.NewGuid()}",
                        ByteOrder = ByteOrder,
                        PlaceId = entry.SelectedItem.PlaceId,
                        TypeCode = System.TypeCode.Byte
                    };
                }
                else
                {
                    // Any other selection reuses the original object at this index and takes the
                    // chosen byte order.
                    dataObject = origDataObjects[i];
                    dataObject.ByteOrder = ByteOrder;
                }

                registerTelegram.DataCollection.Add(dataObject);
            }

            // Every StatusBlock in the new collection is set to big-endian again, including any
            // that came through the reuse branch. ToList takes the snapshot before the loop sets
            // values.
            foreach (var c in registerTelegram.DataCollection
                .Where(c => c is StatusBlock)
                .ToList())
            {
                c.ByteOrder = ByteOrder.BigEndian;
            }

            // Value is only read after ConstructValue has encoded the new blocks.
            registerTelegram.ConstructValue();
            return registerTelegram.Value;
        }

        /// <summary>
        /// Only the entries are checked, so a change made only to this view model's ByteOrder is
        /// not reported here.
        /// </summary>
        public bool RegisterTelegramHasChanges => TelegramEntries.Any(t => t.IsChanged);
        /// <summary>
        /// Never reassigned after construction; GetRegisterTelegramString builds its output from a
        /// clone of this telegram.
        /// </summary>
        private readonly RegisterTelegram _registerTelegram;
        private ByteOrder _byteOrder;
        private TypeCode _typeCode;
    }
}
