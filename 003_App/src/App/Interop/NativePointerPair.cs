/*
 * Mirrors a native structure holding a flag, a tag and two pointer-sized values, laid out in
 * declaration order with 4-byte packing for marshalling.
 */
using System.Runtime.InteropServices;

namespace App.Interop
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct NativePointerPair
    {
        public bool IsActive;
        public int Tag;
        public nint FirstPointer;
        public nint SecondPointer;

        /// <summary>
        ///取得指定的指针
        /// </summary>
        /// <param name="index">0取第一个指针，其他取第二个指针</param>
        /// <returns></returns>
        public nint GetPointer(int index)
        {
            // Only 0 selects FirstPointer; any other index, negative ones included, returns
            // SecondPointer.
            if (index == 0)
            {
                return FirstPointer;
            }
            else
            {
                return SecondPointer;
            }
        }
    }
}
