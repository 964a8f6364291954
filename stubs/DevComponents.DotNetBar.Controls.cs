// Stand-in for DevComponents DotNetBar controls (namespace DevComponents.DotNetBar.Controls; not served here):
// thin subclasses of WinForms controls with only the members the views use.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A CheckBox that keeps the images meant for its checked and unchecked states.</summary>
    public class CheckBoxX : CheckBox
    {
        public Image CheckBoxImageChecked { get; set; }
        public Image CheckBoxImageUnChecked { get; set; }
    }

    public class TextBoxX : TextBox
    {
    }

    /// <summary>A busy indicator: an arc that turns while IsRunning is set.</summary>
    public class CircularProgress : Control
    {
        private readonly Timer m_Timer = new Timer { Interval = 100 };
        private int m_iAngle;

        public CircularProgress()
        {
            DoubleBuffered = true;
            m_Timer.Tick += (s, e) => { m_iAngle = (m_iAngle + 30) % 360; Invalidate(); };
        }

        public Color ProgressColor { get; set; } = Color.DodgerBlue;

        public bool IsRunning
        {
            get { return m_Timer.Enabled; }
            set { m_Timer.Enabled = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int size = Math.Min(Width, Height) - 8;
            if (IsRunning && size > 0)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(ProgressColor, 4))
                    e.Graphics.DrawArc(pen, (Width - size) / 2, (Height - size) / 2, size, size, m_iAngle, 270);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_Timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
