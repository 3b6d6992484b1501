/*
 * Wraps one winmm MIDI input device. A MidiDevice is built from a device number, and Open passes
 * that number and a callback delegate to midiInOpen. Start, Stop and Reset then act on the handle
 * that midiInOpen returns. Incoming short messages and errors reach MidiInputCallback, which wraps
 * them in MidiEventArgs and raises DataReceived or ErrorReceived. Static helpers count devices,
 * read capabilities and turn a nonzero MmResult into an exception. DeviceCapabilities and the
 * MidiNativeMethods declarations mirror native winmm structures and entry points, so their field
 * order and sizes must match what winmm expects.
 */
using System;
using System.Windows.Forms;
using System.Media;
using System.Runtime.InteropServices;
using System.Text;
using MidiInterop;
using NAudio;
using MidiNative;
using MidiEvents;

namespace MidiDevices
{
    #region small class

    /// <summary>
    /// Calls go in this order: construct, Open, then Start. Stop, Reset and GetId all use the
    /// handle that Open sets, so they must come after it.
    /// </summary>
    internal class MidiDevice : IDisposable
    {
        /// <summary>
        /// Native input handle from midiInOpen. Zero means not open or already closed, and both
        /// Dispose and Unregister rely on that.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Keeps the delegate given to midiInOpen reachable, so the garbage collector cannot
        /// reclaim it while winmm may still call it. It is dropped only in Dispose, after the
        /// handle is closed.
        /// </summary>
        private object callback;
        private bool disposed;
        /// <summary>
        /// Both events are raised from MidiInputCallback, on the thread winmm uses for callbacks
        /// rather than the UI thread. Handlers that touch Windows Forms controls need to marshal
        /// back to it.
        /// </summary>
        public event EventHandler<MidiEventArgs> DataReceived;
        public event EventHandler<MidiEventArgs> ErrorReceived;
        /// <summary>
        /// Zero-based device index, valid from 0 to DeviceCount() - 1, and copied into every
        /// MidiEventArgs raised by this device.
        /// </summary>
        private readonly int deviceNumber;
        /// <summary>
        /// winmm flag telling midiInOpen that the callback argument is a function pointer, so
        /// messages are delivered to MidiInputCallback.
        /// </summary>
        private const int CallbackFunction = 0x30000;
        public MidiDevice(int deviceNumber)
        {
            this.deviceNumber = deviceNumber;
        }

        public void Open()
        {
            // The same delegate instance is both passed to winmm and stored in the field, so the
            // pointer winmm holds stays valid.
            MidiNativeMethods.MidiInProc proc = this.MidiInputCallback;
            this.callback = proc;
            // If midiInOpen fails, CheckResult throws an MmException named midiInOpen.
            MidiDevice.CheckResult(MidiNativeMethods.MidiInOpen(out this.handle, MidiDevice.GetHandle(this.deviceNumber), proc, IntPtr.Zero, CallbackFunction), "midiInOpen");
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            // Begins delivery of input. The timestamps in param2 count milliseconds from this
            // call.
            MidiDevice.CheckResult(MidiNativeMethods.MidiInStart(this.handle), "midiInStart");
        }

        public void Stop()
        {
            MidiDevice.CheckResult(MidiNativeMethods.MidiInStop(this.handle), "midiInStop");
        }

        public void Reset()
        {
            // Besides stopping input, midiInReset returns any pending long-message buffers to the
            // application.
            MidiDevice.CheckResult(MidiNativeMethods.MidiInReset(this.handle), "midiInReset");
        }

