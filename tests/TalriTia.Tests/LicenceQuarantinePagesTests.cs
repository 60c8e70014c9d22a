using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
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
    public class LicenceQuarantinePagesTests : IDisposable
    {
        static readonly string Config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configv8");
        readonly List<string> m_msgs = new List<string>();
        string m_answer = "Yes";

        public LicenceQuarantinePagesTests()
        {
            if (Directory.Exists(Config))
                Directory.Delete(Config, true);
            Directory.CreateDirectory(Path.Combine(Config, "lists"));
        }

        public void Dispose()
        {
            Directory.Delete(Config, true);
        }

        static string Env(string name, string def)
        {
            return Environment.GetEnvironmentVariable(name) ?? def;
        }

        static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Notes the message boxes and answers them (m_answer, else OK), and the splash, from a pool thread.</summary>
        void Answer(object state)
        {
            Form[] forms;
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (Form f in forms)
            {
                FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if ((fi == null && f.GetType().Name != "SplashForm") || !f.Visible || !f.IsHandleCreated)
                    continue;
                Button[] bs = f.Controls.OfType<Button>().Where(x => x.Visible).ToArray();
                Button b = bs.FirstOrDefault(x => x.Text.Replace("&", "") == m_answer)
                    ?? bs.FirstOrDefault(x => x.Text.Replace("&", "") == "OK" || x.Name == "buttonOK");
                if (b != null)
                    f.BeginInvoke((MethodInvoker)delegate
                    {
                        if (!b.Visible) return;
                        lock (m_msgs) m_msgs.Add(fi != null ? (string)fi.GetValue(f) : "splash");
                        b.PerformClick();
                    });
            }
        }

        /// <summary>Starts the program (MainForm.Main); once a page shows, runs the script, then closes.</summary>
        void RunConsole(Action<MainForm> script)
        {
            typeof(DBMan).GetField("s_awdb", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DBEntity[19]);
            Exception err = null;
            bool done = false;
            using (System.Threading.Timer answer = new System.Threading.Timer(Answer, null, 200, 200))
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 })
            {
                t.Tick += delegate
                {
                    MainForm m = MainForm.Form;
                    if (done || m == null || !m.Visible || m.GetType().GetProperty("CurrentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m) == null)
                        return;
                    done = true;
                    try { Pump(300); script(m); }
                    catch (Exception ex) { err = ex; }
                    m_answer = "No";
                    m.Close();
                };
                t.Start();
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainForm).Assembly.Location);
            }
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
            Assert.True(done);
        }

        /// <summary>Runs open (which shows a dialog T) and works the dialog with act once it shows.</summary>
        static void WithDialog<T>(Action open, Action<T> act) where T : Form
        {
            Exception err = null;
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
            {
                t.Tick += delegate
                {
                    T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                    if (f == null) return;
                    t.Stop();
                    try { act(f); }
                    catch (Exception ex) { err = ex; }
                    if (f.Visible) f.Close();
                };
                t.Start();
                open();
            }
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Selects the page in the tree, as a click does.</summary>
        static T Page<T>(MainForm m) where T : class
        {
            TreeView tree = Field<TreeView>(m, "m_formtree");
            Stack<TreeNode> s = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
            while (s.Count > 0)
            {
                TreeNode n = s.Pop();
                T p = n.Tag as T;
                if (p != null)
                {
                    tree.SelectedNode = n;
                    Pump(100);
                    return p;
                }
                foreach (TreeNode c in n.Nodes) s.Push(c);
            }
            throw new InvalidOperationException(typeof(T).Name);
        }

        static WDBRecClass Home
        {
            get { return DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID]; }
        }

        [Fact]
        public void DomainsAreKeptAcrossApplyAndRestartAndTheEngineRestartIsAsked()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseDomains page = Page<UIFormLicenseDomains>(m);
                Field<RadioButton>(page, "m_radSpecificDomains").Checked = true;
                WithDialog<MultipleEntryForm>(() => Call(page, "toolbtnAddClick"), f =>
                {
                    Field<TextBox>(f, "m_txtEntries").Text = "example.com\r\nMail.Example.ORG";
                    Field<Button>(f, "m_btnOK").PerformClick();
                });
                Field<RadioButton>(page, "m_radProcessIfAll").Checked = true;
                m_msgs.Clear();
                m.Apply();
                Pump(500);
                Assert.Contains(m_msgs, s => s.StartsWith("The list of licensed domains was updated."));
                Assert.Contains(m_msgs, s => s.Contains("Error Code: 0x80070424"));
            });

            RunConsole(delegate (MainForm m)
            {
                UIFormLicenseDomains page = Page<UIFormLicenseDomains>(m);
                Assert.True(Field<RadioButton>(page, "m_radSpecificDomains").Checked);
                Assert.True(Field<RadioButton>(page, "m_radProcessIfAll").Checked);
                Assert.Equal(new[] { "example.com", "mail.example.org" },
                    Field<ListView>(page, "m_lvDomains").Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(new object[] { "example.com", "mail.example.org" },
                    ((IWDBCollection)Home.get_PropDat(WDBID.WDBFLD_LICDOMAINS_ID)).Cast<object>());
                Assert.True((bool)Home.get_PropDat(WDBID.WDBFLD_ENABLE_LICDOMAINS_ID));
            });
        }
    }
}
