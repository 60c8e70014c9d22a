/*
 * Drives the licence-domains, licence-key, quarantine-database and quarantine-users pages inside a
 * running console, and checks what reaches the stored configuration, the quarantine database and
 * the next start. Most tests start the console several times in a row: one run changes a page and
 * presses Apply, then a later run, a read of Home or DBMan, or a lookup through the quarantine
 * server checks the result, so the runs must keep their order. Env supplies the database server,
 * name and login to both Quarantine and Registration, so the test and the console reach the same
 * database.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalriTia;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// The licence key, licensed domains, quarantine database and quarantine users pages, from the
    /// console's start on an empty configuration. The licence answers come from the ValiDat
    /// stand-in (every key refused, no engine service); the quarantine database is the PostgreSQL
    /// stand-in (stubs/QuarantineDB/setup.sh) named by QDB_SERVER, QDB_NAME, QDB_USER, QDB_PASS.
    /// </summary>
    public class LicenceQuarantinePagesTests : ConsoleHarness
    {
        /// <summary>
        /// The base gets no first answer; the RunConsole below sets m_answer to Yes before each
        /// start instead.
        /// </summary>
        public LicenceQuarantinePagesTests() : base(null, "No")
        {
        }

        static string Env(string name, string def)
        {
            return Environment.GetEnvironmentVariable(name) ?? def;
        }

        /// <summary>Starts the program; its message boxes are answered Yes while the script runs, No at closing.</summary>
        new void RunConsole(Action<MainForm> script)
        {
            // Declared new, this hides the base method only for calls made through this class, and
            // setting m_answer here makes every run start with Yes.
            m_answer = "Yes";
            base.RunConsole(script);
        }

        [Fact]
        public void DomainsAreKeptAcrossApplyAndRestartAndTheEngineRestartIsAsked()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseDomains page = Page<UIFormLicenseDomains>(m);
                // Specific mode with an empty list is refused when the page is left (see the next
                // test), so the domains are added right after it is chosen.
                Field<RadioButton>(page, "m_radSpecificDomains").Checked = true;
                WithDialog<MultipleEntryForm>(() => Call(page, "toolbtnAddClick"), f =>
                {
                    // Two lines give two domains; the mixed-case one comes back lower-cased after
                    // the restart.
                    Field<TextBox>(f, "m_txtEntries").Text = "example.com\r\nMail.Example.ORG";
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                Field<RadioButton>(page, "m_radProcessIfAll").Checked = true;
                // Cleared just before Apply, so the two checks below see only messages raised by
                // Apply and the wait after it.
                m_msgs.Clear();
                m.Apply();
                Pump(500);
                Assert.Contains(m_msgs, s => s.StartsWith("The list of licensed domains was updated."));
                // After the update an engine restart is attempted, and with no engine service it
                // ends in a message carrying this code, which shows the restart was tried.
                Assert.Contains(m_msgs, s => s.Contains("Error Code: 0x80070424"));
            });

            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseDomains page = Page<UIFormLicenseDomains>(m);
                Assert.True(Field<RadioButton>(page, "m_radSpecificDomains").Checked);
                Assert.True(Field<RadioButton>(page, "m_radProcessIfAll").Checked);
                Assert.Equal(new[] { "example.com", "mail.example.org" },
                    Field<ListView>(page, "m_lvDomains").Items.Cast<ListViewItem>().Select(i => i.Text));
                // The same domains are read from the stored field itself, in the order the page
                // listed them, so the check does not rest on the page alone.
                Assert.Equal(new object[] { "example.com", "mail.example.org" },
                    ((IWDBCollection)Home.get_PropDat(WDBID.WDBFLD_LICDOMAINS_ID)).Cast<object>());
                Assert.True((bool)Home.get_PropDat(WDBID.WDBFLD_ENABLE_LICDOMAINS_ID));
            });
        }

        [Fact]
        public void EmptyDomainListInSpecificModeIsRefused()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseDomains page = Page<UIFormLicenseDomains>(m);
                Field<RadioButton>(page, "m_radSpecificDomains").Checked = true;
                m_msgs.Clear();
                // OnDeactivate returning false keeps the page from being left: exactly one message
                // is shown and the enable flag stays false.
                Assert.False(page.OnDeactivate());
                Assert.Equal(new[] { "Enter at least one domain." }, m_msgs);
                Assert.False((bool)Home.get_PropDat(WDBID.WDBFLD_ENABLE_LICDOMAINS_ID));
                // Switched back to all domains, which needs no list, before the run ends and the
                // console closes.
                Field<RadioButton>(page, "m_radAllDomains").Checked = true;
            });
        }

        [Fact]
        public void StoredKeyIsShownAndANewKeyIsRefusedAndNotStored()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseKey page = Page<UIFormLicenseKey>(m);
                // The key is stored and saved before OnActivate, so the page shows it as a stored
                // key rather than as typed text.
                Home.set_PropDat(WDBID.WDBFLD_LICENSE_ID, "OLD-KEY");
                DBMan.MainCfg.SaveCachedRecords();
                page.OnActivate();
                Assert.Equal("OLD-KEY", Field<TextBox>(page, "m_txtLicenseKey").Text);
                // The stored key is shown even though the licence check refuses it, with the
                // refusal in the details box.
                Assert.Equal("The license key has not been accepted.", Field<TextBox>(page, "m_txtDetails").Text);

                WithDialog<ProductLicensingForm>(() => Call(page, "m_btnLicense_Click"), f =>
                {
                    m_msgs.Clear();
                    // A blank key and then a refused key are tried; each gives its own message in
                    // that order, and neither closes the dialog.
                    f.m_txtLicenseKey.Text = " ";
                    Field<Button>(f, "m_btnOK").PerformClick();
                    f.m_txtLicenseKey.Text = "NEW-KEY";
                    Field<Button>(f, "m_btnOK").PerformClick();
                    Assert.Equal(new[] { "Enter a license key.", "The license key is not valid." }, m_msgs);
                    Assert.True(f.Visible);
                });
                // After both refusals the old key is still stored and the configuration is not
                // marked licensed.
                Assert.Equal("OLD-KEY", Home.get_PropDat(WDBID.WDBFLD_LICENSE_ID));
                Assert.False((bool)DBMan.MainCfg.WDB.get_PropDat(WDBID.CFG_LICENSED));
            });
        }

        /// <summary>
        /// Opens a quarantine server object on the database named by the same variables that fill
        /// the registration dialog, so the test can find and remove this machine's server record
        /// outside the console.
        /// </summary>
        static FenraLor.SrvQuar Quarantine()
        {
            FenraLor.SrvQuar q = new FenraLor.SrvQuar();
            q.Init((int)QDBTyp.QDB_HOME_QTYP_MSQL, Env("QDB_SERVER", "127.0.0.1"), Env("QDB_NAME", "quarantine"),
                Env("QDB_USER", "quarsrv"), Env("QDB_PASS", "quarsrv"), false, false);
            return q;
        }

        /// <summary>Works the registration dialog that the page's button opens.</summary>
        static void Registration(UIFormQuarantineDB page, string button)
        {
            // The handler name is built from the button name, e.g. btnRegister gives
            // m_btnRegister_Click, and the dialog's button of that name is pressed once the
            // connection fields are filled, so one helper serves registration and unregistration.
            WithDialog<DBRegistrationForm>(() => Call(page, "m_" + button + "_Click"), d =>
            {
                Field<TextBox>(d, "m_txtSQLServer").Text = Env("QDB_SERVER", "127.0.0.1");
                Field<TextBox>(d, "m_txtSQLDatabase").Text = Env("QDB_NAME", "quarantine");
                Field<TextBox>(d, "m_txtUser").Text = Env("QDB_USER", "quarsrv");
                Field<TextBox>(d, "m_txtPassword").Text = Env("QDB_PASS", "quarsrv");
                Field<Button>(d, "m_" + button).PerformClick();
            });
        }

        [Fact]
        public void RegistrationAndSettingsAreKeptAndUnregisterRemovesTheServer()
        {
            FenraLor.SrvQuar q = Quarantine();
            // A record left for this machine by an earlier run is removed first, so the page
            // starts unregistered and offers Register; a negative id means no record was found.
            int id = q.GetServer(Environment.MachineName, true);
            if (id >= 0)
                q.RemoveServer(id, false, false);
            RunConsole(delegate (MainForm m)
            {
                UIFormQuarantineDB page = Page<UIFormQuarantineDB>(m);
                Assert.True(Field<Button>(page, "m_btnRegister").Visible);
                Field<TextBox>(page, "m_txtResubmitFolder").Text = "/tmp/resubmit";
                Field<CheckBox>(page, "m_chkStoreInfo").Checked = true;
                Field<TextBox>(page, "m_txtProcessModerator").Text = "12";
                Field<TextBox>(page, "m_txtUploadNew").Text = "7";
                Registration(page, "btnRegister");
                id = (int)Home.get_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID);
                m.Apply();
            });
            // A non-negative id shows that registration made a server record, and looking this
            // machine up in the database must give that same id.
            Assert.True(id >= 0);
            Assert.Equal(id, q.GetServer(Environment.MachineName, false));

            RunConsole(delegate (MainForm m)
            {
                UIFormQuarantineDB page = Page<UIFormQuarantineDB>(m);
                // Server and database come back from the registration, and the folder and both
                // numbers come from the page's own boxes, each as the text that was typed.
                Assert.Equal(new[] { Env("QDB_SERVER", "127.0.0.1"), Env("QDB_NAME", "quarantine"), "/tmp/resubmit", "12", "7" },
                    new[] { "m_txtSQLServer", "m_txtSQLDatabase", "m_txtResubmitFolder", "m_txtProcessModerator", "m_txtUploadNew" }.Select(n => Field<TextBox>(page, n).Text));
                Assert.True(Field<CheckBox>(page, "m_chkStoreInfo").Checked);
                Assert.True(Field<Button>(page, "m_btnUnRegister").Visible);
                // Unregister now shows instead of Register; pressing it and applying removes the
                // record, so the lookup after this run finds nothing and the next start reads the
                // stored id as -1.
                Registration(page, "btnUnRegister");
                m.Apply();
            });
            Assert.True(q.GetServer(Environment.MachineName, false) < 0);
            RunConsole(m => Assert.Equal(-1, Home.get_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID)));
        }

        [Fact]
        public void EachUserListErrorShowsItsOwnString()
        {
            // each line of [QuarUsers|QRETErrors] is shown for the error that it names; one line an error
            string[] ini = System.IO.File.ReadAllLines(System.IO.Path.Combine(Base, "TalriTia.Tests.ini"))
                .SkipWhile(l => l != "[QuarUsers|QRETErrors]").Skip(1).TakeWhile(l => l.Contains("=")).ToArray();
            // Each line's name, left of '=', is parsed as a QRET value, and the helper's text for
            // that value, given QuarUsers, must equal the text right of '='; the section ends at
            // its first line without '='.
            Assert.Equal(ini.Select(l => l.Split('=')[1]), ini.Select(l => WDBUIHlps.QuarantineUserHlps.QRETError(
                (QDBUsers.QRET)Enum.Parse(typeof(QDBUsers.QRET), l.Split('=')[0]), "QuarUsers")));
            // The number of lines must equal the largest QRET value, e.g. a largest value of 12
            // needs 12 lines, so a new largest value without its line fails here.
            Assert.Equal(Enum.GetValues(typeof(QDBUsers.QRET)).Cast<int>().Max(), ini.Length);
        }

        /// <summary>The console's users after a start, as the users page lists them (login and role).</summary>
        static string[] Users(MainForm m, out UIFormQuarantineUsers page)
        {
            page = Page<UIFormQuarantineUsers>(m);
            // Each row reads as the login and the first subitem joined by a colon, e.g.
            // login:User; the page comes back through out so callers can select rows and press its
            // buttons.
            return Field<ListView>(page, "m_lvitems").Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[1].Text).ToArray();
        }

        static T WizPage<T>(Form wiz)
        {
            // Finds the wizard page of type T among the wizard's m_pages; Single throws if there
            // is none or more than one.
            return Field<System.Collections.IEnumerable>(wiz, "m_pages").OfType<T>().Single();
        }

        [Fact]
        public void UsersAreAddedEditedAndRemovedThroughTheWizardsAndWrittenToTheDatabase()
        {
            UIFormQuarantineUsers page;
            RunConsole(delegate (MainForm m)
            {
                // the SQL login that the user list is read and written with (ReadSrvCred) comes from the registration
                using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZaldeRia Software\ZaldeRia IMF Tune"))
                {
                    // With the stored login removed, the user list depends on the registration
                    // below to write it again; the false argument keeps a missing value from
                    // throwing.
                    k.DeleteValue("QuarantineUser", false);
                    k.DeleteValue("QuarantinePassword", false);
                }
                Registration(Page<UIFormQuarantineDB>(m), "btnRegister");
                m.Apply();
                // Clears users left by earlier runs: the rows are read once, and each pass selects
                // the current first row and removes it, with the confirmation answered Yes.
                foreach (string u in Users(m, out page))
                {
                    Field<ListView>(page, "m_lvitems").Items[0].Selected = true;
                    Call(page, "toolbtnRemoveClick");
                }
                WithDialog<WDBUIHlps.BaseWizardForm>(() => Call(page, "toolbtnAddClick"), wiz =>
                {
                    WDBUIHlps.CredentialsForm cred = WizPage<WDBUIHlps.CredentialsForm>(wiz);
                    m_msgs.Clear();
                    Field<TextBox>(cred, "m_txtLogin").Text = "alice";
                    Field<TextBox>(cred, "m_txtPassword").Text = "secret";
                    Field<TextBox>(cred, "m_txtConfirmPassword").Text = "other";
                    // Mismatched passwords, then a blank login, each stop Next with their own
                    // message, so the wizard stays on the credentials page.
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    Field<TextBox>(cred, "m_txtLogin").Text = " ";
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    Assert.Equal(new[] { "The passwords differ.", "Type a login." }, m_msgs);
                    Field<TextBox>(cred, "m_txtLogin").Text = "alice";
                    Field<TextBox>(cred, "m_txtPassword").Text = "secret";
                    Field<TextBox>(cred, "m_txtConfirmPassword").Text = "secret";
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    // With valid credentials Next leaves the credentials page, and the second
                    // press moves on once more before the address list is filled.
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    WDBUIHlps.EmailAddressesForm eml = WizPage<WDBUIHlps.EmailAddressesForm>(wiz);
                    WithDialog<MultipleEntryForm>(() => Call(eml, "m_toolbtnAdd_Click"), f =>
                    {
                        Field<TextBox>(f, "m_txtEntries").Text = "alice@example.com";
                        Field<Button>(f, "m_btnOK").PerformClick();
                    });
                    m_msgs.Clear();
                    Field<Button>(wiz, "m_btnFinish").PerformClick();
                    Assert.Equal("", string.Join("|", m_msgs));
                    Assert.Equal(DialogResult.OK, wiz.DialogResult);
                });
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                Assert.Equal(new[] { "alice:User" }, Users(m, out page));
                Field<ListView>(page, "m_lvitems").Items[0].Selected = true;
                WithDialog<WDBUIHlps.BaseWizardForm>(() => Call(page, "toolbtnEditClick"), wiz =>
                {
                    // The role box is taken before the first Next and set after it, by the item's
                    // text rather than a fixed index.
                    ComboBox role = Field<ComboBox>(WizPage<WDBUIHlps.RightsForm>(wiz), "m_cmbRole");
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    role.SelectedIndex = role.Items.Cast<object>().Select(o => o.ToString()).ToList().IndexOf("Administrator");
                    Field<Button>(wiz, "m_btnNext").PerformClick();
                    m_msgs.Clear();
                    Field<Button>(wiz, "m_btnFinish").PerformClick();
                    Assert.Equal("", string.Join("|", m_msgs));
                    Assert.Equal(DialogResult.OK, wiz.DialogResult);
                });
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                Assert.Equal(new[] { "alice:Administrator" }, Users(m, out page));
                Field<ListView>(page, "m_lvitems").Items[0].Selected = true;
                m_msgs.Clear();
                Call(page, "toolbtnRemoveClick");
                m.Apply();
                // The removal asked exactly one question, the delete confirmation, and the last
                // start lists no users.
                Assert.Equal("Delete the selected entries?", string.Join("|", m_msgs));
            });
            RunConsole(m => Assert.Empty(Users(m, out page)));
        }
    }
}
