/*
 * Tests QUSRCFG reading and writing the quarantine user list, and the add and edit wizards in
 * QuarantineUserHlps, and checks the results with direct ODBC queries. Rows are seeded with Sql
 * and AddUser and read into a record with Read. They are then changed by QUSRCFG calls or a
 * wizard, written back with Write and compared as strings. The wizards are modal WinForms dialogs,
 * so RunWizard drives them from two timers that fire while the dialog runs. One timer answers
 * message boxes and the address dialog; the other runs the test's script on the wizard.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QDBUsers;
using wdbnet20;
using WDBUIHlps;
using WDBUIHlps.Data;
using Xunit;

namespace QDBUsers.Tests
{
    /// <summary>
    /// The quarantine user list read from and written to the PostgreSQL quarantine database
    /// (QUSRCFG), with users added and edited through 014's wizard as the console's user page
    /// calls it. The database is the one stubs/QuarantineDB/setup.sh makes: role quarsrv, database
    /// quarantine on 127.0.0.1; the service credentials setting that ReadSrvCred reads points
    /// at it.
    /// </summary>
    public class UserListTests
    {
        const string Srv = "127.0.0.1", Db = "quarantine", Login = "quarsrv";
        /// <summary>
        /// Used only by Sql and Rows, for seeding and checking.
        /// </summary>
        const string Conn = "Driver={ODBC Driver 13 for SQL Server};Server=" + Srv + ";Database=" + Db + ";Uid=" + Login + ";Pwd=" + Login + ";";

        /// <summary>
        /// The texts of every message box answered during a wizard run, in order.
        /// </summary>
        readonly List<string> m_msgs = new List<string>();
        /// <summary>
        /// Text for the next address dialog; it is cleared once used, so a dialog opened later is
        /// left alone.
        /// </summary>
        string m_entries;

        static UserListTests()
        {
            // Runs once for the class, before any test, so the registry values are in place when
            // QUSRCFG connects.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZaldeRia Software\ZaldeRia IMF Tune"))
            {
                k.SetValue("QuarantineUser", Login);
                k.SetValue("QuarantinePassword", Login);
            }
        }

        public UserListTests()
        {
            // xUnit builds a new instance for each test, so every test starts with no users.
            Sql("DELETE FROM Users");
        }

        static void Sql(string sql, params object[] args)
        {
            using (OdbcConnection c = new OdbcConnection(Conn))
            {
                c.Open();
                // Arguments bind by position to the ? placeholders, in order; the shared name "p"
                // has no effect under ODBC.
                OdbcCommand cmd = new OdbcCommand(sql, c);
                foreach (object a in args)
                    cmd.Parameters.AddWithValue("p", a);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Each row's columns joined with '|'.</summary>
        static List<string> Rows(string sql)
        {
            List<string> rows = new List<string>();
            using (OdbcConnection c = new OdbcConnection(Conn))
            {
                c.Open();
                // Each column is converted to text and the columns are joined with '|', so a user
                // row reads like name|verifier|rights.
                using (OdbcDataReader r = new OdbcCommand(sql, c).ExecuteReader())
                    while (r.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => Convert.ToString(r.GetValue(i)))));
            }
            return rows;
        }

        static void AddUser(string name, string verifier, int rights, params string[] addresses)
        {
            // Every seeded user has ADSync false and AnySrv true; its addresses are inserted
            // afterwards with ObjID -1, and the new user's ID is looked up by name.
            Sql("INSERT INTO Users (UserName, Verifier, Rights, ADSync, AnySrv) VALUES (?, ?, ?, false, true)", name, verifier, rights);
            foreach (string a in addresses)
                Sql("INSERT INTO UserEml (UserID, ObjID, EmlAddr) SELECT ID, -1, ? FROM Users WHERE UserName = ?", a, name);
        }

        static List<string> Addresses(string name)
        {
            return Rows("SELECT e.EmlAddr FROM UserEml e JOIN Users u ON u.ID = e.UserID WHERE u.UserName = '" + name + "' ORDER BY 1");
        }

        static IWDBRec Read()
        {
            WDBRecClass rec = new WDBRecClass();
            // Read and Write both fail the test unless QUSRCFG returns QRET.OK.
            Assert.Equal(QRET.OK, QUSRCFG.ReadQDBUserList(QDBTyp.sqlserver2008, Srv, Db, rec));
            return rec;
        }

        static void Write(IWDBRec rec)
        {
            Assert.Equal(QRET.OK, QUSRCFG.WriteQDBUserList(QDBTyp.sqlserver2008, Srv, Db, rec));
        }

        static string Hash(string text)
        {
            string hash = null;
            // Gives the same hash that the add test expects in the Verifier column for the typed
            // password.
            peltatix.wdbdefs.HashTextString(text, ref hash);
            return hash;
        }

        static void Pump(int ms)
        {
            // Keeps the message loop running for the given time so timer ticks and click handlers
            // run; the 10 ms sleeps keep it from spinning.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static T Ctl<T>(Form w, string name) where T : Control
        {
            // Searches child controls recursively and takes the first one of the right type; First
            // throws if none matches, which fails the test.
            return w.Controls.Find(name, true).OfType<T>().First();
        }

        static void Click(Form w, string name)
        {
            Ctl<Button>(w, name).PerformClick();
            // The 200 ms pump lets the click's effects, including any message box, be handled
            // before the script goes on.
            Pump(200);
        }

        static void ToolClick(Form w, string name)
        {
            // Toolbar buttons are items of m_tbMain, not controls, so they are reached through
            // Items.
            Ctl<ToolStrip>(w, "m_tbMain").Items[name].PerformClick();
            Pump(200);
        }

        /// <summary>
        /// Starts the wizard and, once it is up, runs the script on it. Message boxes are noted and
        /// answered Yes; the address dialog gets m_entries and OK.
        /// </summary>
        IWDBRec RunWizard(Func<IWDBRec> start, Action<Form> script)
        {
            Exception err = null;
            Form seen = null;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
            // Runs every 100 ms; the ToArray snapshot lets forms close while the loop runs.
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        // The text is read by reflection from a non-public field of the message
                        // box form; setting DialogResult then closes it with Yes.
                        m_msgs.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                        f.DialogResult = DialogResult.Yes;
                    }
                    else if (f is WDBUIHlps.UI.Helpers.MultipleEntryForm && f.Visible && m_entries != null)
                    {
                        Ctl<TextBox>(f, "m_txtEntries").Text = m_entries;
                        // Cleared before OK is clicked, so the same text is not entered again into
                        // this dialog or a later one.
                        m_entries = null;
                        Ctl<Button>(f, "m_btnOK").PerformClick();
                    }
                }
            };
            System.Windows.Forms.Timer t2 = new System.Windows.Forms.Timer { Interval = 100 };
            t2.Tick += delegate
            {
                BaseWizardForm w = Application.OpenForms.OfType<BaseWizardForm>().FirstOrDefault();
                // seen stops the script from running twice on the same wizard, including from
                // reentrant ticks while the script pumps messages.
                if (w == null || w == seen)
                    return;
                seen = w;
                try
                {
                    // Lets the wizard finish showing before the script touches its controls.
                    Pump(200);
                    script(w);
                }
                catch (Exception ex)
                {
                    // An exception inside a timer handler would not reach the test, so it is kept
                    // and rethrown after start returns.
                    err = ex;
                }
                // If the script left the wizard open, it is closed so that start can return.
                if (!w.IsDisposed && w.DialogResult == DialogResult.None)
                    w.Close();
            };
            t.Start();
            t2.Start();
            // start shows the modal wizard; the timers fire from its message loop, and start
            // returns once the wizard closes.
            IWDBRec rec = start();
            t.Dispose();
            t2.Dispose();
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
            return rec;
        }

        [Fact]
        public void ReadGivesTheUsersWithTheirRightsAndAddresses()
        {
            AddUser("frank", "v1", 4613, "frank@example.com", "frank2@example.com");

            IWDBRec list = Read();

            // GetUser finds the seeded user by name in the record that Read filled.
            IWDBRec frank = QUSRCFG.GetUser(list, "frank");
            Assert.Equal((int)(QDBRight.QDB_RIGHTS_USER | QDBRight.QDB_RIGHT_SIGNIN), (int)frank.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENTRIGHTS));
            Assert.Equal(new[] { "frank@example.com", "frank2@example.com" },
                ((IWDBCollection)frank.get_PropDat(QSPDEFINES.ID_QUSER_EADDRESS)).Cast<IWDBRec>().Select(e => (string)e.get_PropDat((WDBID)264095)));
            // One user was seeded, so the master list has one entry.
            Assert.Equal(1, ((IWDBCollection)list.get_PropDat(WDBID.WDBID_QUSR_MST_LST)).Count);
        }

        [Fact]
        public void AddWizardThenWriteCreatesTheUserWithItsRightsAndAddresses()
        {
            IWDBRec list = Read();
            IWDBRec user = RunWizard(() => QuarantineUserHlps.WizardAddUser(list, "QuarUsers"), w =>
            {
                Ctl<TextBox>(w, "m_txtLogin").Text = "carol";
                Ctl<TextBox>(w, "m_txtPassword").Text = "pw1";
                Ctl<TextBox>(w, "m_txtConfirmPassword").Text = "pw1";
                Assert.True(Ctl<CheckBox>(w, "m_chkEnabled").Checked);
                Click(w, "m_btnNext");
                Assert.Equal(0, Ctl<ComboBox>(w, "m_cmbRole").SelectedIndex);
                Click(w, "m_btnNext");
                // Set just before Add, so the timer fills the address dialog that Add opens with
                // both lines and presses OK.
                m_entries = "carol@example.com\r\ncarol2@example.com";
                ToolClick(w, "m_toolbtnAdd");
                Click(w, "m_btnFinish");
            });
            Assert.NotNull(user);
            // No message box appeared during the whole run.
            Assert.Empty(m_msgs);

            Write(list);

            // The Verifier column holds the hash of the typed password, and the default role gives
            // the user and sign-in rights.
            Assert.Equal(new[] { "carol|" + Hash("pw1") + "|" + (int)(QDBRight.QDB_RIGHTS_USER | QDBRight.QDB_RIGHT_SIGNIN) },
                Rows("SELECT UserName, Verifier, Rights FROM Users"));
            Assert.Equal(new[] { "carol2@example.com", "carol@example.com" }, Addresses("carol"));
        }

        [Fact]
        public void EditWizardThenWriteChangesTheRightsAndDropsTheRemovedAddress()
        {
            AddUser("dave", "v1", 4613, "d1@example.com", "d2@example.com");
            IWDBRec list = Read();
            IWDBRec user = RunWizard(() => QuarantineUserHlps.WizardEditUser(list, QUSRCFG.GetUser(list, "dave"), "QuarUsers"), w =>
            {
                // Editing keeps the login fixed.
                Assert.True(Ctl<TextBox>(w, "m_txtLogin").ReadOnly);
                Click(w, "m_btnNext");
                Ctl<ComboBox>(w, "m_cmbRole").SelectedIndex = 1;
                Click(w, "m_btnNext");
                ListView lv = Ctl<ListView>(w, "m_lvitems");
                lv.Items.Cast<ListViewItem>().Single(i => i.Text == "d2@example.com").Selected = true;
                ToolClick(w, "m_toolbtnRemove");
                Click(w, "m_btnFinish");
            });
            Assert.NotNull(user);

            Write(list);

            // The verifier stays v1 because no password was entered, and role index 1 gives the
            // read-only user right with sign-in.
            Assert.Equal(new[] { "dave|v1|" + (int)(QDBRight.RR_USER_RO | QDBRight.QDB_RIGHT_SIGNIN) },
                Rows("SELECT UserName, Verifier, Rights FROM Users"));
            Assert.Equal(new[] { "d1@example.com" }, Addresses("dave"));
        }

        [Fact]
        public void RemoveThenWriteDeletesTheUserAndItsAddresses()
        {
            AddUser("eve", "v1", 4613, "eve@example.com");
            AddUser("finn", "v2", 4613);
            IWDBRec list = Read();

            Assert.Equal(QRET.OK, QUSRCFG.RemoveUser(list, "eve"));
            Write(list);

            Assert.Equal(new[] { "finn" }, Rows("SELECT UserName FROM Users"));
            // Eve's address row is gone and finn had none, so UserEml ends up empty.
            Assert.Empty(Rows("SELECT EmlAddr FROM UserEml"));
        }

        [Fact]
        public void AddWizardRefusesAnEmptyLoginAnExistingLoginAndDifferingPasswords()
        {
            // An in-memory list that holds only gina; nothing in this test touches the database.
            WDBRecClass list = new WDBRecClass();
            list.SetType(WDBID.WDBID_QUSR_CFG_REC);
            QUSRCFG.SaveUser(list, QUSRCFG.CreateUser("gina", "h"));
            bool stayed = true;

            IWDBRec user = RunWizard(() => QuarantineUserHlps.WizardAddUser(list, "QuarUsers"), w =>
            {
                // Each entry is login, password and confirmation: an empty login, a case-only
                // variant of the existing gina, and two different passwords.
                foreach (string[] entry in new[] { new[] { "", "a", "a" }, new[] { "GINA", "a", "a" }, new[] { "hank", "a", "b" } })
                {
                    Ctl<TextBox>(w, "m_txtLogin").Text = entry[0];
                    Ctl<TextBox>(w, "m_txtPassword").Text = entry[1];
                    Ctl<TextBox>(w, "m_txtConfirmPassword").Text = entry[2];
                    Click(w, "m_btnNext");
                    // After each refused Next the wizard stays on the credentials page, so the
                    // login box remains visible.
                    stayed &= Ctl<TextBox>(w, "m_txtLogin").Visible;
                }
                Click(w, "m_btnCancel");
            });

            Assert.Null(user);
            Assert.True(stayed);
            IniSection res = IniConfig.FormStrings["QuarUsers|CredentialsForm"];
            // One message per refused entry, in the same order, taken from the form's string
            // resources.
            Assert.Equal(new[] { res["errLogin"].Value, res["errDuplicateLogin"].Value, res["errPasswordMismatch"].Value }, m_msgs);
            // Cancelling added nothing: the list still holds only gina.
            Assert.Equal(1, ((IWDBCollection)list.get_PropDat(WDBID.WDBID_QUSR_USR_LST)).Count);
        }
    }
}
