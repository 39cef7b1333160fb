// Stand-in for the OleDocumentProperties coclass of DSOFile (dsofile.dll, a COM server that reads and writes the
// document properties of OLE compound files). It opens the file with OpenMcdf and reads the SummaryInformation
// property set ([MS-OLEPS]); only what the service calls is here: Open, Close, Name and SummaryProperties.RevisionNumber.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using OpenMcdf;

namespace interopDsoFile
{
    public class OleDocumentProperties : _OleDocumentProperties
    {
        private const int PidCodePage = 1;
        private const int PidRevisionNumber = 9;
        private const ushort VtI2 = 2, VtLpstr = 0x1E, VtLpwstr = 0x1F;

        private string _name;
        private Summary _summary;

        public void Open(string sFileName, bool ReadOnly = true, dsoFileOpenOptions Options = dsoFileOpenOptions.dsoOptionDefault)
        {
            if (_name != null)
            {
                throw new COMException("A document is already open.", unchecked((int)0x80040103));
            }

            byte[] propertySet = null;
            using (RootStorage root = RootStorage.OpenRead(sFileName))
            {
                if (root.TryOpenStream("\u0005SummaryInformation", out CfbStream stream))
                {
                    using (stream)
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        propertySet = copy.ToArray();
                    }
                }
            }

            _summary = new Summary(propertySet == null ? null : ReadString(propertySet, PidRevisionNumber));
            _name = Path.GetFileName(sFileName);
        }

        public void Close(bool SaveBeforeClose = true)
        {
            // Nothing can be changed through this stand-in, so there is nothing to save.
            _name = null;
            _summary = null;
        }

        public SummaryProperties SummaryProperties => _summary ?? throw new COMException("No document is open.", unchecked((int)0x80040104));

        public string Name => _name ?? throw new COMException("No document is open.", unchecked((int)0x80040104));

        /// <summary>
        /// A string property of the first section of a property set stream: header (28 bytes), then
        /// FMTID and offset of the section; the section holds its size, the property count and
        /// (id, offset) pairs, each value starting with its type.
        /// </summary>
        private static string ReadString(byte[] set, int propertyId)
        {
            int section = BitConverter.ToInt32(set, 28 + 16);
            int count = BitConverter.ToInt32(set, section + 4);
            int codePage = 1252;
            int valueOffset = -1;
            for (int i = 0; i < count; i++)
            {
                int id = BitConverter.ToInt32(set, section + 8 + i * 8);
                int offset = section + BitConverter.ToInt32(set, section + 12 + i * 8);
                if (id == PidCodePage && BitConverter.ToUInt16(set, offset) == VtI2)
                {
                    codePage = BitConverter.ToUInt16(set, offset + 4);
                }
                else if (id == propertyId)
                {
                    valueOffset = offset;
                }
            }
            if (valueOffset < 0)
            {
                return null;
            }

            ushort type = BitConverter.ToUInt16(set, valueOffset);
            int size = BitConverter.ToInt32(set, valueOffset + 4);
            string value = null;
            if (type == VtLpwstr)
            {
                value = Encoding.Unicode.GetString(set, valueOffset + 8, 2 * size);
            }
            else if (type == VtLpstr)
            {
                // Under code page 1200 (UTF-16) an LPSTR holds UTF-16 too; its size is in bytes.
                value = (codePage == 1200 ? Encoding.Unicode : Encoding.GetEncoding(codePage)).GetString(set, valueOffset + 8, size);
            }
            value = value?.TrimEnd('\0');
            return value;
        }

        private sealed class Summary : SummaryProperties
        {
            public Summary(string revisionNumber)
            {
                RevisionNumber = revisionNumber;
            }

            public string RevisionNumber { get; }
        }
    }
}
