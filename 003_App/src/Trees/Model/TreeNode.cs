/*
 * Holds the five fields of one decoded tree record, in the order TreeNodeSerializer reads them,
 * behind plain get/set properties.
 */
using App.Packing;
using Archive.Lookup;
using NAudio.SoundFont;
namespace Trees.Model
{
    class TreeNode
    {
        PackedHeader owner;
        GeneratorEnum kind;
        short level;
        PackedHeader target;
        TransformEnum payload;
public PackedHeader Owner
        {
            get { return owner; }
            set { owner = value; }
        }
public GeneratorEnum Kind
        {
            get { return kind; }
            set { kind = value; }
        }
public short Level
        {
            get { return level; }
            set { level = value; }
        }
public PackedHeader Target
        {
            get { return target; }
            set { target = value; }
        }
public TransformEnum Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string ToString()
        {
            // Fills the format string returned by CryptoHelper.DecryptString with owner, kind,
            // level, target and payload as arguments 0 to 4, so that format decides which fields
            // appear and how.
            return string.Format((string)CryptoHelper.DecryptString(19484), owner, kind, level, target, payload);
        }
    }
}
