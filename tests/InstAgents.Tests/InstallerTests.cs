/*
 * Tests the agent installer and the store import against a copy of a sample shell state file and
 * the store engine. The constructor copies the state file into a per-test folder and points
 * EXSHELL_STATE at it. Dispose clears the variable and deletes the folder, and xUnit builds a new
 * instance for each test, so every test starts from the unmodified sample. Tests set up fault
 * cases by rewriting that state file before they call Ex07, InstallJob or CInitEx2007. They then
 * read the results back from the state file, the registry or the store file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using InstAgents;
using Microsoft.Win32;
using wdbnet20;
using Xunit;

namespace InstAgents.Tests
{
    /// <summary>
    /// The installer's jobs through its own classes, against the Exchange shell stand-in (a copy of
    /// its sample state per test) and the engine. Run with MONO_IOMAP=all: the installer builds
    /// the store path with backslashes. One class, so the tests (which set EXSHELL_STATE) run
    /// one after the other.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The agent identities as they appear in the state file; Route begins with the same text
        /// as Tune.
        /// </summary>
        private const string Tune = "ZaldeRia IMF Tune", Route = "ZaldeRia IMF Tune Route";
        /// <summary>
        /// Looked up only when the test process is 64-bit.
        /// </summary>
        private const string WowKey = @"SOFTWARE\Wow6432Node\ZaldeRia Software\ZaldeRia IMF Tune";
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "instagents-" + Guid.NewGuid().ToString("N"));

        public InstallerTests()
        {
            // The configv8 folder must exist before SeedStore or a first install writes the store
            // there.
            Directory.CreateDirectory(Path.Combine(m_dir, "configv8"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "exshell.state"), StateFile);
            Environment.SetEnvironmentVariable("EXSHELL_STATE", StateFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EXSHELL_STATE", null);
            Directory.Delete(m_dir, true);
        }

        private string StateFile { get { return Path.Combine(m_dir, "exshell.state"); } }
        private string StoreFile { get { return Path.Combine(m_dir, "configv8", "wdbimftdat.dat"); } }

        // Drops the state file's sections (objects) that contain the given line.
        private void DropSection(string line)
        {
            // A blank line (a newline, optional whitespace, a newline) separates sections; a
            // section is dropped only if one of its lines equals the argument exactly, not merely
            // contains it.
            string[] parts = Regex.Split(File.ReadAllText(StateFile), @"\n\s*\n");
            File.WriteAllText(StateFile, string.Join("\n\n", parts.Where(p => !p.Split('\n').Contains(line))));
        }

        private static int Prio(Ex07 ex, string name)
        {
            bool on; int prio; string fac, path;
            // Fails the test, naming the agent, if it is missing or disabled; otherwise returns
            // its priority.
            Assert.True(ex.GetAgent(name, out on, out prio, out fac, out path), name + " missing");
            Assert.True(on, name + " disabled");
            return prio;
        }

        private void SeedStore()
        {
            WDBFile wdb = new WDBFile();
            wdb.Initialize(StoreFile, WDBInitFlags.WDBFLAG_CREATE | WDBInitFlags.WDBFLAG_WRITE);
            WDBRec rec = new WDBRec();
            // A DNS-list record and a config record whose auto-init flag is true: the flag makes
            // the first unforced AutoInitEx2007 import, and a failed import must leave both
            // records as they were seeded.
            rec.SetType(WDBID.WDBREC_DNSLIST_ID);
            wdb.Append(rec);
            rec = new WDBRec();
            rec.SetType(WDBID.WDBREC_IMF_CFG_ID);
            rec[WDBID.WDBFLD_AUTOINIT_ID] = true;
            wdb.Append(rec);
            // Commit comes before Close so the records are written for the code under test to
            // read.
            wdb.Commit(true);
            wdb.Close();
        }

        // The records of one type in the store, read back with the engine.
        private WDBRec[] Read(WDBID type, out bool cfgEnabled)
        {
            WDBFile wdb = new WDBFile();
            wdb.Initialize(StoreFile, WDBInitFlags.WDBFLAG_READ);
            // The store-wide enabled flag is read once, before the records.
            cfgEnabled = (bool)wdb[WDBID.WDB_CFG_ENABLED];
            var recs = new System.Collections.Generic.List<WDBRec>();
            try
            {
                // Each pass reads into a fresh record so the list holds distinct objects; the loop
                // ends only when a read throws COMException, that record is never added, and if
                // the first read throws the array is empty.
                for (WDBRec r = new WDBRec(); ; r = new WDBRec())
                {
                    if (recs.Count == 0) wdb.ReadFirst(r, type); else wdb.ReadNext(r, type);
                    recs.Add(r);
                }
            }
            catch (COMException) { }
            wdb.Close();
            return recs.ToArray();
        }

        // the console's start-up Exchange check (configtypes.cfgdefs) starts InstAgents40.exe
        [Fact]
        public void Built_under_the_name_that_the_console_start_up_check_runs()
        {
            // Checks the file name of the assembly that holds InstallJob.
            Assert.Equal("InstAgents40.exe", Path.GetFileName(typeof(InstallJob).Assembly.Location));
        }

        [Fact]
        public void Install_puts_the_agents_after_the_content_filter_and_uninstall_removes_them()
        {
            InstallJob job = new InstallJob();
            Ex07 ex = new Ex07();

            // InstReq and InstAgent report success as 0.
            Assert.Equal(0, job.InstReq(false));
            Assert.Equal(0, job.InstAgent(m_dir, false));
            // After a fresh install the content filter stays at 4 and the two agents sit at 5 and
            // 8.
            Assert.Equal(4, Prio(ex, "Content Filter Agent"));
            Assert.Equal(5, Prio(ex, Tune));
            Assert.Equal(8, Prio(ex, Route));
            Assert.True(File.Exists(StoreFile));        // a first install makes the empty store
            if (IntPtr.Size == 8)
                Assert.NotNull(Registry.LocalMachine.OpenSubKey(WowKey));

            // With true, UnInstAgent removes both agents and the registry key as well.
            Assert.Equal(0, job.UnInstAgent(true));
            int prio;
            Assert.False(ex.IMFTAgentInstalled(out prio));
            Assert.False(ex.IMFTAgentRouteInstalled(out prio));
            Assert.Null(Registry.LocalMachine.OpenSubKey(WowKey));
        }

        [Fact]
        public void Priority_moves_the_agents_behind_the_content_filter_and_diagnose_reports_the_first_problem()
        {
            Ex07 ex = new Ex07();
            bool changed;
            // The folder is passed with a trailing slash.
            Assert.True(ex.InstallIMFTAgent(m_dir + "/"));
            // the agents ahead of everything else, as if the order had been changed by hand
            File.WriteAllText(StateFile, File.ReadAllText(StateFile).Replace("Priority=5", "Priority=0").Replace("Priority=8", "Priority=0"));

            // With both agents at 0, the priority problem is the first one Diagnose reports.
            Assert.Equal(IMFTUNE_DIAG.IMF_AGENTPRIO, ex.Diagnose());
            // UpdatePriority places Tune right behind the content filter and Route right after it
            // (4, 5, 6); a second call finds nothing to change and reports false.
            Assert.True(ex.UpdatePriority(out changed));
            Assert.True(changed);
            Assert.Equal(4, Prio(ex, "Content Filter Agent"));
            Assert.Equal(5, Prio(ex, Tune));
            Assert.Equal(6, Prio(ex, Route));
            Assert.True(ex.UpdatePriority(out changed));
            Assert.False(changed);

            // With the order fixed, Diagnose moves on to the next problem it finds.
            Assert.Equal(IMFTUNE_DIAG.IMF_GWAYBLOCK, ex.Diagnose());
            // Every SCL...Enabled=True setting keeps its middle word and becomes False, which
            // clears that problem and leaves DNSBL_ENABLED as the first one reported.
            File.WriteAllText(StateFile, Regex.Replace(File.ReadAllText(StateFile), @"SCL(\w+)Enabled=True", "SCL$1Enabled=False"));
            Assert.Equal(IMFTUNE_DIAG.DNSBL_ENABLED, ex.Diagnose());
        }

        [Fact]
        public void Auto_writes_the_exchange_settings_into_the_store_once()
        {
            SeedStore();
            CInitEx2007 init = new CInitEx2007();
            bool enabled;

            // The seeded auto-init flag makes this unforced run import and return SUCCESS_INIT.
            Assert.Equal(CInitEx2007.AIRET.SUCCESS_INIT, init.AutoInitEx2007(new Ex07(), m_dir, false));

            WDBRec cfg = Read(WDBID.WDBREC_IMF_CFG_ID, out enabled).Single();
            Assert.True(enabled);
            // A successful import clears the auto-init flag, which is why the next unforced run
            // skips the import.
            Assert.False((bool)cfg[WDBID.WDBFLD_AUTOINIT_ID]);
            Assert.Equal(new object[] { "@example.com", "@example.org" }, ((IWDBCollection)cfg[WDBID.WDBFLD_LICDOMAINS_ID]).Cast<object>());
            Assert.Equal(2, cfg[WDBID.WDBFLD_DNS_SRC_ID]);
            Assert.Equal(new object[] { 0x7F000001, unchecked((int)0xC0000235) }, ((IWDBCollection)cfg[WDBID.WDBFLD_DNS_SRVLIST_ID]).Cast<object>());
            Assert.Equal(@"C:\Program Files\Microsoft\Exchange Server\V15\TransportRoles\Pickup", cfg[WDBID.WDBFLD_EMLSEND_PICKUP_ID]);

            WDBRec[] lists = Read(WDBID.WDBREC_DNSLIST_ID, out enabled);
            // Exactly three named lists in this order, so the seeded empty DNS-list record is gone
            // after the import; lists[0] and lists[2] below rely on this order.
            Assert.Equal(new[] { "Example Block List", "Example Zone List", "Example Allow List" }, lists.Select(r => (string)r[WDBID.WDBFLD_DNSLIST_NAME_ID]));
            Assert.Equal(new object[] { (decimal)0x7F0000027F000002UL, (decimal)0x7F0000047F000004UL }, ((IWDBCollection)lists[0][WDBID.WDBFLD_DNSLIST_SCODES_ID]).Cast<object>());
            Assert.Equal((int)WDBDnsListTyp.WDBVAL_DNS_LIST_WL, lists[2][WDBID.WDBFLD_DNSLIST_TYP_ID]);

            // quarantine 6 (rerouted), reject 7, delete 9, and the last action again at 999
            WDBRec[] rules = Read(WDBID.WDBREC_IMF_EMLHND_ID, out enabled);
            Assert.Equal(new[] { -2, -1, 0, 6, 7, 9, 999 }, rules.Select(r => (int)r[WDBID.WDBFLD_SCLLO_ID]));
            // Paired by position with the SCL values above: the three lowest entries carry action
            // 0.
            Assert.Equal(new[] { 0, 0, 0, 1, 3, 2, 2 }, rules.Select(r => (int)r[WDBID.WDBFLD_EMLHND_ACTION_ID]));

            // once imported, a later run only refreshes the pickup path; forced, it imports again
            Assert.Equal(CInitEx2007.AIRET.SUCCESS_NOINIT, init.AutoInitEx2007(new Ex07(), m_dir, false));
            // The rerun did not add a second config record.
            Assert.Single(Read(WDBID.WDBREC_IMF_CFG_ID, out enabled));
            Assert.Equal(CInitEx2007.AIRET.SUCCESS_INIT, init.AutoInitEx2007(new Ex07(), m_dir, true));
            // The forced import still gives 7 rules, not 14, so it replaces the rules rather than
            // appending to them.
            Assert.Equal(7, Read(WDBID.WDBREC_IMF_EMLHND_ID, out enabled).Length);
        }

        [Fact]
        public void Install_fails_without_the_content_filter()
        {
            // Without the content filter section, install fails and leaves no agent behind.
            DropSection("Identity=Content Filter Agent");
            Ex07 ex = new Ex07();
            int prio;

            Assert.False(ex.InstallIMFTAgent(m_dir + "/"));
            Assert.False(ex.IMFTAgentInstalled(out prio));
            Assert.Equal(IMFTUNE_DIAG.NOAGENTS, ex.Diagnose());
        }

        [Fact]
        public void An_installed_agent_or_a_leftover_route_agent_is_replaced_and_uninstall_removes_a_leftover_route_agent()
        {
            Ex07 ex = new Ex07();
            Assert.True(ex.InstallIMFTAgent(m_dir + "/"));
            Assert.True(ex.InstallIMFTAgent(m_dir + "/"));
            // The trailing newline stops the Tune pattern from also matching the Route identity
            // line, which begins with the same text.
            Assert.Single(Regex.Matches(File.ReadAllText(StateFile), "Identity=" + Tune + "\n"));
            Assert.Equal(5, Prio(ex, Tune));

            // Removing Tune's section leaves the Route agent on its own.
            DropSection("Identity=" + Tune);
            Assert.True(ex.InstallIMFTAgent(m_dir + "/"));
            Assert.Single(Regex.Matches(File.ReadAllText(StateFile), "Identity=" + Route + "\n"));
            Assert.Equal(5, Prio(ex, Tune));

            DropSection("Identity=" + Tune);
            // UnInstAgent with false still removes a Route agent left without Tune.
            Assert.Equal(0, new InstallJob().UnInstAgent(false));
            int prio;
            Assert.False(ex.IMFTAgentRouteInstalled(out prio));
        }

        [Fact]
        public void A_failing_cmdlet_leaves_the_store_as_it_was()
        {
            SeedStore();
            Assert.True(new Ex07().InstallIMFTAgent(m_dir + "/"));
            // Dropping this section makes the forced import below fail.
            DropSection("[ContentFilterConfig]");
            bool enabled;

            Assert.Equal(CInitEx2007.AIRET.FAILED, new CInitEx2007().AutoInitEx2007(new Ex07(), m_dir, true));
            // After the failure the auto-init flag is still true and there is still exactly one
            // DNS-list record, so the import wrote nothing.
            Assert.True((bool)Read(WDBID.WDBREC_IMF_CFG_ID, out enabled).Single()[WDBID.WDBFLD_AUTOINIT_ID]);
            Assert.Single(Read(WDBID.WDBREC_DNSLIST_ID, out enabled));
            Assert.Equal(IMFTUNE_DIAG.IMFCFGREADERR, new Ex07().Diagnose());
        }
    }
}
