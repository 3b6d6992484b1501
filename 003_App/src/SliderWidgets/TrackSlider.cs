using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SliderWidgets
{
    /// <summary>
    /// Custom-drawn slider that stores its position only as _ratio and derives the integer value
    /// from _minimum and _maximum when GetValue is called.
    /// </summary>
    internal class TrackSlider : Control
    {
        private int _minimum;
        private int _maximum;
        /// <summary>
        /// Thumb position as a fraction of its travel: 0 puts the thumb at the top and 1 at the
        /// bottom; mouse dragging keeps it within 0..1.
        /// </summary>
        private float _ratio;
        private Orientation _orientation;
        private Container _components;
        private readonly int _thumbHeight;
        private readonly int _thumbWidth;
        /// <summary>
        /// Recomputed on each vertical paint; mouse hit-testing uses whatever rectangle was painted
        /// last.
        /// </summary>
        private Rectangle _thumbBounds;

        private bool _dragging;

        /// <summary>
        /// Distance from the thumb's top edge to the press point, so the thumb keeps its grip point
        /// instead of jumping its top edge to the cursor.
        /// </summary>
        private int _dragOffset;

        public TrackSlider()
        {
            _components = null;
            _thumbHeight = 30;
            _thumbWidth = 15;
            _thumbBounds = new Rectangle();
            InitializeComponent();
            // With UserPaint and AllPaintingInWmPaint, OnPaint draws the whole control, and double
            // buffering hides the redraw during drags.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _components != null)
                _components.Dispose();
            base.Dispose(disposing);
        }

        private void DrawThumb(Graphics graphics)
        {
            var solidBrush = new SolidBrush(Color.White);
            var pen = new Pen(Color.Black);
            _thumbBounds.Width = _thumbWidth;
            _thumbBounds.Height = _thumbHeight;
            _thumbBounds.X = (Width - _thumbWidth) / 2;
            // For example, Height 130, thumb height 30 and ratio 0.5 give Y = (130 - 30) * 0.5 =
            // 50.
            _thumbBounds.Y = (int) ((Height - _thumbHeight) * _ratio);
            graphics.FillRectangle(solidBrush, _thumbBounds);
            graphics.DrawLine(pen, _thumbBounds.Left, _thumbBounds.Top + _thumbBounds.Height / 2, _thumbBounds.Right,
                _thumbBounds.Top + _thumbBounds.Height / 2);
            solidBrush.Dispose();
            pen.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            // Only the vertical layout draws; in any other orientation _thumbBounds stays empty,
            // so no press can start a drag.
            var flag = GetOrientation() == Orientation.Vertical;
            if (flag)
            {
                var solidBrush = new SolidBrush(Color.Black);
                // The 2-pixel track runs from half a thumb height below the top to half a thumb
                // height above the bottom, matching the path of the thumb's centre line.
                graphics.FillRectangle(solidBrush, Width/2, _thumbHeight/2, 2,
                    Height - _thumbHeight);
                solidBrush.Dispose();
                DrawThumb(graphics);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_thumbBounds.Contains(e.X, e.Y))
            {
                _dragging = true;
                _dragOffset = e.Y - _thumbBounds.Y;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragging)
            {
                // Example: offset 10, cursor Y 60 and Height 130 give num 50, so the ratio becomes
                // 50 / 100 = 0.5.
                var num = e.Y - _dragOffset;
                if (num < 0)
                {
                    _ratio = 0f;
                }
                else if (num > Height - _thumbHeight)
                {
                    _ratio = 1f;
                }
                else
                {
                    _ratio = (float) num/(Height - _thumbHeight);
                }

                Invalidate();
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button anywhere ends the drag, even if it was never started.
            _dragging = false;
            base.OnMouseUp(e);
        }

        public int GetMinimum()
        {
            return _minimum;
        }

        public void SetMinimum(int value)
        {
            _minimum = value;
        }

        public int GetMaximum()
        {
            return _maximum;
        }

        public void SetMaximum(int value)
        {
            _maximum = value;
        }

        public int GetValue()
        {
            // Example: ratio 0.5, minimum 0 and maximum 9 give (int)4.5 = 4, since the cast
            // truncates toward zero.
            return (int) (_ratio*(_maximum - _minimum)) + _minimum;
        }

        public void SetValue(int value)
        {
            // Nothing clamps the value here, so an out-of-range value puts the ratio outside 0..1.
            // When minimum equals maximum the division gives Infinity or NaN.
            _ratio = (value - _minimum)/(float) (_maximum - _minimum);
            Invalidate();
        }

        public Orientation GetOrientation()
        {
            return _orientation;
        }

        public void SetOrientation(Orientation value)
        {
            _orientation = value;
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new Container();
        }
    }
}
