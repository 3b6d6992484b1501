/*
 * Reads fixed 22-byte records, each a NUL-padded 20-byte UTF-8 name followed by an unsigned 16-bit
 * start position, and links each record to the one read after it. Reading a record sets the
 * previous record's end index to one below the new start. Once all reads are done, FillChunks cuts
 * a shared array into per-record children and drops the last record, whose start only bounds the
 * record before it.
 */
using System;
using System.IO;
using System.Text;
using App.Serialization.Core;
using App.Instruments;
using App.Zones;
namespace Pages.Codec
{
    class PageRecordSerializer : RecordCodec<ResourceNode>
    {
        /// <summary>
        /// Last record returned by Read, kept across calls so that the next Read can close its
        /// range.
        /// </summary>
        ResourceNode previous;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override ResourceNode Read(BinaryReader reader)
        {
            ResourceNode node;
            string name;
            bool hasTerminator;
            byte[] bytes;
            node = new ResourceNode();
            bytes = reader.ReadBytes(20);
            name = Encoding.UTF8.GetString(bytes, 0, 20);
            // Text after the first NUL is padding and is cut off, and a name filling all 20 bytes
            // is kept whole.
            hasTerminator = name.IndexOf('\0') >= 0;
            if (hasTerminator)
            {
                name = name.Substring(0, name.IndexOf('\0'));
            }
            node.Name = name;
            node.kind = reader.ReadUInt16();
            if (previous != null)
            {
                // Example: starts 0, 3 and 5 give the first two records end indexes 2 and 4.
                previous.index = (ushort)(node.kind - 1);
            }
            items.Add(node);
            previous = node;
            return node;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void Write(BinaryWriter writer, ResourceNode oObject)
        {

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FillChunks(VersionInfo[] _items)
        {
            for (int i = 0; i < items.Count - 1; i++)
            {
                ResourceNode node = items[i];

                // The child count is end minus start plus one, so in the example the counts are 3
                // and 2, taken from _items positions 0 to 2 and 3 to 4.
                node.SetChildren(new VersionInfo[node.index - node.kind + 1]);

                Array.Copy(_items, node.kind, node.GetChildren(), 0, node.GetChildren().Length);
            }
            items.RemoveAt(items.Count - 1);
        }
public override int Length
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return 22;
            }
        }
public ResourceNode[] Records
        {
            get
            {
                return items.ToArray();
            }
        }
     
    }
}
