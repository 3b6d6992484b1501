/*
 * Parses an ID3v2 tag that starts at a stream's current position and keeps its raw bytes, or
 * builds such a tag from key/value text fields and then parses it. FromFields turns each field
 * into a frame with BuildFrame, and BuildHeader prefixes the frames with a header that carries
 * their total size in sync-safe form. BuildTagStream writes both to a rewound MemoryStream, which
 * FromStream passes to the constructor. The constructor reads the header, skips the body and
 * copies the whole tag span into tagBytes, which Data returns. Most small static methods are thin
 * wrappers around casts and framework calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Archive.Lookup;
using App.Embedded;
using Support;
using App.Bootstrap;

namespace Tagging.Id3v2
{
	internal partial class Id3v2Tag
	{
		/// <summary>
		/// These two fields mark the tag's span in the source stream, from its first header byte up
		/// to the end of its body or footer.
		/// </summary>
		long startPosition;
		long endPosition;
		object tagBytes;

		static Id3v2Tag ()
		{
			InitializeStatics ();
		}

		/// <summary>
		/// The result is null only when the constructor rejects the header with a FormatException.
		/// Other exceptions, such as an invalid cast, propagate.
		/// </summary>
		internal static Id3v2Tag FromStream (object stream)
		{
			try
			{
				return new Id3v2Tag ((Stream)stream);
			}
			catch (FormatException)
			{
				return null;
			}
		}

		internal static Id3v2Tag FromFields (IEnumerable<KeyValuePair<string, string>> fields)
		{
			return FromStream (BuildTagStream (fields));
		}

		/// <summary>
		/// BitConverter uses the host's byte order, so reversing yields big-endian on little-endian
		/// hosts: 261 gives 05 01 00 00, which becomes 00 00 01 05.
		/// </summary>
		static byte[] ToBigEndianBytes (int value)
		{
			byte[] bytes;
			bytes = (byte[])ToBytes (value);
			ReverseInPlace (bytes);
			return bytes;
		}

		/// <summary>
		/// A frame is a 4-byte ID, a 4-byte big-endian size of the content only, two zero flag
		/// bytes and the content. The content is encoding byte 1 followed by FF FE and the UTF-16
		/// little-endian text.
		/// </summary>
		static byte[] BuildFrame (object frameId, object text)
		{
			byte[] byteOrderMark;
			byte[] language;
			byte[] description;
			byte[] content;
			if (IsEmptyString (frameId))
				throw new ArgumentNullException ((string)GetResourceString (28248));
			if (IsEmptyString (text))
				throw new ArgumentNullException ((string)GetResourceString (2112));
			if (GetLength (frameId) != 4)
				throw new ArgumentOutOfRangeException ((string)GetResourceString (28248), (string)ConcatThree (GetResourceString (28258), frameId, GetResourceString (28270)));
			byteOrderMark = new byte[] { 255, 254 };
			language = new byte[3];
			description = new byte[2];
			// For this one frame ID, three zero language bytes and two zero bytes (an empty UTF-16
			// description) come before the byte order mark.
			if (AreEqual (frameId, GetResourceString (28326)))
				content = ByteHelper.ConcatBytes (new byte[][] { new byte[] { 1 }, language, description, byteOrderMark, (byte[])EncodeString (GetUnicodeEncoding (), text) });
			else
				content = ByteHelper.ConcatBytes (new byte[][] { new byte[] { 1 }, byteOrderMark, (byte[])EncodeString (GetUnicodeEncoding (), text) });
			return ByteHelper.ConcatBytes (new byte[][] { (byte[])EncodeString (GetUtf8Encoding (), frameId), (byte[])GetIntBytes (content.Length), new byte[2], content });
		}

		/// <summary>
		/// Stores 7 bits per byte, most significant first: 300 gives 0, 0, 2, 44. Only values below
		/// 2^28 survive, because higher bits are dropped.
		/// </summary>
		static byte[] ToSyncSafe (int value)
		{
			int index;
			byte[] result = new byte[4];
			for (index = result.Length - 1; index >= 0; index--)
			{
				result[index] = (byte)(value % 128);
				value /= 128;
			}
			return result;
		}

		/// <summary>
		/// The declared size counts only the frames, not this 10-byte header. The version bytes are
		/// 3, 0 and the flags byte is zero.
		/// </summary>
		static byte[] BuildHeader (IEnumerable<byte[]> frames)
		{
			int total = 0;
			int size;
			byte[] header;
			foreach (byte[] frame in frames)
				total += frame.Length;
			size = total;
			header = ByteHelper.ConcatBytes (new byte[][] { Encoding.UTF8.GetBytes (CryptoHelper.DecryptString (28338)), new byte[] { 3, 0 }, new byte[1], ToSyncSafe (size) });
			return header;
		}

		static Stream BuildTagStream (IEnumerable<KeyValuePair<string, string>> fields)
		{
			List<byte[]> frames = new List<byte[]> ();
			foreach (KeyValuePair<string, string> field in fields)
				frames.Add (BuildFrame (field.Key, field.Value));
			byte[] header = BuildHeader (frames);
			MemoryStream stream = new MemoryStream ();
			stream.Write (header, 0, header.Length);
			foreach (byte[] frame in frames)
				stream.Write (frame, 0, frame.Length);
			// The stream is rewound so that the constructor starts reading at the header.
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// The stream must be seekable, because Length is read and Position is set.
		/// </summary>
		Id3v2Tag (Stream stream)
		{
			BinaryReader reader;
			byte[] header;
			int size;
			int length;
			long remaining;
			Warmup ();
			AttachInstance (this);
			startPosition = GetPosition (stream);
			reader = new BinaryReader (stream);
			header = (byte[])ReadBytes (reader, 10);
			if (header.Length < 10 || header[0] != 73 || header[1] != 68 || header[2] != 51)
			{
				// Moving back by the bytes just read leaves the caller's stream position unchanged
				// before the throw.
				SetPosition (stream, GetPosition (stream) - header.Length);
				throw new FormatException ((string)GetResourceString (28348));
			}
			// Flag bit 6 of byte 5 marks an extended header.
			if ((header[5] & 64) == 64)
			{
				// skip the extended header size
				ReadBytes (reader, 4);
			}
			// This decodes the sync-safe size, reversing ToSyncSafe: bytes 0, 0, 2, 44 give 2*128
			// + 44 = 300.
			size = header[6] * 2097152 + header[7] * 16384 + header[8] * 128 + header[9];
			// The extended header's size bytes skipped above count in the declared size.
			if ((header[5] & 64) == 64)
				size -= 4;
			remaining = stream.Length - GetPosition (stream);
			// A size larger than the rest of the stream is cut down, so a truncated tag captures
			// only the bytes that exist.
			if (size > remaining)
				size = (int)Math.Max (0, remaining);
			ReadBytes (reader, size);
			// Flag bit 4 marks a 10-byte footer after the body.
			if ((header[5] & 16) == 16)
			{
				// skip the footer
				ReadBytes (reader, 10);
			}
			endPosition = GetPosition (stream);
			// After the rewind and the re-read, the stream is left at endPosition, just past the
			// tag.
			SetPosition (stream, startPosition);
			length = (int)(endPosition - startPosition);
			tagBytes = ReadBytes (reader, length);
		}

		/// <summary>
		/// The stored array itself is returned, so any change the caller makes to it shows up in
		/// later calls.
		/// </summary>
		public byte[] Data () => (byte[])tagBytes;
		internal static bool IsTrue () => true;
		internal static bool IsFalse () => false;
		/// <summary>
		/// The helpers below cast their object arguments, so an argument of the wrong type throws
		/// InvalidCastException.
		/// </summary>
		internal static object ToBytes (int value)
		{
			return BitConverter.GetBytes (value);
		}

		internal static void ReverseInPlace (object array)
		{
			Array.Reverse ((Array)array);
		}

		internal static bool IsEmptyString (object value)
		{
			return string.IsNullOrEmpty ((string)value);
		}

		internal static object GetResourceString (int id)
		{
			return CryptoHelper.DecryptString (id);
		}

		internal static int GetLength (object value) => ((string)value).Length;
		internal static object ConcatThree (object first, object second, object third)
		{
			return ((string)first + (string)second + (string)third);
		}

		internal static bool AreEqual (object left, object right)
		{
			return ((string)left == (string)right);
		}

		internal static object GetUnicodeEncoding ()
		{
			return Encoding.Unicode;
		}

		internal static object EncodeString (object encoding, object value) => ((Encoding)encoding).GetBytes ((string)value);
		internal static object GetUtf8Encoding ()
		{
			return Encoding.UTF8;
		}

		internal static object GetIntBytes (int value)
		{
			return ToBigEndianBytes (value);
		}

		internal static void Warmup ()
		{
			Bootstrapper.NoOp ();
		}

		internal static long GetPosition (object stream) => ((Stream)stream).Position;
		internal static object ReadBytes (object reader, int count) => ((BinaryReader)reader).ReadBytes (count);
		internal static void SetPosition (object stream, long position) => ((Stream)stream).Position = position;
		internal static void InitializeStatics ()
		{
			EmbeddedAssemblyLoader.EnsureInitialized ();
		}
	}
}
