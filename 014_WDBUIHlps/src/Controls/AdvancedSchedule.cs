/*
 * Shows a 7×24 grid of on/off hour cells, with a label column on the left and a header row above,
 * and lets the mouse switch cells. All layout goes through CellRect, which derives cell sizes from
 * the current client size, widest label and header height on each call. Painting and hit testing
 * (CellAt) therefore agree with the latest font, text and images. A press fixes the drag value as
 * the opposite of the pressed cell's state, and moves then set that value on each cell passed
 * until a button is released. Every public setter invalidates the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WDBUIHlps.Controls {
    /// <summary>
    /// A week of hours to pick from: one row per day, Sunday (day 0) to Saturday (day 6), and one
    /// cell per hour 0..23. A click turns a cell on or off, and dragging on gives the cells passed
    /// over the same state. ImageNight is shown over the night hours (0-5, 18-23) and ImageDay
    /// over the day hours (6-17).
    /// </summary>
    public class AdvancedSchedule : Control {
        /// <summary>
        /// Indexed [day, hour] with day 0..6 and hour 0..23; the public Selection methods pass
        /// indices straight through, so values outside those ranges throw IndexOutOfRangeException.
        /// </summary>
        private bool[,] m_selection = new bool[7, 24];
        /// <summary>
        /// Row labels indexed by day; a null label measures as empty in LabelWidth.
        /// </summary>
        private string[] m_daytexts = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        private Color m_backcolor2 = SystemColors.Control;
        private Color m_bordercolor = SystemColors.ControlDark;
        private bool m_borderfixedsingle = false;
        private LinearGradientMode m_gradienttype = LinearGradientMode.Vertical;
        private Image m_imageday;
        private Image m_imagenight;
        /// <summary>
        /// True from a left press on a cell until any mouse button is released; m_dragvalue is the
        /// state that every cell passed over is set to.
        /// </summary>
        private bool m_dragging = false;
        private bool m_dragvalue = false;

        public AdvancedSchedule() {
            // ResizeRedraw repaints the whole grid on every size change, since every cell size
            // depends on the client size.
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

        public bool BorderFixedSingle {
            get { return m_borderfixedsingle; }
            set { m_borderfixedsingle = value; Invalidate(); }
        }

        public LinearGradientMode GradientType {
            get { return m_gradienttype; }
            set { m_gradienttype = value; Invalidate(); }
        }

        public Image ImageDay {
            get { return m_imageday; }
            set { m_imageday = value; Invalidate(); }
        }

        public Image ImageNight {
            get { return m_imagenight; }
            set { m_imagenight = value; Invalidate(); }
        }

        public string TextSunday { get { return m_daytexts[0]; } set { m_daytexts[0] = value; Invalidate(); } }
        public string TextMonday { get { return m_daytexts[1]; } set { m_daytexts[1] = value; Invalidate(); } }
        public string TextTuesday { get { return m_daytexts[2]; } set { m_daytexts[2] = value; Invalidate(); } }
        public string TextWednesday { get { return m_daytexts[3]; } set { m_daytexts[3] = value; Invalidate(); } }
        public string TextThursday { get { return m_daytexts[4]; } set { m_daytexts[4] = value; Invalidate(); } }
        public string TextFriday { get { return m_daytexts[5]; } set { m_daytexts[5] = value; Invalidate(); } }
        public string TextSaturday { get { return m_daytexts[6]; } set { m_daytexts[6] = value; Invalidate(); } }

        public bool Selection(int day, int hour) {
            return m_selection[day, hour];
        }

        public void Selection(int day, int hour, bool bselected) {
            m_selection[day, hour] = bselected;
            Invalidate();
        }

        /// <summary>
        /// The number of hours picked in the whole week.
        /// </summary>
        public int SelectionCountHours() {
            // Counts the true cells among all 168; 0 when nothing is picked.
            int count = 0;
            foreach (bool b in m_selection) {
                if (b) {
                    count++;
                }
            }
            return count;
        }

        private int LabelWidth {
            get {
                // Width of the widest day label in the current font plus 8 pixels of room,
                // recomputed on each call, so a changed label or Font moves the grid at the next
                // paint.
                int w = 0;
                foreach (string s in m_daytexts) {
                    w = Math.Max(w, TextRenderer.MeasureText(s ?? string.Empty, this.Font).Width);
                }
                return w + 8;
            }
        }

        private int HeaderHeight {
            get {
                // Tallest of the font height and the two header images, plus 4; a missing image
                // does not count.
                int h = this.Font.Height;
                if (m_imageday != null) {
                    h = Math.Max(h, m_imageday.Height);
                }
                if (m_imagenight != null) {
                    h = Math.Max(h, m_imagenight.Height);
                }
                return h + 4;
            }
        }

        /// <summary>
        /// The rectangle of one cell; hour -1 is the day's label and day -1 the header.
        /// </summary>
        private Rectangle CellRect(int day, int hour) {
            int lw = LabelWidth, hh = HeaderHeight;
            // The 1 subtracted keeps the last cell's outline inside the control, since
            // DrawRectangle draws one pixel past the width; the remainder of the division stays
            // unused on the right. Width 500 and label width 80 give (500 - 80 - 1) / 24 = 17, so
            // hour 3 starts at 80 + 3 * 17 = 131. Math.Max keeps cells at least 1 pixel on a very
            // small control.
            int cw = Math.Max(1, (this.ClientSize.Width - lw - 1) / 24);
            int ch = Math.Max(1, (this.ClientSize.Height - hh - 1) / 7);
            int x = hour < 0 ? 0 : lw + hour * cw;
            int y = day < 0 ? 0 : hh + day * ch;
            return new Rectangle(x, y, hour < 0 ? lw : cw, day < 0 ? hh : ch);
        }

        /// <summary>
        /// Tests all 168 cells in order; Rectangle.Contains excludes right and bottom edges, so
        /// adjacent cells never both claim a point. Points in the label column, header or unused
        /// margin return false with day and hour set to -1.
        /// </summary>
        private bool CellAt(Point pt, out int day, out int hour) {
            for (day = 0; day < 7; day++) {
                for (hour = 0; hour < 24; hour++) {
                    if (CellRect(day, hour).Contains(pt)) {
                        return true;
                    }
                }
            }
            day = hour = -1;
            return false;
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            Rectangle rc = this.ClientRectangle;
            // LinearGradientBrush throws on a rectangle of zero width or height, so painting stops
            // there.
            if (rc.Width <= 0 || rc.Height <= 0) {
                return;
            }
            using (LinearGradientBrush br = new LinearGradientBrush(rc, this.BackColor, m_backcolor2, m_gradienttype)) {
                e.Graphics.FillRectangle(br, rc);
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // Night image centred over hours 0-5 and again over 18-23, day image over 6-17; all go
            // in the header row, which no cell overlaps.
            DrawHeaderImage(g, m_imagenight, 0, 5);
            DrawHeaderImage(g, m_imageday, 6, 17);
            DrawHeaderImage(g, m_imagenight, 18, 23);
            // Grid lines use ControlDark; BorderColor only colours the outer frame, drawn last so
            // it sits on top of the cells.
            using (Pen pen = new Pen(SystemColors.ControlDark))
            using (SolidBrush brsel = new SolidBrush(SystemColors.Highlight))
            using (SolidBrush brfree = new SolidBrush(SystemColors.Window)) {
                for (int day = 0; day < 7; day++) {
                    TextRenderer.DrawText(g, m_daytexts[day], this.Font, CellRect(day, -1), this.ForeColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                    for (int hour = 0; hour < 24; hour++) {
                        Rectangle rc = CellRect(day, hour);
                        g.FillRectangle(m_selection[day, hour] ? brsel : brfree, rc);
                        g.DrawRectangle(pen, rc);
                    }
                }
            }
            if (m_borderfixedsingle) {
                using (Pen pen = new Pen(m_bordercolor)) {
                    g.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                }
            }
        }

        private void DrawHeaderImage(Graphics g, Image img, int firsthour, int lasthour) {
            if (img == null) {
                return;
            }
            Rectangle rcfirst = CellRect(-1, firsthour), rclast = CellRect(-1, lasthour);
            // Centres the image at its natural size over the span from the first hour's left edge
            // to the last hour's right edge, and vertically in the header. With label width 80 and
            // cell width 17, hours 6-17 span 182 to 386, so a 32-pixel image goes at x = (182 +
            // 386 - 32) / 2 = 268; an image wider than its span overhangs both sides.
            int x = (rcfirst.Left + rclast.Right - img.Width) / 2;
            g.DrawImage(img, x, (rcfirst.Height - img.Height) / 2, img.Width, img.Height);
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            int day, hour;
            if (e.Button != MouseButtons.Left || !CellAt(e.Location, out day, out hour)) {
                return;
            }
            m_dragging = true;
            // Pressing an on cell starts clearing and an off cell starts filling, so one drag
            // never toggles cells back and forth.
            m_dragvalue = !m_selection[day, hour];
            Selection(day, hour, m_dragvalue);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            int day, hour;
            // Only a cell whose state differs is set, so moving within a cell or over matching
            // cells triggers no repaint.
            if (m_dragging && CellAt(e.Location, out day, out hour) && m_selection[day, hour] != m_dragvalue) {
                Selection(day, hour, m_dragvalue);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            // Any button's release ends the drag, including a button that did not start it.
            m_dragging = false;
        }
    }
}
