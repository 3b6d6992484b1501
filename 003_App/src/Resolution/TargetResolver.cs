/*
 * Opens a WAVE file through NAudio's reader and builds an EntryTable from the reader, caching it.
 */
using System.Runtime.CompilerServices;
using Archive;

namespace Resolution
{
  internal class TargetResolver : NAudio.Wave.WaveFileReader
  {
    private object target;

    public TargetResolver(string path) : base(path)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public EntryTable Target()
    {
      // Built on the first call and reused after that. If FromSource returns null, the next call
      // tries again.
      if (target == null)
        target = WrapTarget(this);
      return (EntryTable) target;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object WrapTarget(object o)
    {
      return EntryTable.FromSource(o);
    }
  }
}
