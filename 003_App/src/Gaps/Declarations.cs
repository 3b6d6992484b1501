using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using NAudio.Wave;

namespace App.Errors
{
    /// <summary>A device driver's error code.</summary>
    internal enum ErrorCode
    {
        Ok = 0,
        Success = 0x3f4847a,
        NotPresent = -1000,
        HardwareMalfunction = -999,
        InvalidParameter = -998,
        InvalidMode = -997,
        SpNotAdvancing = -996,
        NoClock = -995,
        NoMemory = -994
    }
}

namespace Errors
{
    /// <summary>A multimedia result code, 0 on success.</summary>
    internal enum ErrorCode
    {
        NoError = 0,
        UnspecifiedError = 1,
        BadDeviceId = 2,
        NotEnabled = 3,
        AlreadyAllocated = 4,
        InvalidHandle = 5,
        NoDriver = 6,
        MemoryAllocationError = 7,
        NotSupported = 8,
        InvalidParameter = 11
    }
}

namespace ArchiveTypes
{
    /// <summary>How a sample header links to another (sound-font sample link).</summary>
    internal enum EntryAttributes : ushort
    {
        MonoSample = 1,
        RightSample = 2,
        LeftSample = 4,
        LinkedSample = 8,
        RomMonoSample = 0x8001,
        RomRightSample = 0x8002,
        RomLeftSample = 0x8004,
        RomLinkedSample = 0x8008
    }
}

namespace AudioFormats
{
    /// <summary>The sample format of a device buffer.</summary>
    internal enum SampleEncoding
    {
        Int16,
        Int24,
        Int32,
        Float
    }
}

namespace AudioSampleConversion
{
    /// <summary>Copies interleaved input into the per-channel buffers given as outputs (IntPtr[]).</summary>
    internal delegate void SampleWriter(IntPtr input, object outputs, int channels, int frames);
}

namespace Records2
{
    /// <summary>One chunk of a RIFF file: its id, size and where its data starts.</summary>
    internal class FileItem : RiffChunk
    {
        public FileItem(int tag, int size, long position) : base(tag, size, position)
        {
        }
    }
}

namespace Conversion
{
    internal static class NumberConverter
    {
        /// <summary>A four-character chunk id as the Int32 its bytes make.</summary>
        internal static int Ab2c6Rv6XC(object chunkId)
        {
            return NAudio.Utils.ChunkIdentifier.ChunkIdentifierToInt32((string)chunkId);
        }
    }
}