        private void MidiInputCallback(IntPtr midiHandle, MidiNativeMethods.MidiCallbackMessage message, IntPtr instance, IntPtr param1, IntPtr param2)
        {
            // param1 is the packed message, param2 the milliseconds since midiInStart.
            EventHandler<MidiEventArgs> handler = message == MidiNativeMethods.MidiCallbackMessage.Data ? this.DataReceived
                : message == MidiNativeMethods.MidiCallbackMessage.Error ? this.ErrorReceived : null;
            // Only Data and Error messages reach a handler. Open, close and long-data
            // notifications, and events with no subscribers, are dropped.
            if (handler != null)
            {
                // A Note On for middle C at full velocity arrives as param1 = 0x007F3C90: status
                // 0x90 in the low byte, note 0x3C next, velocity 0x7F above it. It is passed on
                // unchanged as an int, with the device number and timestamp.
                handler(this, new MidiEventArgs(this.deviceNumber, param1.ToInt32(), param2.ToInt32()));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so midiInClose runs at most once per object from
            // this path.
            if (this.disposed)
            {
                return;
            }
            if (this.handle != IntPtr.Zero)
            {
                // The MmResult of midiInClose is ignored, so Dispose does not throw on a failed
                // close.
                MidiNativeMethods.MidiInClose(this.handle);
                this.handle = IntPtr.Zero;
            }
            // Released only after midiInClose, once winmm no longer calls the delegate.
            this.callback = null;
            this.disposed = true;
        }

        internal static int DeviceCount()
        {
            // Count of installed input devices. Zero means there are none, and valid device
            // numbers run from 0 to count - 1.
            return MidiNativeMethods.MidiInGetNumDevs();
        }

        /// <summary>
        /// Reads capabilities by device number without opening the device. The size argument lets
        /// winmm know which structure layout the caller expects. The returned MmResult is not
        /// examined, so a failed call leaves caps at its default values.
        /// </summary>
        internal static DeviceCapabilities CreateDeviceCaps(int deviceNumber)
        {
            DeviceCapabilities caps;
            MidiNativeMethods.MidiInGetDevCaps(MidiDevice.GetHandle(deviceNumber), out caps, Marshal.SizeOf(typeof(DeviceCapabilities)));
            return caps;
        }

        internal static IntPtr GetHandle(int value)
        {
            // winmm takes device ids in a pointer-sized parameter, so for example device 2 becomes
            // an IntPtr holding 2.
            return new IntPtr(value);
        }

        /// <summary>
        /// A result other than NoError throws, naming the call given as state.
        /// </summary>
        internal static void CheckResult(MmResult result, object state)
        {
            if (result != MmResult.NoError)
            {
                // The local MmResult is cast to NAudio's enum, which relies on both using the same
                // numeric codes.
                throw new NAudio.MmException((NAudio.MmResult)result, (string)state);
            }
        }

        internal static void Dispatch(object state)
        {
        }

        internal static void SetState(object state, bool flag)
        {
        }

        internal static void Release(object state)
        {
        }

        /// <summary>
        /// The device id of the open device given as state.
        /// </summary>
        internal static int GetId(object state)
        {
            int id;
            // state must be a MidiDevice, or the cast throws InvalidCastException. A failed
            // midiInGetID throws through CheckResult.
            MidiDevice.CheckResult(MidiNativeMethods.MidiInGetId(((MidiDevice)state).handle, out id), "midiInGetID");
            return id;
        }

        internal static void SetEnabled(bool flag, object state)
        {
        }

        /// <summary>
        /// Closes the input handle of the device given as state; a later Dispose does not close it
        /// again.
        /// </summary>
        internal static void Unregister(object state)
        {
            MidiDevice device = (MidiDevice)state;
            MidiNativeMethods.MidiInClose(device.handle);
            device.handle = IntPtr.Zero;
        }
    }
    #endregion
}

namespace MidiNative
{
    /// <summary>
    /// Mirrors the native input capabilities structure, so fields must stay in this order.
    /// CharSet.Auto must match the CharSet on MidiInGetDevCaps so the name is read with the same
    /// character width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DeviceCapabilities
    {
        private ushort manufacturerId;
        private ushort productId;
        private uint driverVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        private string productName;

        private int support;
        public Manufacturers GetDeviceInfo()
        {
            // Any manufacturer id is cast as is, so an id outside the Manufacturers members yields
            // an unnamed enum value rather than an error.
            return (Manufacturers)this.manufacturerId;
        }

        public int GetFlags()
        {
            // Returned raw; individual bits are not decoded here.
            return this.support;
        }

        public string GetProductName()
        {
            // At most 31 characters, since the fixed 32-character buffer ends with a terminator.
            return this.productName;
        }
    }
}

namespace MidiInterop
{
    internal partial class MidiNativeMethods
    {
        /// <summary>
        /// Mirrors the native MIDI buffer header passed by ref to the prepare, add, long-message,
        /// stream-out and unprepare calls. Their size argument is this struct's marshalled size,
        /// and Reserved must hold exactly 8 entries for the layout to match.
        /// </summary>
        internal struct MidiBufferHeader
        {
            public IntPtr Data;
            public int BufferLength;
            public int BytesRecorded;
            public IntPtr User;
            public int Flags;
            public IntPtr Next;
            public IntPtr Context;
            public int OffsetBytes;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] Reserved;
        }

