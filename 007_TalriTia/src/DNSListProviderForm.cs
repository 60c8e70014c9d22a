/*
 * Edits one DNS list provider record in a modal dialog. The constructor copies the record's fields
 * into the controls and keeps the stored operation, SCL and match values as bare items; Load then
 * selects the combo entries that match them. The action type sets the combo contents: Block offers
 * increment and a top blacklisted level, while other types offer decrement plus whitelisted and 0
 * at the start. The OK button validates and closes with DialogResult.OK, and GetFormSettings
 * writes the controls back into a record, replacing its IP range list. The Test button validates
 * and loads DNS servers into the test list before it opens the test form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using wdbnet20;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using peltatix;

namespace TalriTia
{
    public class DNSListProviderForm : Form
    {
        /// <summary>
        /// Called by IsValidConfig with the field id, the trimmed name or zone text and the data
        /// object given to the constructor; a false result shows the matching "same name" or "same
        /// zone" error and blocks OK and Test.
        /// </summary>
        public delegate bool CheckEntryEvent(WDBID id, string sentry, object dat);

        private DNSListProviderForm.CheckEntryEvent m_entrycheck;
        private object m_entrydat;

        private XPToolBarButton m_toolbtnAdd;
        private XPToolBarButton m_toolbtnRemove;
        private XPToolBarButton m_toolbtnEdit;

        /// <summary>
        /// The action type picks the combo layouts and the default SCL choice; the list type is
        /// only passed on to the test form.
        /// </summary>
        private DnsActTypes m_at;
        private DnsListTypes m_lt;

        /// <summary>
        /// Loaded on first use, because the constructor already reads strings before Load runs.
        /// </summary>
        private IniSection m_res = null;

        /// <summary>
        /// These three values come from the record in the constructor, guide Load's combo
        /// selection, are replaced by the selected combo items on OK, and are what GetFormSettings
        /// writes.
        /// </summary>
        private COperationItem m_seloperationitem;
        private CSCLItem m_selsclitem;
        private CDNSMatchType m_selmatchtype;

        private IContainer components = null;
        private Button m_btnCancel;
        private Button m_btnOK;
        private TabControl tabControl1;
        private TabPage m_tabGeneral;
        private TabPage m_tabDetails;
        private TextBox m_txtComment;
        private Label m_lblAdminNote;
        private Label m_lblLastModified;
        private Label m_lblCreationDate;
        private TextBox m_txtCreationDate;
        private TextBox m_txtLastModified;
        private TextBox m_txtProvZone;
        private Label m_lblProvZone;
        private TextBox m_txtProvName;
        private Label m_lblProvName;
        private CheckBox m_chkEnable;
        private ComboBox m_cmbSCLChange;
        private ComboBox m_cmbOperation;
        private Label m_lblOperation;
        private Label m_lblSCLChange;
        private Label m_lblReturnCode;
        private ComboBox m_cmbRetCodes;
        private ListView m_lvCodes;
        private ColumnHeader columnHeader1;
        private XPToolBar m_utilitytoolbar;
        private Button m_btnTest;

        public DnsActTypes ActionType { get { return m_at; } }
        public DnsListTypes DnsListType { get { return m_lt; } }

        private IniSection Res
        {
            get
            {
                if (m_res == null)
                    m_res = IniConfig.FormStrings["DNSListProviderForm"];
                return m_res;
            }
        }

        private COperationItem OperationItem
        {
            get { return m_seloperationitem; }
            set { m_seloperationitem = value; }
        }
        private CSCLItem SCLItem
        {
            get { return m_selsclitem; }
            set { m_selsclitem = value; }
        }
        private CDNSMatchType MatchType
        {
            get { return m_selmatchtype; }
            set { m_selmatchtype = value; }
        }

        /// <summary>
        /// The toolbar must exist before UpdateEnablement runs from Load, and the comparer must be
        /// set before any Sort call.
        /// </summary>
        public DNSListProviderForm(WDBRecClass dbrec, DnsActTypes at, DnsListTypes lt, CheckEntryEvent handlerFunc, object handlerDat)
        {
            InitializeComponent();
            InitializeToolbar();

            m_lvCodes.ListViewItemSorter = new ListViewItemComparer();

            m_at = at;
            m_lt = lt;
            m_entrycheck = handlerFunc;
            m_entrydat = handlerDat;

            // Non-Block gives 11 entries (Whitelisted, 0, 1 to 9) and selects Whitelisted; Block
            // gives 10 entries (1 to 9, Blacklisted) and selects Blacklisted, the last one.
            if (m_at != DnsActTypes.Block)
                m_cmbSCLChange.Items.AddRange(new object[] {
                    new CSCLItem(Res["strWhitelisted"].Value, WDBCONST.SCL_WHITELISTED),
                    new CSCLItem(               "0",           0)});
            for (int i = 1; i < 10; i++)
                m_cmbSCLChange.Items.Add(new CSCLItem(i.ToString(), i));
            if (m_at == DnsActTypes.Block)
                m_cmbSCLChange.Items.Add(new CSCLItem(Res["strBlacklisted"].Value, WDBCONST.SCL_BLACKLISTED));
            m_cmbSCLChange.SelectedIndex = (m_at == DnsActTypes.Block) ? m_cmbSCLChange.Items.Count - 1 : 0;

            // Index 1 is always "set value"; m_cmbOperation_SelectedIndexChanged relies on that
            // index to show the full SCL list.
            m_cmbOperation.Items.AddRange(new object[] {
              (m_at == DnsActTypes.Block) ? new COperationItem(Res["operIncrementBy"].Value, WDBOperationType.wdb_Add) : new COperationItem(Res["operDecrementBy"].Value, WDBOperationType.wdb_Sub),
                     new COperationItem(              Res["operSetVal"].Value, WDBOperationType.wdb_Assign)});
            m_cmbOperation.SelectedIndex = 1;

            m_cmbRetCodes.Items.AddRange(new object[] {
                    new CDNSMatchType(Res["matchAll"].Value,   WDBDnsMatch.wdb_match_all),
                    new CDNSMatchType(Res["matchThese"].Value, WDBDnsMatch.wdb_match_code)});
            // Index 0 is "match all"; UpdateEnablement treats any other index as custom codes and
            // enables the list.
            m_cmbRetCodes.SelectedIndex = 0;

            m_chkEnable.Checked = (bool)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_CFGENABLED);
            m_txtProvName.Text =       (string)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_PROVNAM);
            m_txtProvZone.Text =       (string)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_PROVZON);

            // Only the enum or ID matters here; the empty text is never shown, since Load only
            // compares these values against the combo entries.
            OperationItem = new COperationItem("", (WDBOperationType)(int)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_THREATFTR));
            SCLItem = new CSCLItem("", (int)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_THREATCLASSEX));
            MatchType = new CDNSMatchType("", (WDBDnsMatch)(int)dbrec.get_PropDat(WDBID.WDB_DNS_LIST_LISTMATCH));

            // The same variable receives both dates; DateTime.FromFileTime turns the stored file
            // time into local time for display.
            ulong file_time = 0;
            wdbdefs.ReadRecQWORD(dbrec, WDBID.WDB_DNS_CFG_CREDATE, ref file_time);
            m_txtCreationDate.Text = DateTime.FromFileTime((long)file_time).ToString();
            wdbdefs.ReadRecQWORD(dbrec, WDBID.WDB_DNS_CFG_MODDATE, ref file_time);
            m_txtLastModified.Text = DateTime.FromFileTime((long)file_time).ToString();
            m_txtComment.Text =       (string)dbrec.get_PropDat(WDBID.WDB_DNS_CFG_ADMNOTE);

            // Each entry is read as a 64-bit value and wrapped in CWdbIP; the Tag keeps that
            // object so GetFormSettings can write back the numeric value rather than parse the
            // text.
            IWDBCollection arr = (IWDBCollection)dbrec.get_PropDat(WDBID.WDB_DNS_LIST_DNSLIST);
            int count = arr.Count;
            ulong ip = 0;
            ListViewItem[] lvis = new ListViewItem[count];
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                wdbdefs.ReadQWORD(arr, (uint)i, ref ip);
                CWdbIP wdbip = new CWdbIP(ip, 0);
                ListViewItem lvi = new ListViewItem(wdbip.ToString());
                lvi.Tag = wdbip;
                lvis[j] = lvi;
                j++;
            }
            // Adding everything in one AddRange call fills the list in a single update.
            if (j > 0) m_lvCodes.Items.AddRange(lvis);
            lvis = null;
        }

        /// <summary>
        /// Reads the three selection fields, which OK sets from the combos; the modification time
        /// is stamped with the current local time as a file time.
        /// </summary>
        public void GetFormSettings(WDBRecClass dbrec)
        {
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_CFGENABLED, m_chkEnable.Checked);
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_PROVNAM, m_txtProvName.Text.Trim());
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_PROVZON, m_txtProvZone.Text.Trim());
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_THREATFTR, OperationItem.WDBOperationType);
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_THREATCLASSEX, SCLItem.SCLID);
            dbrec.set_PropDat(WDBID.WDB_DNS_LIST_LISTMATCH, MatchType.DnsMatchType);
            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_ADMNOTE, m_txtComment.Text);

            dbrec.set_PropDat(WDBID.WDB_DNS_CFG_MODDATE, (decimal)DateTime.Now.ToFileTime());
            // Index 0 is removed until the collection is empty, then the list is refilled in the
            // list view's current sorted order, so entries deleted in the dialog disappear from
            // the record.
            IWDBCollection arr = (IWDBCollection)dbrec.get_PropDat(WDBID.WDB_DNS_LIST_DNSLIST);
            while (arr.Count > 0) arr.Remove(0);
            foreach (ListViewItem lvi in m_lvCodes.Items)
            {
                CWdbIP ip = (CWdbIP)lvi.Tag;
                arr.Add((decimal)ip.IPComposite);
            }
        }

        /// <summary>
        /// The button fields are kept so that UpdateEnablement can toggle Edit and Remove and
        /// Dispose can release all three.
        /// </summary>
        private void InitializeToolbar()
        {
            m_toolbtnAdd = new XPToolBarButton("new_24x24.png", "Add", new EventHandler(this.toolbtnAddClick));
            m_utilitytoolbar.AddButton(m_toolbtnAdd);

            m_toolbtnRemove = new XPToolBarButton("remove_24x24.png", "Remove", new EventHandler(this.toolbtnRemoveClick));
            m_utilitytoolbar.AddButton(m_toolbtnRemove);

            m_utilitytoolbar.AddButton(new XPToolBarButton());

            m_toolbtnEdit = new XPToolBarButton("edit_24x24.png", "Edit", new EventHandler(this.toolbtnEditClick));
            m_utilitytoolbar.AddButton(m_toolbtnEdit);

            m_utilitytoolbar.AddButton(new XPToolBarButton());
        }
        /// <summary>
        /// Operation is chosen first because its handler adds or removes SCL entries, and the
        /// stored SCL can only be found after that layout is in place. Each handler is also called
        /// directly, since the selection may not change index and then no event fires.
        /// </summary>
        private void DNSListProviderForm_Load(object sender, EventArgs e)
        {
            this.Text = Res["Title"].Value;
            ResourceHelpers.SetTextFromResource(Res, this.Controls);

            if (OperationItem != null)
                foreach (COperationItem oi in m_cmbOperation.Items)
                    if (oi.WDBOperationType == OperationItem.WDBOperationType)
                    {
                        m_cmbOperation.SelectedItem = oi;
                        break;
                    }
            m_cmbOperation_SelectedIndexChanged(null, null);

            // If the stored SCL is not in the trimmed list (for example Blacklisted with
            // increment), no match is found and the choice made by the operation handler stays.
            if (SCLItem != null)
                foreach (CSCLItem si in m_cmbSCLChange.Items)
                    if (si.SCLID == SCLItem.SCLID)
                    {
                        m_cmbSCLChange.SelectedItem = si;
                        break;
                    }
            m_cmbSCLChange_SelectedIndexChanged(null, null);

            if (MatchType != null)
                foreach (CDNSMatchType ri in m_cmbRetCodes.Items)
                    if (ri.DnsMatchType == MatchType.DnsMatchType)
                    {
                        m_cmbRetCodes.SelectedItem = ri;
                        break;
                    }
            m_cmbRetCodes_SelectedIndexChanged(null, null);

            UpdateEnablement();
        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: name empty, name rejected by
        /// the callback, zone empty, zone rejected, zone format. Each failure opens the General tab
        /// and focuses the field only when the provider is enabled, since the fields are disabled
        /// otherwise.
        /// </summary>
        private bool IsValidConfig()
        {
            if (m_txtProvName.Text.Trim().Length == 0)
            {
                tabControl1.SelectedTab = m_tabGeneral;
                MsgBoxHlps.MsgBoxError(Res["errorProvName"].Value);
                if (m_chkEnable.Checked) m_txtProvName.Focus();
                return false;
            }
            else if (m_entrycheck != null && !m_entrycheck(WDBID.WDB_DNS_CFG_PROVNAM, m_txtProvName.Text.Trim(), m_entrydat))
            {
                tabControl1.SelectedTab = m_tabGeneral;
                MsgBoxHlps.MsgBoxError(Res["errorSameProvName"].Value);
                if (m_chkEnable.Checked) m_txtProvName.Focus();
                return false;
            }
            else if (m_txtProvZone.Text.Trim().Length == 0)
            {
                tabControl1.SelectedTab = m_tabGeneral;
                MsgBoxHlps.MsgBoxError(Res["errorProvZone"].Value);
                if (m_chkEnable.Checked) m_txtProvZone.Focus();
                return false;
            }
            else if (m_entrycheck != null && !m_entrycheck(WDBID.WDB_DNS_CFG_PROVZON, m_txtProvZone.Text.Trim(), m_entrydat))
            {
                tabControl1.SelectedTab = m_tabGeneral;
                MsgBoxHlps.MsgBoxError(Res["errorSameProvZone"].Value);
                if (m_chkEnable.Checked) m_txtProvZone.Focus();
                return false;
            }
            else
            {
                // The untrimmed zone goes to the validator, which may rewrite it; the rewritten
                // text is put back into the box, so OK and Test use the normalized zone.
                string zone = m_txtProvZone.Text;
                if (!DBMan.ValidateTextData("::DNSZONE::", ref zone))
                {
                    tabControl1.SelectedTab = m_tabGeneral;
                    if (m_chkEnable.Checked) m_txtProvZone.Focus();
                    return false;
                }
                else m_txtProvZone.Text = zone;
            }
            return true;
        }

        /// <summary>
        /// The combo selections are stored before validation, so the fields keep them even when
        /// validation fails and the dialog stays open.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            MatchType = (CDNSMatchType)m_cmbRetCodes.SelectedItem;
            OperationItem = (COperationItem)m_cmbOperation.SelectedItem;
            SCLItem = (CSCLItem)m_cmbSCLChange.SelectedItem;

            if (!IsValidConfig())
                return;
            else if (this.MatchType.DnsMatchType == WDBDnsMatch.wdb_match_code && m_lvCodes.Items.Count == 0)
            {
                tabControl1.SelectedTab = m_tabGeneral;
                MsgBoxHlps.MsgBoxError(Res["errorStatusCodes"].Value);
                if (m_chkEnable.Checked) m_lvCodes.Focus();
                return;
            }
            // OK has no DialogResult of its own, so the dialog only closes here, after all checks
            // have passed.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Each entered string goes through AddStatusCode. A duplicate returns the existing item
        /// and an invalid range returns null, so the new entries and duplicates end up selected and
        /// invalid ones are skipped.
        /// </summary>
        private void toolbtnAddClick(object sender, EventArgs e)
        {
            using (MultipleEntryForm form = new MultipleEntryForm("DNSStatusCodesForm", CheckEntryHandler))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                m_lvCodes.SelectedItems.Clear();
                foreach (string ip in form.Entries)
                {
                    ListViewItem lvi = AddStatusCode(ip);
                    if (lvi != null)
                        lvi.Selected = true;
                }
                m_lvCodes.Sort();
                m_lvCodes.Focus();
            }
        }
        /// <summary>
        /// Nothing happens without a selection or if the user declines the confirmation.
        /// </summary>
        private void toolbtnRemoveClick(object sender, EventArgs e)
        {
            if (m_lvCodes.SelectedItems.Count > 0)
            {
                if (MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value))
                    foreach (ListViewItem lvi in m_lvCodes.SelectedItems)
                        lvi.Remove();
            }
        }
        /// <summary>
        /// Label editing is switched on only for this one edit; AfterLabelEdit turns it off again,
        /// so a click alone cannot start an edit.
        /// </summary>
        private void toolbtnEditClick(object sender, EventArgs e)
        {
            if (m_lvCodes.SelectedItems.Count != 1)
                return;
            ListViewItem lvi = m_lvCodes.SelectedItems[0];
            m_lvCodes.LabelEdit = true;
            lvi.BeginEdit();
        }

        /// <summary>
        /// The text is passed by reference, so the validator can normalize the entry in place.
        /// </summary>
        private bool CheckEntryHandler(ref string sentry)
        {
            return DBMan.ValidateTextData("::IPRANGE::", ref sentry);
        }

        /// <summary>
        /// The duplicate check compares the entered string, ignoring case, with each item's
        /// displayed text. ValidateGeneral returns 0 on success and gives back both the normalized
        /// text shown in the list and the numeric value stored in the Tag.
        /// </summary>
        private ListViewItem AddStatusCode(string sIP)
        {
            foreach (ListViewItem lvi in m_lvCodes.Items)
                if (string.Compare(lvi.Text, sIP, true) == 0)
                    return lvi;
            string strip = "";
            ulong uip = 0;
            if (wdbdefs.ValidateGeneral(WDBValidType.IpRange, sIP, ref strip, 1, ref uip) != 0)
                return null;
            ListViewItem newlvi = m_lvCodes.Items.Add(strip);
            newlvi.Tag = new CWdbIP(uip, 0);
            return newlvi;
        }
        /// <summary>
        /// Returns null if another item already shows this text; the edited item is excluded, so
        /// re-entering its own text is accepted.
        /// </summary>
        private ListViewItem EditStatusCode(ListViewItem lvi, string str)
        {
            foreach (ListViewItem _lvi in m_lvCodes.Items)
                if (string.Compare(_lvi.Text, str, true) == 0 && _lvi != lvi)
                    return null;
            lvi.Text = str;
            return lvi;
        }

        /// <summary>
        /// "Set value" (index 1) shows the full SCL list; increment or decrement trims it to 1 to
        /// 9. A count of 9 means the list is trimmed, and a larger count means it is full, so
        /// repeated calls are harmless.
        /// </summary>
        private void m_cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            CSCLItem osclitem = (CSCLItem)m_cmbSCLChange.SelectedItem;
            if (m_cmbOperation.SelectedIndex == 1)
            {
                if (m_cmbSCLChange.Items.Count == 9)
                {
                    if (m_at == DnsActTypes.Block)
                        m_cmbSCLChange.Items.Add(new CSCLItem(                            Res["strBlacklisted"].Value, WDBCONST.SCL_BLACKLISTED));
                    else
                    {
                        m_cmbSCLChange.Items.Insert(0, new CSCLItem(               "0",           0));
                        m_cmbSCLChange.Items.Insert(0, new CSCLItem(Res["strWhitelisted"].Value, WDBCONST.SCL_WHITELISTED));
                    }
                }
            }
            else
            {
                // Example: Block with 10 entries loses index 9 (Blacklisted); non-Block with 11
                // entries loses Whitelisted and 0 from the front.
                if (m_cmbSCLChange.Items.Count > 9)
                {
                    if (m_at == DnsActTypes.Block)
                        m_cmbSCLChange.Items.RemoveAt(9);
                    else
                    {
                        m_cmbSCLChange.Items.RemoveAt(0);
                        m_cmbSCLChange.Items.RemoveAt(0);
                    }
                }
            }
            // The previous choice is restored when it is still present; if it was removed nothing
            // is selected, and the first entry is chosen.
            if (osclitem != null) m_cmbSCLChange.SelectedItem = osclitem;
            if (m_cmbSCLChange.SelectedItem == null) m_cmbSCLChange.SelectedIndex = 0;
        }
        private void m_cmbSCLChange_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void m_cmbRetCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEnablement();
        }
        private void m_chkEnable_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnablement();
        }
        /// <summary>
        /// CancelEdit stops the ListView from applying the typed text itself. The text is applied
        /// only through EditStatusCode after both checks, and invalid input silently reverts. A
        /// null label means the edit was cancelled with no change.
        /// </summary>
        private void m_lvCodes_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            m_lvCodes.LabelEdit = false;
            if (e.Label == null)
                return;
            string str = e.Label;
            e.CancelEdit = true;
            if (!CheckEntryHandler(ref str))
                return;
            string strip = "";
            ulong uip = 0;
            if (wdbdefs.ValidateGeneral(WDBValidType.IpRange, str, ref strip, 1, ref uip) != 0)
                return;
            if (EditStatusCode(m_lvCodes.Items[e.Item], str) == null)
            {
                MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
                return;
            }
            // The Tag is refreshed with the newly parsed value, because GetFormSettings saves the
            // Tag and not the text.
            m_lvCodes.Items[e.Item].Tag = new CWdbIP(uip, 0);
            m_lvCodes.Sort();
        }
        /// <summary>
        /// The sorter is the comparer set in the constructor; only the clicked column index changes
        /// before the list is re-sorted.
        /// </summary>
        private void m_lvCodes_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ListViewItemComparer c = (ListViewItemComparer)m_lvCodes.ListViewItemSorter;
            c.Column = e.Column;
            m_lvCodes.Sort();
        }
        private void m_lvCodes_DoubleClick(object sender, EventArgs e)
        {
            toolbtnEditClick(sender, e);
        }
        /// <summary>
        /// F2 without modifiers and Enter both start an edit, and Delete removes the selection
        /// after confirmation.
        /// </summary>
        private void m_lvCodes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift)
            {
                toolbtnEditClick(null, null);
            }
            else if (e.KeyCode == Keys.Return)
            {
                toolbtnEditClick(null, null);
            }
            else if (e.KeyCode == Keys.Delete)
            {
                toolbtnRemoveClick(null, null);
            }
        }
        private void m_lvCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEnablement();
        }
        /// <summary>
        /// Example: with the provider enabled and "match these codes" selected, the list and
        /// toolbar are on; Edit then needs exactly one selected item, and Remove needs at least
        /// one.
        /// </summary>
        private void UpdateEnablement()
        {
            m_lblProvName.Enabled = m_lblProvZone.Enabled = m_lblOperation.Enabled = m_lblSCLChange.Enabled = m_lblReturnCode.Enabled = m_chkEnable.Checked;
            m_txtProvName.Enabled = m_txtProvZone.Enabled = m_cmbOperation.Enabled = m_cmbSCLChange.Enabled = m_cmbRetCodes.Enabled = m_chkEnable.Checked;

            m_btnTest.Enabled = m_chkEnable.Checked;

            m_lvCodes.Enabled = m_utilitytoolbar.Enabled = m_chkEnable.Checked && m_cmbRetCodes.SelectedIndex != 0;       //enable the toolbar only for custom codes

            m_toolbtnEdit.Enabled = m_utilitytoolbar.Enabled && m_lvCodes.SelectedItems.Count == 1;
            m_toolbtnRemove.Enabled = m_utilitytoolbar.Enabled && m_lvCodes.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Collects IPv4 DNS server addresses from the main configuration. A provided list is taken
        /// as stored; otherwise the supported adapters are scanned, only the configured adapter is
        /// used for the active-adapter source, and duplicates are skipped.
        /// </summary>
        private bool InitTestDNSList()
        {
            List<uint> hostipaddrs = new List<uint>();
            WDBDnsSrc dnssrc = (WDBDnsSrc)(int)DBMan.MainCfg[WDBID.IMFCFG_CPTDNSLKUPSET].get_PropDat(WDBID.WDB_ADVCFG4_DNS_SRC);
            string dnsadptid = (string)DBMan.MainCfg[WDBID.IMFCFG_CPTDNSLKUPSET].get_PropDat(WDBID.WDB_ADVCFG4_DNS_ADPTID);
            IWDBCollection dnsiplist = (IWDBCollection)DBMan.MainCfg[WDBID.IMFCFG_CPTDNSLKUPSET].get_PropDat(WDBID.WDB_ADVCFG4_DNS_IPV4);
            if (dnssrc == WDBDnsSrc.wdb_provided_list)
            {
                foreach (int uip in dnsiplist)
                    hostipaddrs.Add((uint)uip);
            }
            else
            {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adap in adapters)
                {
                    if (!CAdapterInfo.IsSupported(adap))
                        continue;
                    CAdapterInfo ainfo = new CAdapterInfo(adap);
                    if (dnssrc == WDBDnsSrc.wdb_active_adaptor && string.Compare(ainfo.AdapterId, dnsadptid, true) != 0)
                        continue;
                    foreach (IPAddress ip in ainfo.DNSIPs)
                    {
                        uint ip4 = CWdbIP.IP2UINT(ip);
                        if (!hostipaddrs.Contains(ip4))
                            hostipaddrs.Add(ip4);
                    }
                }
            }
            // An empty set shows an error and returns false, and the test list is left as it was.
            if (hostipaddrs.Count == 0)
            {
                MsgBoxHlps.MsgBoxError(Res["errorCheckDNSCfg"].Value);
                return false;
            }
            // The test server list is cleared before it is refilled, so no servers from an earlier
            // test remain.
            wdbdefs.HrTestClearDNS();
            foreach (uint ip in hostipaddrs)
                wdbdefs.HrTestAddDNS_HOST(ip);
            return true;
        }

        /// <summary>
        /// Validation runs first and may normalize the zone text passed to the test form; the form
        /// opens only if servers were loaded.
        /// </summary>
        private void m_btnTest_Click(object sender, EventArgs e)
        {
            if (IsValidConfig())
            {
                if (InitTestDNSList())
                    using (UIDNSListTest form = new UIDNSListTest(DnsListType, m_txtProvZone.Text))
                        form.ShowDialog();
            }
        }

        /// <summary>
        /// The toolbar buttons are created in code rather than through components, so they are
        /// disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (m_toolbtnAdd != null)
                    m_toolbtnAdd.Dispose();
                if (m_toolbtnRemove != null)
                    m_toolbtnRemove.Dispose();
                if (m_toolbtnEdit != null)
                    m_toolbtnEdit.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel carries DialogResult.Cancel and is the form's CancelButton, so Escape closes the
        /// dialog without validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.m_tabGeneral = new System.Windows.Forms.TabPage();
            this.m_btnTest = new System.Windows.Forms.Button();
            this.m_lvCodes = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
            this.m_cmbRetCodes = new System.Windows.Forms.ComboBox();
            this.m_lblReturnCode = new System.Windows.Forms.Label();
            this.m_cmbSCLChange = new System.Windows.Forms.ComboBox();
            this.m_cmbOperation = new System.Windows.Forms.ComboBox();
            this.m_lblOperation = new System.Windows.Forms.Label();
            this.m_lblSCLChange = new System.Windows.Forms.Label();
            this.m_txtProvZone = new System.Windows.Forms.TextBox();
            this.m_lblProvZone = new System.Windows.Forms.Label();
            this.m_txtProvName = new System.Windows.Forms.TextBox();
            this.m_lblProvName = new System.Windows.Forms.Label();
            this.m_chkEnable = new System.Windows.Forms.CheckBox();
            this.m_tabDetails = new System.Windows.Forms.TabPage();
            this.m_txtLastModified = new System.Windows.Forms.TextBox();
            this.m_txtCreationDate = new System.Windows.Forms.TextBox();
            this.m_txtComment = new System.Windows.Forms.TextBox();
            this.m_lblAdminNote = new System.Windows.Forms.Label();
            this.m_lblLastModified = new System.Windows.Forms.Label();
            this.m_lblCreationDate = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.m_tabGeneral.SuspendLayout();
            this.m_tabDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(401, 397);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 2;
            this.m_btnCancel.Text = "btnCancel";
            // 
            // m_btnOK
            // 
            this.m_btnOK.Location = new System.Drawing.Point(321, 397);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnOK.TabIndex = 1;
            this.m_btnOK.Text = "btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.m_tabGeneral);
            this.tabControl1.Controls.Add(this.m_tabDetails);
            this.tabControl1.ItemSize = new System.Drawing.Size(64, 18);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(472, 383);
            this.tabControl1.TabIndex = 0;
            // 
            // m_tabGeneral
            // 
            this.m_tabGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.m_tabGeneral.Controls.Add(this.m_btnTest);
            this.m_tabGeneral.Controls.Add(this.m_lvCodes);
            this.m_tabGeneral.Controls.Add(this.m_utilitytoolbar);
            this.m_tabGeneral.Controls.Add(this.m_cmbRetCodes);
            this.m_tabGeneral.Controls.Add(this.m_lblReturnCode);
            this.m_tabGeneral.Controls.Add(this.m_cmbSCLChange);
            this.m_tabGeneral.Controls.Add(this.m_cmbOperation);
            this.m_tabGeneral.Controls.Add(this.m_lblOperation);
            this.m_tabGeneral.Controls.Add(this.m_lblSCLChange);
            this.m_tabGeneral.Controls.Add(this.m_txtProvZone);
            this.m_tabGeneral.Controls.Add(this.m_lblProvZone);
            this.m_tabGeneral.Controls.Add(this.m_txtProvName);
            this.m_tabGeneral.Controls.Add(this.m_lblProvName);
            this.m_tabGeneral.Controls.Add(this.m_chkEnable);
            this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.m_tabGeneral.Name = "m_tabGeneral";
            this.m_tabGeneral.Size = new System.Drawing.Size(464, 357);
            this.m_tabGeneral.TabIndex = 0;
            this.m_tabGeneral.Text = "tabGeneral";
            // 
            // m_btnTest
            // 
            this.m_btnTest.Location = new System.Drawing.Point(363, 15);
            this.m_btnTest.Name = "m_btnTest";
            this.m_btnTest.Size = new System.Drawing.Size(75, 23);
            this.m_btnTest.TabIndex = 1;
            this.m_btnTest.Text = "btnTest";
            this.m_btnTest.UseVisualStyleBackColor = true;
            this.m_btnTest.Click += new System.EventHandler(this.m_btnTest_Click);
            // 
            // m_lvCodes
            // 
            this.m_lvCodes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_lvCodes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_lvCodes.FullRowSelect = true;
            this.m_lvCodes.HideSelection = false;
            this.m_lvCodes.Location = new System.Drawing.Point(0, 263);
            this.m_lvCodes.Name = "m_lvCodes";
            this.m_lvCodes.Size = new System.Drawing.Size(464, 94);
            this.m_lvCodes.TabIndex = 13;
            this.m_lvCodes.UseCompatibleStateImageBehavior = false;
            this.m_lvCodes.View = System.Windows.Forms.View.Details;
            this.m_lvCodes.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvCodes_AfterLabelEdit);
            this.m_lvCodes.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvCodes_ColumnClick);
            this.m_lvCodes.SelectedIndexChanged += new System.EventHandler(this.m_lvCodes_SelectedIndexChanged);
            this.m_lvCodes.DoubleClick += new System.EventHandler(this.m_lvCodes_DoubleClick);
            this.m_lvCodes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvCodes_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 430;
            // 
            // m_utilitytoolbar
            // 
            this.m_utilitytoolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_utilitytoolbar.BackColor2 = System.Drawing.SystemColors.Control;
            this.m_utilitytoolbar.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_utilitytoolbar.BorderFixedSingle = false;
            this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
            this.m_utilitytoolbar.Location = new System.Drawing.Point(0, 226);
            this.m_utilitytoolbar.Name = "m_utilitytoolbar";
            this.m_utilitytoolbar.Size = new System.Drawing.Size(464, 34);
            this.m_utilitytoolbar.TabIndex = 12;
            this.m_utilitytoolbar.UniformWidth = false;
            this.m_utilitytoolbar.Vertical = false;
            this.m_utilitytoolbar.WrapButtons = false;
            // 
            // m_cmbRetCodes
            // 
            this.m_cmbRetCodes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbRetCodes.FormattingEnabled = true;
            this.m_cmbRetCodes.Location = new System.Drawing.Point(33, 197);
            this.m_cmbRetCodes.Name = "m_cmbRetCodes";
            this.m_cmbRetCodes.Size = new System.Drawing.Size(253, 21);
            this.m_cmbRetCodes.TabIndex = 11;
            this.m_cmbRetCodes.SelectedIndexChanged += new System.EventHandler(this.m_cmbRetCodes_SelectedIndexChanged);
            // 
            // m_lblReturnCode
            // 
            this.m_lblReturnCode.Location = new System.Drawing.Point(30, 179);
            this.m_lblReturnCode.Name = "m_lblReturnCode";
            this.m_lblReturnCode.Size = new System.Drawing.Size(256, 19);
            this.m_lblReturnCode.TabIndex = 10;
            this.m_lblReturnCode.Text = "lblReturnCode";
            this.m_lblReturnCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_cmbSCLChange
            // 
            this.m_cmbSCLChange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbSCLChange.ItemHeight = 13;
            this.m_cmbSCLChange.Location = new System.Drawing.Point(294, 152);
            this.m_cmbSCLChange.MaxDropDownItems = 16;
            this.m_cmbSCLChange.Name = "m_cmbSCLChange";
            this.m_cmbSCLChange.Size = new System.Drawing.Size(144, 21);
            this.m_cmbSCLChange.TabIndex = 9;
            this.m_cmbSCLChange.SelectedIndexChanged += new System.EventHandler(this.m_cmbSCLChange_SelectedIndexChanged);
            // 
            // m_cmbOperation
            // 
            this.m_cmbOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbOperation.ItemHeight = 13;
            this.m_cmbOperation.Location = new System.Drawing.Point(33, 152);
            this.m_cmbOperation.MaxDropDownItems = 16;
            this.m_cmbOperation.Name = "m_cmbOperation";
            this.m_cmbOperation.Size = new System.Drawing.Size(253, 21);
            this.m_cmbOperation.TabIndex = 7;
            this.m_cmbOperation.SelectedIndexChanged += new System.EventHandler(this.m_cmbOperation_SelectedIndexChanged);
            // 
            // m_lblOperation
            // 
            this.m_lblOperation.Location = new System.Drawing.Point(30, 134);
            this.m_lblOperation.Name = "m_lblOperation";
            this.m_lblOperation.Size = new System.Drawing.Size(256, 19);
            this.m_lblOperation.TabIndex = 6;
            this.m_lblOperation.Text = "lblOperation";
            this.m_lblOperation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblSCLChange
            // 
            this.m_lblSCLChange.Location = new System.Drawing.Point(294, 134);
            this.m_lblSCLChange.Name = "m_lblSCLChange";
            this.m_lblSCLChange.Size = new System.Drawing.Size(144, 19);
            this.m_lblSCLChange.TabIndex = 8;
            this.m_lblSCLChange.Text = "lblSCLChange";
            this.m_lblSCLChange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_txtProvZone
            // 
            this.m_txtProvZone.Location = new System.Drawing.Point(33, 107);
            this.m_txtProvZone.Name = "m_txtProvZone";
            this.m_txtProvZone.Size = new System.Drawing.Size(253, 20);
            this.m_txtProvZone.TabIndex = 5;
            // 
            // m_lblProvZone
            // 
            this.m_lblProvZone.Location = new System.Drawing.Point(30, 89);
            this.m_lblProvZone.Name = "m_lblProvZone";
            this.m_lblProvZone.Size = new System.Drawing.Size(256, 19);
            this.m_lblProvZone.TabIndex = 4;
            this.m_lblProvZone.Text = "lblProvZone";
            this.m_lblProvZone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_txtProvName
            // 
            this.m_txtProvName.Location = new System.Drawing.Point(33, 62);
            this.m_txtProvName.Name = "m_txtProvName";
            this.m_txtProvName.Size = new System.Drawing.Size(253, 20);
            this.m_txtProvName.TabIndex = 3;
            // 
            // m_lblProvName
            // 
            this.m_lblProvName.Location = new System.Drawing.Point(30, 44);
            this.m_lblProvName.Name = "m_lblProvName";
            this.m_lblProvName.Size = new System.Drawing.Size(256, 19);
            this.m_lblProvName.TabIndex = 2;
            this.m_lblProvName.Text = "lblProvName";
            this.m_lblProvName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_chkEnable
            // 
            this.m_chkEnable.AutoSize = true;
            this.m_chkEnable.Location = new System.Drawing.Point(19, 15);
            this.m_chkEnable.Name = "m_chkEnable";
            this.m_chkEnable.Size = new System.Drawing.Size(77, 17);
            this.m_chkEnable.TabIndex = 0;
            this.m_chkEnable.Text = "chkEnable";
            this.m_chkEnable.UseVisualStyleBackColor = true;
            this.m_chkEnable.CheckedChanged += new System.EventHandler(this.m_chkEnable_CheckedChanged);
            // 
            // m_tabDetails
            // 
            this.m_tabDetails.BackColor = System.Drawing.SystemColors.Control;
            this.m_tabDetails.Controls.Add(this.m_txtLastModified);
            this.m_tabDetails.Controls.Add(this.m_txtCreationDate);
            this.m_tabDetails.Controls.Add(this.m_txtComment);
            this.m_tabDetails.Controls.Add(this.m_lblAdminNote);
            this.m_tabDetails.Controls.Add(this.m_lblLastModified);
            this.m_tabDetails.Controls.Add(this.m_lblCreationDate);
            this.m_tabDetails.Location = new System.Drawing.Point(4, 22);
            this.m_tabDetails.Name = "m_tabDetails";
            this.m_tabDetails.Size = new System.Drawing.Size(464, 357);
            this.m_tabDetails.TabIndex = 1;
            this.m_tabDetails.Text = "tabDetails";
            // 
            // m_txtLastModified
            // 
            this.m_txtLastModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLastModified.Location = new System.Drawing.Point(32, 56);
            this.m_txtLastModified.Name = "m_txtLastModified";
            this.m_txtLastModified.ReadOnly = true;
            this.m_txtLastModified.Size = new System.Drawing.Size(360, 13);
            this.m_txtLastModified.TabIndex = 11;
            // 
            // m_txtCreationDate
            // 
            this.m_txtCreationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtCreationDate.Location = new System.Drawing.Point(32, 24);
            this.m_txtCreationDate.Name = "m_txtCreationDate";
            this.m_txtCreationDate.ReadOnly = true;
            this.m_txtCreationDate.Size = new System.Drawing.Size(360, 13);
            this.m_txtCreationDate.TabIndex = 10;
            // 
            // m_txtComment
            // 
            this.m_txtComment.Location = new System.Drawing.Point(16, 88);
            this.m_txtComment.Multiline = true;
            this.m_txtComment.Name = "m_txtComment";
            this.m_txtComment.Size = new System.Drawing.Size(436, 257);
            this.m_txtComment.TabIndex = 9;
            // 
            // m_lblAdminNote
            // 
            this.m_lblAdminNote.Location = new System.Drawing.Point(8, 72);
            this.m_lblAdminNote.Name = "m_lblAdminNote";
            this.m_lblAdminNote.Size = new System.Drawing.Size(432, 16);
            this.m_lblAdminNote.TabIndex = 8;
            this.m_lblAdminNote.Text = "lblAdminNote";
            this.m_lblAdminNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblLastModified
            // 
            this.m_lblLastModified.Location = new System.Drawing.Point(8, 40);
            this.m_lblLastModified.Name = "m_lblLastModified";
            this.m_lblLastModified.Size = new System.Drawing.Size(432, 16);
            this.m_lblLastModified.TabIndex = 7;
            this.m_lblLastModified.Text = "lblLastModified";
            this.m_lblLastModified.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblCreationDate
            // 
            this.m_lblCreationDate.Location = new System.Drawing.Point(8, 8);
            this.m_lblCreationDate.Name = "m_lblCreationDate";
            this.m_lblCreationDate.Size = new System.Drawing.Size(432, 16);
            this.m_lblCreationDate.TabIndex = 6;
            this.m_lblCreationDate.Text = "lblCreationDate";
            this.m_lblCreationDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DNSListProviderForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(490, 432);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DNSListProviderForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DNSListProviderForm";
            this.Load += new System.EventHandler(this.DNSListProviderForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.m_tabGeneral.ResumeLayout(false);
            this.m_tabGeneral.PerformLayout();
            this.m_tabDetails.ResumeLayout(false);
            this.m_tabDetails.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