namespace uxs8o7soPywudMibEH6
{
    /// <summary>IAudioMeterInformation's channel count and peak values.</summary>
    [ComImport, Guid("C02216F6-8C67-4B5B-9D00-D008E73E0064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComBufferAccess
    {
        int GetPeakValue(out float peak);
        int VMjtw37DqJa(out int count);
        int zeJtwyGc76h(int count, IntPtr values);
    }
}

namespace MZ1RVhRC61GvsTk4HBd
{
    /// <summary>Flags of a released render buffer.</summary>
    [Flags]
    internal enum HandleKind
    {
        None = 0,
        DataDiscontinuity = 1,
        Silent = 2,
        TimestampError = 4
    }
}

namespace lji7gEs96OS5F5ZHkpo
{
    /// <summary>IAudioRenderClient: get and release a render buffer.</summary>
    [ComImport, Guid("F294ACFC-3146-4483-A7BF-ADDCA7C260E2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IComSession
    {
        int VHEzs8Ik1Z(int frames, out IntPtr buffer);
        int J9ZzJpY8uk(int frames, MZ1RVhRC61GvsTk4HBd.HandleKind flags);
    }
}

namespace Telrorix.MPlayer.Engine.DShow.Core
{
    [ComImport, Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBaseFilter
    {
    }

    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        [PreserveSig]
        int Read([MarshalAs(UnmanagedType.LPWStr)] string propertyName, ref object value, IntPtr errorLog);

        [PreserveSig]
        int Write([MarshalAs(UnmanagedType.LPWStr)] string propertyName, ref object value);
    }
}

namespace App.Native
{
    internal static class NativeMethods
    {
        [DllImport("ole32.dll")]
        internal static extern int CreateBindCtx(int reserved, out IBindCtx bindContext);

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        internal static extern int MkParseDisplayName(IBindCtx bindContext, string displayName, ref int eaten, out IMoniker moniker);
    }
}

namespace Gb8tHsv8Ut0X56ClSDE
{
    /// <summary>
    /// The small block header before each part of the map file: a 32-bit length and that many
    /// bytes of name or data.
    /// </summary>
    internal class ValueWrapper
    {
        private readonly byte[] data;

        private ValueWrapper(byte[] data)
        {
            this.data = data;
        }

        internal static ValueWrapper yQUGmTtAaP(BinaryReader reader)
        {
            return new ValueWrapper(reader.ReadBytes(reader.ReadInt32()));
        }

        /// <summary>The length of the block.</summary>
        internal int U0lGIJ5S7D()
        {
            return data.Length;
        }

        public override string ToString()
        {
            return NAudio.Utils.ByteEncoding.Instance.GetString(data);
        }
    }
}

namespace RecordArchive
{
    /// <summary>A wave file writer whose header is written again on close: NAudio's WaveFileWriter.</summary>
    internal class ArchiveWriterBase : WaveFileWriter
    {
        public ArchiveWriterBase(string path, WaveFormat format) : base(path, format)
        {
        }
    }

    /// <summary>A cue point: its sample position and label.</summary>
    internal class Entry
    {
        public readonly int Position;
        public readonly string Label;

        public Entry(int position, string label)
        {
            Position = position;
            Label = label;
        }
    }

    internal partial class JournalWriter
    {
        public JournalWriter(string path, WaveFormat format) : base(path, format)
        {
        }
    }
}

namespace Archive
{
    /// <summary>A wave file reader: NAudio's WaveFileReader.</summary>
    internal class ContentSource : WaveFileReader
    {
        public ContentSource(string path) : base(path)
        {
        }
    }

    /// <summary>
    /// A cue list: the RIFF "cue " chunk of the positions and the "LIST" "adtl" chunk of their
    /// "labl" labels.
    /// </summary>
    internal class EntryTable
    {
        private readonly List<RecordArchive.Entry> entries = new List<RecordArchive.Entry>();

        public IList<RecordArchive.Entry> Entries => entries;

        public void AddEntry(RecordArchive.Entry entry)
        {
            entries.Add(entry);
        }

        public byte[] Serialize()
        {
            MemoryStream labels = new MemoryStream();
            BinaryWriter labelWriter = new BinaryWriter(labels);
            labelWriter.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("adtl"));
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("cue "));
            writer.Write(4 + 24 * entries.Count);
            writer.Write(entries.Count);
            for (int i = 0; i < entries.Count; i++)
            {
                writer.Write(i);
                writer.Write(entries[i].Position);
                writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("data"));
                writer.Write(0);
                writer.Write(0);
                writer.Write(entries[i].Position);
                byte[] label = NAudio.Utils.ByteEncoding.Instance.GetBytes(entries[i].Label + "\0");
                labelWriter.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("labl"));
                labelWriter.Write(4 + label.Length);
                labelWriter.Write(i);
                labelWriter.Write(label);
                if (label.Length % 2 == 1)
                {
                    labelWriter.Write((byte)0);
                }
            }
            writer.Write(NAudio.Utils.ByteEncoding.Instance.GetBytes("LIST"));
            writer.Write((int)labels.Length);
            writer.Write(labels.ToArray());
            return stream.ToArray();
        }

        /// <summary>The cue list of a wave reader's "cue " and "LIST" chunks, or null when it has none.</summary>
        public static EntryTable FromSource(object reader)
        {
            WaveFileReader source = (WaveFileReader)reader;
            Dictionary<int, int> positions = new Dictionary<int, int>();
            Dictionary<int, string> labels = new Dictionary<int, string>();
            List<int> order = new List<int>();
            foreach (RiffChunk chunk in source.ExtraChunks)
            {
                byte[] data = source.GetChunkData(chunk);
                if (chunk.IdentifierAsString == "cue ")
                {
                    for (int i = 0, count = BitConverter.ToInt32(data, 0); i < count; i++)
                    {
                        int id = BitConverter.ToInt32(data, 4 + 24 * i);
                        order.Add(id);
                        positions[id] = BitConverter.ToInt32(data, 4 + 24 * i + 20);
                    }
                }
                else if (chunk.IdentifierAsString == "LIST")
                {
                    for (int at = 4; at + 12 <= data.Length;)
                    {
                        int size = BitConverter.ToInt32(data, at + 4);
                        if (NAudio.Utils.ByteEncoding.Instance.GetString(data, at, 4) == "labl")
                        {
                            labels[BitConverter.ToInt32(data, at + 8)] = NAudio.Utils.ByteEncoding.Instance.GetString(data, at + 12, size - 4).TrimEnd('\0');
                        }
                        at += 8 + size + size % 2;
                    }
                }
            }
            if (order.Count == 0)
            {
                return null;
            }
            EntryTable table = new EntryTable();
            foreach (int id in order)
            {
                table.AddEntry(new RecordArchive.Entry(positions[id], labels.ContainsKey(id) ? labels[id] : ""));
            }
            return table;
        }
    }
}

namespace Resolution
{
    internal partial class TargetResolver
    {
        public TargetResolver(string path) : base(path)
        {
        }
    }
}
