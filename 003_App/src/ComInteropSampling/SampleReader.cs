/*
 * Reads float values from a native object through an injected IComBufferAccess interface.
 * SampleCount asks the native side for a count. The indexer fills a fresh managed array of that
 * size through a pinned pointer and returns one entry. Every HRESULT goes through ThrowIfFailed,
 * so a failing call throws instead of returning a stale value.
 */
using System.Runtime.InteropServices;

namespace ComInteropSampling
{
    /// <summary>
    /// Reads float samples from a native buffer
    /// </summary>
    internal partial class SampleReader
    {
        #region Variables
        readonly IComBufferAccess bufferAccess;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the number of samples in the buffer
        /// </summary>
        public int SampleCount
        {
            get
            {
                ThrowIfFailed(bufferAccess.GetMeteringChannelCount(out var value));
                return value;
            }
        }

        /// <summary>
        /// Gets the sample at the given position
        /// </summary>
        /// <param name="index">Sample position</param>
        /// <returns>Sample</returns>
        public float this[int index]
        {
            get
            {
                // Each read queries the count and copies every value again; with a count of 8,
                // reading index 3 still fills all 8 slots.
                var temp = new float[SampleCount];
                // Pinning stops the garbage collector from moving the array while native code
                // writes through its address.
                var handle = PinBuffer(temp, GCHandleType.Pinned);

                try
                {
                    ThrowIfFailed(bufferAccess.GetChannelsPeakValues(temp.Length, handle.AddrOfPinnedObject()));
                }
                finally
                {
                    handle.Free();
                }

                // An index outside 0 to count minus one throws IndexOutOfRangeException here,
                // after the native copy.
                return temp[index];
            }
        }
        #endregion

        #region COnstructor
        internal SampleReader(IComBufferAccess bufferAccessFunctions)
        {
            ReportFailure();
            InitializeInstance(this);

            bufferAccess = bufferAccessFunctions;
        }

        static SampleReader()
        {
            InitializeStatics();
        }
        #endregion

        #region Helpers
        internal static void ThrowIfFailed(int hresult)
        {
            Marshal.ThrowExceptionForHR(hresult);
        }

        internal static GCHandle PinBuffer(object value, GCHandleType type)
        {
            return GCHandle.Alloc(value, type);
        }

        internal static void ReportFailure()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        internal static void InitializeStatics()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
        #endregion
    }
}
