/*
 * Holds a pair of signed 16-bit values and converts it to and from a 4-byte binary form.
 * ShortPairFormatter.Read builds a ShortPair, fills first and then second from two Int16 reads,
 * and appends the pair to the shared items list. Write emits the same two values in the same
 * order, so a written pair reads back unchanged. Both classes go through static helpers that cast
 * object arguments and forward to BinaryReader, BinaryWriter or the pair's accessors, and each
 * static constructor calls EmbeddedAssemblyLoader.EnsureInitialized before first use.
 */
using System.Runtime.CompilerServices;
using System.IO;
using App.Serialization.Pairs;
using App.Serialization.PairFormatters;
using App.Serialization.Core;
using App.Bootstrap;
using App.Embedded;
namespace App.Serialization.Pairs
{
	partial class ShortPair
	{
		/// <summary>
		/// Both fields stay 0 until set. The formatter always handles first before second.
		/// </summary>
		private short first;
		private short second;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public short GetFirst()
		{
			return first;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetFirst(short e)
		{
			first = e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public short GetSecond()
		{
			return second;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetSecond(short e)
		{
			second = e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShortPair()
		{
			RunStartup();
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
static ShortPair()
		{
			RunInitializer();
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
namespace App.Serialization.PairFormatters
{
	partial class ShortPairFormatter : RecordCodec<ShortPair>
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ShortPair Read(BinaryReader e)
		{
			ShortPair o = new ShortPair();
			// Order matters here: the first Int16 in the stream goes to first, so swapping these
			// two calls would swap the values of every pair read.
			SetFirst(o, ReadShortValue(e));
			SetSecond(o, ReadShortValue(e));
			// Each pair read is kept in items together with the pairs read before it.
			items.Add(o);
			return o;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(BinaryWriter e, ShortPair o)
		{
			// Each value is written as a little-endian Int16 of 2 bytes, in the order Read
			// expects.
			WriteShortValue(e, GetFirst(o));
			WriteShortValue(e, GetSecond(o));
		}

        public override int Length
        {
        	[MethodImpl(MethodImplOptions.NoInlining)]
        	get
            {
                // Two Int16 values of 2 bytes each: 2 + 2 = 4.
                return 4;
            }
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShortPairFormatter()
		{
			RunStartup();
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
static ShortPairFormatter()
		{
			RunInitializer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
internal static short ReadShortValue(object e)
		{
			// BinaryReader.ReadInt16 throws EndOfStreamException if fewer than 2 bytes remain.
			return ((BinaryReader)e).ReadInt16();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetFirst(object e, short o)
		{
			((ShortPair)e).SetFirst(o);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetSecond(object e, short o)
		{
			((ShortPair)e).SetSecond(o);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static short GetFirst(object e)
		{
			return ((ShortPair)e).GetFirst();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static void WriteShortValue(object e, short o)
		{
			((BinaryWriter)e).Write(o);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
internal static short GetSecond(object e)
		{
			return ((ShortPair)e).GetSecond();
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
