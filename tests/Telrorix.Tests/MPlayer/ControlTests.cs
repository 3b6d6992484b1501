using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using SliderWidgets;
using Xunit;

namespace Telrorix.Tests.MPlayer
{
    public class ControlTests
    {
        /// <summary>The mouse as the window system hands it to the control.</summary>
        private class MousePanSlider : PanSlider
        {
            /// <summary>
            /// Calls the protected handlers directly, bypassing the window system; y is fixed at 8.
            /// </summary>
            public void Mouse(bool down, MouseButtons button, int x) { MouseEventArgs e = new MouseEventArgs(button, 1, x, 8, 0); if (down) OnMouseDown(e); else OnMouseMove(e); }
        }

        private class MouseTrackSlider : TrackSlider
        {
            public void Mouse(int kind, int y) { MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 20, y, 0); if (kind == 0) OnMouseDown(e); else if (kind == 1) OnMouseMove(e); else OnMouseUp(e); }
        }

        private static void ShowOnScreen(Control control)
        {
            // The form stays open until the test disposes it through FindForm.
            Form form = new Form();
            form.Controls.Add(control);
            form.Show();
            // Refresh and DoEvents lay out and paint the control before any mouse input.
            control.Refresh();
            Application.DoEvents();
        }

        [Fact]
        public void PanSliderMapsClicksAndDragsOntoMinusOneToOne()
        {
            MousePanSlider pan = new MousePanSlider();
            ShowOnScreen(pan);
            int changes = 0;
            pan.ValueChanged += (s, e) => changes++;
            pan.Mouse(true, MouseButtons.Left, 78);
            Assert.Equal(0.5f, pan.Value);
            // A drag far past the right edge stops at 1.
            pan.Mouse(false, MouseButtons.Left, 500);
            Assert.Equal(1f, pan.Value);
            // A move with no button held changes nothing, so only two changes are counted.
            pan.Mouse(false, MouseButtons.None, 0);
            Assert.Equal(1f, pan.Value);
            Assert.Equal(2, changes);
            pan.FindForm().Dispose();
        }

        [Fact]
        public void TrackSliderThumbDragMapsBetweenMinimumAndMaximum()
        {
            MouseTrackSlider fader = new MouseTrackSlider { Size = new Size(40, 130) };
            fader.SetOrientation(Orientation.Vertical);
            fader.SetMinimum(10);
            fader.SetMaximum(110);
            ShowOnScreen(fader);
            fader.Mouse(0, 10);
            fader.Mouse(1, 50);
            Assert.Equal(50, fader.GetValue());
            // A drag past the end stops at the maximum, 110.
            fader.Mouse(1, 500);
            Assert.Equal(110, fader.GetValue());
            fader.Mouse(2, 500);
            // After the button is released moves no longer drag, so the value stays 110.
            fader.Mouse(1, 10);
            Assert.Equal(110, fader.GetValue());
            fader.FindForm().Dispose();
        }
    }
}
