/*
 * Holds a named, ordered list of telegram blocks, reads and writes it as XML through
 * XmlSerializer, and turns it into one byte array by joining each block's bytes. Both
 * deserializers read with external resolution switched off and then rewrite the older calculated
 * and evaluated blocks into result blocks, so a loaded telegram holds ResultBlock and
 * ResultTypeBlock in place of those four types. Writing does no such rewrite, so blocks are stored
 * exactly as they are in the list. The order of Blocks is the order of the bytes that GetBytes
 * produces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [XmlRoot ("Telegram")]
    public class Telegram : ITelegram
    {
        #region Attributes
        /// <summary>
        /// Serialize() uses this as the file name, so an unchanged Name gives Default.xml.
        /// </summary>
        public String Name = "Default";
        /// <summary>
        /// Each XmlArrayItem maps an element name to a concrete block type; writing a block whose
        /// type is not listed here fails, and element names that are not listed are skipped on
        /// reading.
        /// </summary>
        [XmlArray]
        [XmlArrayItem (ElementName = "CalculatedBlock", Type = typeof (CalculatedBlock))]
        [XmlArrayItem (ElementName = "CalculatedTypeBlock", Type = typeof (CalculatedTypeBlock))]
        [XmlArrayItem (ElementName = "ControlCharBlock", Type = typeof (ControlCharBlock))]
        [XmlArrayItem (ElementName = "ErrorBlock", Type = typeof (ErrorBlock))]
        [XmlArrayItem (ElementName = "EvaluatedBlock", Type = typeof (EvaluatedBlock))]
        [XmlArrayItem (ElementName = "EvaluatedTypeBlock", Type = typeof (EvaluatedTypeBlock))]
        [XmlArrayItem (ElementName = "EvaluationBlock", Type = typeof (EvaluationBlock))]
        [XmlArrayItem (ElementName = "HeatNumberBlock", Type = typeof (HeatNumberBlock))]
        [XmlArrayItem (ElementName = "MeasurementTimeBlock", Type = typeof (MeasurementTimeBlock))]
        [XmlArrayItem (ElementName = "PlaceIDBlock", Type = typeof (PlaceIDBlock))]
        [XmlArrayItem (ElementName = "PlaceNameBlock", Type = typeof (PlaceNameBlock))]
        [XmlArrayItem (ElementName = "ProbeTypeBlock", Type = typeof (ProbeTypeBlock))]
        [XmlArrayItem (ElementName = "ResistanceBlock", Type = typeof (ResistanceBlock))]
        [XmlArrayItem (ElementName = "ResultBlock", Type = typeof (ResultBlock))]
        [XmlArrayItem (ElementName = "ResultTypeBlock", Type = typeof (ResultTypeBlock))]
        [XmlArrayItem (ElementName = "SendTimeBlock", Type = typeof (SendTimeBlock))]
        [XmlArrayItem (ElementName = "StatusBlock", Type = typeof (StatusBlock))]
        [XmlArrayItem (ElementName = "TextBlock", Type = typeof (TextBlock))]
        [XmlArrayItem (ElementName = "WhenBlock", Type = typeof (WhenBlock))]
        [XmlArrayItem( ElementName="SamplesBlock", Type=typeof(SamplesBlock) )]
        [XmlArrayItem( ElementName="SampleBlock", Type=typeof(SampleBlock) )]
        [XmlArrayItem( ElementName="SampleIndexBlock", Type=typeof(SampleIndexBlock) )]
        [XmlArrayItem( ElementName="WirelessRssiBlock", Type=typeof(WirelessRssiBlock) )]
        [XmlArrayItem(ElementName="QubeBatteryPercentageBlock", Type=typeof(QubeBatteryPercentageBlock) )]
        [XmlArrayItem(ElementName="ColdJunctionTemperatureBlock", Type=typeof(ColdJunctionTemperatureBlock))]
        [XmlArrayItem(ElementName="BathLevelEmfInfoBlock", Type=typeof(BathLevelEmfInfoBlock))]
        public List<TelegramBlockBase> Blocks = new List<TelegramBlockBase> ();
        #endregion

        #region Methods
        /// <summary>
        /// Opens an existing file, and FileMode.Open throws if it is missing. Any parse error
        /// propagates after the finally block has closed the reader and the stream.
        /// </summary>
        public static Telegram DeserializeFile (String fileName)
        {
            Telegram theTelegram = null;
            FileStream fs = null;
            XmlTextReader reader = null;
            try
            {
                fs = new FileStream (fileName, FileMode.Open);
                reader = new XmlTextReader (fs);
                // Normalization makes the reader normalize attribute whitespace and check
                // character ranges.
                reader.Normalization = true;
                // With a null resolver the reader does not fetch external DTDs or entities that
                // the document refers to.
                reader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer (typeof (Telegram));
                theTelegram = (Telegram)serializer.Deserialize (reader);
                // The list is passed by ref so the helper can swap the Blocks field for its
                // rebuilt list.
                ReplaceObsoleteTelegramBlocks (ref theTelegram.Blocks);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close ();
                }

                if (fs != null)
                {
                    fs.Close ();
                }
            }
            return theTelegram;

        }

        /// <summary>
        /// Works like DeserializeFile but reads XML text held in memory; a null string makes the
        /// StringReader constructor throw.
        /// </summary>
        public static Telegram Deserialize (String telegram)
        {
            Telegram theTelegram = null;
            StringReader sr = null;
            XmlTextReader reader = null;
            try
            {
                sr = new StringReader (telegram);
                reader = new XmlTextReader (sr);
                reader.Normalization = true;
                reader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer (typeof (Telegram));
                theTelegram = (Telegram)serializer.Deserialize (reader);
                ReplaceObsoleteTelegramBlocks (ref theTelegram.Blocks);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close ();
                }

                if (sr != null)
                {
                    sr.Close ();
                }
            }
            return theTelegram;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. Output is UTF-16 (Encoding.Unicode) with
        /// one-character indentation.
        /// </summary>
        public static void Serialize (String fileName, Telegram obj)
        {
            FileStream fs = null;
            XmlTextWriter writer = null;
            try
            {
                fs = new FileStream (fileName, FileMode.Create);
                writer = new XmlTextWriter (fs, System.Text.Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                XmlSerializer serializer = new XmlSerializer (typeof (Telegram));
                serializer.Serialize (writer, obj);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close ();
                }

                if (fs != null)
                {
                    fs.Close ();
                }
            }
        }

        public void Serialize (String fileName)
        {
            Serialize (fileName, this);
        }

        public void Serialize ()
        {
            // The path is relative to the current working directory.
            Serialize (Name + ".xml", this);
        }

        /// <summary>
        /// Builds the XML in a StringWriter, so the declaration names utf-16. The text is read out
        /// before the writers are closed.
        /// </summary>
        public string SerializeToString ()
        {
            StringWriter sw = new StringWriter ();
            string output = null;
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter (sw);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                XmlSerializer serializer = new XmlSerializer (typeof (Telegram));
                serializer.Serialize (writer, this);
                output = sw.ToString ();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close ();
                }

                if (sw != null)
                {
                    sw.Close ();
                }
            }
            return output;
        }


        public Byte[] GetBytes (TelegramDataPlace _data)
        {
            // An empty Blocks list gives an empty array rather than null.
            MemoryStream temp = new MemoryStream ();

            // For each block in the telegram, computes the bytes until all blocks are computed.
            foreach (var item in this.Blocks)
            {
                // Every block writes itself from the same data place, and a null result is
                // skipped. For example, blocks yielding 3 bytes, null and 2 bytes give a 5-byte
                // array.
                Byte[] data = ((ITelegram)item).GetBytes (_data);
                if (data != null)
                    temp.Write (data, 0, data.Length);
            }
            return temp.ToArray ();
        }

        /// <summary>
        /// Rejects null but allows the same block to be added more than once.
        /// </summary>
        public void Add (TelegramBlockBase item)
        {
            if (item == null)
            {
                throw new ArgumentNullException ("item");
            }

            this.Blocks.Add (item);
        }

        public void AddRange (params TelegramBlockBase[] items)
        {
            // The cast selects the IEnumerable overload instead of calling this params overload
            // again.
            AddRange ((IEnumerable<TelegramBlockBase>) items);
        }

        public void AddRange (IEnumerable<TelegramBlockBase> items)
        {
            // A null sequence is ignored. A null element, however, throws from Add and leaves the
            // elements before it already added.
            if (items != null)
            {
                foreach (var item in items)
                {
                    Add (item);
                }
            }
        }

        public void Clear ()
        {
            this.Blocks.Clear ();
        }

        public Int32 Count
        {
            get { return this.Blocks.Count; }
        }

        /// <summary>
        /// Removes only the first matching occurrence and returns false if the block is not
        /// present.
        /// </summary>
        public Boolean Remove (TelegramBlockBase item)
        {
            if (item == null)
            {
                throw new ArgumentNullException ("item");
            }

            return this.Blocks.Remove (item);
        }

        /// <summary>
        /// Builds a new list in the same order. Each CalculatedTypeBlock or EvaluatedTypeBlock
        /// becomes a ResultTypeBlock, and each CalculatedBlock or EvaluatedBlock becomes a
        /// ResultBlock; both copy the variable reference(s) and the format. All other blocks are
        /// carried over as the same instances.
        /// </summary>
        private static void ReplaceObsoleteTelegramBlocks (ref List<TelegramBlockBase> blocks)
        {
            List<TelegramBlockBase> newBlockList = new List<TelegramBlockBase> ();
            for (int i = 0; i < blocks.Count; i++)
            {
                TelegramBlockBase currentBlock = blocks[i];
                // The type-block test runs before the plain-block test, so a block that matches
                // both becomes a ResultTypeBlock.
                if (currentBlock is CalculatedTypeBlock || currentBlock is EvaluatedTypeBlock)
                {
                    var source = (AbstractVariableTypeBlock)currentBlock;
                    newBlockList.Add (new ResultTypeBlock (source.VariableReference, source.Format));
                }
                else if (currentBlock is CalculatedBlock || currentBlock is EvaluatedBlock)
                {
                    var source = (AbstractVariableBlock)currentBlock;
                    newBlockList.Add (new ResultBlock (source.VariableReferences, source.Format));
                }
                else
                {
                    newBlockList.Add (currentBlock);
                }
            }

            blocks = newBlockList;
        }
        #endregion
    }
}
