/*
 * Drives the backup-and-restore program end to end: each test runs its entry assembly in-process,
 * and WinForms timers ticking inside the program's message loop pick backup or restore, fill in
 * the wizard's pages, and note and close any message box it shows. Before each test, the two
 * record stores under the output folder's configv8 are recreated with one header-rule record each.
 * Afterwards that folder and a temporary backup folder are removed. Record counts, store bytes,
 * the progress text and the collected messages are then checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using wdbnet20;
using WDBUIHlps.Data;
using Xunit;

namespace BackupRestore.Tests
{
    /// <summary>
    /// Starts the wizard as the program does (Program.Main) and clicks through its own pages, on configuration stores made with the engine
    /// in the program folder's configv8.
    /// </summary>
    public class WizardTests : IDisposable
    {
        static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// These stores sit in the test output folder, where the program under test reads them;
        /// every test rewrites them, and Dispose deletes configv8 as a whole.
        /// </summary>
        static readonly string Settings = Path.Combine(Base, "configv8", "wdbimftdat.dat");
        static readonly string Rules = Path.Combine(Base, "configv8", "lists", "imftkeys.dat");
        /// <summary>
        /// Each test gets a fresh backup destination, so a GetFiles(...).Single() call sees only
        /// that test's backup.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "brtest-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are the texts of the message boxes the wizard raised, in order, as collected by
        /// the first timer in RunWizard.
        /// </summary>
        readonly List<string> m_msgs = new List<string>();
        MainWizardForm m_wiz;

        public WizardTests()
        {
            Directory.CreateDirectory(m_dir);
            // Creating the lists folder creates configv8 as well. The deletes drop stores left by
            // an earlier run, since AddRecords adds to a store that already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Rules));
            File.Delete(Settings);
            File.Delete(Rules);
            AddRecords(Settings, 1);
            AddRecords(Rules, 1);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
            Directory.Delete(Path.Combine(Base, "configv8"), true);
        }

        static void AddRecords(string path, int n)
        {
            WDBFileClass db = new WDBFileClass();
            // With the create flag the store is made when missing, or else added to: calling this
            // with n = 2 on a one-record store leaves three records.
            db.Initialize(path, WDBInitFlags.WDBFLAG_WRITE | WDBInitFlags.WDBFLAG_CREATE);
            for (int i = 0; i < n; i++)
            {
                WDBRecClass rec = new WDBRecClass();
                rec.SetType(WDBID.WDBREC_HDRRULE_ID);
                db.Append(rec);
            }
            db.Commit(true);
            db.Close();
        }

        static int Count(string path)
        {
            WDBFileClass db = new WDBFileClass();
            db.Initialize(path, WDBInitFlags.WDBFLAG_READ);
            WDBRecClass rec = new WDBRecClass();
            int n = 0;
            // The loop relies on reading past the end throwing. With two records, ReadFirst gives
            // n = 1, one ReadNext succeeds and makes n = 2, the next throws, and 2 is returned; an
            // empty store throws at ReadFirst and gives 0.
            try
            {
                db.ReadFirst(rec, WDBID.WDBREC_HDRRULE_ID, 0);
                for (n = 1; ; n++)
                    db.ReadNext(rec, WDBID.WDBREC_HDRRULE_ID);
            }
            catch (System.Runtime.InteropServices.COMException) { }
            db.Close();
            return n;
        }

        /// <summary>
        /// Keeps this thread's message loop running so that clicks, page changes and timer ticks
        /// take effect; the short sleeps keep it from spinning.
        /// </summary>
        static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        T Ctl<T>(string name) where T : Control
        {
            // Searches every nested control, hidden ones included, and throws when none has that
            // name and type, which is why the tests use Visible to tell which page shows.
            return m_wiz.Controls.Find(name, true).OfType<T>().First();
        }

        void Click(string name)
        {
            Ctl<Button>(name).PerformClick();
            Pump(300);
        }

        /// <summary>
        /// Runs the program; once its wizard is up, picks backup or restore on the first page and
        /// runs the script. A message box the wizard raises is noted and closed.
        /// </summary>
        void RunWizard(bool backup, Action script)
        {
            Exception err = null;
            // This timer closes message boxes even while a click in the script is still waiting on
            // one, because the modal box runs its own message loop, in which this timer still
            // ticks.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        // The box's text is read from a non-public field by reflection, since the
                        // box type is found only by its name.
                        m_msgs.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                        f.Close();
                    }
            };
            System.Windows.Forms.Timer t2 = new System.Windows.Forms.Timer { Interval = 100 };
            t2.Tick += delegate
            {
                MainWizardForm w = Application.OpenForms.OfType<MainWizardForm>().FirstOrDefault();
                // m_wiz is set before any pumping, so ticks that fire again during Pump or the
                // script return here instead of starting the script a second time.
                if (w == null || w == m_wiz)
                    return;
                m_wiz = w;
                try
                {
                    Pump(300);
                    Ctl<RadioButton>(backup ? "m_radBackup" : "m_radRestore").Checked = true;
                    Click("m_btnNext");
                    script();
                }
                catch (Exception ex)
                {
                    err = ex;
                }
                // Closing the wizard ends the program's Main, which lets ExecuteAssembly return.
                if (!w.IsDisposed)
                    w.Close();
            };
            t.Start();
            t2.Start();
            // Runs the program's entry point on this thread and blocks until it returns; both
            // timers tick only inside the program's message loop.
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainWizardForm).Assembly.Location);
            t.Dispose();
            t2.Dispose();
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Ready page, then the progress page until Finish comes back; its text.</summary>
        string Run()
        {
            // Up to four more Next clicks move past the ready page until the progress box shows.
            for (int i = 0; i < 4 && !Ctl<TextBox>("m_txtProgress").Visible; i++)
                Click("m_btnNext");
            // Waits at most 200 × 100 ms, about 20 seconds, for the run to finish.
            for (int i = 0; i < 200 && !Ctl<Button>("m_btnFinish").Enabled; i++)
                Pump(100);
            string s = Ctl<TextBox>("m_txtProgress").Text;
            // No pumping after this click: the loop that Program.Main runs has to see the close.
            Ctl<Button>("m_btnFinish").PerformClick();
            return s;
        }

        void ChooseItems(params string[] texts)
        {
            Ctl<RadioButton>("m_radSelect").Checked = true;
            CheckedListBox items = Ctl<CheckedListBox>("m_chklstSelItems");
            // The restore selection page is expected to list five items.
            Assert.Equal(5, items.Items.Count);
            for (int i = 0; i < items.Items.Count; i++)
                items.SetItemChecked(i, texts.Contains(items.Items[i].ToString()));
            Click("m_btnNext");
        }

        [Fact]
        public void BackupThenRestoreOfOneItem()
        {
            string log = null, bak = null;
            RunWizard(true, delegate
            {
                Ctl<TextBox>("m_txtDestinationFolder").Text = m_dir;
                Click("m_btnNext");
                log = Run();
            });
            // Single also asserts that the backup wrote exactly one file.
            bak = Directory.GetFiles(m_dir, "*.ibak").Single();
            Assert.Contains(@"configv8\wdbimftdat.dat", log);
            Assert.Contains(@"configv8\lists\imftkeys.dat", log);

            // Each store now holds 1 + 2 = 3 records, so a count of one marks a restored store and
            // a count of three an untouched one.
            AddRecords(Settings, 2);
            AddRecords(Rules, 2);
            RunWizard(false, delegate
            {
                Ctl<TextBox>("m_txtSourceFile").Text = bak;
                Click("m_btnNext");
                ChooseItems("Main configuration");
                log = Run();
            });

            Assert.Empty(m_msgs);
            Assert.Contains(@"configv8\wdbimftdat.dat: restored", log);
            Assert.Equal(1, Count(Settings));
            // The rules store was not chosen for restore, so it keeps its three records.
            Assert.Equal(3, Count(Rules));
        }

        [Fact]
        public void RestoreReplacesADamagedStore()
        {
            RunWizard(true, delegate
            {
                Ctl<TextBox>("m_txtDestinationFolder").Text = m_dir;
                Click("m_btnNext");
                Run();
            });
            byte[] saved = File.ReadAllBytes(Settings);
            // The settings store is overwritten with bytes that are not a store.
            File.WriteAllText(Settings, "damaged");
            RunWizard(false, delegate
            {
                Ctl<TextBox>("m_txtSourceFile").Text = Directory.GetFiles(m_dir, "*.ibak").Single();
                Click("m_btnNext");
                ChooseItems("Main configuration");
                Run();
            });
            Assert.Empty(m_msgs);
            // The restore must bring back the exact bytes that were backed up.
            Assert.Equal(saved, File.ReadAllBytes(Settings));
        }

        [Fact]
        public void RefusesBadFolderNoItemAndNoBackup()
        {
            bool stayed = false;
            RunWizard(true, delegate
            {
                Ctl<TextBox>("m_txtDestinationFolder").Text = Path.Combine(m_dir, "nothere");
                Click("m_btnNext");
                // The folder box still showing means Next was refused and the page stayed.
                stayed = Ctl<TextBox>("m_txtDestinationFolder").Visible;
            });
            Assert.True(stayed);
            Assert.Equal(IniConfig.FormStrings["BackupChooseDirForm"]["errorDir"].Value, m_msgs.Single());

            m_msgs.Clear();
            string nobak = Path.Combine(m_dir, "x.ibak");
            // The file has the backup extension but not backup content.
            File.WriteAllText(nobak, "no backup");
            RunWizard(false, delegate
            {
                Ctl<TextBox>("m_txtSourceFile").Text = nobak;
                Click("m_btnNext");
                // With no item checked, Next must be refused with a message.
                ChooseItems();
                stayed = Ctl<CheckedListBox>("m_chklstSelItems").Visible;
                Ctl<RadioButton>("m_radAll").Checked = true;
                Click("m_btnNext");
                Run();
            });
            Assert.True(stayed);
            Assert.Equal(IniConfig.FormStrings["RestoreSelectionForm"]["errorOneOption"].Value, m_msgs[0]);
            // Two messages are expected: first the selection error, then the rejection of the file
            // that is not a backup.
            Assert.Equal(2, m_msgs.Count);
            Assert.Contains("Not a valid database file", m_msgs[1]);
            // The failed restore must leave the settings store with its single record.
            Assert.Equal(1, Count(Settings));
        }
    }
}
