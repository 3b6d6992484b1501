/*
 * Decodes fixed 10-byte records made of five 16-bit values, read in order as owner header,
 * generator kind, signed level, target header and transform. Each decoded node is appended to the
 * shared item list, which Nodes copies out as a new array.
 */
using System.IO;
using App.Packing;
using App.Serialization.Core;
using NAudio.SoundFont;
using Trees.Model;
namespace Trees.Codec
{
    class TreeNodeSerializer : RecordCodec<TreeNode>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override TreeNode Read(BinaryReader reader)
        {
            TreeNode node = new TreeNode();
            node.Owner = new PackedHeader(reader.ReadUInt16());

            // Kind and Payload are raw numbers cast to NAudio SoundFont enums, so values with no
            // named member still pass through.
            node.Kind = (GeneratorEnum)reader.ReadUInt16();
            node.Level = reader.ReadInt16();

            node.Target = new PackedHeader(reader.ReadUInt16());
            node.Payload = (TransformEnum)reader.ReadUInt16();
            items.Add(node);
            return node;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Write(BinaryWriter writer, TreeNode oObject)
        {

         
        }
        public override int Length
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { 
                // This must match the five reads in Read: 5 × 2 bytes = 10.
                return 5*sizeof(short); }
        }
public TreeNode[] Nodes
        {
            get
            {
                return items.ToArray();
            }
        }
    }
}
