namespace Cynerix.MultilabGlobal.Service.General.Cryptography
{
    /// <summary>
    /// Classs MelvoroCRC32
    /// </summary>
    public class MelvoroCRC32
    {
        /// <summary>
        /// Initials the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void Init(CRCModel model)
        {
            model.Context = model.InitValue;
        }


        /// <summary>
        /// Nexts the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="ch">The ch.</param>
        public void Next(CRCModel model, int ch)
        {
            int i;
            
            ulong uch  = (ulong) ch;
            ulong topbit = this.BITMASK(model.Width - 1);
       
            if (model.ReflectInput)
            {
                uch = this.reflect(uch, 8);
            }
            
            // The input byte is aligned under the top 8 bits of the register. For Width 32 it is
            // shifted left by 24. Width must be at least 8, or the shift count goes negative.
            model.Context ^= (uch << (model.Width - 8));
            for (i=0; i<8; i++)
            {
                // If the top bit is set, the shift pushes it out and the polynomial is XORed in.
                // Otherwise the register is only shifted.
                if ((model.Context & topbit) != 0 )
                    model.Context = (model.Context << 1) ^ model.Poly;
                else
                    model.Context = (model.Context << 1);
                // Masking after each shift keeps Context within Width bits, so widths below 64
                // never keep stray high bits.
                model.Context &= this.widmask(model);
            }
        }

        /// <summary>
        /// Blks the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="blkAdr">The BLK adr.</param>
        /// <param name="blkLen">Length of the BLK.</param>
        private void Blk(CRCModel model, byte blkAdr, ulong blkLen)
        {
            // The address itself is incremented, so the values fed in are blkAdr, blkAdr+1 and so
            // on, not bytes read from memory. The byte wraps around after 255.
            while (blkLen-- > 0)
                this.Next(model, blkAdr++);
        }

        /// <summary>
        /// Gets the CRC value of the current context of the model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>Crc</returns>
        public ulong CRC(CRCModel model)
        {
            // The output is reflected whenever ReflectInput is set. ReflectOutput is never read.
            return model.ReflectInput ? model.OutputXOR ^ this.reflect(model.Context, model.Width) : model.OutputXOR ^ model.Context;
        }
        
        /// <summary>
        /// Tabs the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="index">The index.</param>
        /// <returns>Tab value</returns>
        private ulong Tab(CRCModel model, int index)
        {
            int i;
            ulong r;
            ulong topbit = this.BITMASK(model.Width - 1);
            ulong inbyte = (ulong)index;
        
            if (model.ReflectInput)
            {
                inbyte = this.reflect(inbyte, 8);
            }
        
            // Same bit loop as Next, but starting from zero for one byte value. This gives the
            // table entry for that index. No mask is applied inside the loop, only on return.
            r = inbyte << (model.Width - 8);
            for (i = 0; i < 8; i++)
            {
                if ((r & topbit)!=0ul)
                  r = (r << 1) ^ model.Poly;
                else
                  r <<= 1;
            }

            if (model.ReflectInput)
            {
                r = this.reflect(r, model.Width);
            }

            return (r & this.widmask(model));
        }
        
        /// <summary>
        /// Reflects the specified v.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="b">The b.</param>
        /// <returns>reflect</returns>
        private ulong reflect(ulong v, int b)
        {
            int i;
            ulong r = v;
            // The lowest b bits of v are replaced by their mirror image, and higher bits are kept.
            // For example, reflect(0x01, 8) gives 0x80.
            for (i = 0; i < b; i++)
            {
                if ((r& 0x1ul) != 0ul)
                {
                    v |= BITMASK(b - 1 - i);
                }
                else
                {
                    v &= ~(BITMASK(b - 1 - i));
                }
                r >>= 1;
            }
            return v;
        }


        /// <summary>
        /// Widmasks the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>widmask result</returns>
        private ulong widmask(CRCModel model)
        {
            // This gives a mask of Width one-bits. Building it as ((1<<(W-1))-1)<<1|1 avoids the
            // undefined 1<<64 when Width is 64. For Width 32 the result is 0xFFFFFFFF.
            return ((1ul << (model.Width - 1)) - 1ul) << 1 | 1ul;
        }

        /// <summary>
        /// Bitwise shift of 1 (left) with x bit in the left direction
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>Shifted binary value of 1</returns>
        private ulong BITMASK(int x)
        {
            // Only the low 6 bits of the shift count are used for ulong in C#, so x must be
            // between 0 and 63.
            return 1ul << (x);
        }
    }

    public class CRCModel
    {
        /// <summary>
        /// The width
        /// </summary>
        public int Width;
        /// <summary>
        /// The poly
        /// </summary>
        public ulong Poly;
        /// <summary>
        /// The init value
        /// </summary>
        public ulong InitValue;
        /// <summary>
        /// The reflect input
        /// </summary>
        public bool ReflectInput;
        /// <summary>
        /// The reflect output
        /// </summary>
        public bool ReflectOutput;
        /// <summary>
        /// The output xor
        /// </summary>
        public ulong OutputXOR;
        /// <summary>
        /// The context
        /// </summary>
        public ulong Context;
    }

}
