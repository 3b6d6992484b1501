namespace App.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

partial class PanSlider
{
    private IContainer components = null;

    public float Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this._value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            if (value < -1f)
            {
                value = -1f;
            }
            if (value > 1f)
            {
                value = 1f;
            }
            if (value != this._value)
            {
                this._value = value;
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
                this.Invalidate();
            }
        }
    }
}
