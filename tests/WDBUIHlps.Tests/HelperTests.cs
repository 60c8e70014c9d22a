/*
 * Tests the small WinForms helpers. SetTextFromResource reaches nested controls and leaves unknown
 * ones alone; NumericTextBoxHandler clamps to its range; IPTextBoxHandler yields null for
 * malformed addresses. ListViewItemComparer sorts by the chosen column without regard to case, and
 * PathHelpers.NormalizePath resolves Windows-style relative paths against the program folder.
 */
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace WDBUIHlps.Tests {
    public class HelperTests {
        [Fact]
        public void SetTextFromResourceSetsKnownKeysAndKeepsTheRest() {
            var panel = new Panel();
            var inner = new Panel { Name = "m_panelInner" };
            var lbl = new Label { Name = "m_lblName", Text = "lblName" };
            var btn = new Button { Name = "m_btnGo", Text = "btnGo" };
            var chk = new CheckBox { Name = "m_chkOther", Text = "chkOther" };
            inner.Controls.Add(lbl);
            panel.Controls.AddRange(new Control[] { inner, btn, chk });

            // The label sits inside a nested panel, so the call has to descend through child
            // collections; the checkbox has no entry in the section and keeps its text.
            ResourceHelpers.SetTextFromResource(IniConfig.FormStrings["Page"], panel.Controls);

            Assert.Equal("Name:", lbl.Text);
            Assert.Equal("Go", btn.Text);
            Assert.Equal("chkOther", chk.Text);
        }

        [Fact]
        public void NumericTextBoxHandlerKeepsMinimumAndMaximum() {
            var txt = new TextBox();
            var ntbh = new NumericTextBoxHandler(txt) { Minimum = 1, Maximum = 999 };

            // 5000 is above Maximum, so the text shows 999.
            ntbh.Value = 5000;
            Assert.Equal("999", txt.Text);
            // Values typed below Minimum, and empty text, both read back as Minimum (1).
            txt.Text = "0";
            Assert.Equal(1, ntbh.Value);
            txt.Text = "";
            Assert.Equal(1, ntbh.Value);
            txt.Text = "12";
            // Raising Minimum above the current 12 rewrites the text to the new minimum, 30.
            ntbh.Minimum = 30;
            Assert.Equal("30", txt.Text);
        }

        [Fact]
        public void IPTextBoxHandlerGivesNullForAnInvalidAddress() {
            var txt = new TextBox();
            var iph = new IPTextBoxHandler(txt);

            // Spaces around the address are ignored.
            txt.Text = " 192.168.1.20 ";
            Assert.Equal("192.168.1.20", iph.IP.ToString());
            // Each string is invalid for a different reason: empty, too few parts, an octet over
            // 255, too many parts, an empty part, letters, or a sign.
            foreach (string s in new[] { "", "10", "1.2.3", "1.2.3.256", "1.2.3.4.5", "1.2..4", "a.b.c.d", "1.2.3.+4" }) {
                txt.Text = s;
                Assert.Null(iph.IP);
            }
        }

        [Fact]
        public void ListViewItemComparerOrdersByTheChosenColumn() {
            using (var frm = new Form()) {
                var lv = new ListView { View = View.Details };
                frm.Controls.Add(lv);
                frm.Show();
                lv.Columns.Add("name");
                lv.Columns.Add("role");
                // Column 1 holds "b", "c" and "A", and dave has no second subitem at all.
                lv.Items.Add(new ListViewItem(new[] { "carol", "b" }));
                lv.Items.Add(new ListViewItem(new[] { "Alice", "c" }));
                lv.Items.Add(new ListViewItem(new[] { "bob", "A" }));
                lv.Items.Add(new ListViewItem("dave"));
                var cmp = new ListViewItemComparer();
                lv.ListViewItemSorter = cmp;

                cmp.Column = 1;
                lv.Sort();
                // The item without the subitem sorts first; after it comes "A" < "b" < "c",
                // compared without regard to case.
                Assert.Equal(new[] { "dave", "bob", "carol", "Alice" }, Texts(lv));
                cmp.Column = 0;
                lv.Sort();
                // Without case, "Alice" sorts before "bob" although a plain ordinal compare would
                // put the capital first.
                Assert.Equal(new[] { "Alice", "bob", "carol", "dave" }, Texts(lv));
            }
        }

        [Fact]
        public void NormalizePathResolvesAWindowsRelativePathInTheProgramFolder() {
            string sbase = System.AppDomain.CurrentDomain.BaseDirectory;
            // The leading ".\" and the backslashes become a path under the program's base folder.
            Assert.Equal(System.IO.Path.Combine(sbase, "configv8", "lists", "wdbipaccept.dat"),
                WDBUIHlps.Helpers.PathHelpers.NormalizePath(@".\configv8\lists\wdbipaccept.dat"));
            // A trailing backslash survives as a trailing directory separator; an absolute Unix
            // path passes unchanged.
            Assert.Equal(System.IO.Path.Combine(sbase, "backup") + System.IO.Path.DirectorySeparatorChar,
                WDBUIHlps.Helpers.PathHelpers.NormalizePath(@".\backup\"));
            Assert.Equal("/var/tmp/x.dat", WDBUIHlps.Helpers.PathHelpers.NormalizePath("/var/tmp/x.dat"));
        }

        /// <summary>
        /// Collects the item texts in their current display order, for comparison after each sort.
        /// </summary>
        private static string[] Texts(ListView lv) {
            var texts = new string[lv.Items.Count];
            for (int ii = 0; ii < texts.Length; ii++) {
                texts[ii] = lv.Items[ii].Text;
            }
            return texts;
        }
    }
}
