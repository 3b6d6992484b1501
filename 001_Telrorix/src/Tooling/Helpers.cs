/*
 * Holds only an empty constructor and declares no other members.
 */
using System.Runtime.CompilerServices;
namespace Tooling
{
  internal class Helpers
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Helpers()
    {
    }
  }
}
