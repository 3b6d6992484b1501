/*
 * Carries one encoded video sample and its byte length while it waits.
 */
using System.Runtime.CompilerServices;
namespace FrameBuffering
{
  internal class SampleHolder
  {
    public object payload;
    public int sampleSize;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SampleHolder()
    {
    }
  }
}
