/*
 * Builds fixed register telegram layouts: a 128-byte input with two places of strings and floats
 * and an optional lance integer, a 40-byte header input, and QuiK-Tap input and output telegrams.
 * Each factory creates a RegisterTelegram with its block collection configured up front, then adds
 * blocks in wire order. The input factories use the private Add*Block helpers, each of which
 * creates a typed DataItem, sets its byte width, and appends it or places it at an explicit
 * offset. The QuiK-Tap output factory adds measurement-specific blocks directly. Three factories
 * reapply the byte order and validate the collection, and all but the 40-byte one finally set each
 * block's byte order explicitly.
 */
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Utils;
using System;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Extensions
{
    /// <summary>
    /// Static functions to create new <see cref="RegisterTelegram"/> objects (fixed protocol definition).
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// The pattern of moving "customer independent" <see cref="RegisterTelegram"/> definitions
    /// for creation completely to core code follows the OPC server definition where this kind
    /// of object creation has to be done for each "customer independent" protocol settings.
    /// </para>
    /// <para>
    /// This works well only if each field ist defined independent from other configuration.
    /// The result blocks would depend on the measurement program settings. These blocks must be
    /// edited after the <see cref="RegisterTelegram"/> object is created.
    /// </para>
    /// </remarks>
    public static class RegisterTelegramExtensions
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RegisterTelegram"/> class
        /// with a fixed input protocol defintion (128 bytes always used.)
        /// </summary>
        /// <param name="byteOrder">Net type of telegram.</param>
        /// <param name="includeLanceInput">Indicates if lance field should be included.</param>
        /// <returns>
        /// A new instance of this class.
        /// </returns>
        public static RegisterTelegram CreateFixedRegisterInput(ByteOrder byteOrder, bool includeLanceInput)
        {
            // Total register size in bytes; the blocks below end at byte 120 of it.
            int capacity = 128;
            // The nested initializer has no "new", so it sets properties on the DataCollection
            // instance that RegisterTelegram already holds rather than replacing it.
            var telegram = new RegisterTelegram
            {
                Name = "Fixed Input Telegram 128 Bytes 2 Places (8 reserved bytes PLC)",
                DataCollection =
                {
                    ByteOrder = byteOrder,
                    ByteSwappingMode = ByteSwappingMode.None,
                    Capacity = capacity,
                    IsCollating = false,
                    IsGuarding = true,
                }
            };

            // Four 8-byte strings fill bytes 0 to 31 for place 1.
            AddStringBlock(telegram, "Heatnumber1", 8);
            AddStringBlock(telegram, "Date1", 8);
            AddStringBlock(telegram, "Time1", 8);
            AddStringBlock(telegram, "PresetName1", 8);
            // The optional 4-byte lance integer follows at bytes 32 to 35, and only when
            // requested.
            if (includeLanceInput)
            {
                AddIntegerBlock(telegram, "Lance1", 4);
            }
            // The explicit offset 36 pins the first float right after the 32 string bytes plus 4
            // lance bytes. It stays at 36 when Lance1 is left out, so the float positions do not
            // depend on includeLanceInput.
            AddFloatBlock(telegram, "VAR1_1", 36);
            // The remaining floats have no offset and follow one after another at 4 bytes each:
            // six floats cover bytes 36 to 59.
            AddFloatBlock(telegram, "VAR2_1");
            AddFloatBlock(telegram, "VAR3_1");
            AddFloatBlock(telegram, "VAR4_1");
            AddFloatBlock(telegram, "VAR5_1");
            AddFloatBlock(telegram, "VAR6_1");

            // Place 2 starts at offset 60, directly after place 1's last float (36 + 6 × 4 = 60),
            // and repeats the same layout.
            AddStringBlock(telegram, "Heatnumber2", 8, 60);
            AddStringBlock(telegram, "Date2", 8);
            AddStringBlock(telegram, "Time2", 8);
            AddStringBlock(telegram, "PresetName2", 8);
            // Lance2 would occupy bytes 92 to 95, after place 2's strings (60 + 32 = 92).
            if (includeLanceInput)
            {
                AddIntegerBlock(telegram, "Lance2", 4);
            }
            // Offset 96 again fixes the float start regardless of lance. Six floats end at byte
            // 120, which leaves 8 of the 128 bytes free.
            AddFloatBlock(telegram, "VAR1_2", 96);
            AddFloatBlock(telegram, "VAR2_2");
            AddFloatBlock(telegram, "VAR3_2");
            AddFloatBlock(telegram, "VAR4_2");
            AddFloatBlock(telegram, "VAR5_2");
            AddFloatBlock(telegram, "VAR6_2");

            // Reapplies the collection's own byte order now that all blocks exist, then validates
            // the finished layout before it is handed out.
            telegram.DataCollection.SetByteOrder(telegram.DataCollection.ByteOrder);
            telegram.DataCollection.ValidateInvariant();

            // Sets each block's byte order to the caller's value as a final step, after
            // validation.
            foreach (var block in telegram.DataCollection)
            {
                block.ByteOrder = byteOrder;
            }

            return telegram;
        }
        /// <summary>
        /// Creates a new instance of the <see cref="RegisterTelegram"/> class
        /// with a fixed input protocol defintion (128 bytes always used.)
        /// </summary>
        /// <returns>
        /// A new instance of this class.
        /// </returns>
        public static RegisterTelegram CreateFixedTelegramInput()
        {
            // The capacity is 128 bytes, although the blocks below use only the first 40.
            int capacity = 128;
            // Unlike CreateFixedRegisterInput, the byte order here is fixed to NetInt16Float and
            // is not taken from a parameter.
            var telegram = new RegisterTelegram
            {
                Name = "40 Bytes input telegram (Protocol 2)",
                DataCollection =
                {
                    ByteOrder = ByteOrder.NetInt16Float,
                    ByteSwappingMode = ByteSwappingMode.None,
                    Capacity = capacity,
                    IsCollating = false,
                    IsGuarding = true,
                }
            };

            // Block widths add up to 3 + 2 + 2 + 1 + 4 × 8 = 40 bytes, all appended in sequence
            // without explicit offsets.
            AddStringBlock(telegram, "Header", 3);
            AddStringBlock(telegram, "Protocol", 2);
            AddIntegerBlock(telegram, "StatusFlags", 2);
            AddStringBlock(telegram, "Station", 1);
            AddStringBlock(telegram, "Heatnumber", 8);
            AddStringBlock(telegram, "Date", 8);
            AddStringBlock(telegram, "Time", 8);
            AddStringBlock(telegram, "Preset", 8);

            // Same finishing steps as the 128-byte input, but there is no later loop that sets
            // each block's byte order.
            telegram.DataCollection.SetByteOrder(telegram.DataCollection.ByteOrder);
            telegram.DataCollection.ValidateInvariant();

            return telegram;
        }

        /// <summary>
        /// Builds the QuiK-Tap input layout at a fixed NetInt16Float byte order and returns a new
        /// telegram on every call.
        /// </summary>
        public static RegisterTelegram CreateQuikTapInputTelegram()
        {
            ByteOrder netInt16Float = ByteOrder.NetInt16Float;

            // Here a new RegisterTelegramBlockCollection replaces the telegram's default
            // collection instead of configuring the existing one.
            var telegram = new RegisterTelegram
            {
                Name = "QuiK-Tap register input",
                DataCollection = new RegisterTelegramBlockCollection
                {
                    ByteOrder = netInt16Float,
                    ByteSwappingMode = ByteSwappingMode.None,
                    Capacity = 128,
                    IsCollating = false,
                    IsGuarding = true,
                }
            };
            // Capacity is assigned again after construction, with the same 128 bytes as in the
            // initializer.
            telegram.DataCollection.Capacity = 128;
            // The date is a 2-byte unsigned value and the time a 4-byte unsigned value, so bytes 0
            // to 5.
            AddUnsignedShortBlock(telegram, "DATE (days since 1/1/1990)");
            AddUnsignedIntegerBlock(telegram, "TIME (ms after midnight)");
            // Uses the helper's default capacity of 8 bytes.
            AddStringBlock(telegram, "Heatnumber");
            AddStringBlock(telegram, "Probetype", 1);
            AddByteBlock(telegram, "Quik-Tap State");
            AddStringBlock(telegram, "Preset_Name");
            AddStringBlock(telegram, "Spare1", 6);
            AddByteBlock(telegram, "RowNumber");
            AddStringBlock(telegram, "Spare2", 1);
            // Widths before this block add up to 2 + 4 + 8 + 1 + 1 + 8 + 6 + 1 + 1 = 32, so offset
            // 32 pins RowCounter where sequential placement would also put it.
            AddIntegerBlock(telegram, "RowCounter", 4, 32);
            // The 2-byte drop count follows RowCounter at bytes 36 to 37.
            AddShortBlock(telegram, "NumberOfDrops");

            telegram.DataCollection.SetByteOrder(telegram.DataCollection.ByteOrder);
            telegram.DataCollection.ValidateInvariant();

            // As in CreateFixedRegisterInput, every block gets the telegram's byte order after
            // validation.
            foreach (var block in telegram.DataCollection)
            {
                block.ByteOrder = netInt16Float;
            }

            return telegram;
        }

        /// <summary>
        /// Builds the QuiK-Tap output layout from measurement-specific block types rather than
        /// plain DataItems, so their widths come from those block classes.
        /// </summary>
        public static RegisterTelegram CreateQuikTapOutputTelegram()
        {
            ByteOrder netInt16Float = ByteOrder.NetInt16Float;

            var telegram = new RegisterTelegram
            {
                Name = "QuiK-Tap register output",
                DataCollection = new RegisterTelegramBlockCollection
                {
                    ByteOrder = netInt16Float,
                    ByteSwappingMode = ByteSwappingMode.None,
                    Capacity = 128,
                    IsCollating = false,
                    IsGuarding = true,
                }
            };
            telegram.DataCollection.Capacity = 128;

            telegram.DataCollection.Add(new MeasurementUtcDateBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                Name = "DATE (days since 1/1/1990)"
            });
            telegram.DataCollection.Add(new MeasurementUtcTimeBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                Name = "TIME (ms after midnight)"
            });
            // HeatNumberBlock gets an explicit 8-byte capacity. No byte order is set here; the
            // loop at the end assigns one.
            telegram.DataCollection.Add(new HeatNumberBlock
            {
                PlaceId = 0,
                Capacity = 8,
                Name = "Heatnumber",
            });
            telegram.DataCollection.Add(new StatusBlockInt16
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                Name = "Status"
            });
            telegram.DataCollection.Add(new ErrorBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                Name = "Error"
            });
            // QuikTapStatusBlock is added with only its place set, so its name and type come from
            // the class itself.
            telegram.DataCollection.Add(new QuikTapStatusBlock
            {
                PlaceId = 0,
            });
            // One InfoBlock per channel, told apart by ChannelId 0 and 1.
            telegram.DataCollection.Add(new InfoBlock
            {
                PlaceId = 0,
                ChannelId = 0,
                ByteOrder = netInt16Float,
                Name = "Channel0 info",
            });
            telegram.DataCollection.Add(new InfoBlock
            {
                PlaceId = 0,
                ChannelId = 1,
                ByteOrder = netInt16Float,
                Name = "Channel1 info",
            });
            // A 1-byte string spare pads the layout between the info blocks and the row fields.
            AddStringBlock(telegram, "Spare1", 1);
            // The row fields set TypeCode explicitly: Byte for the row number, Int32 for the
            // counter and Int16 for the drop count.
            telegram.DataCollection.Add(new QuikTapRowNumberBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                TypeCode = System.TypeCode.Byte,
                Name = "RowNr",
            });
            telegram.DataCollection.Add(new QuikTapRowCounterBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                TypeCode = System.TypeCode.Int32,
                Name = "RowCounter",
            });
            telegram.DataCollection.Add(new QuikTapNrOfDropsBlock
            {
                PlaceId = 0,
                ByteOrder = netInt16Float,
                TypeCode = System.TypeCode.Int16,
                Name = "NrOfDrops",
            });
            // Result blocks are told apart by ResultName, not Name. These keep the type their
            // class gives them by default.
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "Tmp",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "LT",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "Emf",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "aO_QTO",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "C_QTO",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "C_QTC",
                ByteOrder = netInt16Float,
            });
            telegram.DataCollection.Add(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "SH_QTC",
                ByteOrder = netInt16Float,
            });
            // A 20-byte string spare separates the default-typed results from the sample and
            // resistance blocks.
            AddStringBlock(telegram, "Spare2", 20);
            // The sample index is added for channel 0 only, while samples and resistances come in
            // pairs for channels 0 and 1.
            telegram.DataCollection.Add(new SampleIndexBlock
            {
                PlaceId = 0,
                ChannelId = 0,
                ByteOrder = netInt16Float,
                Name = "SampleIndex",
            });
            telegram.DataCollection.Add(new SampleBlock
            {
                PlaceId = 0,
                ChannelId = 0,
                ByteOrder = netInt16Float,
                Name = "Sample CH0",
            });
            telegram.DataCollection.Add(new SampleBlock
            {
                PlaceId = 0,
                ChannelId = 1,
                ByteOrder = netInt16Float,
                Name = "Sample CH1",
            });
            telegram.DataCollection.Add(new ResistanceBlock
            {
                PlaceId = 0,
                ChannelId = 0,
                ByteOrder = netInt16Float,
                Name = "Resistance CH0",
            });
            telegram.DataCollection.Add(new ResistanceBlock
            {
                PlaceId = 0,
                ChannelId = 1,
                ByteOrder = netInt16Float,
                Name = "Resistance CH1",
            });
            // ChangeTypeCode returns the same block after switching it to Int16, so the conversion
            // can sit inline inside Add.
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "S0_Ind",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "S1_Ind",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "T4",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "T8",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "T12",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "T14",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            telegram.DataCollection.Add(ChangeTypeCode(new ResultBlock
            {
                PlaceId = 0,
                ResultName = "T15",
                ByteOrder = netInt16Float,
            }, TypeCode.Int16));
            // Overrides every byte order set above, including blocks whose initializer set none.
            // StatusBlockInt16 gets NetInt16 and every other block gets NetInt16Float.
            foreach (var block in telegram.DataCollection)
            {
                if (block is StatusBlockInt16)
                {
                    block.ByteOrder = ByteOrder.NetInt16;
                }
                else
                {
                    block.ByteOrder = netInt16Float;
                }
            }
            return telegram;
        }

        /// <summary>
        /// Appends a string DataItem of capacity bytes, 8 by default, and returns the same
        /// telegram.
        /// </summary>
        private static RegisterTelegram AddStringBlock(RegisterTelegram telegram, string name, int capacity = 8, int offset = -1)
        {
            var item = DataItem.Create<string>(name);

            item.Capacity = capacity;

            // An offset of -1 means append after the previous block; any other value goes to
            // Add(item, offset) for explicit placement.
            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// Same pattern for a 32-bit signed integer, 4 bytes by default but adjustable through
        /// capacity.
        /// </summary>
        private static RegisterTelegram AddIntegerBlock(RegisterTelegram telegram, string name, int capacity = 4, int offset = -1)
        {
            var item = DataItem.Create<int>(name);

            item.Capacity = capacity;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// Same pattern for a 32-bit unsigned integer, with a default width of 4 bytes.
        /// </summary>
        private static RegisterTelegram AddUnsignedIntegerBlock(RegisterTelegram telegram, string name, int capacity = 4, int offset = -1)
        {
            var item = DataItem.Create<uint>(name);

            item.Capacity = capacity;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// The short, unsigned short, byte and float helpers fix their width at 2, 2, 1 and 4 bytes
        /// and offer only an offset.
        /// </summary>
        private static RegisterTelegram AddShortBlock(RegisterTelegram telegram, string name, int offset = -1)
        {
            var item = DataItem.Create<short>(name);

            item.Capacity = 2;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// 2-byte unsigned value, appended or placed at offset.
        /// </summary>
        private static RegisterTelegram AddUnsignedShortBlock(RegisterTelegram telegram, string name, int offset = -1)
        {
            var item = DataItem.Create<ushort>(name);

            item.Capacity = 2;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// 1-byte value, appended or placed at offset.
        /// </summary>
        private static RegisterTelegram AddByteBlock(RegisterTelegram telegram, string name, int offset = -1)
        {
            var item = DataItem.Create<byte>(name);

            item.Capacity = 1;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// 4-byte float, appended or placed at offset.
        /// </summary>
        private static RegisterTelegram AddFloatBlock(RegisterTelegram telegram, string name, int offset = -1)
        {
            var item = DataItem.Create<float>(name);

            item.Capacity = 4;

            if (offset == -1)
            {
                telegram.DataCollection.Add(item);
            }
            else
            {
                telegram.DataCollection.Add(item, offset);
            }

            return telegram;
        }

        /// <summary>
        /// Changes the block's type code in place and returns the same instance for use inside an
        /// initializer expression.
        /// </summary>
        static ResultBlock ChangeTypeCode(ResultBlock resultBlock, TypeCode typeCode)
        {
            resultBlock.ChangeType(typeCode);
            return resultBlock;
        }
    }
}
