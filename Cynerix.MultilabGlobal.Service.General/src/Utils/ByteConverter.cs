namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  using System.Collections.Generic;
  using System.Text;
  using System;

  /// <summary>
  /// Class is used to convert different types to byte
  /// </summary>
  public static class ByteConverter
  {
    /// <summary>
    /// __Properties   
    /// </summary>
    #region Properties

    /// <summary>
    /// Defines the ExtendedASCIIEncoding
    /// </summary>
    public static readonly Encoding ExtendedASCIIEncoding = Encoding.GetEncoding(1252);
    #endregion

    /// <summary>
    /// __Methods
    /// </summary>
    #region Methods

    /// <summary>
    /// Converts string to byte array 
    /// </summary>
    /// <param name="value">
    /// The input
    /// </param>
    /// <returns>
    /// Converted array
    /// </returns>
    public static byte[] Convert(string value)
    {
      // Characters outside code page 1252 are replaced by the encoding's fallback and do not cause
      // an error.
      return ExtendedASCIIEncoding.GetBytes(value);
    }

    /// <summary>
    /// Converts char to byte 
    /// </summary>
    /// <param name="value">
    /// The input
    /// </param>
    /// <returns>
    /// Converted byte value
    /// </returns>
    public static byte Convert(char value)
    {
      // Only the first encoded byte is returned.
      return ExtendedASCIIEncoding.GetBytes(new char[] { value })[0];
    }

    /// <summary>
    /// Converts array of byte to string
    /// </summary>
    /// <param name="value">
    /// The input
    /// </param>
    /// <returns>
    /// Converted string
    /// </returns>
    public static string Convert(byte[] value)
    {
      return ExtendedASCIIEncoding.GetString(value);
    }

    /// <summary>
    /// Convert to hex string
    /// </summary>
    /// <param name="value">
    /// The input
    /// </param>
    /// <returns>
    /// Converted string
    /// </returns>
    public static string GetHexString(byte[] value)
    {
      // Gives space-separated hex pairs, for example 0x0A 0xFF becomes "0A FF".
      return BitConverter.ToString(value).Replace('-', ' ');
    }

    /// <summary>
    /// Gets the bools
    /// </summary>
    /// <param name="value">
    /// The value
    /// </param>
    /// <returns>
    /// The <see cref="List{bool}"/>
    /// </returns>
    [CLSCompliant(false)]
    public static List<bool> GetBools(ushort value)
    {
      // Index 0 holds the least significant bit, so 0x0005 gives true, false, true followed by
      // thirteen false.
      var resultList = new List<bool>();

      for (var bitCount = 0; bitCount < 16; bitCount++)
      {
        resultList.Add((value & (1 << bitCount)) != 0);
      }

      return resultList;
    }

    /// <summary>
    /// Gets the ushort value
    /// </summary>
    /// <param name="bits">
    /// The bits
    /// </param>
    /// <returns>
    /// Ushort value
    /// </returns>
    [CLSCompliant(false)]
    public static ushort GetValue(List<bool> bits)
    {
      // Exactly 16 bits are required, in the order produced by GetBools.
      if (bits.Count != 16)
      {
        throw new System.ArgumentOutOfRangeException();
      }

      ushort result = 0;

      for (var bitCount = 0; bitCount < bits.Count; bitCount++)
      {
        if (bits[bitCount])
        {
          result |= (ushort)(1 << bitCount);
        }
        else
        {
          result &= (ushort)~(1 << bitCount);
        }
      }

      return result;
    }

    /// <summary>
    /// Swaps applied array.
    /// </summary>
    /// <param name="input">
    /// The byte array to be swapped.
    /// </param>
    /// <returns>
    /// Swapped byte array.
    /// </returns>
    public static byte[] SwapLoByteHiByte(byte[] input)
    {
        if (input == null)
            throw new ArgumentNullException("Input array needs to be initialized");    

        // An empty array is rejected as well as an odd length, because bytes are swapped in pairs.
        if (input.Length == 0 || (input.Length % 2) != 0)
            throw new ArgumentOutOfRangeException("Input array length needs to be even");

        // The input is left untouched; a new array is returned with each pair of bytes exchanged,
        // so 01 02 03 04 becomes 02 01 04 03.
        byte[] output = new byte[input.Length];
        for (int i=0; i<input.Length; i+=2)
        {
            output[i] = input[i+1];
            output[i+1] = input[i];
        }

        return output;
    }
    #endregion
  }
}
