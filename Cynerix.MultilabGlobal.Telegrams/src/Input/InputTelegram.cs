/*
 * Reads fixed-layout ASCII input telegrams that start with the header "HEN". GetTelegramLength
 * scans a receive queue for the header and reports how many bytes the telegram occupies. Parse
 * then walks a byte array field by field and fills the one AsciiTelegramInputData instance held by
 * the object. Each field ends at the offset given by its FormatUnit value. The protocol version
 * decides whether the trailing settings preset field is read, and any field failure is rethrown as
 * an ApplicationException naming that field.
 */
using Cynerix.MultilabGlobal.Telegrams.Input.TelegramData;
using Place = Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cynerix.MultilabGlobal.Telegrams.Input
{
    public class InputTelegram
    {
        /// <summary>
        /// Each value is the end offset of a field, so a field spans from the previous member's
        /// value to its own: Header 0-3, ProtocolVersion 3-5, StatusFormat 5-7, RequestedPlace 7-8,
        /// HeatNumber 8-16, Date 16-24, Time 24-32, SettingsPreset 32-40; the values must stay
        /// ascending because Parse reads the fields in value order.
        /// </summary>
        private enum FormatUnit
        {
            Header = 3,
            ProtocolVersion = 5,
            StatusFormat = 7,
            RequestedPlace = 8,
            HeatNumber = 16,
            Date = 24,
            Time = 32,
            SettingsPreset = 40
        }

        private const string HeaderId = "HEN";
        /// <summary>
        /// Parse fills and returns this same instance on every call, so fields that a call does not
        /// read keep their earlier values.
        /// </summary>
        private readonly AsciiTelegramInputData m_InputData;

        public InputTelegram()
        {
            m_InputData = new AsciiTelegramInputData();
        }

        public InputTelegram(string header, string protocol)
            : this()
        {
            // Replaces the instance created by this() with one prefilled with header and protocol,
            // though Parse overwrites both fields when it runs.
            m_InputData = new AsciiTelegramInputData
            {
                Header = header,
                ProtocolVerson = protocol
            };
        }

        /// <summary>
        /// Calculate the expected length of the telegram. Answer with -1 if the telegram start
        /// or the protocol version can't be read from the buffer
        /// </summary>
        public int GetTelegramLength(Queue<byte> queue)
        {
            // ASCII decoding maps each byte to one char, so string indexes equal byte offsets in
            // the queue.
            string buffer = Encoding.ASCII.GetString(queue.ToArray());

            // look for the telegram start and if it is found return the basic telegram length
            // only, depending on the long format to be used pluse the long format info
            int telegramStart = buffer.IndexOf(HeaderId);

            if (telegramStart == -1)
            {
                return telegramStart;
            }

            int formatStartIndex = telegramStart + HeaderId.Length;
            // Returns -1 while the two version characters after the header have not arrived yet.
            if (buffer.Length < formatStartIndex + 2)
            {
                return -1;
            }

            // The two version characters are parsed as a number, and int.Parse throws if they are
            // not digits; for example "01" gives 1 and a length of 32, and "02" gives 2 and a
            // length of 40, counted from the header rather than from the start of the queue.
            int lf = int.Parse(buffer.Substring(formatStartIndex, 2));

            // any version other than 01 requests the long format, so the basic length is 32 + 8 chars
            if (lf != 1)
            {
                return (int)FormatUnit.SettingsPreset;
            }

            // version 01 requests the short format, so the basic length is 32 chars
            return (int)FormatUnit.Time;
        }

        public AsciiTelegramInputData Parse(byte[] data)
        {
            try
            {
                int index = 0;
                bool longFormat = false;

                // Enum.GetValues returns the members sorted by value, so fields are visited in
                // ascending offset order and index advances without gaps.
                foreach (FormatUnit fu in Enum.GetValues(typeof(FormatUnit)))
                {
                    try
                    {
                        // In short format the preset field is skipped, which leaves SettingsPreset
                        // unchanged.
                        if (!longFormat && fu == FormatUnit.SettingsPreset)
                        {
                            continue;
                        }

                        InitializeFormatUnit(data, ref index, fu);

                        // longFormat is decided here, before the loop reaches SettingsPreset,
                        // because ProtocolVersion comes earlier in value order.
                        if (fu == FormatUnit.ProtocolVersion)
                        {
                            // telegram with a version id other than "01" is a long format telegram including settings index
                            longFormat = !"01".Equals(m_InputData.ProtocolVerson);
                        }
                    }
                    catch (Exception exc)
                    {
                        // The inner catch names the failing field, and the outer catch wraps it
                        // again, so the final message carries both prefixes.
                        throw new ApplicationException("failure parsing " + fu.ToString() + ": " + exc.Message, exc);
                    }
                }

                return m_InputData;
            }
            catch (Exception exc)
            {
                throw new ApplicationException("failure parsing input telegram: " + exc.Message, exc);
            }
        }

        private void InitializeFormatUnit(byte[] data, ref int index, FormatUnit fu)
        {
            // The length is this field's end offset minus the previous end offset held in index;
            // for HeatNumber, index is 8, so 8 bytes are copied. Array.Copy throws if data ends
            // before the field does.
            int length = (int)fu - index;

            byte[] fileData = new byte[length];
            Array.Copy(data, index, fileData, 0, length);
            index = (int)fu;

            switch (fu)
            {
                case FormatUnit.Header:
                    m_InputData.Header = Encoding.ASCII.GetString(fileData);
                    // The comparison ignores case, so "hen" is also accepted.
                    if (m_InputData.Header.ToUpper() != HeaderId)
                    {
                        throw new ArgumentException("Incorrect Header ID");
                    }
                    break;
                case FormatUnit.ProtocolVersion:
                    m_InputData.ProtocolVerson = Encoding.ASCII.GetString(fileData);
                    break;
                case FormatUnit.StatusFormat:
                    // StatusFormat is two bytes with the most significant byte first; reversing
                    // them on little-endian hosts makes BitConverter read them that way, so 0x01
                    // 0x02 becomes 258.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(fileData);
                    }
                    m_InputData.StatusFormat = (StatusFormat)BitConverter.ToUInt16(fileData, 0);
                    break;
                case FormatUnit.RequestedPlace:
                    // Only the first byte is examined, and any character other than 1/A/a or 2/B/b
                    // selects all places.
                    switch ((char)fileData[0])
                    {
                        case '1':
                        case 'A':
                        case 'a':
                            m_InputData.RequestedPlace = Place.Places.Place1;
                            break;
                        case '2':
                        case 'B':
                        case 'b':
                            m_InputData.RequestedPlace = Place.Places.Place2;
                            break;
                        default:
                            m_InputData.RequestedPlace = Place.Places.All;
                            break;
                    }
                    break;
                case FormatUnit.HeatNumber:
                    // Padding spaces and NUL bytes are trimmed from the end.
                    m_InputData.HeatNumber = Encoding.ASCII.GetString(fileData)
                        .TrimEnd(' ', '\0');
                    break;
                case FormatUnit.Date:
                    // Date and Time are stored as raw text, with no trimming or validation here.
                    m_InputData.Date = Encoding.ASCII.GetString(fileData);
                    break;
                case FormatUnit.Time:
                    m_InputData.Time = Encoding.ASCII.GetString(fileData);
                    break;
                case FormatUnit.SettingsPreset:
                    m_InputData.SettingsPreset = Encoding.ASCII.GetString(fileData)
                        .TrimEnd(' ', '\0');
                    break;
            }
        }
    }
}
