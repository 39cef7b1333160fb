using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    /// <summary>
    /// A small busy indicator: a ring of dots with one highlighted dot that moves round while
    /// started (Start/Stop).
    /// </summary>
    public class ProgressIndicator : Control
    {
        private const int Dots = 8;
        private readonly Timer _timer = new Timer { Interval = 100 };
        private int _position;

        public ProgressIndicator()
        {
            // ResizeRedraw repaints the ring whenever the size changes. Double buffering keeps the
            // 100 ms repaints from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            _timer.Tick += (s, e) =>
            {
                // One step per tick, wrapping after the eighth dot, so a full turn takes 800 ms.
                _position = (_position + 1) % Dots;
                Invalidate();
            };
        }

        public bool IsRunning
        {
            get { return _timer.Enabled; }
        }

        public void Start()
        {
            _timer.Start();
            // Repaint at once so the highlight shows, or goes on Stop, without waiting for a tick.
            Invalidate();
        }

        public void Stop()
        {
            _timer.Stop();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The ring fits the shorter side. Dots are a fifth of it, and their centres sit half a
            // dot in. E.g. 40 px gives 8 px dots on a 16 px radius.
            float size = Math.Min(Width, Height);
            float dot = size / 5f;
            float radius = (size - dot) / 2f;
            for (int i = 0; i < Dots; i++)
            {
                double angle = 2 * Math.PI * i / Dots;
                float x = Width / 2f + (float)(radius * Math.Cos(angle)) - dot / 2f;
                float y = Height / 2f + (float)(radius * Math.Sin(angle)) - dot / 2f;
                // When stopped, every dot is drawn faint (alpha 80 of 255), so no dot stands out.
                Color color = IsRunning && i == _position ? ForeColor : Color.FromArgb(80, ForeColor);
                using (var brush = new SolidBrush(color))
                    e.Graphics.FillEllipse(brush, x, y, dot, dot);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to this control and is released only on a managed dispose.
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
