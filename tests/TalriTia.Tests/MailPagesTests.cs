/*
 * Drives the e-mail handling, archiving, logging, auto-reply, keyword reporting, SCL zero, details
 * and about pages through the generic RunConsole, which opens the page, runs a script on it and
 * presses Apply. Each test then reads the stored records back from wdbimftdat.dat through Records,
 * and often starts the console again to see the page reload them. ProfilePage serves the three
 * profile pages and runs three consoles in a row, so each step depends on what the one before
 * stored. WithFileDialog answers the file dialogs that the logging page opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalriTia;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// The e-mail handling, archiving, logging, auto-reply, keyword reporting, SCL zero, details
    /// and about pages, from the console's start (MainForm.Main) on an empty configuration: each
    /// page is selected in the tree and worked through its toolbar and dialogs, Apply is pressed,
    /// then the stored records are read from the file and the console is started again.
    /// </summary>
    public class MailPagesTests : ConsoleHarness
    {
        public MailPagesTests() : base("Yes")
        {
        }

        /// <summary>
        /// Starts the program (MainForm.Main) on the stores of configv8; once a page shows, runs
        /// the script on the page T, presses Apply and closes the program.
        /// </summary>
        void RunConsole<T>(Action<T> script) where T : class, IUIForm
        {
            RunConsole(m =>
            {
                // Messages are cleared under a lock on the list before the script, so any count
                // made inside it covers only this page's work.
                lock (m_msgs) m_msgs.Clear();
                script(Page<T>(m));
                // Apply is pressed through the toolbar handler after the script, and the Records
                // reads after each run rely on it.
                Call(m, "toolbtnApplyClick");
            });
        }

        /// <summary>The stored records of a type, read from the file as a restart reads them.</summary>
        static List<WDBRecClass> Records(WDBID type)
        {
            return Records("wdbimftdat.dat", type);
        }

        static List<int> SCLs(WDBRecClass rec)
        {
            // Collects the low SCL of each entry in the record's SCL list, in stored order, e.g. 7
            // then 8 for a profile given SCLs 7 and 8.
            List<int> l = new List<int>();
            foreach (IWDBRec r in (IWDBCollection)rec.get_PropDat(WDBID.WDBFLD_SCLLIST_ID))
                l.Add((int)r.get_PropDat(WDBID.WDBFLD_SCLLO_ID));
            return l;
        }

        static ListView List(object page)
        {
            return Field<ListView>(page, "m_lvitems");
        }

        [Fact]
        public void EmailHandlingStoresTheBandsActionsAndTheDialogChecks()
        {
            RunConsole<UIFormEmailHandling>(page =>
            {
                // SCL 8 and up: reroute; the address is checked first
                WithDialog<EmailHandlingActionForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    // The band's start is chosen by its SCL id, not by its list position.
                    d.m_cmbSCLfrom.SelectedItem = d.m_cmbSCLfrom.Items.Cast<EmailSCLItem>().First(i => i.m_sclid == 8);
                    ComboBox act = Field<ComboBox>(d, "m_cmbAction");
                    act.SelectedItem = act.Items.Cast<EmailActionItem>().First(i => i.WDBEmailAction == WDBEmailAction.wdbEmailActionReroute);
                    Field<TextBox>(d, "m_txtRerouteEmail").Text = "not an address";
                    // The invalid reroute address is refused: once the message has had time to
                    // show, the dialog is still open.
                    Call(d, "m_btnOK_Click");
                    Pump(500);
                    Assert.True(d.Visible);
                    // An address with spaces around it is accepted and stored trimmed.
                    Field<TextBox>(d, "m_txtRerouteEmail").Text = " spam@example.com ";
                    Call(d, "m_btnOK_Click");
                    Assert.Equal(DialogResult.OK, d.DialogResult);
                });
                // SCL 5 and up: reject with a text of characters 31-127 only
                WithDialog<EmailHandlingActionForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    d.m_cmbSCLfrom.SelectedItem = d.m_cmbSCLfrom.Items.Cast<EmailSCLItem>().First(i => i.m_sclid == 5);
                    ComboBox act = Field<ComboBox>(d, "m_cmbAction");
                    act.SelectedItem = act.Items.Cast<EmailActionItem>().First(i => i.WDBEmailAction == WDBEmailAction.wdbEmailActionReject);
                    Field<CheckBox>(d, "m_chkRejectMessage").Checked = true;
                    // A non-ASCII letter and a tab both fall outside the allowed characters, so
                    // each keeps the dialog open with a message.
                    foreach (string bad in new[] { "Refus\u00e9", "no\ttab" })
                    {
                        Field<TextBox>(d, "m_txtRejectMessage").Text = bad;
                        Call(d, "m_btnOK_Click");
                        Pump(500);
                        Assert.True(d.Visible);
                    }
                    Field<TextBox>(d, "m_txtRejectMessage").Text = "550 Go away";
                    Call(d, "m_btnOK_Click");
                    Assert.Equal(DialogResult.OK, d.DialogResult);
                });
                // Three messages in all: one for the bad address and one for each refused text.
                Assert.Equal(3, m_msgs.Count);
            });

            // the band above a rejecting band rejects too, with its text
            List<WDBRecClass> recs = Records(WDBID.WDB_TUNE_SUSPECT_EMAIL_ID)
                .OrderBy(r => (int)r.get_PropDat(WDBSpamEmailID.WDBM_SCLID)).ToList();
            Assert.Equal(new[] { 5, 8 }, recs.Select(r => (int)r.get_PropDat(WDBSpamEmailID.WDBM_SCLID)));
            // The reroute address stays on the band from 8, even though that band's action is
            // stored as reject.
            Assert.Equal("spam@example.com", recs[1].get_PropDat(WDBEmailPropertyID.WDBM_ADDRESS));
            foreach (WDBRecClass r in recs)
            {
                Assert.Equal((int)WDBEmailAction.WDB_EMAIL_REJECT, (int)r.get_PropDat(WDBSpamEmailID.WDBM_ACTION));
                Assert.True((bool)r.get_PropDat(WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGE));
                Assert.Equal("550 Go away", r.get_PropDat(WDBSpamEmailID.WDBM_EMAIL_REJECT_MESSAGE));
            }

            // Each band is shown up to the start of the next one, e.g. the band from 5 shows as 5
            // - 7 because the next begins at 8; the top band shows its SCL alone.
            RunConsole<UIFormEmailHandling>(page =>
                Assert.Equal(new[] { "5 - 7", "8" }, List(page).Items.Cast<ListViewItem>().Select(i => i.Text)));
        }

        [Fact]
        public void EmailHandlingStoresTheSubjectTagAndTheSCLHeader()
        {
            RunConsole<UIFormEmailHandling>(page =>
                WithDialog<EmailHandlingActionForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    d.m_cmbSCLfrom.SelectedItem = d.m_cmbSCLfrom.Items.Cast<EmailSCLItem>().First(i => i.m_sclid == 3);
                    Field<CheckBox>(d, "m_chkAcceptTag").Checked = true;
                    // The SCL header option becomes enabled once tagging is checked.
                    Assert.True(Field<CheckBox>(d, "m_chkAcceptSCL").Enabled);
                    Field<CheckBox>(d, "m_chkAcceptSCL").Checked = true;
                    WithDialog<TagFormatForm>(() => Call(d, "m_btnAcceptTagFormat_Click"), t =>
                    {
                        t.m_radFixedText.Checked = true;
                        // A blank fixed text is refused and the format dialog stays open; [SPAM]
                        // is then accepted and stored as given.
                        t.m_txtFixedText.Text = "  ";
                        Call(t, "m_btnOK_Click");
                        Pump(500);
                        Assert.True(t.Visible);
                        t.m_txtFixedText.Text = "[SPAM]";
                        Call(t, "m_btnOK_Click");
                        Assert.Equal(DialogResult.OK, t.DialogResult);
                    });
                    Call(d, "m_btnOK_Click");
                    Assert.Equal(DialogResult.OK, d.DialogResult);
                }));
            // A single band from 3 that accepts mail, tagging it with the fixed text and adding
            // the SCL header.
            WDBRecClass rec = Records(WDBID.WDB_TUNE_SUSPECT_EMAIL_ID).Single();
            Assert.Equal((int)WDBEmailAction.WDB_EMAIL_ACCEPT, (int)rec.get_PropDat(WDBSpamEmailID.WDBM_ACTION));
            Assert.True((bool)rec.get_PropDat(WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAG));
            Assert.True((bool)rec.get_PropDat(WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXED));
            Assert.Equal("[SPAM]", rec.get_PropDat(WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXEDTEXT));
            Assert.True((bool)rec.get_PropDat(WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCL));
        }

        /// <summary>
        /// The three profile pages: a profile takes SCLs 7 and 8; after a restart a second
        /// profile's dialog offers neither, and it takes 9.
        /// </summary>
        void ProfilePage<TPage, TDlg>(WDBID type, Action<TDlg, string> fill, Action<WDBRecClass> check)
            where TPage : Form, IUIForm where TDlg : Form
        {
            RunConsole<TPage>(page => WithDialog<TDlg>(() => Call(page, "toolbtnAddClick"), d =>
            {
                fill(d, "first");
                Field<CheckBox>(d, "m_chkSCL7").Checked = true;
                Field<CheckBox>(d, "m_chkSCL8").Checked = true;
                Call(d, "m_btnOK_Click");
                Assert.Equal(DialogResult.OK, d.DialogResult);
            }));
            RunConsole<TPage>(page =>
            {
                // After a restart the first profile's SCL column reads 7, 8, and the dialog for a
                // new profile disables the SCLs that profile already holds.
                Assert.Equal("7, 8", List(page).Items[0].SubItems[1].Text);
                WithDialog<TDlg>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    Assert.False(Field<CheckBox>(d, "m_chkSCL7").Enabled);
                    Assert.False(Field<CheckBox>(d, "m_chkSCL8").Enabled);
                    fill(d, "second");
                    Field<CheckBox>(d, "m_chkSCL9").Checked = true;
                    // The second profile takes SCL 9, which is still offered.
                    Call(d, "m_btnOK_Click");
                });
            });

            // Records are sorted by name, so the checks do not depend on their stored order.
            List<WDBRecClass> recs = Records(type).OrderBy(r => (string)r.get_PropDat(WDBID.WDBFLD_NAME_ID)).ToList();
            Assert.Equal(new[] { "first", "second" }, recs.Select(r => (string)r.get_PropDat(WDBID.WDBFLD_NAME_ID)));
            Assert.Equal(new[] { 7, 8 }, SCLs(recs[0]));
            Assert.Equal(new[] { 9 }, SCLs(recs[1]));
            // The page's own check runs on the first profile only.
            check(recs[0]);

            // the second profile removed, the first edited down to SCL 7
            RunConsole<TPage>(page =>
            {
                ListView lv = List(page);
                lv.Items.Cast<ListViewItem>().Single(i => i.Text == "second").Selected = true;
                Call(page, "toolbtnRemoveClick");
                // With the second profile gone, the first row is the first profile; clearing SCL 8
                // leaves it with 7 alone, and only one record remains stored.
                lv.Items[0].Selected = true;
                WithDialog<TDlg>(() => Call(page, "toolbtnEditClick"), d =>
                {
                    Field<CheckBox>(d, "m_chkSCL8").Checked = false;
                    Call(d, "m_btnOK_Click");
                });
            });
            recs = Records(type);
            Assert.Equal("first", recs.Single().get_PropDat(WDBID.WDBFLD_NAME_ID));
            Assert.Equal(new[] { 7 }, SCLs(recs[0]));
        }

        [Fact]
        public void ArchivingProfilesKeepEachSCLInOneProfile()
        {
            // The temp folder exists on any run, so it works as the override folder.
            string dir = Path.GetTempPath();
            ProfilePage<UIFormArchiving, ArchivingProfileForm>(WDBID.WDBREC_IMF_EMLARC_ID, (d, name) =>
            {
                d.m_txtProfileName.Text = name;
                d.m_radFolderOverride.Checked = true;
                d.m_txtFolderOverride.Text = dir;
                // no quarantine database is registered: the option is refused
                d.m_chkAddToQuarantine.Checked = true;
                Assert.False(d.m_chkAddToQuarantine.Checked);
            }, r =>
            {
                Assert.Equal(dir, r.get_PropDat(WDBID.WDBFLD_EMLARC_PATH_ID));
                Assert.False((bool)r.get_PropDat(WDBID.WDBFLD_EMLARC_QUAR_ID));
            });
        }

        /// <summary>Runs open, which shows file dialogs; each one gets the next name and Save.</summary>
        static void WithFileDialog(Action open, params string[] names)
        {
            // The names are queued in the order in which the dialogs will appear.
            Queue<string> q = new Queue<string>(names);
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // A Windows Forms timer ticks on the UI thread, so it still fires while open shows
                // a modal dialog. Each tick finds a visible form with a Save button, types the
                // next name into its editable combo box and presses Save, and does nothing once
                // the queue is empty.
                t.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && All(x).OfType<Button>().Any(b => b.Text.Replace("&", "") == "Save"));
                    if (f == null || q.Count == 0) return;
                    All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = q.Dequeue();
                    All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                };
                t.Start();
                // The timer runs only while open does; leaving the using block disposes it.
                open();
            }
        }

        /// <summary>A network name from the file dialog is refused and the dialog asked again (run with MONO_IOMAP=all, as .ci/run does).</summary>
        [Fact]
        public void LoggingFileIsNoNetworkPath()
        {
            string file = Path.Combine(Path.GetTempPath(), "scl.log");
            RunConsole<UIFormLogging>(page => WithDialog<LoggingProfileForm>(() => Call(page, "toolbtnAddClick"), d =>
            {
                d.m_radOverride.Checked = true;
                // The network name goes first and is refused, so the dialog comes back and takes
                // the local file, with exactly one message shown.
                WithFileDialog(() => Call(d, "m_btnBrowse_Click"), @"\\srv\logs\scl.log", file);
                Assert.Equal(file, d.m_txtFileOverride.Text);
                Assert.Single(m_msgs);
            }));
        }

        [Fact]
        public void LoggingProfilesStoreTheirFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "scl.log");
            ProfilePage<UIFormLogging, LoggingProfileForm>(WDBID.WDBREC_IMF_EMLLOG_ID, (d, name) =>
            {
                d.m_txtProfileName.Text = name;
                d.m_radOverride.Checked = true;
                d.m_txtFileOverride.Text = file;
            }, r =>
            {
                // Stored with the override path type and the file exactly as typed.
                Assert.Equal((int)WDBMainPathType.PTOVERRIDE, (int)r.get_PropDat(WDBPredefinedIDs._IMFT_LOG_USE_MAIN_PATH_));
                Assert.Equal(file, r.get_PropDat(WDBPredefinedIDs._IMFT_LOG_FILE_PATH_OVERRIDE_));
            });
        }

        [Fact]
        public void AutoReplyProfilesShowAndHoldTheirSCLs()
        {
            ProfilePage<UIFormAutoReply, AutoReplyProfileForm>(WDBID.WDBREC_IMF_EMLRPL_ID, (d, name) =>
            {
                d.m_txtProfileName.Text = name;
                d.m_txtFrom.Text = "postmaster@example.com";
                d.m_txtSubject.Text = "Your mail";
                d.m_txtBody.Text = "was not delivered.";
            }, r =>
            {
                Assert.Equal("postmaster@example.com", r.get_PropDat(WDBDEFIDs.Cfg_CfgAutoReply_From));
                Assert.Equal("Your mail", r.get_PropDat(WDBDEFIDs.Cfg_CfgAutoReply_Subject));
                Assert.Equal("was not delivered.", r.get_PropDat(WDBDEFIDs.Cfg_CfgAutoReply_Body));
            });
        }

        static bool ApplyEnabled()
        {
            // Reads whether the console's Apply button is enabled; the tests check it right after
            // changing a page.
            return Field<WDBUIHlps.Controls.XPToolBarButton>(MainForm.Form, "m_toolbtnApply").Enabled;
        }

        static WDBRecClass Cfg()
        {
            // The configuration record read from the store; Single throws unless there is exactly
            // one.
            return Records(WDBID.WDBREC_IMF_CFG_ID).Single();
        }

        [Fact]
        public void KeywordReportingStoresItsOverrideFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "keywords.htm");
            RunConsole<UIFormKeywordReporting>(page =>
            {
                Field<CheckBox>(page, "m_chkEnable").Checked = true;
                Field<RadioButton>(page, "m_radOverride").Checked = true;
                // The override field holds a file name here, and it is stored and reloaded as
                // typed.
                Field<TextBox>(page, "m_txtoverridefolder").Text = file;
                Assert.True(ApplyEnabled());
            });
            // Both the enable flag and the file path are stored in the configuration record.
            Assert.True((bool)Cfg().get_PropDat(IniDB.KeywordRepFlagIds.ENABLED));
            Assert.Equal(file, Cfg().get_PropDat(IniDB.KeywordRepFlagIds.OVERRIDEFOLDER));
            RunConsole<UIFormKeywordReporting>(page =>
            {
                Assert.True(Field<RadioButton>(page, "m_radOverride").Checked);
                Assert.Equal(file, Field<TextBox>(page, "m_txtoverridefolder").Text);
            });
        }

        [Fact]
        public void SCLZeroStoresTheModeAndTheKeywordList()
        {
            RunConsole<UIFormSCLZero>(page =>
            {
                // Zero-SCL mode with the keyword exception turned on; the two keywords are entered
                // as two lines of one entry.
                Field<RadioButton>(page, "m_radZeroSCL").Checked = true;
                Field<CheckBox>(page, "m_chkExceptKeys").Checked = true;
                WithDialog<MultipleEntryForm>(() => Call(page, "toolbtnAddClick"), f =>
                {
                    Field<TextBox>(f, "m_txtEntries").Text = "newsletter\r\nunsubscribe";
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
            });
            WDBRecClass cfg = Cfg();
            Assert.True((bool)cfg.get_PropDat(WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_IMPLEMENT_BRAND_ZERCALC));
            Assert.True((bool)cfg.get_PropDat(WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_EXCEPT_SIMPKEYS));
            Assert.Equal(new[] { "newsletter", "unsubscribe" },
                ((IWDBCollection)cfg.get_PropDat(WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_V_SIMPKEY_ARRAY)).Cast<string>().OrderBy(x => x));
            // After a restart the exception list shows both keywords.
            RunConsole<UIFormSCLZero>(page =>
                Assert.Equal(2, Field<ListView>(page, "m_lvKeyExcept").Items.Count));
        }

        [Fact]
        public void DetailsStoreTheCommentAndShowTheDates()
        {
            RunConsole<UIFormDetails>(page =>
            {
                Field<TextBox>(page, "m_txtComment").Text = "set up by the test";
                Assert.True(ApplyEnabled());
            });
            // The comment is read back through its raw property id.
            Assert.Equal("set up by the test", Cfg().get_PropDat((WDBID)0x30035));
            RunConsole<UIFormDetails>(page =>
            {
                Assert.Equal("set up by the test", Field<TextBox>(page, "m_txtComment").Text);
                // Last modified must not be earlier than creation, and creation must fall within
                // the last hour.
                Assert.True(DateTime.Parse(Field<TextBox>(page, "m_txtLastModified").Text) >= DateTime.Parse(Field<TextBox>(page, "m_txtCreationDate").Text));
                Assert.True(DateTime.Parse(Field<TextBox>(page, "m_txtCreationDate").Text) > DateTime.Now.AddHours(-1));
            });
        }

        /// <summary>Name, version and build come from Mono's registry, where an install puts them.</summary>
        [Fact]
        public void AboutShowsTheRegistryVersionAndStoresTheAutoDeleteOption()
        {
            const string Key = @"SOFTWARE\ZaldeRia Software\ZaldeRia IMF Tune";
            string[] names = { "Name", "Version", "Build" };
            object[] old;
            // The three registry values are saved before they are overwritten and restored in
            // finally, where a value that was absent is deleted again.
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key))
            {
                old = names.Select(n => k.GetValue(n)).ToArray();
                k.SetValue("Name", "Console");
                k.SetValue("Version", "8.1");
                k.SetValue("Build", "2042");
            }
            try
            {
                RunConsole<UIFormAbout>(page =>
                {
                    // Name and version are joined with a v, and the build is shown in brackets.
                    Assert.Equal("Console v8.1", Field<LinkLabel>(page, "m_lnkProductName").Text);
                    Assert.Equal("(2042)", Field<Label>(page, "m_lblBuild").Text);
                    CheckBox chk = Field<CheckBox>(page, "m_chkDisable");
                    // The option starts checked on an empty configuration; clearing it enables
                    // Apply, and the next start shows it cleared.
                    Assert.True(chk.Checked);
                    chk.Checked = false;
                    Assert.True(ApplyEnabled());
                });
                RunConsole<UIFormAbout>(page => Assert.False(Field<CheckBox>(page, "m_chkDisable").Checked));
            }
            finally
            {
                using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key))
                    for (int i = 0; i < names.Length; i++)
                        if (old[i] == null) k.DeleteValue(names[i], false); else k.SetValue(names[i], old[i]);
            }
        }
    }
}
