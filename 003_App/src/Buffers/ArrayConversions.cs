/*
 * Reuses the caller's buffer when it is non-null and at least arrayLength long, otherwise
 * allocates a zero-filled array of exactly that length.
 */
using System;

namespace Buffers
{
    static class ArrayConversions
    {
        public static float[] AdjustFloatArray(object inputArray, int arrayLength)
        {
            // A longer buffer is not shortened: a 10-element buffer asked for 4 comes back with
            // all 10.
            if ((inputArray == null) || (((Array)inputArray).Length < arrayLength))
            {
                inputArray = new float[arrayLength];
            }

            return (float[])inputArray;
        }

        public static byte[] ToBytes(object inputArray, int arrayLength)
        {
            if ((inputArray == null) || (((Array)inputArray).Length < arrayLength))
            {
                inputArray = new byte[arrayLength];
            }

            return (byte[])inputArray;
        }
    }
}
