/*
 * Shows one kind of DNS list entry from the main configuration in an editable list, as one page of
 * the main window. The entry kind comes from the action and list type passed to the constructor,
 * and WdbListType maps them to the record type code. OnActivate copies the matching records into
 * the list, with each row's Tag holding its record. Add, Edit and Remove change only those
 * in-memory records and set m_modified. OnDeactivate then writes them back by deleting every
 * stored record of this kind and appending each row's record in list order.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using wdbnet20;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormDNSList.
	/// </summary>
	public class UIFormDNSList : System.Windows.Forms.Form, IUIForm
	{
		private PictureBox m_imglargeWL;
		private PictureBox m_imglargeBL;
		private Panel m_mainpanel;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private XPToolBarButton m_toolbtnAdd;
		private XPToolBarButton m_toolbtnRemove;
		private XPToolBarButton m_toolbtnEdit;
		private XPToolBar m_utilitytoolbar;
		private ListView m_lvitems;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Action and list type are fixed at construction; together they select the record type
		/// code, the string section name and the large image.
		/// </summary>
		private DnsActTypes m_at;
		private DnsListTypes m_lt;
		private string m_sresname;
		private IniSection m_res;
		/// <summary>
		/// Set by any add, edit or remove, cleared by OnActivate; OnDeactivate rewrites the stored
		/// records only when it is true.
		/// </summary>
		private bool m_modified;

		public DnsActTypes ActionType { get { return m_at; } }
		public DnsListTypes DnsListType { get { return m_lt; } }
		/// <summary>
		/// Accept overrides the list type: Accept with any list type gives BI; Block with IPs gives
		/// IP; Block with any other list type gives DNSRev.
		/// </summary>
		public WDBDnsListTyp WdbListType
		{
			get
			{
				if (m_at == DnsActTypes.Accept)
					return WDBDnsListTyp.wdbDnsListTypBI;
				if (m_lt == DnsListTypes.IPs)
					return WDBDnsListTyp.wdbDnsListTypIP;

				return WDBDnsListTyp.wdbDnsListTypDNSRev;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="at">ActionType</param>
		/// <param name="lt">DnsListType</param>
		public UIFormDNSList(DnsActTypes at, DnsListTypes lt)
		{
			m_at = at;
			m_lt = lt;
			// Key of the localized string section, also used to save list view state, e.g. Accept
			// with IPs gives "UIFormDNSListAcceptIPs".
			m_sresname = string.Format("UIFormDNSList{0}{1}", ActionType.ToString(), DnsListType.ToString());

			InitializeComponent();
			// Must follow InitializeComponent, which creates the toolbar the buttons are added to.
			InitializeToolbar();
			// The column click handler casts this sorter back to ListViewItemComparer, so it must
			// stay of that type.
			m_lvitems.ListViewItemSorter = new ListViewItemComparer();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();

				// The toolbar buttons are built in InitializeToolbar and never added to
				// components, so they are disposed here by hand.
				if (m_toolbtnAdd != null) m_toolbtnAdd.Dispose();
				if (m_toolbtnRemove != null) m_toolbtnRemove.Dispose();
				if (m_toolbtnEdit != null) m_toolbtnEdit.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_imglargeBL = new System.Windows.Forms.PictureBox();
			this.m_imglargeWL = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lvitems = new System.Windows.Forms.ListView();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeBL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeWL)).BeginInit();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglargeBL
			// 
			this.m_imglargeBL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglargeBL.Image = global::TalriTia.Properties.Resources.dnsbl_icon;
			this.m_imglargeBL.Location = new System.Drawing.Point(68, 321);
			this.m_imglargeBL.Name = "m_imglargeBL";
			this.m_imglargeBL.Size = new System.Drawing.Size(50, 50);
			this.m_imglargeBL.TabIndex = 1;
			this.m_imglargeBL.TabStop = false;
			// 
			// m_imglargeWL
			// 
			this.m_imglargeWL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglargeWL.Image = global::TalriTia.Properties.Resources.dnswl_icon;
			this.m_imglargeWL.Location = new System.Drawing.Point(12, 321);
			this.m_imglargeWL.Name = "m_imglargeWL";
			this.m_imglargeWL.Size = new System.Drawing.Size(50, 50);
			this.m_imglargeWL.TabIndex = 0;
			this.m_imglargeWL.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lvitems);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(504, 288);
			this.m_mainpanel.TabIndex = 2;
			// 
			// m_lvitems
			// 
			this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2,
																						this.columnHeader3,
																						this.columnHeader4});
			this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvitems.FullRowSelect = true;
			this.m_lvitems.HideSelection = false;
			this.m_lvitems.Location = new System.Drawing.Point(0, 34);
			this.m_lvitems.Name = "m_lvitems";
			this.m_lvitems.Size = new System.Drawing.Size(504, 254);
			this.m_lvitems.TabIndex = 3;
			this.m_lvitems.UseCompatibleStateImageBehavior = false;
			this.m_lvitems.View = System.Windows.Forms.View.Details;
			this.m_lvitems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvitems_ColumnClick);
			this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
			this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
			this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
			// 
			// m_utilitytoolbar
			// 
			this.m_utilitytoolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.m_utilitytoolbar.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_utilitytoolbar.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_utilitytoolbar.BorderFixedSingle = false;
			this.m_utilitytoolbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
			this.m_utilitytoolbar.Location = new System.Drawing.Point(0, 0);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(504, 34);
			this.m_utilitytoolbar.TabIndex = 2;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 90;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 90;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Width = 90;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Width = 90;
			// 
			// UIFormDNSList
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(552, 383);
			this.Controls.Add(this.m_mainpanel);
			this.Controls.Add(this.m_imglargeBL);
			this.Controls.Add(this.m_imglargeWL);
			this.Name = "UIFormDNSList";
			this.Text = "UIFormDNSList";
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeBL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_imglargeWL)).EndInit();
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region IUIForm Members

		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				// Looked up on first use and cached for the life of the form.
				if (m_res == null)
					m_res = IniConfig.FormStrings[m_sresname];

				return m_res;
			}
		}

		public string Title { get { return Res["Title"].Value; } }
		public string Description { get { return Res["Description"].Value; } }

		public Image LargeImage 
		{ 
			get
			{
				if (ActionType == DnsActTypes.Block)
					return m_imglargeBL.Image;
				else
					return m_imglargeWL.Image;
			}
		}
		
		/// <summary>
		/// Main form panel
		/// </summary>
		public Control MainPanel { get { return m_mainpanel; } }

		/// <summary>
		/// Main UI panel has been activated (so, repopulate it)
		/// </summary>
		public bool OnActivate()
		{
			// Reloading from the configuration discards any unsaved edits, so the flag starts
			// clear.
			m_modified = false;

			ArrayList al = GetProviderList();

			m_lvitems.Items.Clear();
			foreach (WDBRecClass r in al)
				AddItem(r);
			// The list was just cleared and has no selection, so this disables Edit and Remove.
			m_lvitems_SelectedIndexChanged(null, null);

			return true;
		}

		public bool OnDeactivate()
		{
			if (m_modified)
			{
				// Re-reads the stored records of this kind so that every one can be deleted,
				// including those removed from the list. Deleting before appending keeps the kept
				// entries from being stored twice.
				ArrayList al = GetProviderList();
				foreach (WDBRecClass r in al)
					DBMan.MainCfg.DeleteRecord(r);

				foreach (ListViewItem lvi in m_lvitems.Items)
					DBMan.MainCfg.WDB.Append((WDBRecClass)lvi.Tag);
			}

			// State is saved whether or not anything changed.
			ListViewStatePersist.SaveState(m_sresname, m_lvitems);
			return true;
		}

		/// <summary>
		/// From IUIForm
		/// </summary>
		public void OnAttach()
		{
			ListViewStatePersist.LoadState(m_sresname, m_lvitems);
		}

		#endregion

		private void InitializeToolbar()
		{
			m_toolbtnAdd = new XPToolBarButton("new_24x24.png", "Add", new EventHandler(toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png", "Remove", new EventHandler(toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnEdit = new XPToolBarButton("edit_24x24.png", "Edit", new EventHandler(toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new XPToolBarButton());
		}

		public ArrayList GetProviderList()
		{
			ArrayList wlist = new ArrayList();

			//  Grab all of the lists of this type.
			WDBRecClass cfgrec = new WDBRecClass();

			try
			{
				// cfgrec is reused as the read buffer for every record, so each match is copied
				// into its own object before it is kept. If ReadFirst throws, the outer catch
				// returns an empty list.
				DBMan.MainCfg.WDB.ReadFirst(cfgrec, WDBID.WDBIDDNSBLLIST, 0);
				while (true)
				{
					// Records of every DNS list kind are stored under one type, so they are
					// filtered by their list type field.
					WDBDnsListTyp tt = (WDBDnsListTyp)cfgrec.get_PropDat(WDBID.WDBIDDNSBLLISTTYP);

					if (tt == WdbListType)
					{
						WDBRecClass cfgrec2 = new WDBRecClass();
						cfgrec2.Copy(cfgrec);
						wlist.Add(cfgrec2);
					}

					try
					{
						DBMan.MainCfg.WDB.ReadNext(cfgrec, WDBID.WDBIDDNSBLLIST);
					}
					catch
					{
						// A failing ReadNext is the only way out of the loop.
						break;
					}
				}
			}
			catch (Exception)
			{
			}
			return wlist;
		}

		private ListViewItem AddItem(WDBRecClass dbrec)
		{
			// Four empty strings create the text column and three subitems, so UpdateRule can set
			// SubItems[1] to [3].
			ListViewItem lvi = m_lvitems.Items.Add(new ListViewItem(new string[4], 0));
			UpdateRule(lvi, dbrec);

			return lvi;
		}

		/// <summary>
		/// Columns are: list name, on/off state, operation, and value. The record goes in Tag so
		/// that edits, duplicate checks and OnDeactivate can reach it.
		/// </summary>
		private void UpdateRule(ListViewItem lvi, WDBRecClass dbrec)
		{
			lvi.Text = (string)dbrec.get_PropDat(WDBID.WDBIDDNSBLLISTDNSBL);

			lvi.SubItems[1].Text = (bool)dbrec.get_PropDat(WDBID.WDBIDDNSBLLISTENABLED) ? Res["statOn"].Value : Res["statOff"].Value;

			WDBOperationType optype = (WDBOperationType)dbrec.get_PropDat(WDBID.WDBIDDNSBLLISTOPERATION);
			switch (optype)
			{
				case WDBOperationType.WDBOperationTypeSetVal:
					lvi.SubItems[2].Text = Res["operSetVal"].Value;
					break;
				case WDBOperationType.WDBOperationTypeDecrementBy:
					lvi.SubItems[2].Text = Res["operDecrementBy"].Value;
					break;
				case WDBOperationType.WDBOperationTypeIncrementBy:
					lvi.SubItems[2].Text = Res["operIncrementBy"].Value;
					break;
				default:
					// Any operation with no string of its own is shown as "???".
					lvi.SubItems[2].Text = "???";
					break;
			}

			int ivalue = (int)dbrec.get_PropDat(WDBID.WDBIDDNSBLLISTVALUE);
			lvi.SubItems[3].Text = SCL2String(ivalue);

			lvi.Tag = dbrec;
		}

		public string SCL2String(int sclid)
		{
			if (sclid == WDBCONST.SCL_UNPROCESSED)
				return Res["strUnprocessed"].Value;

			if (sclid == WDBCONST.SCL_WHITELISTED)
				return Res["strWhitelisted"].Value;

			if (sclid == WDBCONST.SCL_BLACKLISTED)
				return Res["strBlacklisted"].Value;
			
			// Values other than the three named constants are shown as the plain number, e.g. 5
			// becomes "5".
			return sclid.ToString();
		}

		#region Toolbar and other element handlers
		private void toolbtnAddClick(object sender, EventArgs e)
		{
			// New entries default to setting the value: whitelisted for Accept pages, blacklisted
			// for Block pages, with created and modified times as FILETIME values.
			WDBRecClass dbrec = new WDBRecClass();
			dbrec.SetType(WDBID.WDBIDDNSBLLIST);
			dbrec.set_PropDat(WDBID.WDBIDDNSBLLISTTYP, WdbListType);
			dbrec.set_PropDat(WDBID.WDBIDDNSBLLISTOPERATION, WDBOperationType.WDBOperationTypeSetVal);
			dbrec.set_PropDat(WDBID.WDBIDDNSBLLISTVALUE, ActionType == DnsActTypes.Accept ? WDBCONST.SCL_WHITELISTED : WDBCONST.SCL_BLACKLISTED);
			dbrec.set_PropDat(WDBID.WDBIDDNSBLLISTCREATED, (decimal)DateTime.Now.ToFileTime());
			dbrec.set_PropDat(WDBID.WDBIDDNSBLLISTMODIFIED, (decimal)DateTime.Now.ToFileTime());

			// -1 makes the duplicate check compare against every row. If the dialog is cancelled,
			// nothing is added.
			if (!EditEntry(dbrec, -1))
				return;

			m_lvitems.SelectedItems.Clear();
			AddItem(dbrec).Selected = true;
			m_lvitems.Sort();
			m_lvitems.Focus();
		}

		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			if (m_lvitems.SelectedItems.Count <= 0)
				return;

			if (!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value))
				return;

			// Only the rows are removed. The stored records change in OnDeactivate, which
			// m_modified triggers.
			foreach (ListViewItem lvi in m_lvitems.SelectedItems)
			{
				lvi.Remove();

				m_modified = true;
				MainForm.Modified();
			}
		}

		private void toolbtnEditClick(object sender, EventArgs e)
		{
			if (m_lvitems.SelectedItems.Count != 1)
				return;

			ListViewItem lvi = m_lvitems.SelectedItems[0];
			WDBRecClass dbrec = (WDBRecClass)lvi.Tag;

			// The row's own index is passed so the duplicate check skips it. The dialog writes its
			// result into the same record object that is held in Tag.
			if (!EditEntry(dbrec, m_lvitems.SelectedIndices[0]))
				return;

			UpdateRule(lvi, dbrec);
			m_lvitems.Sort();
			m_lvitems.Focus();

		}

		private bool EditEntry(WDBRecClass dbrec, int iListIdx)
		{
			// CheckEntryHandler is passed so the dialog can reject a value already used by another
			// row.
			using (DNSListProviderForm frm = new DNSListProviderForm(dbrec, ActionType, DnsListType, new DNSListProviderForm.CheckEntryEvent(CheckEntryHandler), iListIdx))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return false;

				// Runs only on OK; on cancel the record is left as it was.
				frm.GetFormSettings(dbrec);
				m_modified = true;
				MainForm.Modified();
			}

			return true;
		}

		/// <summary>
		/// Returns false if any row other than the excluded one has property id equal to sentry,
		/// ignoring case. When dat is not null it is taken as the row index to skip, e.g. 2 skips
		/// row 2, so an entry keeping its own value passes. Null skips no row.
		/// </summary>
		private bool CheckEntryHandler(WDBID id, string sentry, object dat)
		{
			int idx = 0;
			int itotal = m_lvitems.Items.Count;
			int iExclude = dat == null ? -1 : (int)dat;
			for (idx = 0; idx < itotal; idx++)
			{
				if (idx != iExclude)
				{
					WDBRecClass dbrec = (WDBRecClass)(m_lvitems.Items[idx].Tag);
					string val = (string)dbrec.get_PropDat(id);

					if (string.Compare(sentry, val, true) == 0)
						return false;
				}
			}

			return true;
		}


		private void m_lvitems_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Edit needs exactly one selected row; Remove needs one or more.
			m_toolbtnEdit.Enabled = (m_lvitems.SelectedItems.Count == 1);
			m_toolbtnRemove.Enabled = (m_lvitems.SelectedItems.Count > 0);
		}

		private void m_lvitems_DoubleClick(object sender, EventArgs e)
		{
			// Double-click and Return edit the selected row, and Delete removes the selected rows,
			// with the same checks as the toolbar.
			toolbtnEditClick(sender, e);
		}

		private void m_lvitems_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				toolbtnEditClick(null, null);
			else if (e.KeyCode == Keys.Delete)
				toolbtnRemoveClick(null, null);
		}

		private void m_lvitems_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListViewItemComparer comp = (ListViewItemComparer)m_lvitems.ListViewItemSorter;
			// Sorts by the clicked column, using the comparer set in the constructor.
			comp.Column = e.Column;
			m_lvitems.Sort();
		}


		#endregion


	}
}
