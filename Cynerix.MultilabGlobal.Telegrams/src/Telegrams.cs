/*
 * Builds named Telegram layouts. Each is an ordered list of blocks: literal text, control
 * characters, and value fields formatted by DoubleText, Ascii or binary formatters. Every public
 * property creates a new Telegram on each read and fills it through Add and AddRange in the order
 * the blocks are emitted. Some layouts start from another one. BurnsHabor2 and JalroroMLRH read
 * another property and then rename or adjust what they got, and the BurnsHaborShort variants also
 * pass theirs through Shorten, which rewrites tag text in place. These edits only touch blocks and
 * formatters created during that same read, so other reads are unaffected.
 */
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Holds no state, and every public member is a getter that assembles a Telegram from scratch.
    /// Renaming a returned Telegram or adding blocks to it does not change what a later read of the
    /// same property returns.
    /// </summary>
    public static class Telegrams
    {
        /// <summary>
        /// One line with a label, evaluated value 1, a second label and the send time, closed by
        /// the NewLine blocks.
        /// </summary>
        public static Telegram Default
        {
            get
            {
                Telegram t = new Telegram();
                t.Name = "Default";
                t.Add(new TextBlock("Temp: "));
                EvaluatedBlock eb = new EvaluatedBlock(1);
                // Sets a comma as the decimal separator, and FixedLength is set to -1 here while
                // the other layouts in this class give positive widths; Demonstration does not
                // copy these settings.
                eb.Format = new DoubleText() { DecSep = ',', FixedLength = -1 };
                t.Add(eb);
                t.Add(new TextBlock(" Send time:"));
                t.Add(new SendTimeBlock());

                // NewLine is added with AddRange, so it is a sequence of blocks rather than a
                // single one; most line-based layouts below end the same way.
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }
        /// <summary>
        /// Same value and send-time tail as Default, prefixed by WhenBlock and PlaceNameBlock
        /// joined with " | ", and named "Demo".
        /// </summary>
        public static Telegram Demonstration
        {
            get
            {
                Telegram t = new Telegram() { Name = "Demo" };
                t.Add(new WhenBlock());
                t.Add(new TextBlock(" | "));
                t.Add(new PlaceNameBlock());
                t.Add(new TextBlock(" Temp: "));
                EvaluatedBlock eb = new EvaluatedBlock(1);
                // The empty initializer keeps every DoubleText default, so this field gets neither
                // Default's comma separator nor its FixedLength of -1.
                eb.Format = new DoubleText() { };
                t.Add(eb);
                t.Add(new TextBlock(" Send time:"));
                t.Add(new SendTimeBlock());
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }
        /// <summary>
        /// Four comma-separated fields with no line ending: evaluated 1, evaluated 5, calculated
        /// 1005 and the place ID. MLIII_Standard, by contrast, ends with NewLine.
        /// </summary>
        public static Telegram StandardTapTip
        {
            get
            {
                Telegram t = new Telegram() { Name = "Standard TapTip" };
                // Evaluated 1 and evaluated 5 use identical settings: width 6 padded with '0', one
                // decimal, a '.' separator, both sign characters blanked, '0' for unknown and 'F'
                // for error.
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 6,
                    PreChar = '0',
                    NrDecimals = 1,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(","));
                t.Add(new EvaluatedBlock(5, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 6,
                    PreChar = '0',
                    NrDecimals = 1,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(","));
                // Unlike the two evaluated fields, this one keeps a '-' negative sign, sets
                // PostChar as well as PreChar to '0', has width 5 and sets NrDecimals to -1.
                t.Add(new CalculatedBlock(1005, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = -1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PostChar = '0',
                    PreChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(","));
                // The place ID is padded with '0' to width 2 with no decimals, the same settings
                // MLIII_Standard uses; AN100 pads the same field with a space instead.
                t.Add(new PlaceIDBlock(new DoubleText() { FixedLength = 2, PreChar = '0', NrDecimals = 0 }));
                return t;
            }
        }
        /// <summary>
        /// A printout with one labelled field per line. Every label literal is seven characters
        /// long, for example "DATE : ", "PLACE: " and "EMF  : ", so the values start in the same
        /// column on each line. A new label needs the same length to keep that layout.
        /// </summary>
        public static Telegram Printer
        {
            get
            {
                Telegram t = new Telegram() { Name = "Printer" };
                t.Add(new TextBlock("DATE : "));
                // Date and time come from two separate MeasurementTimeBlocks, each with its own
                // pattern string, on consecutive lines.
                t.Add(new MeasurementTimeBlock("dd.MM.yy"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("TIME : "));
                t.Add(new MeasurementTimeBlock("HH.mm"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("PLACE: "));
                // Place name and heat number are Ascii fields of fixed widths 2 and 8.
                t.Add(new PlaceNameBlock(new Ascii() { FixedLength = 2 }));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("HT-NO: "));
                t.Add(new HeatNumberBlock(new Ascii() { FixedLength = 8 }));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("TEMP : "));
                t.Add(new EvaluatedBlock(1, new DoubleText() { DecSep = '.', FixedLength = 6, NrDecimals = 1, NegativeSignChar = '\0', PositiveSignChar = '\0' }));
                t.Add(new TextBlock(" "));
                // After the temperature and a space, this writes a one-character type for
                // evaluated value 2, which is the same index the EMF line below uses.
                t.Add(new EvaluatedTypeBlock(2, new Ascii() { FixedLength = 1 }));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("EMF  : "));
                // EMF sets no sign characters and keeps the DoubleText defaults for them, while
                // every other numeric field on this printout blanks both with '\0'.
                t.Add(new EvaluatedBlock(2, new DoubleText() { DecSep = '.', FixedLength = 6, NrDecimals = 1, UnknownChar = '0' }));
                t.Add(new TextBlock(" mV"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("A(O) : "));
                // The four calculated lines for 1001, 1002, 1000 and 1003 share width 5, a '.'
                // separator, blanked signs and '0' for unknown, but differ in NrDecimals: -1, 3, 3
                // and 1.
                t.Add(new CalculatedBlock(1001, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = -1, NegativeSignChar = '\0', PositiveSignChar = '\0', UnknownChar = '0' }));
                t.Add(new TextBlock(" ppm"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("AL   : "));
                t.Add(new CalculatedBlock(1002, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = 3, NegativeSignChar = '\0', PositiveSignChar = '\0', UnknownChar = '0' }));
                t.Add(new TextBlock(" %"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("CARB : "));
                t.Add(new CalculatedBlock(1000, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = 3, NegativeSignChar = '\0', PositiveSignChar = '\0', UnknownChar = '0' }));
                t.Add(new TextBlock(" %"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(new TextBlock("SLAC : "));
                t.Add(new CalculatedBlock(1003, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = 1, NegativeSignChar = '\0', PositiveSignChar = '\0', UnknownChar = '0' }));
                t.Add(new TextBlock(" %"));
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }
        /// <summary>
        /// Comma-separated record: evaluated values 1 and 2, calculated values 1001, 1000 and 1002,
        /// the place ID, and then a line break. JalroroMLRH reuses this layout, so any change here
        /// also changes that one.
        /// </summary>
        public static Telegram MLIII_Standard
        {
            get
            {
                // The name is set in the initializer, and JalroroMLRH overwrites it on its own
                // instance only.
                Telegram t = new Telegram() { Name = "MLIII Standard" };
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 6,
                    PreChar = '0',
                    NrDecimals = 1,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = '0'
                }));
                t.Add(new TextBlock(","));
                // Evaluated 2 differs from evaluated 1 in keeping a '-' negative sign, with
                // SignCharFirst set, while still padding to width 6 with '0'.
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 6,
                    PreChar = '0',
                    SignCharFirst = true,
                    NrDecimals = 1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = '0'
                }));
                t.Add(new TextBlock(","));
                // The three calculated fields (1001, 1000, 1002) have identical formatter
                // settings, so only the index decides what each position carries.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = -1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PostChar = '0',
                    PreChar = '0',
                    ErrorChar = 'F',
                    UnknownChar = '0'
                }));
                t.Add(new TextBlock(","));
                t.Add(new CalculatedBlock(1000, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = -1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PostChar = '0',
                    PreChar = '0',
                    ErrorChar = 'F',
                    UnknownChar = '0'
                }));
                t.Add(new TextBlock(","));
                t.Add(new CalculatedBlock(1002, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = -1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PostChar = '0',
                    PreChar = '0',
                    ErrorChar = 'F',
                    UnknownChar = '0'
                }));
                t.Add(new TextBlock(","));
                // The place ID has width 2, '0' padding and no decimals, as in StandardTapTip.
                t.Add(new PlaceIDBlock(new DoubleText() { FixedLength = 2, PreChar = '0', NrDecimals = 0 }));
                // The trailing NewLine is what separates this record from StandardTapTip's
                // otherwise similar comma layout.
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }
        /// <summary>
        /// A tagged record framed by "&gt;!~[" and ",&gt;/~]", where each value follows a
        /// three-character tag such as ",TE" or ",MV". Shorten relies on the tags being exactly
        /// three characters, and BurnsHabor2 edits the two ResistanceBlock formatters. Changing tag
        /// lengths or the resistance formatters here therefore changes the derived layouts.
        /// </summary>
        public static Telegram BurnsHabor1
        {
            get
            {
                Telegram t = new Telegram() { Name = "BurnsHabor1" };
                t.Add(new TextBlock(">!~["));
                t.Add(new TextBlock(",ID"));
                // The ID is the fixed text "02", not a value field.
                t.Add(new TextBlock("02"));
                t.Add(new TextBlock(",TY"));
                // The probe type uses ProbeTypeBlock with no formatter argument.
                t.Add(new ProbeTypeBlock());
                t.Add(new TextBlock(",TE"));
                // Temperature and MV share one format: width 4, no decimals, a '-' sign, no '+'
                // sign, padded with '0'.
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",MV"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",PP"));
                // PPM is the only field here with a decimal separator: width 5, one decimal,
                // padded with '0' on both sides.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    FixedLength = 5,
                    DecSep = '.',
                    NrDecimals = 1,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    PostChar = '0'
                }));
                t.Add(new TextBlock(",FE"));
                // FE and SL carry the fixed text "FF.FF" and "NN.N" instead of values. At 5 and 4
                // characters, Shorten leaves them unchanged.
                t.Add(new TextBlock("FF.FF"));
                t.Add(new TextBlock(",AL"));
                t.Add(new CalculatedBlock(1002, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",SL"));
                t.Add(new TextBlock("NN.N"));
                t.Add(new TextBlock(",RT"));
                // Both resistance channels must keep DoubleText formatters, because BurnsHabor2
                // casts Format to DoubleText and would throw InvalidCastException on any other
                // formatter.
                t.Add(new ResistanceBlock(ResistanceBlock.Channels.Channel0, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",RO"));
                t.Add(new ResistanceBlock(ResistanceBlock.Channels.Channel1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",>/~]"));
                return t;
            }
        }
        /// <summary>
        /// Same record as BurnsHabor1, with both resistance fields narrowed from width 4 to 3.
        /// </summary>
        public static Telegram BurnsHabor2
        {
            get
            {
                // Reading BurnsHabor1 builds a new Telegram, so renaming it and editing its
                // formats below change only this copy.
                Telegram t = Telegrams.BurnsHabor1;
                t.Name = "BurnsHabor2";
                // FindAll collects the RT and RO ResistanceBlocks, and each Format is cast to
                // DoubleText and given FixedLength 3. The cast is unchecked, so it depends on
                // BurnsHabor1 building those formatters as DoubleText.
                t.Blocks.FindAll(s => s is ResistanceBlock).ForEach(r => ((DoubleText)(r as ResistanceBlock).Format).FixedLength = 3);
                return t;
            }
        }
        /// <summary>
        /// BurnsHabor1 with its two-letter tags reduced to bare commas; the name is set before
        /// Shorten, which does not touch Name.
        /// </summary>
        public static Telegram BurnsHaborShort1
        {
            get
            {
                Telegram t = Telegrams.BurnsHabor1;
                t.Name = "BurnsHaborShort1";
                return Shorten(t);
            }
        }
        /// <summary>
        /// Combines both derivations: the resistance fields narrowed by BurnsHabor2, then the tags
        /// shortened. The two edits touch different blocks, so their order does not change the
        /// result.
        /// </summary>
        public static Telegram BurnsHaborShort2
        {
            get
            {
                Telegram t = Telegrams.BurnsHabor2;
                t.Name = "BurnsHaborShort2";
                return Shorten(t);
            }
        }
        /// <summary>
        /// Rewrites the given Telegram in place and returns that same instance. Every TextBlock
        /// whose text is exactly three characters becomes ",". In BurnsHabor1 this turns ",TE" into
        /// ",", and the same happens for ID, TY, MV, PP, FE, AL, SL, RT and RO. "&gt;!~[", "02",
        /// "FF.FF", "NN.N" and ",&gt;/~]" have lengths 4, 2, 5, 4 and 5 and stay as they are.
        /// Because the match is by length alone, any other three-character literal is replaced as
        /// well.
        /// </summary>
        private static Telegram Shorten(Telegram tlg)
        {
            // Text is a TelegramText; it is cast to string for the length test, and the
            // replacement string is cast back to TelegramText.
            tlg.Blocks.FindAll(s => s is TextBlock && ((string)((TextBlock)s).Text).Length == 3).ForEach(r => ((TextBlock)r).Text = (TelegramText)",");
            return tlg;
        }

        /// <summary>
        /// A multi-line report that starts and ends with two NewLines. Every row is indented by a
        /// TenWhiteSpaces block, and each label literal carries its own trailing spaces before the
        /// value.
        /// </summary>
        public static Telegram Crawfordsville
        {
            get
            {
                Telegram t = new Telegram() { Name = "Crawfordsville" };
                t.AddRange(ControlCharBlock.NewLine);
                t.AddRange(ControlCharBlock.NewLine);
                // TenWhiteSpaces is a property, so each use adds a separate TextBlock instance
                // rather than the same one repeated.
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("Heat Number   "));
                t.Add(new HeatNumberBlock(new Ascii() { FixedLength = 8 }));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                // The instrument ID row and the grade row are entirely fixed text, including their
                // values 99 and EAF.
                t.Add(new TextBlock("Inst. ID Number  99"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("Grade    EAF"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("Time     "));
                // Time and date are two MeasurementTimeBlocks with different pattern strings, one
                // per row.
                t.Add(new MeasurementTimeBlock("hh:mm tt"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("Date     "));
                t.Add(new MeasurementTimeBlock("MMM dd, yyyy"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("Temp     "));
                // Temperature is padded with spaces and has both sign characters blanked; the mV
                // row below pads with '0', keeps a '-' sign and sets SignCharFirst.
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    PreChar = ' '
                }));
                t.Add(new TextBlock(" "));
                // Each value row continues with a space and then a type field keyed by the same
                // index as the value before it. That is EvaluatedTypeBlock for evaluated values
                // and CalculatedTypeBlock for calculated ones, with Ascii widths 1, 2, 3, 1 and 1
                // down the report.
                t.Add(new EvaluatedTypeBlock(1, new Ascii() { FixedLength = 1 }));
                t.Add(new TextBlock("  Bath Temperature"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("mV      "));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    PreChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(" "));
                t.Add(new EvaluatedTypeBlock(2, new Ascii() { FixedLength = 2 }));
                t.Add(new TextBlock("  Oxygen Cell emf"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("PPM     "));
                // PPM has width 6 with one decimal, while %Al and %C below use width 5 with three
                // decimals; all three pad with '0' and write '0' for unknown values.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    FixedLength = 6,
                    NrDecimals = 1,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    PreChar = '0',
                    DecSep = '.'
                }));
                t.Add(new TextBlock(" "));
                t.Add(new CalculatedTypeBlock(1001, new Ascii() { FixedLength = 3 }));
                t.Add(new TextBlock("  PPM of Bath oxygen"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("%Al       "));
                t.Add(new CalculatedBlock(1002, new DoubleText()
                {
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    PreChar = '0',
                    DecSep = '.'
                }));
                t.Add(new TextBlock(" "));
                t.Add(new CalculatedTypeBlock(1002, new Ascii() { FixedLength = 1 }));
                t.Add(new TextBlock("  Percent Aluminum"));
                t.AddRange(ControlCharBlock.NewLine);
                t.Add(TenWhiteSpaces);
                t.Add(new TextBlock("%C        "));
                t.Add(new CalculatedBlock(1000, new DoubleText()
                {
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    UnknownChar = '0',
                    PreChar = '0',
                    DecSep = '.'
                }));
                t.Add(new TextBlock(" "));
                t.Add(new CalculatedTypeBlock(1000, new Ascii() { FixedLength = 1 }));
                t.Add(new TextBlock("  Percent Carbon"));
                t.AddRange(ControlCharBlock.NewLine);
                // The second NewLine leaves a blank line after the last row, matching the two at
                // the start.
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }

        /// <summary>
        /// A single framed line: a header literal, then temperature, calculated 1001 and evaluated
        /// 2, each after its own tag, then ",&gt;/~]". All three fields share one format: width 4,
        /// no decimals, '0' padding, and a '-' sign with SignCharFirst set.
        /// </summary>
        public static Telegram Cartersville
        {
            get
            {
                Telegram t = new Telegram() { Name = "Cartersville" };
                // The frame opener, the station text and the first tag "@TEMP#" are a single
                // TextBlock.
                t.Add(new TextBlock(">!~[01,CL99,@TEMP#"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    SignCharFirst = true
                }));
                // The tags "@PPM #" and "@MV  #" are padded with spaces to the same six characters
                // as "@TEMP#", so each tag, together with its leading comma, keeps a fixed width.
                t.Add(new TextBlock(",@PPM #"));
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(",@MV  #"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(",>/~]"));
                return t;
            }
        }

        /// <summary>
        /// Returns a new TextBlock on every read, with its text built by Utils.ComposeString from '
        /// ' and 10. Within this class, only Crawfordsville uses it, for row indentation.
        /// </summary>
        private static TextBlock TenWhiteSpaces
        {
            get { return new TextBlock(Utils.ComposeString(' ', 10)); }
        }

        /// <summary>
        /// Field names are written as plain text directly before each value, with no separators.
        /// ControlCharBlock.STX is added at both the start and the end. Every numeric field uses
        /// ',' as the decimal separator and '0' as PreChar.
        /// </summary>
        public static Telegram PortTalbot
        {
            get
            {
                Telegram t = new Telegram() { Name = "Port Talbot" };
                t.Add(ControlCharBlock.STX);
                t.Add(new TextBlock("time"));
                t.Add(new MeasurementTimeBlock("HH.mm"));
                t.Add(new TextBlock("date"));
                t.Add(new MeasurementTimeBlock("dd.MM.yy"));
                t.Add(new TextBlock("TEMP"));
                // Temperature sets no NrDecimals, so it keeps the DoubleText default, unlike EMF,
                // which sets one decimal.
                t.Add(new EvaluatedBlock(1, new DoubleText() { FixedLength = 4, DecSep = ',', PreChar = '0' }));
                t.Add(new TextBlock("EMF"));
                t.Add(new EvaluatedBlock(2, new DoubleText() { FixedLength = 6, NrDecimals = 1, DecSep = ',', PreChar = '0' }));
                t.Add(new TextBlock("SULP"));
                // Calculated values 1008 and 1009 both use width 6 with four decimals.
                t.Add(new CalculatedBlock(1008, new DoubleText() { FixedLength = 6, NrDecimals = 4, DecSep = ',', PreChar = '0' }));
                t.Add(new TextBlock("SILC"));
                t.Add(new CalculatedBlock(1009, new DoubleText() { FixedLength = 6, NrDecimals = 4, DecSep = ',', PreChar = '0' }));
                t.Add(ControlCharBlock.STX);

                return t;
            }
        }
        /// <summary>
        /// Starts with single '\n' and '\r' ControlCharBlocks in that order, then values separated
        /// by short labels, and ends with four spaces and ControlCharBlock.ETX.
        /// </summary>
        public static Telegram JalroroPM
        {
            get
            {
                Telegram t = new Telegram() { Name = "Jalroro Pan Metalurgie" };
                t.Add(new ControlCharBlock('\n'));
                t.Add(new ControlCharBlock('\r'));
                // Every field sets ',' as the decimal separator and leaves padding and sign
                // characters at the DoubleText defaults.
                t.Add(new EvaluatedBlock(1, new DoubleText() { DecSep = ',', FixedLength = 4 }));
                t.Add(new TextBlock(" MV "));
                t.Add(new EvaluatedBlock(2, new DoubleText() { DecSep = ',', FixedLength = 4, NrDecimals = 0 }));
                t.Add(new TextBlock(" O2 "));
                t.Add(new CalculatedBlock(1001, new DoubleText() { DecSep = ',', FixedLength = 5, NrDecimals = 1 }));
                t.Add(new TextBlock(" ID 3 RS "));
                t.Add(new CalculatedBlock(1003, new DoubleText() { DecSep = ',', FixedLength = 5, NrDecimals = 1 }));
                t.Add(new TextBlock(" SD "));
                // The SD field is keyed by int.MaxValue rather than by one of the small numeric
                // indices used by the other fields.
                t.Add(new CalculatedBlock(int.MaxValue, new DoubleText() { DecSep = ',', FixedLength = 5, NrDecimals = 3 }));
                t.Add(new TextBlock("    "));
                t.Add(ControlCharBlock.ETX);
                return t;
            }
        }
        /// <summary>
        /// MLIII_Standard's exact blocks and formatters under a different name.
        /// </summary>
        public static Telegram JalroroMLRH
        {
            get
            {
                // MLIII_Standard builds a new Telegram on this read, so the rename below does not
                // reach MLIII_Standard itself.
                Telegram t = Telegrams.MLIII_Standard;
                t.Name = "Jalroro Ontgasser (MLRH)";
                return t;
            }
        }
        /// <summary>
        /// Temperature and place ID on one line, ended by NewLine.
        /// </summary>
        public static Telegram AN100
        {
            get
            {
                Telegram t = new Telegram() { Name = "AN-100 7 segment display" };
                t.Add(new TextBlock("TEMP : "));
                t.Add(new EvaluatedBlock(1, new DoubleText() { DecSep = '.', FixedLength = 4, NrDecimals = -1, NegativeSignChar = '-', PositiveSignChar = '\0' }));
                t.Add(new TextBlock(" PLACE :  "));
                // The place ID is padded with a space to width 2, where StandardTapTip and
                // MLIII_Standard pad with '0'.
                t.Add(new PlaceIDBlock(new DoubleText() { FixedLength = 2, PreChar = ' ', NrDecimals = 0 }));
                t.AddRange(ControlCharBlock.NewLine);
                return t;
            }
        }
        /// <summary>
        /// Starts with the StatusBlock, then evaluated 1 and 2 and calculated 1001, 1002 and 1000
        /// separated by fixed space-and-comma literals. There is no closing frame and no line
        /// ending. All five numeric fields write 'F' for both unknown and error values and pad with
        /// '0'.
        /// </summary>
        public static Telegram ProfiBusDifferdange
        {
            get
            {
                Telegram t = new Telegram() { Name = "ProfiBus Differdange" };
                t.Add(new StatusBlock());
                t.Add(new TextBlock("    "));
                // The two evaluated fields use width 6 with one decimal; the three calculated
                // fields after them use width 5 with NrDecimals -1.
                t.Add(new EvaluatedBlock(1, new DoubleText() { DecSep = '.', FixedLength = 6, NrDecimals = 1, NegativeSignChar = '-', PositiveSignChar = '\0', UnknownChar = 'F', ErrorChar = 'F', PreChar = '0' }));
                t.Add(new TextBlock(",   "));
                t.Add(new EvaluatedBlock(2, new DoubleText() { DecSep = '.', FixedLength = 6, NrDecimals = 1, NegativeSignChar = '-', PositiveSignChar = '\0', UnknownChar = 'F', ErrorChar = 'F', PreChar = '0' }));
                t.Add(new TextBlock("    "));
                t.Add(new CalculatedBlock(1001, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = -1, NegativeSignChar = '-', PositiveSignChar = '\0', UnknownChar = 'F', ErrorChar = 'F', PreChar = '0' }));
                t.Add(new TextBlock(",    "));
                t.Add(new CalculatedBlock(1002, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = -1, NegativeSignChar = '-', PositiveSignChar = '\0', UnknownChar = 'F', ErrorChar = 'F', PreChar = '0' }));
                t.Add(new TextBlock(",   "));
                t.Add(new CalculatedBlock(1000, new DoubleText() { DecSep = '.', FixedLength = 5, NrDecimals = -1, NegativeSignChar = '-', PositiveSignChar = '\0', UnknownChar = 'F', ErrorChar = 'F', PreChar = '0' }));
                return t;
            }
        }
        /// <summary>
        /// A telegram made of just the StatusBlock; StatusAndErrorBytes adds the ErrorBlock after
        /// it.
        /// </summary>
        public static Telegram StatusBytes
        {
            get
            {
                Telegram t = new Telegram() { Name = "StatusBytes" };
                t.Add(new StatusBlock());
                return t;
            }
        }
        /// <summary>
        /// Frame "&gt;~[CL99#", then calculated 1001, '$', temperature, '%', evaluated 2 and the
        /// closing "&gt;/~]". Here unknown values are written as '-', where most other layouts use
        /// 'F' or '0'.
        /// </summary>
        public static Telegram PrintString
        {
            get
            {
                Telegram t = new Telegram() { Name = "PrintString" };
                t.Add(new TextBlock(">~[CL99#"));
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    FixedLength = 6,
                    NrDecimals = 1,
                    DecSep = '.',
                    ErrorChar = 'F',
                    UnknownChar = '-',
                    PreChar = '0'
                }));
                t.Add(new TextBlock("$"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    PreChar = '0',
                    ErrorChar = 'F',
                    UnknownChar = '-'
                }));
                t.Add(new TextBlock("%"));
                // Only evaluated 2 sets a negative sign character, with SignCharFirst; the two
                // fields before it leave the sign settings at their defaults.
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    PreChar = '0',
                    ErrorChar = 'F',
                    UnknownChar = '-',
                    NegativeSignChar = '-',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(">/~]"));
                return t;
            }
        }

        /// <summary>
        /// Writes calculated 1001 twice, each time after a text label: once through Int8Binary and
        /// once through Int16Binary, both set to Endianness.HighByteFirst. The result mixes text
        /// and binary data in one telegram.
        /// </summary>
        public static Telegram PpmToOneByteAndInt16
        {
            get
            {
                Telegram t = new Telegram() { Name = "PPM to one byte" };
                t.Add(new TextBlock("PPM as one byte: "));
                t.Add(new CalculatedBlock(1001, new Int8Binary() { Endianness = Endianness.HighByteFirst }));
                t.Add(new TextBlock("PPM as int 16: "));
                t.Add(new CalculatedBlock(1001, new Int16Binary() { Endianness = Endianness.HighByteFirst }));
                return t;
            }
        }

        /// <summary>
        /// StatusBlock directly followed by ErrorBlock, with no separator, frame or line ending.
        /// </summary>
        public static Telegram StatusAndErrorBytes
        {
            get
            {
                Telegram t = new Telegram() { Name = "StatusAndErrorBytes" };
                t.Add(new StatusBlock());
                t.Add(new ErrorBlock());
                return t;
            }
        }

        /// <summary>
        /// A framed record with one-character separators '$', '%', '&amp;', ''', '(' and ')'
        /// between the fields, closed by "&gt;/~]" and ETX. It differs from COM1PrintStringTapTip1
        /// only in its Name and in the field after '&amp;': calculated 1000 here, 1005 there.
        /// </summary>
        public static Telegram COM1PrintStringCelox
        {
            get
            {
                Telegram t = new Telegram() { Name = "COM1 PrintString Celox" };
                t.Add(new TextBlock(">!~[01CL99#"));
                // PPM uses width 6 with one decimal; both COM2 layouts narrow this field to width
                // 4 with no decimals.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    NrDecimals = 1,
                    FixedLength = 6,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("$"));
                // Temperature sets neither ErrorChar nor UnknownChar, while every other field in
                // this record writes 'F' for both.
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("%"));
                // Evaluated 2 is the only field here with '+' as PositiveSignChar as well as '-'
                // as NegativeSignChar.
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '+',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("&"));
                t.Add(new CalculatedBlock(1000, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("'"));
                t.Add(new EvaluatedBlock(5, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("("));
                // Calculated 1006 and 1012 after '(' and ')' share one format: width 4, no
                // decimals, and a '-' sign first. The COM2 layouts omit both fields.
                t.Add(new CalculatedBlock(1006, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(")"));
                t.Add(new CalculatedBlock(1012, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(">/~]"));
                // ETX follows the closing literal; the COM2 layouts end at ">/~]" without it.
                t.Add(ControlCharBlock.ETX);
                return t;
            }
        }

        /// <summary>
        /// Same blocks as COM1PrintStringCelox, except for its Name and the calculated 1005 after
        /// '&amp;'.
        /// </summary>
        public static Telegram COM1PrintStringTapTip1
        {
            get
            {
                Telegram t = new Telegram() { Name = "COM1 PrintString TapTip" };
                t.Add(new TextBlock(">!~[01CL99#"));
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    NrDecimals = 1,
                    FixedLength = 6,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("$"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("%"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '+',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("&"));
                // This field after '&' is the one difference from COM1PrintStringCelox, which
                // writes calculated 1000 here with the same formatter settings.
                t.Add(new CalculatedBlock(1005, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("'"));
                t.Add(new EvaluatedBlock(5, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("("));
                t.Add(new CalculatedBlock(1006, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(")"));
                t.Add(new CalculatedBlock(1012, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(">/~]"));
                t.Add(ControlCharBlock.ETX);
                return t;
            }
        }

        /// <summary>
        /// Like COM1PrintStringCelox, but PPM has width 4 with no decimals, the '(' and ')' fields
        /// are gone, and no ETX follows the closing literal.
        /// </summary>
        public static Telegram COM2PrintStringCelox
        {
            get
            {
                Telegram t = new Telegram() { Name = "COM2 PrintString Celox" };
                t.Add(new TextBlock(">!~[01CL99#"));
                // Same settings as the COM1 PPM field except FixedLength 4 and NrDecimals 0.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("$"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("%"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '+',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("&"));
                t.Add(new CalculatedBlock(1000, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("'"));
                t.Add(new EvaluatedBlock(5, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(">/~]"));
                return t;
            }
        }

        /// <summary>
        /// Like COM2PrintStringCelox, but with calculated 1005 after '&amp;' in place of 1000. That
        /// is the same difference as between COM1PrintStringTapTip1 and COM1PrintStringCelox.
        /// </summary>
        public static Telegram COM2PrintStringTapTip
        {
            get
            {
                Telegram t = new Telegram() { Name = "COM2 PrintString TapTip" };
                t.Add(new TextBlock(">!~[01CL99#"));
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    NrDecimals = 0,
                    FixedLength = 4,
                    DecSep = '.',
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    UnknownChar = 'F',
                    ErrorChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("$"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("%"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '+',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("&"));
                // This field after '&' is the only difference from COM2PrintStringCelox.
                t.Add(new CalculatedBlock(1005, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 5,
                    NrDecimals = 3,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock("'"));
                t.Add(new EvaluatedBlock(5, new DoubleText()
                {
                    DecSep = '.',
                    FixedLength = 4,
                    NrDecimals = 0,
                    NegativeSignChar = '\0',
                    PositiveSignChar = '\0',
                    ErrorChar = 'F',
                    UnknownChar = 'F',
                    PreChar = '0',
                    PostChar = '0',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(">/~]"));
                return t;
            }
        }
        /// <summary>
        /// A tagged record in the BurnsHabor1 style, but built directly rather than derived. The
        /// frame opener, the ID 99 and the TY tag share one literal. FE and SL carry calculated
        /// values 1003 and 1012 instead of fixed text. The resistance fields are width 3, as in
        /// BurnsHabor2. Its Name is "PrintStringCOM1", which differs from the property name.
        /// </summary>
        public static Telegram PriroNorBurnsHarborPrintString
        {
            get
            {
                Telegram t = new Telegram() { Name = "PrintStringCOM1" };
                t.Add(new TextBlock(">!~[,ID99,TY"));
                t.Add(new ProbeTypeBlock());
                t.Add(new TextBlock(",TE"));
                // Temperature blanks both sign characters; MV below keeps '-' with SignCharFirst,
                // and both write '0' for unknown and 'F' for error.
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    PreChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F',
                    PositiveSignChar = '\0',
                    NegativeSignChar = '\0'
                }));
                t.Add(new TextBlock(",MV"));
                t.Add(new EvaluatedBlock(2, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    PreChar = '0',
                    PostChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F',
                    PositiveSignChar = '\0',
                    NegativeSignChar = '-',
                    SignCharFirst = true
                }));
                t.Add(new TextBlock(",PP"));
                // PPM, FE, AL and SL all use '.' separators with '0' padding on both sides; their
                // width and decimals are 6/1, 5/2, 5/3 and 4/1 respectively.
                t.Add(new CalculatedBlock(1001, new DoubleText()
                {
                    FixedLength = 6,
                    NrDecimals = 1,
                    DecSep = '.',
                    PreChar = '0',
                    PostChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(",FE"));
                t.Add(new CalculatedBlock(1003, new DoubleText()
                {
                    FixedLength = 5,
                    NrDecimals = 2,
                    DecSep = '.',
                    PreChar = '0',
                    PostChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(",AL"));
                t.Add(new CalculatedBlock(1002, new DoubleText()
                {
                    FixedLength = 5,
                    NrDecimals = 3,
                    DecSep = '.',
                    PreChar = '0',
                    PostChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(",SL"));
                t.Add(new CalculatedBlock(1012, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 1,
                    DecSep = '.',
                    PreChar = '0',
                    PostChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F'
                }));
                t.Add(new TextBlock(",RT"));
                // Unlike the value fields above, the resistance fields set no UnknownChar or
                // ErrorChar.
                t.Add(new ResistanceBlock(ResistanceBlock.Channels.Channel0, new DoubleText()
                {
                    FixedLength = 3,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",RO"));
                t.Add(new ResistanceBlock(ResistanceBlock.Channels.Channel1, new DoubleText()
                {
                    FixedLength = 3,
                    NrDecimals = 0,
                    NegativeSignChar = '-',
                    PositiveSignChar = '\0',
                    PreChar = '0'
                }));
                t.Add(new TextBlock(",>/~]cr"));
                return t;
            }
        }

        /// <summary>
        /// A framed record carrying only the temperature: the header "&gt;!~[99CL05$", the value at
        /// width 4 padded with '0' and with both signs blanked, then "&gt;/~]".
        /// </summary>
        public static Telegram FenvenorJackson
        {
            get
            {
                Telegram t = new Telegram() { Name = "Fenvenor Jackson" };
                t.Add(new TextBlock(">!~[99CL05$"));
                t.Add(new EvaluatedBlock(1, new DoubleText()
                {
                    FixedLength = 4,
                    NrDecimals = 0,
                    PreChar = '0',
                    UnknownChar = '0',
                    ErrorChar = 'F',
                    PositiveSignChar = '\0',
                    NegativeSignChar = '\0'
                }));
                t.Add(new TextBlock(">/~]"));
                return t;
            }
        }
    }
}
