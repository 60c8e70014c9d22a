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
    /// The DNS servers page and the DNS list pages, from the console's start on an empty
    /// configuration. The lookups go to the DNS stand-in (stubs/dns/start.sh) on 127.0.0.1, which
    /// the tests enter on the DNS servers page; 127.0.0.9 is an address where no server answers.
    /// </summary>
    public class DnsPagesTests : IDisposable
    {
        static readonly string Config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configv8");
        readonly List<string> m_msgs = new List<string>();

        public DnsPagesTests()
        {
            if (Directory.Exists(Config))
                Directory.Delete(Config, true);
            Directory.CreateDirectory(Path.Combine(Config, "lists"));
        }

        public void Dispose()
        {
            Directory.Delete(Config, true);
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
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Notes and answers (OK, or No to saving on close) the message boxes and the splash, from a pool thread.</summary>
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
                Button b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Visible && (x.Text.Replace("&", "") == "OK" || x.Text.Replace("&", "") == "No" || x.Name == "buttonOK"));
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
        static T Page<T>(MainForm m, Func<T, bool> which = null) where T : class
        {
            TreeView tree = Field<TreeView>(m, "m_formtree");
            Stack<TreeNode> s = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
            while (s.Count > 0)
            {
                TreeNode n = s.Pop();
                T p = n.Tag as T;
                if (p != null && (which == null || which(p)))
                {
                    tree.SelectedNode = n;
                    Pump(100);
                    return p;
                }
                foreach (TreeNode c in n.Nodes) s.Push(c);
            }
            throw new InvalidOperationException(typeof(T).Name);
        }

        static UIFormDNSList ListPage(MainForm m, DnsActTypes at, DnsListTypes lt)
        {
            return Page<UIFormDNSList>(m, p => p.ActionType == at && p.DnsListType == lt);
        }

        /// <summary>The DNS servers page: a custom list of the given servers, entered through its Add dialog.</summary>
        static UIFormDNS SetServers(MainForm m, string servers)
        {
            UIFormDNS page = Page<UIFormDNS>(m);
            Field<RadioButton>(page, "m_radCustomDns").Checked = true;
            WithDialog<MultipleEntryForm>(() => Call(page, "toolbtnAddClick"), f =>
            {
                Field<TextBox>(f, "m_txtEntries").Text = servers;
                Field<Button>(f, "m_btnOK").PerformClick();
            });
            return page;
        }

        [Fact]
        public void ProviderIsSavedAsThePageWritesItAndKeptAcrossApplyAndRestart()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormDNSList page = ListPage(m, DnsActTypes.Block, DnsListTypes.IPs);
                WithDialog<DNSListProviderForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    Field<CheckBox>(d, "m_chkEnable").Checked = true;
                    Field<TextBox>(d, "m_txtProvName").Text = "Test list";
                    Field<TextBox>(d, "m_txtProvZone").Text = "DNSBL.Test";
                    Field<ComboBox>(d, "m_cmbOperation").SelectedIndex = 0;
                    ComboBox scl = Field<ComboBox>(d, "m_cmbSCLChange");
                    scl.SelectedItem = scl.Items.Cast<CSCLItem>().First(i => i.SCLID == 5);
                    Field<ComboBox>(d, "m_cmbRetCodes").SelectedIndex = 1;
                    WithDialog<MultipleEntryForm>(() => Call(d, "toolbtnAddClick"), f =>
                    {
                        Field<TextBox>(f, "m_txtEntries").Text = "127.0.0.2";
                        Field<Button>(f, "m_btnOK").PerformClick();
                    });
                    Field<Button>(d, "m_btnOK").PerformClick();
                });
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                ListView lv = Field<ListView>(ListPage(m, DnsActTypes.Block, DnsListTypes.IPs), "m_lvitems");
                Assert.Equal(new[] { "Test list", "On", "Increase by", "5" },
                    lv.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                WDBRecClass rec = (WDBRecClass)lv.Items[0].Tag;
                Assert.Equal((int)WDBDnsListTyp.wdbDnsListTypIP, rec.get_PropDat(WDBID.WDBIDDNSBLLISTTYP));
                Assert.Equal("dnsbl.test", rec.get_PropDat(WDBID.WDB_DNS_CFG_PROVZON));
                Assert.Equal((int)WDBDnsMatch.wdb_match_code, rec.get_PropDat(WDBID.WDB_DNS_LIST_LISTMATCH));
                Assert.Equal(1, ((IWDBCollection)rec.get_PropDat(WDBID.WDB_DNS_LIST_DNSLIST)).Count);
                Assert.Empty(Field<ListView>(ListPage(m, DnsActTypes.Block, DnsListTypes.URIs), "m_lvitems").Items);
                Assert.Empty(Field<ListView>(ListPage(m, DnsActTypes.Accept, DnsListTypes.IPs), "m_lvitems").Items);
            });
        }

        [Fact]
        public void ZoneLookupAnswersListedForTheListedEntryOnly()
        {
            RunConsole(delegate (MainForm m)
            {
                SetServers(m, "127.0.0.1");
                UIFormDNSList page = ListPage(m, DnsActTypes.Block, DnsListTypes.IPs);
                WithDialog<DNSListProviderForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    Field<CheckBox>(d, "m_chkEnable").Checked = true;
                    Field<TextBox>(d, "m_txtProvName").Text = "Test list";
                    Field<TextBox>(d, "m_txtProvZone").Text = "dnsbl.test";
                    WithDialog<UIDNSListTest>(() => Call(d, "m_btnTest_Click"), t =>
                    {
                        foreach (string ip in new[] { "127.0.0.2", "127.0.0.3" })
                        {
                            Field<TextBox>(t, "m_txtQuery").Text = ip;
                            Call(t, "m_btnTest_Click");
                        }
                    });
                });
            });
            Assert.Contains("127.0.0.2 is listed in dnsbl.test (127.0.0.2).", m_msgs);
            Assert.Contains("127.0.0.3 is not listed in dnsbl.test.", m_msgs);
        }

        [Fact]
        public void ServerThatDoesNotAnswerIsShownAsFailed()
        {
            RunConsole(delegate (MainForm m)
            {
                SetServers(m, "127.0.0.1\r\n127.0.0.9");
                m.Apply();
            });
            RunConsole(delegate (MainForm m)
            {
                UIFormDNS page = Page<UIFormDNS>(m);
                Assert.True(Field<RadioButton>(page, "m_radCustomDns").Checked);
                List<string> res = null;
                WithDialog<UIDNSTest>(() => Call(page, "m_btnTest_Click"), t =>
                {
                    ListBox lb = Field<ListBox>(t, "m_listRes");
                    for (int i = 0; i < 150 && lb.Items.OfType<CWdbIP>().Any(); i++)
                        Pump(100);
                    res = lb.Items.Cast<object>().Select(o => o.ToString()).ToList();
                });
                Assert.Equal(new[] { "127.0.0.1       ...connection OK", "127.0.0.9       ...connection FAILED" }, res);
            });
        }
    }
}
