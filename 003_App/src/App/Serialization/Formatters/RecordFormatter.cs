/*
 * Parses fixed-size 46-byte record headers from a BinaryReader and keeps every parsed header in
 * the shared items list, so later calls can drop the newest header or copy all of them out as an
 * array. Read pulls each field through small static helpers. Each helper casts its object argument
 * to BinaryReader, Encoding or List<RecordHeader> and forwards the call, so an argument of the
 * wrong type throws InvalidCastException. The static constructor runs
 * EmbeddedAssemblyLoader.EnsureInitialized before the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using App.Serialization.Formatters;
using App.Serialization.Pairs;
using ArchiveTypes;
using App.Records;
using App.Bootstrap;
using App.Serialization.PairFormatters;
using App.Serialization.Core;
using App.Embedded;
namespace App.Serialization.Formatters
{
    partial class RecordFormatter : RecordCodec<RecordHeader>
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RecordHeader Read(BinaryReader e)
        {
			RecordHeader o = new RecordHeader();
			// The name takes a fixed 20 bytes. At the end of the stream ReadBytes can return fewer
			// bytes, and the decode below uses the array's actual length.
			byte[] s = (byte[])ReadBytes(e, 20);
			// ByteEncoding gives one character per byte, so a full 20-byte read yields a
			// 20-character name.
			o.Name = (string)DecodeText(NAudio.Utils.ByteEncoding.Instance, s, 0, s.Length);
			// Five little-endian 32-bit fields follow in this order, filling bytes 20 to 39 of the
			// header.
			o.Flags = ReadUIntValue(e);
			o.Version = ReadUIntValue(e);
			o.Checksum = ReadUIntValue(e);
			o.Timestamp = ReadUIntValue(e);
			o.dataLength = ReadUIntValue(e);
			// Kind and Level take one byte each and Code and Attributes two bytes each, which ends
			// the header at byte 46.
			o.Kind = ReadByteValue(e);
			o.Level = ReadSByteValue(e);
			o.Code = ReadUShortValue(e);
			o.Attributes = (EntryAttributes)ReadUShortValue(e);
			// Every header read is appended to items, which RemoveLast and GetRecords work on
			// later.
			items.Add(o);
			return o;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(BinaryWriter e, RecordHeader o){}

        public override int Length
        {
        	[MethodImpl(MethodImplOptions.NoInlining)]
        	get
            {
                // This matches what Read consumes: 20 name bytes + 5×4 + 1 + 1 + 2×2 = 46.
                return 46;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
internal void RemoveLast()
        {
            // Removes the most recently added header. On an empty list the index is -1 and
            // List.RemoveAt throws ArgumentOutOfRangeException.
            RemoveRecordAt(items, CountRecords(items) - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public RecordHeader[] GetRecords()
        {
            // List.ToArray copies into a new array, so changing the returned array leaves items
            // untouched.
            return (RecordHeader[])ToRecordArray(items);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RecordFormatter()
		{
			RunStartup();
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
static RecordFormatter()
		{
			RunInitializer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
internal static object ReadBytes(object e, int o)
		{
			return ((BinaryReader)e).ReadBytes(o);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static object DecodeText(object e, object o, int s, int @as)
		{
			return ((Encoding)e).GetString((byte[])o, s, @as);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static uint ReadUIntValue(object e)
		{
			return ((BinaryReader)e).ReadUInt32();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static byte ReadByteValue(object e)
		{
			return ((BinaryReader)e).ReadByte();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static sbyte ReadSByteValue(object e)
		{
			return ((BinaryReader)e).ReadSByte();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static ushort ReadUShortValue(object e)
		{
			return ((BinaryReader)e).ReadUInt16();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static int CountRecords(object e)
		{
			return ((List<RecordHeader>)e).Count;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void RemoveRecordAt(object e, int o)
		{
			((List<RecordHeader>)e).RemoveAt(o);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static object ToRecordArray(object e)
		{
			return ((List<RecordHeader>)e).ToArray();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void RunStartup()
		{
			Bootstrapper.NoOp();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void RunInitializer()
		{
			EmbeddedAssemblyLoader.EnsureInitialized();
		}
	}
}
