using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using peltatix;
using TalriTia;
using wdbnet20;
using WDBUIHlps.UI.Helpers;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// Auto-whitelisting, the exception lists, the allow and block lists and the foreign languages
    /// page, from the console's start on an empty configuration, across Apply and a restart; and
    /// the rules they rest on (IP composites, expression parts, list import).
    /// </summary>
    public class ListPagesTests : IDisposable
    {
        static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Config = Path.Combine(Base, "configv8");
        readonly List<string> m_msgs = new List<string>();
        string m_answer = "Yes";

        public ListPagesTests()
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

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        static string[] Texts(ListView lv)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s).ToArray();
        }

        /// <summary>Notes the message boxes and answers them (m_answer, else OK), and the splash.</summary>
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

        /// <summary>Runs open (which shows a modal form that fits) and works that form once it shows.</summary>
        static void WithForm(Func<Form, bool> fits, Action open, Action<Form> act)
        {
            Exception err = null;
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
            {
                t.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && fits(x));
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

        static void Dialog<T>(object page, string handler, Action<T> act) where T : Form
        {
            WithForm(f => f is T, () => Call(page, handler), f => act((T)f));
        }

        /// <summary>Enters the entries in MultipleEntryForm, opened by the page's handler.</summary>
        static void Entries(object page, string handler, string lines)
        {
            Dialog<MultipleEntryForm>(page, handler, f =>
            {
                Field<TextBox>(f, "m_txtEntries").Text = lines;
                Field<Button>(f, "m_btnOK").PerformClick();
            });
        }

        static void IPEntry(object page, string handler, string text)
        {
            Dialog<IPEditForm>(page, handler, f =>
            {
                Field<TextBox>(f, "m_txtAddress").Text = text;
                Field<Button>(f, "m_btnOK").PerformClick();
            });
        }

        /// <summary>Names the file in the open or save dialog that the page's handler shows.</summary>
        static void FileDialog(object page, string handler, string path)
        {
            WithForm(f => f.GetType().Name == "DialogForm", () => Call(page, handler), f =>
            {
                All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
            });
        }

        /// <summary>Selects the first page in the tree that fits, as a click does.</summary>
        static T Page<T>(MainForm m, Func<T, bool> fits = null) where T : class
        {
            TreeView tree = Field<TreeView>(m, "m_formtree");
            Stack<TreeNode> s = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>().Reverse());
            while (s.Count > 0)
            {
                TreeNode n = s.Pop();
                T p = n.Tag as T;
                if (p != null && (fits == null || fits(p)))
                {
                    tree.SelectedNode = n;
                    Pump(100);
                    return p;
                }
                foreach (TreeNode c in n.Nodes.Cast<TreeNode>().Reverse()) s.Push(c);
            }
            throw new InvalidOperationException(typeof(T).Name);
        }

        static UIFormWLBL List(MainForm m, UIFormWLBL.ActionTypes at, UIFormWLBL.DataTypes dt)
        {
            return Page<UIFormWLBL>(m, p => p.ActionType == at && p.DataType == dt);
        }

        static UIFormExceptList Except(MainForm m, ExceptFormType ft)
        {
            return Page<UIFormExceptList>(m, p => Field<ExceptFormType>(p, "m_formtype") == ft);
        }

        static WDBRecClass Home
        {
            get { return DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID]; }
        }

        [Fact]
        public void AutoWhitelistingNeedsTheLicensedDomainsAndIsKept()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormAWL awl = Page<UIFormAWL>(m);
                CheckBox enable = Field<CheckBox>(awl, "m_chkEnableAWL");
                enable.Checked = true;
                Pump(300);
                Assert.False(enable.Checked);
                Assert.Contains(m_msgs, s => s.Contains("licensed local domains"));
                UIFormLicenseDomains doms = Assert.IsType<UIFormLicenseDomains>(
                    m.GetType().GetProperty("CurrentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m));
                Field<RadioButton>(doms, "m_radSpecificDomains").Checked = true;
                Entries(doms, "toolbtnAddClick", "example.com");

                Page<UIFormAWL>(m);
                enable.Checked = true;
                Assert.True(enable.Checked);
                Field<TextBox>(awl, "m_txtListSize").Text = "5000";
                Field<CheckBox>(awl, "m_chkEnableAge").Checked = true;
                Field<TextBox>(awl, "m_txtAge").Text = "60";
                Field<ComboBox>(awl, "m_cmbOperation").SelectedIndex = 0;
                ComboBox scl = Field<ComboBox>(awl, "m_cmbSCLChange");
                scl.SelectedItem = scl.Items.Cast<CSCLItem>().First(i => i.SCLID == 3);
                Field<RadioButton>(awl, "m_radOnlyThese").Checked = true;
                Entries(awl, "toolbtnAddClick", "alice@example.com\r\nbob@example.com");
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                UIFormAWL awl = Page<UIFormAWL>(m);
                Assert.True(Field<CheckBox>(awl, "m_chkEnableAWL").Checked);
                Assert.Equal("5000", Field<TextBox>(awl, "m_txtListSize").Text);
                Assert.True(Field<CheckBox>(awl, "m_chkEnableAge").Checked);
                Assert.Equal("60", Field<TextBox>(awl, "m_txtAge").Text);
                Assert.Equal(0, Field<ComboBox>(awl, "m_cmbOperation").SelectedIndex);
                Assert.Equal(3, ((CSCLItem)Field<ComboBox>(awl, "m_cmbSCLChange").SelectedItem).SCLID);
                Assert.True(Field<RadioButton>(awl, "m_radOnlyThese").Checked);
                Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, Texts(Field<ListView>(awl, "m_lvAWLUsers")));
            });
        }

        [Fact]
        public void ExceptionListsKeepAddressesAndNetworksAsComposites()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormExceptList bl = Except(m, ExceptFormType.ExceptDNSBLIP);
                Entries(bl, "toolbtnAddClick", "10.1.0.0/16\r\n172.16.5.5\r\nnot an address");
                ListView lv = Field<ListView>(bl, "m_lvExcept");
                Assert.Equal(new[] { "10.1.0.0/255.255.0.0", "172.16.5.5" }, Texts(lv));
                // an edit keeps the entry as the validation wrote it, and its composite
                int i = lv.Items.Cast<ListViewItem>().First(x => x.Text == "172.16.5.5").Index;
                bl.GetType().GetMethod("m_lvExcept_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(bl, new object[] { lv, new LabelEditEventArgs(i, "172.16.5.0/24") });
                Assert.Equal("172.16.5.0/255.255.255.0", lv.Items[i].Text);
                Entries(Except(m, ExceptFormType.ExceptDNSBLURI), "toolbtnAddClick", "Bad.Example.COM");
                Entries(Except(m, ExceptFormType.ExceptAWL), "toolbtnAddClick", "boss@example.com");
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                Assert.Equal(new[] { "10.1.0.0 (255.255.0.0)", "172.16.5.0 (255.255.255.0)" },
                    Texts(Field<ListView>(Except(m, ExceptFormType.ExceptDNSBLIP), "m_lvExcept")));
                Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A010000, 0xFFFF0000), (decimal)CWdbIP.IP2COMP(0xAC100500, 0xFFFFFF00) },
                    ((IWDBCollection)Home.get_PropDat(WDBID.WP_EXCEPT_DNSBL_IP_LIST)).Cast<object>().OrderBy(x => x));
                Assert.Equal(new[] { "bad.example.com" }, Texts(Field<ListView>(Except(m, ExceptFormType.ExceptDNSBLURI), "m_lvExcept")));
                Assert.Equal(new[] { "boss@example.com" }, Texts(Field<ListView>(Except(m, ExceptFormType.ExceptAWL), "m_lvExcept")));
            });
        }

        [Fact]
        public void AllowAndBlockListsAreEditedImportedAndExported()
        {
            string import = Path.Combine(Config, "listimport.txt");
            string sel = Path.Combine(Config, "sel.txt"), all = Path.Combine(Config, "all.txt");
            File.WriteAllLines(import, new[] { "good@ok.example", "not an address", "@domain.example" });
            RunConsole(delegate (MainForm m)
            {
                UIFormWLBL ips = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.IPs);
                Field<CheckBox>(ips, "m_chkEnable").Checked = true;
                IPEntry(ips, "toolbtnAddClick", "10.0.0.1-10.0.0.9");
                IPEntry(ips, "toolbtnAddClick", "192.168.1.0/24");
                ListView lv = Field<ListView>(ips, "m_lvitems");
                lv.SelectedItems.Clear();
                lv.Items.Cast<ListViewItem>().First(x => x.Text == "10.0.0.1/10.0.0.9").Selected = true;
                IPEntry(ips, "toolbtnEditClick", "10.0.0.1-10.0.0.20");

                UIFormWLBL from = List(m, UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Senders);
                Field<CheckBox>(from, "m_chkEnable").Checked = true;
                Entries(from, "toolbtnAddClick", "spam@bad.example\r\n@junk.example");
                m_answer = "No";
                FileDialog(from, "toolbtnImportClick", import);
                Assert.Contains(m_msgs, s => s.StartsWith("2 entries were imported, 1 lines"));
                Assert.Contains("not an address", File.ReadAllText(Path.Combine(Base, "ImportReport.log")));
                lv = Field<ListView>(from, "m_lvitems");
                lv.SelectedItems.Clear();
                lv.Items.Cast<ListViewItem>().First(x => x.Text == "@junk.example").Selected = true;
                m_answer = "Yes";
                Call(from, "toolbtnRemoveClick");
                lv.Items.Cast<ListViewItem>().First(x => x.Text == "good@ok.example").Selected = true;
                FileDialog(from, "toolbtnExportClick", sel);
                m_answer = "No";
                FileDialog(from, "toolbtnExportClick", all);

                UIFormWLBL sbj = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects);
                Field<CheckBox>(sbj, "m_chkEnable").Checked = true;
                Dialog<ExpressionBuilderForm>(sbj, "toolbtnAddExpressionClick", f =>
                {
                    Field<TextBox>(f, "m_txtMatchAll").Text = "cheap \"free money\"";
                    Field<Button>(f, "m_btnAddMatchAll").PerformClick();
                    Button ok = Field<Button>(f, "m_btnOK");
                    ok.Focus();
                    ok.PerformClick();
                });
                Assert.Equal(new[] { "cheap \"free money\"" }, Texts(Field<ListView>(sbj, "m_lvitems")));
                m.Apply();
            });
            Assert.Equal(new[] { "good@ok.example" }, File.ReadAllLines(sel));
            Assert.Equal(new[] { "@domain.example", "good@ok.example", "spam@bad.example" }, File.ReadAllLines(all).OrderBy(s => s));

            RunConsole(delegate (MainForm m)
            {
                UIFormWLBL ips = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.IPs);
                Assert.True(Field<CheckBox>(ips, "m_chkEnable").Checked);
                Assert.Equal(new[] { "10.0.0.1/10.0.0.20", "192.168.1.0 (255.255.255.0)" }, Texts(Field<ListView>(ips, "m_lvitems")));
                Assert.Equal(new[] { "@domain.example", "good@ok.example", "spam@bad.example" },
                    Texts(Field<ListView>(List(m, UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Senders), "m_lvitems")));
                Assert.Equal(new[] { "cheap \"free money\"" },
                    Texts(Field<ListView>(List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects), "m_lvitems")));
                Assert.Empty(Field<ListView>(List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Senders), "m_lvitems").Items);
            });
        }

        [Fact]
        public void ForeignCharacterSetsAreBlocked()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormForeignLanguages page = Page<UIFormForeignLanguages>(m);
                Field<CheckBox>(page, "m_chkEnable").Checked = true;
                ListView lv = Field<ListView>(page, "m_lvitems");
                lv.Items.Cast<ListViewItem>().First(i => i.Text == "Cyrillic").Checked = true;
                lv.Items.Cast<ListViewItem>().First(i => i.Text == "Japanese").Checked = true;
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                UIFormForeignLanguages page = Page<UIFormForeignLanguages>(m);
                Assert.True(Field<CheckBox>(page, "m_chkEnable").Checked);
                Assert.Equal(new[] { "Cyrillic", "Japanese" },
                    Field<ListView>(page, "m_lvitems").Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text));
                ulong sets = 0;
                wdbdefs.ReadCharsetRec(DBMan.CharDeny[WDBID.WDBREC_CHARSET_ID], ref sets);
                Assert.Equal((ulong)(WDBCharset.WDBVAL_LANG_CYRILLIC | WDBCharset.WDBVAL_LANG_JAPANESE), sets);
            });
        }

        [Fact]
        public void IPCompositesHoldBothAddresses()
        {
            ulong range = CWdbIP.IP2COMP(0x0A000001, 0x0A000014);
            Assert.Equal(0x0A0000140A000001UL, range);
            CWdbIP r = new CWdbIP(range, WDBIPPair.IPPR_IPADDRRANGE);
            Assert.Equal("10.0.0.1/10.0.0.20", r.ToString());
            Assert.Equal(range, r.IPComposite);
            // a stored exception entry: the address and its mask; a single address has all bits set
            Assert.Equal("192.168.1.0 (255.255.255.0)", new CWdbIP(CWdbIP.IP2COMP(0xC0A80100, 0xFFFFFF00)).ToString());
            Assert.Equal("10.0.0.1", new CWdbIP(CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF)).ToString());
            Assert.Equal(CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF), new CWdbIP(new CWdbIP(0x0A000001, 0xFFFFFFFF, WDBIPPair.IPPR_IPADDR)).IPComposite);
        }

        [Fact]
        public void ExpressionsSplitIntoWordsAndQuotedPhrases()
        {
            string parts;
            Assert.Equal(3, wdbdefs.ClassifyExpression("cheap  \"free money\" pills", out parts));
            Assert.Equal("cheap\t\"free money\"\tpills", parts);
            Assert.Equal(0, wdbdefs.ClassifyExpression("", out parts));
            Assert.Equal("", parts);
        }

        [Fact]
        public void ListImportTakesGoodLinesAndReportsTheOthers()
        {
            string file = Path.Combine(Config, "ips.txt");
            File.WriteAllLines(file, new[] { "# list", "10.0.0.1", "", "10.1.0.0/16", "10.2.0.1-10.2.0.9", "10.3.0.9-10.3.0.1", "host.example" });
            WDBRecClass rec = new WDBRecClass();
            string err = null;
            Assert.Equal((int)WDB_ERROR.SOMEICONVERTED, wdbdefs.ListImport("::IP::", file, rec, ref err));
            Assert.StartsWith("3 entries were imported, 2 lines", err);
            IWDBCollection conds = (IWDBCollection)rec[RulesWizardConstants.IF_ID];
            Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF), (decimal)CWdbIP.IP2COMP(0x0A010000, 0xFFFF0000) },
                ((IWDBCollection)((IWDBRec)conds[0])[RulesWizardConstants.VALUES_ID]).Cast<object>());
            Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A020001, 0x0A020009) },
                ((IWDBCollection)((IWDBRec)conds[1])[RulesWizardConstants.VALUES_ID]).Cast<object>());
            Assert.Equal(new[] { "10.3.0.9-10.3.0.1", "host.example" },
                File.ReadAllLines(Path.Combine(Base, "ImportReport.log")).Select(l => l.Split('\t')[0]));

            File.WriteAllLines(file, new[] { "no address" });
            err = null;
            Assert.Equal((int)WDB_ERROR.FAILED, wdbdefs.ListImport("::RCPT TO::", file, new WDBRecClass(), ref err));
            Assert.NotEmpty(err);
            err = null;
            Assert.Equal((int)WDB_ERROR.FAILED, wdbdefs.ListImport("::RCPT TO::", file + ".none", new WDBRecClass(), ref err));
            Assert.NotEmpty(err);
        }
    }
}
