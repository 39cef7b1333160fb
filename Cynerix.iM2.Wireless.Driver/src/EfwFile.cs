/*
 * Loads an EFW firmware image of fixed 72-byte blocks into memory and walks it block by block. The
 * constructor checks the size and reads the whole stream. ParseStart must run next: it validates
 * the header block (checksum command, 64-byte payload), records the start and end addresses and
 * the expected checksum, and returns 12 header bytes. ParseBlock is then called with block numbers
 * that wrap from 31 back to 0. Each code block yields 64 payload bytes whose stated address must
 * match a running address counter. The trailing checksum block ends the walk by returning false
 * once its value matches the header's.
 */
using System;
using System.IO;
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver
{
    class EfwFile
    {
        /// <summary>
        /// Only EFW_CMD_CHKSUM, EFW_CMD_WRCODE and EFW_CMD_WRCODECHKSUM are interpreted by this
        /// class; two pairs of names share the values 3 and 6.
        /// </summary>
        public enum EfwConstants
        {
            EFW_BLOCKTSIZE       = 72,
            EFW_PAYLOADSIZE      = 64,
            EFW_MAX_APPSIZE      = 512*1024,
            EFW_BLOCKS_PER_PAGE  = 32,

            EFW_CMD_IGNORE       = 0,
            EFW_CMD_MEMORY_TRANSFER  = 1,
            EFW_CMD_WRCODE       =  2,
            EFW_CMD_CHK_DEVID    =  3,
            EFW_CMD_CHK_DEVICEID =  3,
            EFW_CMD_CHKSUM       =  4,
            EFW_CMD_WRCODECHKSUM =  5,
            EFW_CMD_SET_DEVID    =  6,
            EFW_CMD_CHKSUMCHKSUM =  6,
            EFW_CMD_BOOTCHKSUM   =  7,
            EFW_CMD_SET_EEPROM   = 10,
        }

        /// <summary>
        /// Holds the whole file; ParseStart overwrites the header checksum bytes in place.
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// Byte index of the block ParseBlock reads; ParseStart leaves it at 72, the second block.
        /// </summary>
        private int _offset;
        /// <summary>
        /// Page counter of the current block, kept within 0..31.
        /// </summary>
        private int _blockNum;

        private int _numBlocks;

        public int NumBlocks
        {
            get
            {
                return _numBlocks;
            }
        }

        public uint StartAddress { get; private set; }

        public uint EndAddress { get; private set; }

        public uint CurrentBlockAddress { get; private set; }

        public uint ExpectedChecksum { get; private set; }

        /// <summary>
        /// opens and reads 
        /// </summary>
        /// <param name="efwStream">stream to open and read</param>
        public EfwFile(FileStream efwStream)
        {
            // Reading always begins at the first byte, wherever the caller left the stream.
            if (efwStream.Position != 0)
            {
                efwStream.Seek(0, SeekOrigin.Begin);
            }

            // The size is checked before anything is allocated; files over 524432 bytes are
            // rejected.
            if (efwStream.Length > 524432)
            {
                throw new WirelessDriverException("EFW file too large");
            }
            // Every block is 72 bytes, so 216 bytes gives 3 blocks while 220 bytes throws.
            if (efwStream.Length % (int)EfwConstants.EFW_BLOCKTSIZE != 0)
            {
                throw new WirelessDriverException("EFW file has incorrect block size");
            }

            this._numBlocks = (int)(efwStream.Length / (int)EfwConstants.EFW_BLOCKTSIZE);

            this._data = new byte[efwStream.Length];
            // The using block disposes the caller's stream after reading, so the stream cannot be
            // reused.
            using (efwStream)
            {
                efwStream.Read(this._data, 0, (int)efwStream.Length);
            }
        }

        /// <summary>
        /// Resets the cursor, the counter and the address fields, so calling it again restarts
        /// parsing from the header block.
        /// </summary>
        public void ParseStart(out byte[] buffer)
        {
            if (_data == null )
            {
                throw new WirelessDriverException("Cannot read EFW data");
            }

            byte[] uint32Buf = new byte[4];

            buffer = null;

            StartAddress    = 0xFFFFFFFF;
            EndAddress      = 0x00000000;
            ExpectedChecksum = 0xffffffff;
            _offset          = 0;
            _blockNum        = 0;

            Array.Copy(_data, _offset, uint32Buf, 0, 2); _offset += 2;
            if (BitConverter.ToUInt16(uint32Buf, 0) != (ushort)EfwConstants.EFW_CMD_CHKSUM)
            {   // not a checksum command
                throw new WirelessDriverException("EFW file must start with checksum block");
            }
            // read and check payload size
            Array.Copy(_data, _offset, uint32Buf, 0, 2); _offset += 2;
            if (BitConverter.ToUInt16(uint32Buf, 0) != (ushort)EfwConstants.EFW_PAYLOADSIZE)
            {   // wrong command payload size
                throw new WirelessDriverException("EFW file has incorrect payload size");
            }

            Array.Copy(_data, _offset, uint32Buf, 0, 4); _offset += 4;
            StartAddress = BitConverter.ToUInt32(uint32Buf, 0);
            CurrentBlockAddress = StartAddress;

            Array.Copy(_data, _offset, uint32Buf, 0, 4); _offset += 4;
            EndAddress = BitConverter.ToUInt32(uint32Buf, 0);

            // read checksum to derive special coding
            Array.Copy(this._data, _offset, uint32Buf, 0, 4);
            // The stored value is complemented, e.g. 0xFFFFFF00 gives 0x000000FF; the result is
            // then written back over bytes 12..15 of the header block.
            ExpectedChecksum = 0xFFFFFFFF - BitConverter.ToUInt32(uint32Buf, 0);

            uint32Buf = BitConverter.GetBytes(ExpectedChecksum);
            Array.Copy(uint32Buf, 0, this._data, _offset, 4); 
            _offset += 4;

            // first block = protocol
            _offset = (int)EfwConstants.EFW_BLOCKTSIZE;

            // fill buffer with protocol version, holodesk version and module type
            // commandcode(1)|counter(2)|protocol(1)|HWRev(2)|holodeck firmware(2)|application ID(2)|app revision(2)|device id (4)

            buffer = new byte[12];
            // The buffer receives bytes 4..15 of the header block: start address, end address and
            // the complemented checksum written back above.
            Array.Copy(this._data, 4, buffer, 0, 12);

        }

        /// <summary>
        /// Passing the current number again re-reads that block; passing the next number modulo 32
        /// advances one block and 64 address bytes; any other number throws.
        /// </summary>
        public bool ParseBlock(byte wantBlockNum, out byte[] payload)
        {
            if (_data == null)
            {
                throw new WirelessDriverException("Cannot read EFW data");
            }

            // allow next block to be selected
            int nextBlock = (this._blockNum + 1) % (int)EfwConstants.EFW_BLOCKS_PER_PAGE;

            // ping-pong buffer reset counter, continue with next block
            if (wantBlockNum != _blockNum)
            {

                // After block 31 the only accepted new number is 0. The first call after
                // ParseStart passes 0 and reads the block at offset 72 without advancing.
                if (wantBlockNum == nextBlock)
                {
                    this._blockNum = nextBlock;
                    this._offset += (int)EfwConstants.EFW_BLOCKTSIZE;
                    CurrentBlockAddress += (uint)EfwConstants.EFW_PAYLOADSIZE;
                }
                else
                {
                    throw new WirelessDriverException("EFW file must be read linearly");
                }
            }

            payload = new byte[(int)EfwConstants.EFW_PAYLOADSIZE];

            byte[] uint32Buf = new byte[4];

            int localIndex = _offset;
            ushort nextCommand;

            Array.Copy(_data, localIndex, uint32Buf, 0, 2);
            localIndex += 2;
            nextCommand = BitConverter.ToUInt16(uint32Buf, 0);

            // not a end block
            if ((ushort)EfwConstants.EFW_CMD_WRCODE == nextCommand)
            {
                // write chunk of 64 bytes
                Array.Copy(_data, localIndex, uint32Buf, 0, 2);
                localIndex += 2;
                if (BitConverter.ToUInt16(uint32Buf, 0) != (ushort)EfwConstants.EFW_PAYLOADSIZE)
                {   // wrong command payload size
                    throw new WirelessDriverException("EFW data block has wrong length");
                }

                // read memory address
                Array.Copy(_data, localIndex, uint32Buf, 0, 4);
                localIndex += 4;
                uint memoryAddress = BitConverter.ToUInt32(uint32Buf, 0);

                // Code blocks must carry consecutive addresses from StartAddress onward, e.g.
                // 0x1000, then 0x1040, then 0x1080.
                if (CurrentBlockAddress != memoryAddress)
                {   // unexpected address
                    throw new WirelessDriverException("EFW data block out of sequence");
                }

                // copy 64 bytes of payload
                Array.Copy(this._data, localIndex, payload, 0, (int)EfwConstants.EFW_PAYLOADSIZE);
                localIndex += (int)EfwConstants.EFW_PAYLOADSIZE;

                return true;
            }

            // end of data?
            else if ((ushort)EfwConstants.EFW_CMD_WRCODECHKSUM == nextCommand)
            {
                // read final 4 byte check value
                if (this._data.GetLength(0) - localIndex + 2 != (int)EfwConstants.EFW_BLOCKTSIZE)
                {
                    // The length check above forces the end block to be the file's last one: in a
                    // 216-byte file it must start at offset 144, and 216 - 146 + 2 = 72.
                    throw new WirelessDriverException("EFW total data length incorrect");
                }

                // check sum is complemented
                Array.Copy(this._data, localIndex + 6, uint32Buf, 0, 4); // note: there are 2 bytes payload length!
                // Reads bytes 8..11 of the end block and complements them the same way as the
                // header value.
                uint checksum = 0xFFFFFFFF - BitConverter.ToUInt32(uint32Buf, 0);

                if (checksum != ExpectedChecksum)
                {   // data checksum mismatch
                    throw new WirelessDriverException("EFW data final checksum mismatch");
                }

                // false signals the end of the code data; no payload is filled from this block.
                return false;
            }
            else
            {   // no such command
                // Any other code, including a second checksum header, is rejected.
                throw new WirelessDriverException("EFW file contains unknown block");
            }
        }
    }
}
