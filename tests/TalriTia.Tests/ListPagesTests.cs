/*
 * Drives the auto-whitelisting, exception-list, allow and block list and foreign-language pages in
 * a running console and presses Apply. It then starts the console again and checks both the page
 * controls and the stored fields, so the second start of each test depends on the first. The last
 * four tests call the library directly: CWdbIP shows how an address, network or range is packed
 * into one 64-bit composite, which the stored list fields hold. ClassifyExpression splits a
 * match-all text, and ListImport sorts a file's lines into imported and reported ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using peltatix;
using TalriTia;
using wdbnet20;
using Xunit;

namespace TalriTia.Tests
{
    /// <summary>
    /// Auto-whitelisting, the exception lists, the allow and block lists and the foreign languages
    /// page, from the console's start on an empty configuration, across Apply and a restart; and
    /// the rules they rest on (IP composites, expression parts, list import).
    /// </summary>
    public class ListPagesTests : ConsoleHarness
    {
        public ListPagesTests() : base("Yes", "No")
        {
        }

        /// <summary>
        /// Sorted, so the checks do not depend on the order in which the page lists its items.
        /// </summary>
        static string[] Texts(ListView lv)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Opens the page's IP edit dialog through the named handler, either the add one or the
        /// edit one, and confirms the given text.
        /// </summary>
        static void IPEntry(object page, string handler, string text)
        {
            Dialog<IPEditForm>(page, handler, f =>
            {
                Field<TextBox>(f, "m_txtAddress").Text = text;
                Field<Button>(f, "m_btnOK").PerformClick();
            });
        }

        [Fact]
        public void AutoWhitelistingNeedsTheLicensedDomainsAndIsKept()
        {
            RunConsole(delegate (MainForm m)
            {
                UIFormAWL awl = Page<UIFormAWL>(m);
                CheckBox enable = Field<CheckBox>(awl, "m_chkEnableAWL");
                enable.Checked = true;
                // Checking the box without licensed domains is undone: the box is cleared again, a
                // message names the licensed local domains, and the console moves to the domains
                // page, read here through its non-public CurrentForm property.
                Pump(300);
                Assert.False(enable.Checked);
                Assert.Contains(m_msgs, s => s.Contains("licensed local domains"));
                UIFormLicenseDomains doms = Assert.IsType<UIFormLicenseDomains>(
                    m.GetType().GetProperty("CurrentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m));
                Field<RadioButton>(doms, "m_radSpecificDomains").Checked = true;
                Entries(doms, "toolbtnAddClick", "example.com");

                // Back on the auto-whitelisting page, the same box now stays checked because a
                // licensed domain exists.
                Page<UIFormAWL>(m);
                enable.Checked = true;
                Assert.True(enable.Checked);
                Field<TextBox>(awl, "m_txtListSize").Text = "5000";
                Field<CheckBox>(awl, "m_chkEnableAge").Checked = true;
                Field<TextBox>(awl, "m_txtAge").Text = "60";
                Field<ComboBox>(awl, "m_cmbOperation").SelectedIndex = 0;
                ComboBox scl = Field<ComboBox>(awl, "m_cmbSCLChange");
                // The SCL change is picked by its SCLID, not by its position in the list.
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
                Entries(bl, "toolbtnAddClick", "10.1.0.0/16\r\n172.16.5.5\r\n172.16.0.1-172.16.0.9");
                ListView lv = Field<ListView>(bl, "m_lvExcept");
                Assert.Equal(new[] { "10.1.0.0/255.255.0.0", "172.16.0.1-172.16.0.9", "172.16.5.5" }, Texts(lv));
                // an edit keeps the entry as the validation wrote it, and its composite
                int i = lv.Items.Cast<ListViewItem>().First(x => x.Text == "172.16.5.5").Index;
                // The label-edit handler is called directly, as an in-place edit would call it,
                // and the new text is rewritten the same way, with /24 becoming 255.255.255.0.
                bl.GetType().GetMethod("m_lvExcept_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(bl, new object[] { lv, new LabelEditEventArgs(i, "172.16.5.0/24") });
                Assert.Equal("172.16.5.0/255.255.255.0", lv.Items[i].Text);
                // A bad IP in the whitelist list and a bad e-mail address are each refused with a
                // message naming the text; the upper-case domain is stored lower-cased.
                Entries(Except(m, ExceptFormType.ExceptDNSWLIP), "toolbtnAddClick", "999.1.1.1");
                Assert.Contains("\"999.1.1.1\" is not an IP address, network or range.", m_msgs);
                Entries(Except(m, ExceptFormType.ExceptAWL), "toolbtnAddClick", "not an address");
                Assert.Contains("\"not an address\" is not an email address or domain.", m_msgs);
                Entries(Except(m, ExceptFormType.ExceptDNSBLURI), "toolbtnAddClick", "Bad.Example.COM");
                Entries(Except(m, ExceptFormType.ExceptAWL), "toolbtnAddClick", "boss@example.com");
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                // After the restart the same entries show in another form: a network as its
                // address with the mask in brackets and a range with a slash, while the refused
                // whitelist entry is absent.
                Assert.Equal(new[] { "10.1.0.0 (255.255.0.0)", "172.16.0.1/172.16.0.9", "172.16.5.0 (255.255.255.0)" },
                    Texts(Field<ListView>(Except(m, ExceptFormType.ExceptDNSBLIP), "m_lvExcept")));
                Assert.Empty(Field<ListView>(Except(m, ExceptFormType.ExceptDNSWLIP), "m_lvExcept").Items);
                // IP2COMP puts its second value in the high 32 bits, so the range's composite
                // starts with 0xAC100009 and sorts before the two networks, whose high halves are
                // the masks 0xFFFF0000 and 0xFFFFFF00.
                Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0xAC100001, 0xAC100009), (decimal)CWdbIP.IP2COMP(0x0A010000, 0xFFFF0000), (decimal)CWdbIP.IP2COMP(0xAC100500, 0xFFFFFF00) },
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
            // Three lines to import, one of them not an address; sel0 holds an address the list
            // already has by the time it is imported.
            File.WriteAllLines(import, new[] { "good@ok.example", "not an address", "@domain.example" });
            string sel0 = Path.Combine(Config, "sel0.txt");
            File.WriteAllLines(sel0, new[] { "spam@bad.example" });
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
                lv.SelectedItems.Clear();
                // Exporting into a folder that does not exist fails with a message; the second
                // export succeeds, and importing its file into the accept IP list gives the same
                // entries.
                FileDialog(ips, "toolbtnExportClick", Path.Combine(Config, "none", "ips.txt"));
                Assert.Contains("The export file cannot be created.", m_msgs);
                FileDialog(ips, "toolbtnExportClick", Path.Combine(Config, "ips.txt"));
                UIFormWLBL okips = List(m, UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.IPs);
                FileDialog(okips, "toolbtnImportClick", Path.Combine(Config, "ips.txt"));
                Assert.Equal(Texts(lv), Texts(Field<ListView>(okips, "m_lvitems")));

                UIFormWLBL from = List(m, UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Senders);
                Field<CheckBox>(from, "m_chkEnable").Checked = true;
                Entries(from, "toolbtnAddClick", "spam@bad.example\r\n@junk.example");
                // Answered No, the import keeps the entries already listed, as @junk.example is
                // still found below; two lines go in, and one is reported and written to
                // ImportReport.log.
                m_answer = "No";
                FileDialog(from, "toolbtnImportClick", import);
                Assert.Contains(m_msgs, s => s.StartsWith("2 entries were imported, 1 lines"));
                Assert.Contains("not an address", File.ReadAllText(Path.Combine(Base, "ImportReport.log")));
                m_msgs.Clear();
                // Importing a file with no bad lines gives one message and leaves no report log,
                // and the duplicate address is not listed twice, as the restart shows.
                FileDialog(from, "toolbtnImportClick", sel0);
                Assert.Equal(new[] { "The file was imported." }, m_msgs);
                Assert.False(File.Exists(Path.Combine(Base, "ImportReport.log")));
                lv = Field<ListView>(from, "m_lvitems");
                lv.SelectedItems.Clear();
                lv.Items.Cast<ListViewItem>().First(x => x.Text == "@junk.example").Selected = true;
                // Yes confirms the removal; then, with one row selected, Yes exports only that row
                // and No exports the whole list, as the file checks after the run show.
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
                    // A quoted phrase typed into the match-all box stays inside one entry together
                    // with the word before it.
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
            // The whole-list export holds the three senders left after the removal, and the
            // selected export holds one.
            Assert.Equal(new[] { "@domain.example", "good@ok.example", "spam@bad.example" }, File.ReadAllLines(all).OrderBy(s => s));

            RunConsole(delegate (MainForm m)
            {
                UIFormWLBL ips = List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.IPs);
                Assert.True(Field<CheckBox>(ips, "m_chkEnable").Checked);
                // The edited range shows its new end, and the /24 network shows in bracket form.
                Assert.Equal(new[] { "10.0.0.1/10.0.0.20", "192.168.1.0 (255.255.255.0)" }, Texts(Field<ListView>(ips, "m_lvitems")));
                Assert.Equal(new[] { "@domain.example", "good@ok.example", "spam@bad.example" },
                    Texts(Field<ListView>(List(m, UIFormWLBL.ActionTypes.Accept, UIFormWLBL.DataTypes.Senders), "m_lvitems")));
                Assert.Equal(new[] { "cheap \"free money\"" },
                    Texts(Field<ListView>(List(m, UIFormWLBL.ActionTypes.Block, UIFormWLBL.DataTypes.Subjects), "m_lvitems")));
                // The imports went to the accept list only, so the block senders list stays empty.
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
                // The stored charset record reads back as one bit per checked language, the two
                // OR-ed together.
                wdbdefs.ReadCharsetRec(DBMan.CharDeny[WDBID.WDBREC_CHARSET_ID], ref sets);
                Assert.Equal((ulong)(WDBCharset.WDBVAL_LANG_CYRILLIC | WDBCharset.WDBVAL_LANG_JAPANESE), sets);
            });
        }

        [Fact]
        public void IPCompositesHoldBothAddresses()
        {
            // Worked example: the second address goes into the high 32 bits and the first into the
            // low, giving 0x0A000014_0A000001; read as a range it prints the low address first.
            ulong range = CWdbIP.IP2COMP(0x0A000001, 0x0A000014);
            Assert.Equal(0x0A0000140A000001UL, range);
            CWdbIP r = new CWdbIP(range, WDBIPPair.IPPR_IPADDRRANGE);
            Assert.Equal("10.0.0.1/10.0.0.20", r.ToString());
            Assert.Equal(range, r.IPComposite);
            // a stored exception entry: the address and its mask; a single address has all bits set
            Assert.Equal("192.168.1.0 (255.255.255.0)", new CWdbIP(CWdbIP.IP2COMP(0xC0A80100, 0xFFFFFF00)).ToString());
            Assert.Equal("10.0.0.1", new CWdbIP(CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF)).ToString());
            // Copying a CWdbIP built from an address and a full mask gives back the same composite
            // that IP2COMP makes.
            Assert.Equal(CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF), new CWdbIP(new CWdbIP(0x0A000001, 0xFFFFFFFF, WDBIPPair.IPPR_IPADDR)).IPComposite);
        }

        [Fact]
        public void ExpressionsSplitIntoWordsAndQuotedPhrases()
        {
            string parts;
            // The two spaces collapse, the quoted phrase stays one part, and the parts are joined
            // by tabs; the count is the number of parts.
            Assert.Equal(3, wdbdefs.ClassifyExpression("cheap  \"free money\" pills", out parts));
            Assert.Equal("cheap\t\"free money\"\tpills", parts);
            // An empty expression gives no parts and an empty string.
            Assert.Equal(0, wdbdefs.ClassifyExpression("", out parts));
            Assert.Equal("", parts);
        }

        [Fact]
        public void ListImportTakesGoodLinesAndReportsTheOthers()
        {
            string file = Path.Combine(Config, "ips.txt");
            // Seven lines: the comment and the blank line are neither imported nor reported, three
            // addresses go in, and the reversed range and the host name are reported, so the
            // result is a partial success.
            File.WriteAllLines(file, new[] { "# list", "10.0.0.1", "", "10.1.0.0/16", "10.2.0.1-10.2.0.9", "10.3.0.9-10.3.0.1", "host.example" });
            WDBRecClass rec = new WDBRecClass();
            string err = null;
            Assert.Equal((int)WDB_ERROR.SOMEICONVERTED, wdbdefs.ListImport("::IP::", file, rec, ref err));
            Assert.StartsWith("3 entries were imported, 2 lines", err);
            // The import fills two conditions: the first holds the address and the network as
            // address-and-mask composites, with the single address given a full mask, and the
            // second holds the range as its two ends.
            IWDBCollection conds = (IWDBCollection)rec[RulesWizardConstants.IF_ID];
            Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A000001, 0xFFFFFFFF), (decimal)CWdbIP.IP2COMP(0x0A010000, 0xFFFF0000) },
                ((IWDBCollection)((IWDBRec)conds[0])[RulesWizardConstants.VALUES_ID]).Cast<object>());
            Assert.Equal(new object[] { (decimal)CWdbIP.IP2COMP(0x0A020001, 0x0A020009) },
                ((IWDBCollection)((IWDBRec)conds[1])[RulesWizardConstants.VALUES_ID]).Cast<object>());
            Assert.Equal(new[] { "10.3.0.9-10.3.0.1", "host.example" },
                File.ReadAllLines(Path.Combine(Base, "ImportReport.log")).Select(l => l.Split('\t')[0]));

            File.WriteAllLines(file, new[] { "no address" });
            err = null;
            // A file with no usable line and a file that does not exist both give FAILED with an
            // error text.
            Assert.Equal((int)WDB_ERROR.FAILED, wdbdefs.ListImport("::RCPT TO::", file, new WDBRecClass(), ref err));
            Assert.NotEmpty(err);
            err = null;
            Assert.Equal((int)WDB_ERROR.FAILED, wdbdefs.ListImport("::RCPT TO::", file + ".none", new WDBRecClass(), ref err));
            Assert.NotEmpty(err);
        }
    }
}
