/*
 * Shows a signed value from -1 to 1 as an orange bar that grows left or right from the control's
 * center, with the percentage printed in the middle. Pressing the mouse, or dragging with the left
 * button held, turns the pointer's x position into a value through the Value setter, which clamps
 * it, raises ValueChanged when it changes and repaints.
 */
namespace App.Controls;
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

internal partial class PanSlider : UserControl
{
    /// <summary>
    /// Backing field for Value. It starts at 0, so the first paint draws the thin center marker.
    /// </summary>
    private float _value;

    public event EventHandler ValueChanged;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PanSlider()
    {
        this.InitializeComponent();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
        this.Name = "VolumeTrackBar";
        this.Size = new Size(104, 16);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnPaint(PaintEventArgs e)
    {
        string text = "";
        if (this._value == 0.0)
        {
            e.Graphics.FillRectangle(Brushes.Orange, this.Width / 2 - 1, 1, 3, this.Height - 2);
            text = "0%";
        }
        else if (this._value > 0f)
        {
            // The bar starts at the center and is half the width times the value; width 104 and
            // value 0.5 give a 26-pixel bar.
            e.Graphics.FillRectangle(Brushes.Orange, this.Width / 2, 1, (int)((float)(this.Width / 2) * this._value), this.Height - 2);
            text = string.Format("{0:G}%", this._value * 100f);
        }
        else
        {
            // The bar ends at the center. Value -0.5 with width 104 starts at 52 * 0.5 = 26 and is
            // 26 pixels wide.
            e.Graphics.FillRectangle(Brushes.Orange, (int)((float)(this.Width / 2) * (this._value + 1f)), 1, (int)((float)(this.Width / 2) * -this._value), this.Height - 2);
            // Only the magnitude is printed, so -50% and 50% show the same text.
            text = string.Format("{0:G}%", this._value * -100f);
        }
        StringFormat format = new StringFormat();
        format.LineAlignment = StringAlignment.Center;
        format.Alignment = StringAlignment.Center;
        e.Graphics.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
        e.Graphics.DrawString(text, this.Font, Brushes.Black, this.ClientRectangle, format);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            this.ControlMouseMove(e.X);
        }
        base.OnMouseMove(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnMouseDown(MouseEventArgs e)
    {
        this.ControlMouseMove(e.X);
        base.OnMouseDown(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ControlMouseMove(int x)
    {
        // Maps x linearly: 0 gives -1, the center gives 0 and the full width gives 1. Positions
        // past either edge are clamped by the Value setter.
        this.Value = (float)x / (float)this.Width * 2f - 1f;
    }
}
