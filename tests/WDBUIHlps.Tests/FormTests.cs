/*
 * Tests the form helpers and forms inside a live WinForms host. They cover a page's attach,
 * activate and deactivate cycle through UIFormHelpers, MultipleEntryForm's check-and-rewrite of
 * each entry, and a wizard that passes a user record into the rights page and reads the chosen
 * rights back. Page is a minimal IUIForm. Its AllowLeave field decides what OnDeactivate answers,
 * and its Res points at the "Page" section, so attaching visibly retitles its label.
 */
using System.Drawing;
using System.Windows.Forms;
using wdbnet20;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace WDBUIHlps.Tests {
    public class FormTests {
        /// <summary>
        /// Counts OnAttach calls and carries a label whose placeholder text shows whether resource
        /// texts were applied.
        /// </summary>
        private class Page : IUIForm {
            public bool AllowLeave = true;
            public int Attached;
            public Panel Panel = new Panel();
            public Label Label = new Label { Name = "m_lblName", Text = "lblName" };
            public Page() { Panel.Controls.Add(Label); }
            public string Title { get { return "page"; } }
            public string Description { get { return ""; } }
            public Image LargeImage { get { return null; } }
            public Control MainPanel { get { return Panel; } }
            public IniSection Res { get { return IniConfig.FormStrings["Page"]; } }
            public void OnAttach() { Attached++; }
            public bool OnActivate() { return true; }
            public bool OnDeactivate() { return AllowLeave; }
        }

        [Fact]
        public void DeactivateKeepsAPageThatRefuses() {
            var page = new Page();
            using (var host = new Form()) {
                // InitialAttach calls OnAttach once and replaces the label's text from Res
                // ("lblName" becomes "Name:"). It leaves the panel hidden until Activate.
                UIFormHelpers.InitialAttach(page);
                host.Controls.Add(page.MainPanel);
                host.Show();
                Assert.Equal(1, page.Attached);
                Assert.Equal("Name:", page.Label.Text);
                Assert.False(page.Panel.Visible);

                Assert.True(UIFormHelpers.Activate(page));
                Assert.True(page.Panel.Visible);
                // When OnDeactivate returns false, Deactivate reports false and the panel stays
                // visible, so a page can refuse to be left.
                page.AllowLeave = false;
                Assert.False(UIFormHelpers.Deactivate(page));
                Assert.True(page.Panel.Visible);
                page.AllowLeave = true;
                Assert.True(UIFormHelpers.Deactivate(page));
                Assert.False(page.Panel.Visible);
            }
        }

        [Fact]
        public void MultipleEntryFormRefusesAnEntryThatItsCheckRejects() {
            // The check gets each entry by ref, so it can rewrite the entry (here to lower case)
            // as well as accept or reject it; the form keeps the rewritten text.
            MultipleEntryForm.CheckEntryEvent check = delegate (ref string s) {
                s = s.ToLower();
                return s != "bad";
            };
            using (var mef = new MultipleEntryForm("TestEntryForm", check)) {
                mef.Show();
                Assert.Equal("Add entries", mef.Text);
                var txt = (TextBox)mef.Controls.Find("m_txtEntries", true)[0];
                var ok = (Button)mef.Controls.Find("m_btnOK", true)[0];
                Assert.Equal("OK", ok.Text);

                // "BAD" is lowered to "bad" and rejected. The dialog does not close, no entry is
                // kept (not even "one"), and the rejected line is selected for the user.
                txt.Text = "One\r\n\r\nBAD\r\nthree";
                ok.PerformClick();
                Assert.NotEqual(DialogResult.OK, mef.DialogResult);
                Assert.Empty(mef.Entries);
                Assert.Equal("BAD", txt.SelectedText);

                // The surrounding spaces of "  Two  " and the trailing empty line are dropped,
                // giving exactly ["one", "two"].
                txt.Text = "One\r\n  Two  \r\n";
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, mef.DialogResult);
                Assert.Equal(new[] { "one", "two" }, mef.Entries);
            }
        }

        [Fact]
        public void TheRightsPageGivesTheRoleOfTheEditedUser() {
            // The record holds the reporting right plus the sign-in right; the wizard shares it
            // with its pages under the key "userrecord".
            IWDBRec usr = new WDBRecClass();
            usr.SetType(WDBID.QDBID_USERINFO);
            usr.set_PropDat(WDBID.WDB_UDPROP_QDBUSER_RIGHTS, QDBRight.RR_REPORTING | QDBRight.QDB_RIGHT_SIGNIN);
            using (var wiz = new BaseWizardForm("Test")) {
                wiz["userrecord"] = usr;
                var rights = new RightsForm();
                wiz.SetupAddPage("step2", rights);
                wiz.Show();
                Assert.Equal("Test wizard", wiz.Text);
                Assert.Same(rights, wiz["step2"]);
                // The rights page reads the shared record when shown and picks the matching role.
                Assert.Equal("Reporting", ((ComboBox)rights.MainPanel.Controls.Find("m_cmbRole", true)[0]).Text);

                ((IUIWizardContainer)wiz).GoFinish();
                Assert.Equal(DialogResult.OK, wiz.DialogResult);
                // Only the reporting bit comes back under "rights"; the sign-in bit set on the
                // record is not part of the stored value.
                Assert.Equal(QDBRight.RR_REPORTING, (QDBRight)wiz["rights"]);
                Assert.False((bool)wiz["showemailaddressesstep"]);
            }
        }
    }
}
