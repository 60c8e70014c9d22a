/*
 * Tests XPToolBar's layout and click handling. A subclass fakes a left click by feeding the
 * protected mouse-down and mouse-up handlers a point inside a button's bounds. The tests check
 * that buttons lay out left to right, that disabled buttons ignore clicks, that a toggle flips
 * before its handler runs, and that wrapping moves buttons to a new row when the bar is narrowed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Controls;
using Xunit;

namespace WDBUIHlps.Tests {
    public class ToolBarTests {
        private class ToolBar : XPToolBar {
            public void ClickAt(XPToolBarButton btn) {
                // The point is 3 pixels inside the top-left corner, so it lands within the button,
                // not on its edge.
                Point pt = new Point(btn.m_bounds.X + 3, btn.m_bounds.Y + 3);
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
            }
        }

        [Fact]
        public void AClickRunsTheButtonsHandler() {
            int clicks = 0;
            bool checkedinhandler = false;
            using (var frm = new Form())
            using (var img = new Bitmap(24, 24)) {
                var tb = new ToolBar { Size = new Size(400, 40), WrapButtons = true };
                frm.Controls.Add(tb);
                var add = new XPToolBarButton(img, "Add", delegate { clicks++; });
                var toggle = new XPToolBarButton(img, "Categories", delegate (object s, EventArgs e) { checkedinhandler = ((XPToolBarButton)s).Checked; });
                toggle.ToggleButton = true;
                tb.AddButton(add);
                // A default-constructed button sits between the two, so the bar counts three
                // buttons.
                tb.AddButton(new XPToolBarButton());
                tb.AddButton(toggle);
                frm.Show();
                Assert.Equal(3, tb.Count);
                Assert.True(toggle.m_bounds.Left > add.m_bounds.Right);

                tb.ClickAt(add);
                Assert.Equal(1, clicks);
                // A disabled button swallows the click and its handler does not run.
                add.Enabled = false;
                tb.ClickAt(add);
                Assert.Equal(1, clicks);

                // The toggle's Checked state is flipped before the handler runs, so the handler
                // already sees true.
                tb.ClickAt(toggle);
                Assert.True(toggle.Checked);
                Assert.True(checkedinhandler);

                // With room for little more than the first button and WrapButtons set, the toggle
                // moves down to a later row.
                tb.Width = add.m_bounds.Width + 20;
                Assert.True(toggle.m_bounds.Top > add.m_bounds.Top);
            }
        }
    }
}