        internal struct MidiEventData
        {
            public int DeltaTime;
            public int StreamId;
            public int EventCode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public int Parameters;
        }

        /// <summary>
        /// Passed by ref to midiStreamPosition, which fills Position in the format requested by
        /// Type.
        /// </summary>
        internal struct MidiStreamPositionData
        {
            public int Type;
            public int Position;
        }

        internal struct MidiTimeValue
        {
            public int Ticks;
            public int Value;
        }

        [DllImport("winmm.dll", EntryPoint = "midiConnect")]
        internal static extern MmResult MidiConnect(IntPtr source, IntPtr target, IntPtr reserved);

        [DllImport("winmm.dll", EntryPoint = "midiDisconnect")]
        internal static extern MmResult MidiDisconnect(IntPtr source, IntPtr target, IntPtr reserved);

        [DllImport("winmm.dll", EntryPoint = "midiInAddBuffer")]
        internal static extern MmResult MidiInAddBuffer(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiInClose")]
        internal static extern MmResult MidiInClose(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiInGetDevCaps", CharSet = CharSet.Auto)]
        internal static extern MmResult MidiInGetDevCaps(IntPtr deviceId, out DeviceCapabilities caps, int size);

        /// <summary>
        /// Writes the text for the given error code into text, up to size characters.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiInGetErrorText")]
        internal static extern MmResult MidiInGetErrorText(int error, StringBuilder text, int size);

        [DllImport("winmm.dll", EntryPoint = "midiInGetID")]
        internal static extern MmResult MidiInGetId(IntPtr handle, out int deviceId);

        /// <summary>
        /// Returns a count rather than an MmResult, so its value is not passed to CheckResult.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiInGetNumDevs")]
        internal static extern int MidiInGetNumDevs();

        [DllImport("winmm.dll", EntryPoint = "midiInMessage")]
        internal static extern MmResult MidiInMessage(IntPtr handle, int message, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Overload used by Open. The delegate is marshalled to a function pointer that stays valid
        /// only while the delegate is alive.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiInOpen")]
        internal static extern MmResult MidiInOpen(out IntPtr handle, IntPtr deviceId, MidiNativeMethods.MidiInProc callback, IntPtr instance, int flags);

        /// <summary>
        /// Same entry point taking a raw pointer, for callbacks that are not delegates, such as
        /// zero.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiInOpen")]
        internal static extern MmResult MidiInOpen(out IntPtr handle, IntPtr deviceId, IntPtr callback, IntPtr instance, int flags);

        [DllImport("winmm.dll", EntryPoint = "midiInPrepareHeader")]
        internal static extern MmResult MidiInPrepareHeader(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiInReset")]
        internal static extern MmResult MidiInReset(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiInStart")]
        internal static extern MmResult MidiInStart(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiInStop")]
        internal static extern MmResult MidiInStop(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiInUnprepareHeader")]
        internal static extern MmResult MidiInUnprepareHeader(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiOutCacheDrumPatches")]
        internal static extern MmResult MidiOutCacheDrumPatches(IntPtr handle, int patch, IntPtr keys, int flags);

        [DllImport("winmm.dll", EntryPoint = "midiOutCachePatches")]
        internal static extern MmResult MidiOutCachePatches(IntPtr handle, int bank, IntPtr patches, int flags);

        [DllImport("winmm.dll", EntryPoint = "midiOutClose")]
        internal static extern MmResult MidiOutClose(IntPtr handle);

        /// <summary>
        /// Uses MidiOutCapabilities rather than DeviceCapabilities, because output capabilities have their
        /// own native layout.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "midiOutGetDevCaps", CharSet = CharSet.Auto)]
        internal static extern MmResult MidiOutGetDevCaps(IntPtr deviceId, out NAudio.Midi.MidiOutCapabilities caps, int size);

        [DllImport("winmm.dll", EntryPoint = "midiOutGetErrorText")]
        internal static extern MmResult MidiOutGetErrorText(IntPtr error, StringBuilder text, int size);

        [DllImport("winmm.dll", EntryPoint = "midiOutGetID")]
        internal static extern MmResult MidiOutGetId(IntPtr handle, out int deviceId);

        [DllImport("winmm.dll", EntryPoint = "midiOutGetNumDevs")]
        internal static extern int MidiOutGetNumDevs();

        [DllImport("winmm.dll", EntryPoint = "midiOutGetVolume")]
        internal static extern MmResult MidiOutGetVolume(IntPtr handle, ref int volume);

        [DllImport("winmm.dll", EntryPoint = "midiOutLongMsg")]
        internal static extern MmResult MidiOutLongMsg(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiOutMessage")]
        internal static extern MmResult MidiOutMessage(IntPtr handle, int message, IntPtr param1, IntPtr param2);

        [DllImport("winmm.dll", EntryPoint = "midiOutOpen")]
        internal static extern MmResult MidiOutOpen(out IntPtr handle, IntPtr deviceId, MidiNativeMethods.MidiOutProc callback, IntPtr instance, int flags);

        [DllImport("winmm.dll", EntryPoint = "midiOutPrepareHeader")]
        internal static extern MmResult MidiOutPrepareHeader(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiOutReset")]
        internal static extern MmResult MidiOutReset(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiOutSetVolume")]
        internal static extern MmResult MidiOutSetVolume(IntPtr handle, int volume);

        [DllImport("winmm.dll", EntryPoint = "midiOutShortMsg")]
        internal static extern MmResult MidiOutShortMsg(IntPtr handle, int message);

        [DllImport("winmm.dll", EntryPoint = "midiOutUnprepareHeader")]
        internal static extern MmResult MidiOutUnprepareHeader(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiStreamClose")]
        internal static extern MmResult MidiStreamClose(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiStreamOpen")]
        internal static extern MmResult MidiStreamOpen(out IntPtr handle, IntPtr deviceId, int deviceCount, IntPtr callback, IntPtr instance, int flags);

        [DllImport("winmm.dll", EntryPoint = "midiStreamOut")]
        internal static extern MmResult MidiStreamOut(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiBufferHeader header, int size);

        [DllImport("winmm.dll", EntryPoint = "midiStreamPause")]
        internal static extern MmResult MidiStreamPause(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiStreamPosition")]
        internal static extern MmResult MidiStreamPosition(IntPtr handle, [MarshalAs(UnmanagedType.Struct)] ref MidiNativeMethods.MidiStreamPositionData position, int size);

        [DllImport("winmm.dll", EntryPoint = "midiStreamProperty")]
        internal static extern MmResult MidiStreamProperty(IntPtr handle, IntPtr propertyData, int property);

        [DllImport("winmm.dll", EntryPoint = "midiStreamRestart")]
        internal static extern MmResult MidiStreamRestart(IntPtr handle);

        [DllImport("winmm.dll", EntryPoint = "midiStreamStop")]
        internal static extern MmResult MidiStreamStop(IntPtr handle);
    }
}
