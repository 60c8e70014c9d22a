/*
 * Drives the DNS pages of the running console through their handlers and dialogs and checks what
 * they store and show. A test may run the console twice on the same configuration folder: the
 * first run enters and applies data, and the second starts afresh and reads it back from the
 * stores. Results shown in message boxes are checked through the texts the harness notes while
 * answering them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class DnsPagesTests : ConsoleHarness
    {
        /// <summary>
        /// Message boxes are answered No where that button shows, else OK.
        /// </summary>
        public DnsPagesTests() : base("No")
        {
        }

        /// <summary>
        /// Several pages share the UIFormDNSList type, so the page is picked by both its action and
        /// its list type.
        /// </summary>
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
                // The provider dialog is filled and confirmed inside its own modal loop; the
                // nested entry dialog adds one DNS list entry.
                WithDialog<DNSListProviderForm>(() => Call(page, "toolbtnAddClick"), d =>
                {
                    Field<CheckBox>(d, "m_chkEnable").Checked = true;
                    Field<TextBox>(d, "m_txtProvName").Text = "Test list";
                    Field<TextBox>(d, "m_txtProvZone").Text = "DNSBL.Test";
                    Field<ComboBox>(d, "m_cmbOperation").SelectedIndex = 0;
                    ComboBox scl = Field<ComboBox>(d, "m_cmbSCLChange");
                    scl.SelectedItem = scl.Items.Cast<CSCLItem>().First(i => i.SCLID == 5);
                    // The second return-code choice is the one the second run reads back as
                    // wdb_match_code.
                    Field<ComboBox>(d, "m_cmbRetCodes").SelectedIndex = 1;
                    WithDialog<MultipleEntryForm>(() => Call(d, "toolbtnAddClick"), f =>
                    {
                        Field<TextBox>(f, "m_txtEntries").Text = "127.0.0.2";
                        Field<Button>(f, "m_btnOK").PerformClick();
                    });
                    Field<Button>(d, "m_btnOK").PerformClick();
                });
                // Applying writes the provider to the stores in configv8, which the next run
                // reads.
                m.Apply();
            });

            RunConsole(delegate (MainForm m)
            {
                ListView lv = Field<ListView>(ListPage(m, DnsActTypes.Block, DnsListTypes.IPs), "m_lvitems");
                // The row shows name, state, operation and SCL change; the zone comes back in
                // lower case though it was entered as DNSBL.Test.
                Assert.Equal(new[] { "Test list", "On", "Increase by", "5" },
                    lv.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                WDBRecClass rec = (WDBRecClass)lv.Items[0].Tag;
                Assert.Equal((int)WDBDnsListTyp.wdbDnsListTypIP, rec.get_PropDat(WDBID.WDBIDDNSBLLISTTYP));
                Assert.Equal("dnsbl.test", rec.get_PropDat(WDBID.WDB_DNS_CFG_PROVZON));
                Assert.Equal((int)WDBDnsMatch.wdb_match_code, rec.get_PropDat(WDBID.WDB_DNS_LIST_LISTMATCH));
                Assert.Equal(1, ((IWDBCollection)rec.get_PropDat(WDBID.WDB_DNS_LIST_DNSLIST)).Count);
                // The provider went only to the Block/IPs page; the URI and Accept pages stay
                // empty.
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
                    // The test dialog queries each address against the zone without applying
                    // anything; each result appears as a message box that the harness notes.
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
            // The texts are checked after the run, once every message box has been answered and
            // noted.
            Assert.Contains("127.0.0.2 is listed in dnsbl.test (127.0.0.2).", m_msgs);
            Assert.Contains("127.0.0.3 is not listed in dnsbl.test.", m_msgs);
        }

        [Fact]
        public void ServerThatDoesNotAnswerIsShownAsFailed()
        {
            RunConsole(delegate (MainForm m)
            {
                // The invalid entry is rejected with a message box; the page is then given two
                // servers.
                SetServers(m, "not-an-ip");
                Assert.Contains("\"not-an-ip\" is not an IP address.", m_msgs);
                SetServers(m, "127.0.0.1\r\n127.0.0.9");
                m.Apply();
            });
            RunConsole(delegate (MainForm m)
            {
                UIFormDNS page = Page<UIFormDNS>(m);
                // The custom server choice is still set after the restart.
                Assert.True(Field<RadioButton>(page, "m_radCustomDns").Checked);
                List<string> res = null;
                WithDialog<UIDNSTest>(() => Call(page, "m_btnTest_Click"), t =>
                {
                    ListBox lb = Field<ListBox>(t, "m_listRes");
                    // Entries still held as CWdbIP are taken as servers not yet tested; the loop
                    // pumps up to 150 times 100 ms, about 15 seconds, before reading the list.
                    for (int i = 0; i < 150 && lb.Items.OfType<CWdbIP>().Any(); i++)
                        Pump(100);
                    res = lb.Items.Cast<object>().Select(o => o.ToString()).ToList();
                });
                // Each server is listed with its result: the answering one OK, the silent one
                // FAILED.
                Assert.Equal(new[] { "127.0.0.1       ...connection OK", "127.0.0.9       ...connection FAILED" }, res);
            });
        }
    }
}
