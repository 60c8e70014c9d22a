/*
 * Keeps an ordered list of buttons, gives each a rectangle in CalculateBounds, then paints and
 * hit-tests them from those stored rectangles. Layout runs again when a button is added, the size
 * or font changes, or ImageSize, UniformWidth, Vertical or WrapButtons is set; the other
 * appearance setters only repaint. Mouse handling keeps one hot button with a state: a left press
 * marks it Pushed, and moving onto another button or off all buttons replaces it. A release fires
 * the click only while the state is still Pushed and the pointer is over that button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WDBUIHlps.Controls {
    /// <summary>
    /// A tool bar of XPToolBarButtons, each an image with its text beside it, laid out in a row
    /// (or a column when Vertical), wrapping to the next row when WrapButtons is set. The back is
    /// a gradient from BackColor to BackColor2. A button lights up under the mouse and runs its
    /// click handler when the mouse is released over it.
    /// </summary>
    public class XPToolBar : Control {
        private const int PAD = 4;          // space around a button's image and text
        private const int SPACING = 2;      // space between buttons
        private const int SEPARATOR = 8;    // thickness of a separator

        /// <summary>
        /// Kept in insertion order, which is both the layout order and the order in which ButtonAt
        /// tests hits.
        /// </summary>
        private List<XPToolBarButton> m_buttons = new List<XPToolBarButton>();
        private Color m_backcolor2 = SystemColors.Control;
        private Color m_bordercolor = SystemColors.ControlDark;
        private bool m_borderfixedsingle = false;
        private LinearGradientMode m_gradienttype = LinearGradientMode.Vertical;
        private Size m_imagesize = new Size(24, 24);
        private bool m_uniformwidth = false;
        private bool m_vertical = false;
        private bool m_wrapbuttons = false;

        /// <summary>
        /// The button under the pointer or last pressed, with whether it is hovered or held down;
        /// null with Normal when there is none.
        /// </summary>
        private XPToolBarButton m_hotbutton = null;
        private XPToolBarButtonStates m_hotstate = XPToolBarButtonStates.Normal;
        /// <summary>
        /// One tool tip for the whole bar, its text swapped to the hot button's ToolTip; disposed
        /// with the bar.
        /// </summary>
        private ToolTip m_tooltip = new ToolTip();

        public XPToolBar() {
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

        /// <summary>
        /// The size that every button image is drawn at.
        /// </summary>
        public Size ImageSize {
            get { return m_imagesize; }
            set { m_imagesize = value; CalculateBounds(); Invalidate(); }
        }

        /// <summary>
        /// Every button as wide as the widest.
        /// </summary>
        public bool UniformWidth {
            get { return m_uniformwidth; }
            set { m_uniformwidth = value; CalculateBounds(); Invalidate(); }
        }

        public bool Vertical {
            get { return m_vertical; }
            set { m_vertical = value; CalculateBounds(); Invalidate(); }
        }

        public bool WrapButtons {
            get { return m_wrapbuttons; }
            set { m_wrapbuttons = value; CalculateBounds(); Invalidate(); }
        }

        /// <summary>
        /// The number of buttons, separators included.
        /// </summary>
        public int Count {
            get { return m_buttons.Count; }
        }

        public void AddButton(XPToolBarButton btn) {
            // Links the button to this bar before every button is placed again.
            btn.m_container = this;
            m_buttons.Add(btn);
            CalculateBounds();
            Invalidate();
        }

        private Size ButtonSize(XPToolBarButton btn) {
            // Width is padding, image and padding, plus text and one more padding when the button
            // has text; height is padding around the taller of image and text. A 24×24 image with
            // text measuring 40×15 gives 4 + 24 + 4 + 40 + 4 = 76 by 4 + 24 + 4 = 32.
            int w = PAD + m_imagesize.Width + PAD;
            int h = m_imagesize.Height;
            if (!string.IsNullOrEmpty(btn.Text)) {
                Size sz = TextRenderer.MeasureText(btn.Text, this.Font);
                w += sz.Width + PAD;
                h = Math.Max(h, sz.Height);
            }
            return new Size(w, PAD + h + PAD);
        }

        /// <summary>
        /// Places every button. Separators take the height of a row (or the width of a column).
        /// </summary>
        internal void CalculateBounds() {
            // The first pass finds the widest and tallest non-separator; every button then takes
            // that height, and also that width in a column or with UniformWidth. With only
            // separators both stay 0, so separators get zero length.
            int maxw = 0, maxh = 0;
            foreach (XPToolBarButton btn in m_buttons) {
                if (btn.Separator) {
                    continue;
                }
                Size sz = ButtonSize(btn);
                maxw = Math.Max(maxw, sz.Width);
                maxh = Math.Max(maxh, sz.Height);
            }
            int x = SPACING, y = SPACING;
            foreach (XPToolBarButton btn in m_buttons) {
                Size sz;
                if (btn.Separator) {
                    // A separator is SEPARATOR thick along the flow and as long as a row is tall,
                    // or as a column is wide.
                    sz = m_vertical ? new Size(maxw, SEPARATOR) : new Size(SEPARATOR, maxh);
                }
                else {
                    sz = ButtonSize(btn);
                    if (m_vertical || m_uniformwidth) {
                        sz.Width = maxw;
                    }
                    sz.Height = maxh;
                }
                if (!m_vertical) {
                    // A button wraps only when it is not first in its row, so one wider than the
                    // bar still gets a row of its own and overhangs. Rows are maxh + SPACING
                    // apart: with client width 200 and 76-pixel buttons, buttons start at x 2, 80
                    // and 158, but the third would end at 234, so it moves to x 2, y 2 + 32 + 2 =
                    // 36.
                    if (m_wrapbuttons && x > SPACING && x + sz.Width > this.ClientSize.Width) {
                        x = SPACING;
                        y += maxh + SPACING;
                    }
                    btn.m_bounds = new Rectangle(new Point(x, y), sz);
                    x += sz.Width + SPACING;
                }
                else {
                    // The same wrapping runs down a column, moving right by the widest button plus
                    // SPACING.
                    if (m_wrapbuttons && y > SPACING && y + sz.Height > this.ClientSize.Height) {
                        y = SPACING;
                        x += maxw + SPACING;
                    }
                    btn.m_bounds = new Rectangle(new Point(x, y), sz);
                    y += sz.Height + SPACING;
                }
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Wrapping depends on the client size, so the buttons are placed again after each
            // resize.
            CalculateBounds();
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            // Text sizes follow the font, so every button is measured again.
            CalculateBounds();
        }

        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            Invalidate();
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
        }

        protected override void OnPaint(PaintEventArgs e) {
            foreach (XPToolBarButton btn in m_buttons) {
                Rectangle rc = btn.m_bounds;
                if (btn.Separator) {
                    using (Pen pen = new Pen(SystemColors.ControlDark)) {
                        // A separator is a line across its middle, inset PAD from each end.
                        if (m_vertical) {
                            e.Graphics.DrawLine(pen, rc.Left + PAD, rc.Top + rc.Height / 2, rc.Right - PAD, rc.Top + rc.Height / 2);
                        }
                        else {
                            e.Graphics.DrawLine(pen, rc.Left + rc.Width / 2, rc.Top + PAD, rc.Left + rc.Width / 2, rc.Bottom - PAD);
                        }
                    }
                    continue;
                }
                bool benabled = btn.Enabled;
                int alpha = 0;
                // Highlight strength is 110 when pressed, 60 when hovered and 90 when checked.
                // Hover on an enabled button comes first, so a checked button under the pointer
                // shows the lighter hover shade, while a disabled checked button still shows 90.
                if (benabled && btn == m_hotbutton) {
                    alpha = m_hotstate == XPToolBarButtonStates.Pushed ? 110 : 60;
                }
                else if (btn.Checked) {
                    alpha = 90;
                }
                if (alpha > 0) {
                    using (SolidBrush br = new SolidBrush(Color.FromArgb(alpha, SystemColors.Highlight))) {
                        e.Graphics.FillRectangle(br, rc);
                    }
                    using (Pen pen = new Pen(SystemColors.Highlight)) {
                        e.Graphics.DrawRectangle(pen, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
                    }
                }
                // A disabled button draws DisabledImage, or nothing when that is null; the image
                // is scaled to ImageSize and centred vertically.
                Image img = benabled ? btn.Image : btn.DisabledImage;
                if (img != null) {
                    e.Graphics.DrawImage(img, rc.X + PAD, rc.Y + (rc.Height - m_imagesize.Height) / 2, m_imagesize.Width, m_imagesize.Height);
                }
                if (!string.IsNullOrEmpty(btn.Text)) {
                    // The text fills what is left of the button after the image column and its
                    // padding, grey when the button is disabled.
                    Rectangle rctext = new Rectangle(rc.X + PAD + m_imagesize.Width + PAD, rc.Y, rc.Width - (PAD + m_imagesize.Width + PAD), rc.Height);
                    TextRenderer.DrawText(e.Graphics, btn.Text, this.Font, rctext, benabled ? this.ForeColor : SystemColors.GrayText,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                }
            }
            // Drawn last so the frame stays on top of the buttons.
            if (m_borderfixedsingle) {
                using (Pen pen = new Pen(m_bordercolor)) {
                    e.Graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                }
            }
        }

        private XPToolBarButton ButtonAt(Point pt) {
            foreach (XPToolBarButton btn in m_buttons) {
                // Returns the first button in list order whose HitTest accepts the point, or null.
                if (btn.HitTest(pt)) {
                    return btn;
                }
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            XPToolBarButton btn = ButtonAt(e.Location);
            // Moving within the same button keeps its state, so a press stays Pushed while the
            // pointer stays on that button.
            if (btn == m_hotbutton) {
                return;
            }
            // Leaving a pushed button lets it go without a click.
            m_hotbutton = btn;
            m_hotstate = btn == null ? XPToolBarButtonStates.Normal : XPToolBarButtonStates.Hover;
            // A null text removes the tool tip while the pointer is over no button.
            m_tooltip.SetToolTip(this, btn == null ? null : btn.ToolTip);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            // Clearing the hot button here means a release after leaving the bar fires no click.
            m_hotbutton = null;
            m_hotstate = XPToolBarButtonStates.Normal;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) {
                return;
            }
            // The pressed button becomes hot even if it was not hovered first; a press outside
            // every button clears it.
            m_hotbutton = ButtonAt(e.Location);
            m_hotstate = m_hotbutton == null ? XPToolBarButtonStates.Normal : XPToolBarButtonStates.Pushed;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            XPToolBarButton btn = m_hotbutton;
            // Only a left release after a press that is still Pushed counts; any other release
            // changes nothing.
            if (e.Button != MouseButtons.Left || m_hotstate != XPToolBarButtonStates.Pushed) {
                return;
            }
            // The button goes back to Hover and a repaint is queued before the handler runs, so it
            // does not stay drawn as pressed during the handler.
            m_hotstate = XPToolBarButtonStates.Hover;
            Invalidate();
            // Covers a release with no move in between: the click fires only if the release point
            // is still on the pressed button.
            if (btn != null && btn == ButtonAt(e.Location)) {
                btn.OnClickHandler();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The bar creates and owns the tool tip, so the tool tip is disposed along with
                // the bar's managed resources.
                m_tooltip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
