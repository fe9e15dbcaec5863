/*
 * Packs an integer into four bytes that each carry seven bits with the top bit clear, and unpacks
 * them; both directions keep the first byte most significant, so values up to 28 bits round-trip.
 */
using System;

namespace Evdador.Maths
{
  public class SynchSafeInteger
  {
    /// <summary>
    /// Bits above the low 28 are dropped; 128 becomes 0,0,1,0 because its eighth bit moves up into
    /// the third byte.
    /// </summary>
    public static Byte[] Int32ToSynchSafeInteger(Int32 integer)
    {
      Byte[] ret = new Byte[4];
      Byte[] intBytes = new Byte[4];

      intBytes[3] = (byte)(integer & 0xFF);
      intBytes[2] = (byte)((integer >> 8) & 0xFF);
      intBytes[1] = (byte)((integer >> 16) & 0xFF);
      intBytes[0] = (byte)((integer >> 24) & 0xFF);

      ret[0] = (byte)((intBytes[0] << 3 | intBytes[1] >> 5 & 0x7) & 0x7F); 
      ret[1] = (byte)((intBytes[1] << 2 | intBytes[2] >> 6 & 0x3) & 0x7F);
      ret[2] = (byte)((intBytes[2] << 1 | intBytes[3] >> 7 & 0x1) & 0x7F);
      ret[3] = (byte)(intBytes[3] & 0x7F);

      return ret;
    }

    /// <summary>
    /// Reads indexes 0 to 3, so the array needs at least four bytes; the shifts regroup the
    /// seven-bit pieces into ordinary eight-bit bytes.
    /// </summary>
    public static Int32 SynchSafeIntegerToInt32(Byte[] synchSafeBytes)
    {
      Int32 ret = 0x00;
      Byte[] intBytes = new Byte[4];

      intBytes[3] = (byte)(synchSafeBytes[3] | (synchSafeBytes[2] & 0x1) << 7);
      intBytes[2] = (byte)((synchSafeBytes[2] >> 1) & 0x3f | (synchSafeBytes[1] & 0x3) << 6);
      intBytes[1] = (byte)((synchSafeBytes[1] >> 2) & 0x1f | ((synchSafeBytes[0] & 0x7) << 5));
      intBytes[0] = (byte)((synchSafeBytes[0] >> 3) & 0x0f);

      ret = (Int32)(intBytes[3] | intBytes[2] << 8 | intBytes[1] << 16 | intBytes[0] << 24);

      return ret;
    }
  }
}
