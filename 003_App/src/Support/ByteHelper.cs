/*
 * Stateless byte-buffer helpers; object parameters are cast to byte[] or Encoding on entry, so a
 * value of another type throws InvalidCastException.
 */
using System;
using System.Text;

namespace Support
{
    static class ByteHelper
    {
        /// <summary>
        /// True only when every byte is zero, an empty array included; false at the first nonzero
        /// byte.
        /// </summary>
        public static bool HasNonZeroByte(object inputObject)
        {
            byte[] bytes = (byte[])inputObject;

            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];

                if (b != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static string BytesToHexStr(object inputObject, object formatArgument, int blockByteCount)
        {
            StringBuilder sb = new StringBuilder();

            int blockCount = 0;
            byte[] bytes = (byte[])inputObject;

            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];

                // Each byte becomes 0x, two uppercase hex digits and a space, e.g. 255 gives 0xFF.
                sb.AppendFormat("0x{0:X2} ", b, formatArgument);

                // Breaks after every blockByteCount bytes; a zero count throws
                // DivideByZeroException.
                if (++blockCount % blockByteCount == 0)
                {
                    sb.Append("\r\n");
                }
            }
            // Always added, so an empty array yields one break and a length that is a multiple of
            // blockByteCount ends with two.
            sb.Append("\r\n");
            return sb.ToString();

        }

        public static string DecodeString(object inputObject, int linePtr, int lineLength, object enc)
        {
            int pos = 0;

            // Truncates at the first zero byte in the slice: 41 42 00 43 with lineLength 4 decodes
            // only 2 bytes.
            for (; pos < lineLength; pos++)
            {
                if (((byte[])inputObject)[linePtr + pos] == 0)
                {
                    lineLength = pos;
                    break;
                }
            }
            return ((System.Text.Encoding)enc).GetString((byte[])inputObject, linePtr, lineLength);
        }


        public static byte[] ConcatBytes(params byte[][] byteArrays)
        {
            int arrayLength = 0;

            for (int i = 0; i < byteArrays.Length; i++)
            {
                byte[] byteArray = byteArrays[i];
                arrayLength += byteArray.Length;
            }

            // All inputs empty returns a new empty array; a null element throws when its Length is
            // read.
            if (arrayLength <= 0)
            {
                return new byte[0];
            }

            byte[] outputArray = new byte[arrayLength];

            int pos = 0;

            for (int i = 0; i < byteArrays.Length; i++)
            {
                byte[] subArray = byteArrays[i];
                Array.Copy(subArray, 0, outputArray, pos, subArray.Length);
                pos += subArray.Length;
            }

            return outputArray;
        }
    }
}
