/*
 * Holds two float values as event data, stored in private fields hidden from the debugger and read
 * or written only through explicit get and set methods. The constructor puts its first argument in
 * width and its second in height.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Geometry
{
  internal class PositionChangedArgs : EventArgs
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float height;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public float GetWidth() => this.width;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetWidth(float value) => this.width = value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public float GetHeight() => this.height;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetHeight(float value) => this.height = value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PositionChangedArgs(float nFrequencyBand, float previewFrequecyBand)
    {
      // Both assignments go through the setters rather than the fields, so the constructor stores
      // values by the same route as outside callers.
      this.SetWidth(nFrequencyBand);
      this.SetHeight(previewFrequecyBand);
    }
  }
}
