/*
 * Paints a panel's background with a gradient, a one-pixel frame and an optional triangle of grip
 * dots, all in OnPaintBackground, so the panel's children draw over them. Each appearance setter
 * only stores its value and invalidates.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WDBUIHlps.Controls {
    /// <summary>
    /// A panel painted with a gradient from BackColor to BackColor2, framed in BorderColor, with
    /// a size grip of dots in GripColor in its lower right corner (Transparent draws none).
    /// </summary>
    public class GradientPanel : Panel {
        private Color m_backcolor2 = SystemColors.Control;
        private Color m_bordercolor = SystemColors.ControlDark;
        private Color m_gripcolor = SystemColors.ControlDark;
        private LinearGradientMode m_gradienttype = LinearGradientMode.Vertical;

        public GradientPanel() {
            // ResizeRedraw makes the gradient, frame and grip follow the new size instead of only
            // painting the newly exposed part.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Color BackColor2 {
            get { return m_backcolor2; }
            set { m_backcolor2 = value; Invalidate(); }
        }

        public Color BorderColor {
            get { return m_bordercolor; }
            set { m_bordercolor = value; Invalidate(); }
        }

        public Color GripColor {
            get { return m_gripcolor; }
            set { m_gripcolor = value; Invalidate(); }
        }

        public LinearGradientMode GradientType {
            get { return m_gradienttype; }
            set { m_gradienttype = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            Rectangle rc = this.ClientRectangle;
            // Skipped for an empty client area, where LinearGradientBrush would throw.
            if (rc.Width <= 0 || rc.Height <= 0) {
                return;
            }
            using (LinearGradientBrush br = new LinearGradientBrush(rc, this.BackColor, m_backcolor2, m_gradienttype)) {
                e.Graphics.FillRectangle(br, rc);
            }
            using (Pen pen = new Pen(m_bordercolor)) {
                // Width and height less one put the frame's right and bottom lines on the last
                // visible pixel column and row.
                e.Graphics.DrawRectangle(pen, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
            }
            // Any colour with alpha 0, not only Transparent, turns the grip off.
            if (m_gripcolor.A == 0) {
                return;
            }
            using (SolidBrush br = new SolidBrush(m_gripcolor)) {
                // Six dots in a triangle, as a window's size grip.
                for (int row = 0; row < 3; row++) {
                    for (int col = 0; col <= row; col++) {
                        // Row r holds r + 1 dots of 2×2 pixels on a 4-pixel pitch, aligned right:
                        // row 0 has one dot at (Right - 4, Bottom - 12), and row 2 has three dots
                        // from Right - 12 to Right - 4 at Bottom - 4. Together they form a
                        // triangle with its right angle at the lower right.
                        e.Graphics.FillRectangle(br, rc.Right - 4 - col * 4, rc.Bottom - 12 + row * 4, 2, 2);
                    }
                }
            }
        }
    }
}
