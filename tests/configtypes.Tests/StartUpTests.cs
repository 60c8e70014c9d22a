/*
 * Tests how the configuration program starts up and handles licences. StartPage picks a start page
 * from a database and shows warnings on the splash screen; ProcessKey and LicSrvcRestart report
 * through message boxes; the splash screen runs on its own thread. Because these calls block on
 * dialogs, Operator runs a background thread that finds each open form, answers it on that form's
 * own thread and records what it showed. Config builds a fresh database in a unique temp file with
 * an optional home record and one archive profile per flag given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using configtypes;
using wdbnet20;
using ZaldeRia.Dialogs;
using Xunit;

namespace configtypes.Tests
{
    /// <summary>
    /// Stands in for the user at the screen: clicks OK on every splash warning and closes every
    /// message box (Yes where offered), noting the texts that were shown.
    /// </summary>
    internal sealed class Operator : IDisposable
    {
        /// <summary>
        /// Both lists are filled from the forms' UI threads, so every write takes the list's lock.
        /// </summary>
        public readonly List<string> Warnings = new List<string>();
        public readonly List<string> Boxes = new List<string>();
        private volatile bool m_stop;
        private readonly Thread m_thread;

        public Operator()
        {
            m_thread = new Thread(Run) { IsBackground = true };
            m_thread.Start();
        }

        private void Run()
        {
            // Polls every 50 ms until Dispose sets m_stop.
            while (!m_stop)
            {
                Form[] forms;
                // Another thread can change OpenForms during the copy; the resulting
                // InvalidOperationException is treated as a round with no forms.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { forms = new Form[0]; }
                foreach (Form f in forms)
                {
                    // Invoke runs Answer on the thread that owns the form. Any exception, such as
                    // from a form closing meanwhile, is ignored and the form is tried again on the
                    // next round.
                    try { f.Invoke(new MethodInvoker(() => Answer(f))); }
                    catch (Exception) { }
                }
                Thread.Sleep(50);
            }
        }

        private void Answer(Form f)
        {
            List<Control> controls = f.Controls.Cast<Control>().ToList();
            // A splash form counts as a warning only once a visible button is shown. Its first
            // label's text is recorded before the button is clicked.
            if (f is SplashForm)
            {
                Button ok = controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                if (ok == null) return;
                lock (Warnings) Warnings.Add(controls.OfType<Label>().First().Text);
                ok.PerformClick();
                return;
            }
            if (!f.Visible) return;
            // Reads a private "msgbox_text" field through reflection when the form has one, and
            // falls back to the caption otherwise.
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            lock (Boxes) Boxes.Add(text != null ? (string)text.GetValue(f) : f.Text);
            Button yes = controls.OfType<Button>().FirstOrDefault(b => b.Text == "Yes" || b.Text == "OK");
            // Clicks Yes or OK when offered; otherwise the box is closed.
            if (yes != null) yes.PerformClick(); else f.Close();
        }

        /// <summary>
        /// Join waits for the thread to end, so no answers arrive after disposal and the lists are
        /// complete when read.
        /// </summary>
        public void Dispose()
        {
            m_stop = true;
            m_thread.Join();
        }
    }

    public class StartUpTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own file name; Dispose deletes it.
        /// </summary>
        private readonly string m_path = Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N") + ".dat");

        public void Dispose() { File.Delete(m_path); }

        /// <summary>A main configuration made with the engine; the record setters fill it.</summary>
        private WDBFileClass Config(Action<WDBRecClass> home, params bool[] archiveQuarantine)
        {
            WDBFileClass f = new WDBFileClass();
            f.Initialize(m_path, WDBInitFlags.Init_CreateNew);
            if (home != null)
            {
                WDBRecClass rec = new WDBRecClass();
                rec.SetType(WDBID.WDBREC_IMF_CFG_ID);
                home(rec);
                f.Append(rec);
            }
            foreach (bool q in archiveQuarantine)
            {
                WDBRecClass arc = new WDBRecClass();
                arc.SetType(WDBID.WDBREC_IMF_EMLARC_ID);
                arc.set_PropDat(WDBID.WDBFLD_EMLARC_QUAR_ID, q);
                f.Append(arc);
            }
            return f;
        }

        /// <summary>
        /// The warnings are captured inside the using block, while Operator is still answering the
        /// splash screen.
        /// </summary>
        private static int StartPage(WDBFileClass cfg, out List<string> warnings)
        {
            using (Operator op = new Operator())
            {
                int page = cfgdefs.StartPage(cfg, new StringBuilder(1024), 1024);
                warnings = op.Warnings;
                return page;
            }
        }

        private static bool Shown(List<string> warnings, string part)
        {
            return warnings.Any(w => w.Contains(part));
        }

        [Fact]
        public void EmptyConfigurationOpensTheLicenceKeyPage()
        {
            List<string> warnings;
            // With no records at all, three warnings come in a fixed order and the licence key
            // page is chosen.
            Assert.Equal(cfgdefs.CFGPAGE_LICKEY, StartPage(Config(null), out warnings));
            // attendant service, quarantine database (registered as server 0, not reachable), licence
            Assert.Equal(3, warnings.Count);
            Assert.Contains("Attendant", warnings[0]);
            Assert.Contains("Quarantine Database", warnings[1]);
            Assert.Contains("license", warnings[2]);
        }

        /// <summary>
        /// Each row gives one auto-whitelist fault: no domains, a domain list that is switched off,
        /// or a user-only source with no users. The single archive profile does quarantine, and the
        /// server record -1 is not registered, yet no quarantine warning may appear.
        /// </summary>
        [Theory]
        [InlineData(0, false, AWL.AWL_ALL, 0, "local domain list is empty")]
        [InlineData(1, false, AWL.AWL_ALL, 0, "local domain list is disabled")]
        [InlineData(1, true, AWL.AWL_ONLY_USERS, 0, "no local users were identified")]
        public void MisconfiguredAutoWhitelistWarnsSkipsTheQuarantineChecksAndYieldsToTheLicence(
            int domains, bool domainListOn, AWL choice, int users, string warning)
        {
            WDBFileClass cfg = Config(home =>
            {
                home.set_PropDat(WDBID.WDBFLD_AWL_ENABLE_ID, true);
                for (int i = 0; i < domains; i++)
                    ((IWDBRecList)home).AddNew(WDBID.WDBFLD_LICDOMAINS_ID, "example.org");
                home.set_PropDat(WDBID.WDBFLD_ENABLE_LICDOMAINS_ID, domainListOn);
                home.set_PropDat(WDBID.WDBFLD_AWL_SOURCE_ID, choice);
                home.set_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID, -1);
            }, true);
            List<string> warnings;
            Assert.Equal(cfgdefs.CFGPAGE_LICKEY, StartPage(cfg, out warnings));
            Assert.True(Shown(warnings, warning), string.Join(" | ", warnings));
            // the auto-whitelist chose its page, so the quarantine checks did not run
            Assert.False(Shown(warnings, "Quarantine"), string.Join(" | ", warnings));
        }

        [Fact]
        public void AutoWhitelistWithDomainsAndItsUsersPassesToTheQuarantineChecks()
        {
            // One domain, the list enabled and one listed user make the auto-whitelist check pass,
            // so startup goes on to the quarantine checks.
            WDBFileClass cfg = Config(home =>
            {
                home.set_PropDat(WDBID.WDBFLD_AWL_ENABLE_ID, true);
                ((IWDBRecList)home).AddNew(WDBID.WDBFLD_LICDOMAINS_ID, "example.org");
                home.set_PropDat(WDBID.WDBFLD_ENABLE_LICDOMAINS_ID, true);
                home.set_PropDat(WDBID.WDBFLD_AWL_SOURCE_ID, AWL.AWL_ONLY_USERS);
                ((IWDBRecList)home).AddNew(WDBID.WDBFLD_AWL_USERS_ID, "postmaster@example.org");
                home.set_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID, -1);
            }, false, true);
            List<string> warnings;
            Assert.Equal(cfgdefs.CFGPAGE_LICKEY, StartPage(cfg, out warnings));
            Assert.False(Shown(warnings, "Auto-Whitelisting"), string.Join(" | ", warnings));
            Assert.True(Shown(warnings, "not registered with a Database server"), string.Join(" | ", warnings));
        }

        [Fact]
        public void QuarantineNotRegisteredIsConsistentWhenNoArchiveProfileQuarantines()
        {
            // Neither archive profile quarantines, so the unregistered server raises no warning.
            WDBFileClass cfg = Config(home => home.set_PropDat(WDBID.WDBFLD_QDB_SRVREC_ID, -1), false, false);
            List<string> warnings;
            Assert.Equal(cfgdefs.CFGPAGE_LICKEY, StartPage(cfg, out warnings));
            // the scan of the profiles ends at the last one; then only the service and licence warnings
            Assert.Equal(2, warnings.Count);
            Assert.False(Shown(warnings, "Quarantine"), string.Join(" | ", warnings));
        }

        [Fact]
        public void ProcessKeyRefusesTheKeyWithAnErrorBox()
        {
            bool bDomLic;
            uint accepted;
            using (Operator op = new Operator())
            {
                // A refused key returns 0, leaves the domain-licence flag false, and shows exactly
                // one box.
                accepted = cfgdefs.ProcessKey("ABCD-EFGH-IJKL-MNOP", new StringBuilder(), out bDomLic);
                Assert.Single(op.Boxes);
            }
            Assert.Equal(0u, accepted);
            Assert.False(bDomLic);
        }

        [Fact]
        public void EngineServiceRestartReportsTheFailureCode()
        {
            using (Operator op = new Operator())
            {
                // The restart returns 0 and shows two boxes; the second one carries the failure
                // code.
                Assert.Equal(0u, cfgdefs.LicSrvcRestart());
                Assert.Equal(2, op.Boxes.Count);
                Assert.Contains("0x80070424", op.Boxes[1]);
            }
        }

        [Fact]
        public void SplashOpensShowsItsStatusAndCloses()
        {
            // The splash runs on its own thread, so its label is read through Invoke. The test
            // polls up to 100 times at 20 ms (about 2 s) for the new status.
            SplashScreen.OpenSplashThread();
            SplashForm splash = Application.OpenForms.OfType<SplashForm>().Single();
            SplashScreen.UdpateStatusText("Checking");
            string status = null;
            for (int i = 0; i < 100 && status != "Checking"; i++)
            {
                Thread.Sleep(20);
                splash.Invoke(new MethodInvoker(() => status = splash.Controls.OfType<Label>().First().Text));
            }
            Assert.Equal("Checking", status);
            Assert.True(splash.Visible);
            SplashScreen.CloseSplashScreen();
            // Closing is asynchronous, so the test waits up to the same 2 s for the form to be
            // disposed.
            for (int i = 0; i < 100 && !splash.IsDisposed; i++)
                Thread.Sleep(20);
            Assert.True(splash.IsDisposed);
        }
    }
}
