/*
 * Hosts a settings page that lists rules as rows, each row holding one rule record in its Tag, and
 * lets the user add, edit, remove, import and export them. OnActivate fills the list from the rule
 * records in DBMan.KeySets and reads the enable flag. Toolbar, key and double-click handlers edit
 * the rows in memory and set m_modified. OnDeactivate writes the enable flag back and, if
 * m_modified is set, replaces the WDB keyset with the rows' records in their current display
 * order. The custom hour schedule is packed as one 4-bit value per hour, eight hours per int,
 * three ints per weekday.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using wdbnet20;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	public class UIFormSCLRulesExternal : Form, WDBUIHlps.UI.Helpers.IUIForm
	{
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox m_chkEnable;
		private WDBUIHlps.Controls.XPToolBar m_utilitytoolbar;
		private System.Windows.Forms.ListView m_lvRules;
		/// <summary>
		/// Key into IniConfig.FormStrings; Res reads it lazily, so it must be set before any
		/// localized string is needed.
		/// </summary>
		private string m_sresname;
		private WDBUIHlps.Data.IniSection m_res;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by any add, remove, import or accepted edit; OnActivate clears it and OnDeactivate
		/// only rewrites the keyset when it is true.
		/// </summary>
		private bool m_modified;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnAdd;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnRemove;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnEdit;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnImport;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnExport;

		public UIFormSCLRulesExternal()
		{
			// Only the resource key is set here; the strings themselves load on first use of Res.
			m_sresname = "UIFormSCLRulesExternal";
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Creates the toolbar buttons; they must exist before OnActivate's call to
			// m_lvRules_SelectedIndexChanged enables or disables them.
			InitializeToolbar();
			// The column-click handler casts ListViewItemSorter back to ListViewItemComparer, so
			// that handler depends on this assignment.
			m_lvRules.ListViewItemSorter = new ListViewItemComparer();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				// The toolbar buttons are built in code rather than through the designer's
				// components container, so they are disposed here by hand.
				if (m_toolbtnAdd !=null)
					m_toolbtnAdd.Dispose();
				if (m_toolbtnRemove !=null)
					m_toolbtnRemove.Dispose();
				if (m_toolbtnEdit !=null)
					m_toolbtnEdit.Dispose();
				if (m_toolbtnImport !=null)
					m_toolbtnImport.Dispose();
				if (m_toolbtnExport !=null)
					m_toolbtnExport.Dispose();

			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormSCLRulesExternal));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lvRules = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_chkEnable = new System.Windows.Forms.CheckBox();
			this.m_mainpanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(24, 312);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lvRules);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
			this.m_mainpanel.Controls.Add(this.panel1);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(504, 288);
			this.m_mainpanel.TabIndex = 1;
			// 
			// m_lvRules
			// 
			this.m_lvRules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2,
																						this.columnHeader3,
																						this.columnHeader4,
																						this.columnHeader5});
			this.m_lvRules.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvRules.FullRowSelect = true;
			this.m_lvRules.HideSelection = false;
			this.m_lvRules.Location = new System.Drawing.Point(0, 74);
			this.m_lvRules.Name = "m_lvRules";
			this.m_lvRules.Size = new System.Drawing.Size(504, 214);
			this.m_lvRules.TabIndex = 4;
			this.m_lvRules.View = System.Windows.Forms.View.Details;
			this.m_lvRules.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvRules_KeyDown);
			this.m_lvRules.DoubleClick += new System.EventHandler(this.m_lvRules_DoubleClick);
			this.m_lvRules.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvRules_ColumnClick);
			this.m_lvRules.SelectedIndexChanged += new System.EventHandler(this.m_lvRules_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 92;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 86;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Width = 91;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Width = 84;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Width = 92;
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
			this.m_utilitytoolbar.Location = new System.Drawing.Point(0, 40);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(504, 34);
			this.m_utilitytoolbar.TabIndex = 2;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_chkEnable);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(504, 40);
			this.panel1.TabIndex = 0;
			// 
			// m_chkEnable
			// 
			this.m_chkEnable.Location = new System.Drawing.Point(8, 8);
			this.m_chkEnable.Name = "m_chkEnable";
			this.m_chkEnable.Size = new System.Drawing.Size(480, 24);
			this.m_chkEnable.TabIndex = 0;
			this.m_chkEnable.Text = "Enable";
			this.m_chkEnable.CheckedChanged += new System.EventHandler(this.m_chkEnable_CheckedChanged);
			// 
			// UIFormSCLRulesExternal
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(560, 383);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormSCLRulesExternal";
			this.Text = "UIFormSCLRulesExternal";
			this.m_mainpanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region IUIForm Members

		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				// Looked up once and then cached in m_res for every later Title, Description and
				// label lookup.
				if (m_res==null)
				{
					m_res = IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}

		public string Title
		{
			get
			{
				return Res["Title"].Value;
			}
		}

		public string Description
		{
			get
			{
				return Res["Description"].Value;
			}
		}

		public System.Drawing.Image LargeImage
		{
			get
			{
				return m_imglarge.Image;
			}
		}

		public System.Windows.Forms.Control MainPanel
		{
			get
			{
				return m_mainpanel;
			}
		}

		public bool OnActivate()
		{
			// Cleared before reloading, so changes made in an earlier visit to the page do not
			// carry over.
			m_modified = false;
			try
			{
				// fill listview
				// check if rule is activated
				m_chkEnable.Checked = (bool)DBMan.KeySets.WDB[WDBID.WDB_CFG_ENABLED];

				ArrayList rulelist = DBMan.KeySets.GetRecordList(WDBID.WDBREC_RULESET_ID);
				// The list is hidden and disabled while the rows are rebuilt, then shown, sorted
				// with the current comparer and focused.
				m_lvRules.Enabled = m_lvRules.Visible = false;
				m_lvRules.Items.Clear();
				foreach(wdbnet20.WDBRecClass rulerec in rulelist)
				{
					// Each record gets one row; UpdateRule stores the record itself in the row's
					// Tag, which OnDeactivate later writes back.
					AddRule(rulerec);
				}
				m_lvRules.Enabled = m_lvRules.Visible = true;
				m_lvRules.Sort();
				m_lvRules.Focus();
			}
			catch(Exception exc)
			{
				MsgBoxHlps.MsgBoxError(exc.ToString()+exc.StackTrace);
			}
			// Called with null arguments to bring toolbar and list enablement, and the Edit and
			// Remove buttons, in line with the loaded state; the first call also runs
			// MainForm.Modified.
			m_chkEnable_CheckedChanged(null, null);
			m_lvRules_SelectedIndexChanged(null, null);
			return true;
		}

		public bool OnDeactivate()
		{
			// check if rule is enabled
			if (((bool)DBMan.KeySets.WDB[WDBID.WDB_CFG_ENABLED])!=m_chkEnable.Checked)
			{
				// The flag is written only when it differs from the stored value.
				DBMan.KeySets.WDB[WDBID.WDB_CFG_ENABLED] = m_chkEnable.Checked;
			}
			if (m_modified)
			{
				// write main keyset if items where modified, deleted, added
				DBMan.KeySets.WDB.DeleteAll();
				foreach(ListViewItem lvi in m_lvRules.Items)
				{
					DBMan.KeySets.WDB.Append((wdbnet20.WDBRecClass)lvi.Tag);
				}
			}

			// Column state is saved on each deactivation and restored by OnAttach through the same
			// helper.
			ListViewStatePersist.SaveState(this, m_lvRules);
			return true;
		}

		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvRules);
		}
		#endregion
		/// <summary>
		/// Reads one field of dbrec; if that field is a collection, the item at index is taken
		/// first. The result is returned only if it is an IWDBRec, otherwise null.
		/// </summary>
		public wdbnet20.IWDBRec GetMatchRecord(wdbnet20.WDBRecClass dbrec, wdbnet20.WDBID dbid, int index)
		{
			object o = dbrec[dbid];
			if (o is wdbnet20.IWDBCollection)
				o = ((wdbnet20.IWDBCollection)o)[index];
			if (o is wdbnet20.IWDBRec)
				return (wdbnet20.IWDBRec)o;
			else
				return null;
		}
		#region mapping functions
		private ListViewItem AddRule(wdbnet20.WDBRecClass dbrec)
		{
			// Five empty cells are created so that SubItems[1] through SubItems[4] exist before
			// UpdateRule writes them; the item uses image index 0.
			ListViewItem lvi = m_lvRules.Items.Add(new ListViewItem(new string[] {null,null,null,null,null},0));
			UpdateRule(lvi, dbrec);
			return lvi;
		}
		private void UpdateRule(ListViewItem lvi, wdbnet20.WDBRecClass dbrec)
		{
			// Update display
			string s = (string)dbrec[WDBID.WDBFLD_HEADER_ID];
			if (s!=null)
			{
				// Reserved header names in the form "::NAME::" are shown as localized labels, and
				// both IP forms share one label; any other header name is shown as stored.
				switch (s)
				{
					case "::IP::":
					case "::IPRANGE::":
						s = Res["strhdrRemoteIP"].Value;
						break;
					case "::MAIL FROM::":
						s = Res["strhdrSender"].Value;
						break;
					case "::RCPT TO::":
						s = Res["strhdrRecipient"].Value;
						break;
					case "::BDY::":
						s = Res["strhdrBody"].Value;
						break;
					case "::BDYSBJ::":
						s = Res["strhdrBodySubject"].Value;
						break;
					case "::FILENAME::":
						s = Res["strhdrAttachment"].Value;
						break;
				}
			}

			lvi.Text = s;
			switch ((WDBCondType)dbrec[WDBID.WDBFLD_COND_ID])
			{
				case WDBCondType.WDBMatchContains:
					lvi.SubItems[1].Text = Res["matchContains"].Value;
					break;
				case WDBCondType.WDBMatchExact:
					lvi.SubItems[1].Text = Res["matchExact"].Value;
					break;
				case WDBCondType.WDBMatchStartsWith:
					lvi.SubItems[1].Text = Res["matchStartsWith"].Value;
					break;
				default:
					// Any condition type other than the three handled here is displayed as "???".
					lvi.SubItems[1].Text = "???";
					break;
			}
			string extmsgpath = (string)dbrec[WDBID.WDBFLD_SET_STR0_ID];
			// Only the file name of the stored path is shown; the full path stays in the record.
			lvi.SubItems[2].Text = Path.GetFileName(extmsgpath);
			switch ((WDBOperationType)dbrec[WDBID.WDBFLD_OPER_ID])
			{
				case WDBOperationType.WDBOperSetVal:
					lvi.SubItems[3].Text = Res["operSetVal"].Value;
					break;
				case WDBOperationType.WDBOperIncrementBy:
					lvi.SubItems[3].Text = Res["operIncrementBy"].Value;
					break;
				case WDBOperationType.WDBOperDecrementBy:
					lvi.SubItems[3].Text = Res["operDecrementBy"].Value;
					break;
				default:
					lvi.SubItems[3].Text = "???";
					break;
			}
			lvi.SubItems[4].Text = SCL2String((int)dbrec[WDBID.WDBFLD_SCL_ID]);
			
			// The row keeps a reference to the record, so edits made through EditEntry change the
			// object that OnDeactivate appends.
			lvi.Tag = dbrec;

			return;
		}

		/// <summary>
		/// Three reserved SCL constants map to localized words; any other value, for example 5, is
		/// shown as the number "5".
		/// </summary>
		public string SCL2String(int sclid)
		{
			if (sclid == WDBCONST.SCL_UNPROCESSED)
			{
				return Res["strUnprocessed"].Value;
			}
			if (sclid == WDBCONST.SCL_WHITELISTED)
			{
				return Res["strWhitelisted"].Value;
			}
			if (sclid == WDBCONST.SCL_BLACKLISTED)
			{
				return Res["strBlacklisted"].Value;
			}
			return sclid.ToString();
		}
		#endregion

		#region toolbar handling
		private void InitializeToolbar()
		{
			m_toolbtnAdd = new XPToolBarButton("new_24x24.png", "Add", new EventHandler(toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png", "Remove", new EventHandler(toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			// Parameterless buttons are placed between the Add/Remove, Edit and Import/Export
			// groups.
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnEdit = new XPToolBarButton("edit_24x24.png", "Edit", new EventHandler(toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnImport = new XPToolBarButton("import_24x24.png", "Import", new EventHandler(toolbtnImportClick));
			m_utilitytoolbar.AddButton(m_toolbtnImport);
			m_toolbtnExport = new XPToolBarButton("export_24x24.png", "Export", new EventHandler(toolbtnExportClick));
			m_utilitytoolbar.AddButton(m_toolbtnExport);
		}

		private void toolbtnImportClick(object sender, EventArgs e)
		{
			// The import helper is given AddRule so it can create rows; the page is marked
			// modified only when it reports more than zero imported rules.
			if (DBMan.ListViewSCLRulesImport(m_lvRules, "keysets.dat", WDBID.WDBREC_RULESET_ID, new DBMan.AddRuleDelegate(AddRule))>0)
			{
				m_modified = true;
				// tell main form that data has been modified
				MainForm.Modified();
			}
		}
		private void toolbtnExportClick(object sender, EventArgs e)
		{
			DBMan.ListViewSCLRulesExport(m_lvRules, "keysets.dat");
		}
		private void toolbtnAddClick(object sender, EventArgs e)
		{
			// A new rule starts as an append rule on the "Subject" header with "contains"
			// matching, a set-value operation, SCL 0, and both dates set to the current file time
			// stored as a decimal.
			wdbnet20.WDBRecClass dbrec = new wdbnet20.WDBRecClass();
			dbrec.SetType(WDBID.WDBREC_RULESET_ID);
			dbrec[WDBID.WDBFLD_HEADER_ID] = "Subject";
			dbrec[WDBID.WDBFLD_SETTYPE_ID] = WDBSetType.WDBAppend;
			dbrec[WDBID.WDBFLD_COND_ID] = WDBCondType.WDBMatchContains;
			dbrec[WDBID.WDBFLD_OPER_ID] = WDBOperationType.WDBOperSetVal;
			dbrec[WDBID.WDBFLD_SCL_ID] = 0;
			dbrec[WDBID.WDBFLD_CREATEDATE_ID] = (decimal)DateTime.Now.ToFileTime();
			dbrec[WDBID.WDBFLD_CHANGEDATE_ID] = (decimal)DateTime.Now.ToFileTime();

			// Cancelling the dialog discards the new record, so the list is unchanged.
			if (EditEntry(dbrec)==false)
				return;

			m_lvRules.SelectedItems.Clear();
			ListViewItem lvi = AddRule(dbrec);
			lvi.Selected = true;
			m_lvRules.Sort();
			m_lvRules.Focus();
		}
		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			// remove item
			if (m_lvRules.SelectedItems.Count<=0)
				return;

			// Nothing is removed unless the user confirms; each removed row sets m_modified and
			// notifies the main form.
			if (MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)==false)
				return;
			foreach(ListViewItem lvi in m_lvRules.SelectedItems)
			{
				// remove display
				lvi.Remove();
				m_modified = true;
				// tell main form that data has been modified
				MainForm.Modified();
			}
		}

		/// <summary>
		/// Packs the 24 hours of one day into three ints, hours 0-7, 8-15 and 16-23, one 4-bit slot
		/// per hour. Every step shifts the value right by 4 and ORs dwmask, whose nibble sits in
		/// bits 28-31, for a selected hour; after eight steps hour i lands in bits 4i to 4i+3.
		/// Example: dwmask 0x10000000 with hours 0 and 2 selected gives 0x101. The uint-to-int cast
		/// keeps the bit pattern, so a nibble of 8 or more in the last slot gives a negative int in
		/// the default unchecked context.
		/// </summary>
		private int[] GenAdvScheduleValues(int day, uint dwmask, AdvancedSchedule asctrl)
		{
			int[]	retvals = new int[3];
			uint dwvalue = 0;

			//hour 0 - 7
			for (int i=0;i<8;i++)
			{
				dwvalue >>= 4;
				if (asctrl.Selection(day, i)==true)
				{
					dwvalue |= dwmask;
				}
			}
			retvals[0] = (int)dwvalue;
			dwvalue = 0;
			for (int i=8;i<16;i++)
			{
				dwvalue >>= 4;
				if (asctrl.Selection(day, i)==true)
				{
					dwvalue |= dwmask;
				}
			}
			retvals[1] = (int)dwvalue;
			dwvalue = 0;
			for (int i=16;i<24;i++)
			{
				dwvalue >>= 4;
				if (asctrl.Selection(day, i)==true)
				{
					dwvalue |= dwmask;
				}
			}
			retvals[2] = (int)dwvalue;
			return retvals;
		}

		/// <summary>
		/// Reverse of GenAdvScheduleValues: for each hour the low nibble is read and then the value
		/// is shifted right by 4. A nonzero nibble selects that hour in the control and is moved
		/// back into bits 28-31 of dwretmask, so the last nonzero nibble read wins. Since EditEntry
		/// passes the same ref through all seven days, dwmask stays 0 when no hour is set anywhere.
		/// </summary>
		private void ReadAdvScheduleValues(int day, 
			AdvancedSchedule asctrl, int ival1, int ival2, int ival3, ref uint dwretmask)
		{
			uint mask =0x0000000F;
			uint val1 = (uint)ival1;
			uint val2 = (uint)ival2;
			uint val3 = (uint)ival3;

			uint rval;
			for (int i=0;i<8;i++)
			{
				if ((rval=(val1 & mask))!=0)
				{
					dwretmask =(rval << 28);
				}
				asctrl.Selection(day, i, rval!=0);
				val1 >>= 4;
			}
			for (int i=8;i<16;i++)
			{
				if ((rval=(val2 & mask))!=0)
				{
					dwretmask = (rval << 28);
				}
				asctrl.Selection(day, i,rval!=0 );
				val2 >>= 4;
			}
			for (int i=16;i<24;i++)
			{
				if ((rval=(val3 & mask))!=0)
				{
					dwretmask = (rval << 28);
				}
				asctrl.Selection(day, i,rval!=0 );
				val3 >>= 4;
			}
		}

		private bool EditEntry(wdbnet20.WDBRecClass dbrec)
		{
			ulong	ulval = 0;
			using(ExternalSCLMappingForm etdlg = new ExternalSCLMappingForm())
			{
				// set operation data
				peltatix.wdbdefs.ReadRecQWORD(dbrec, WDBID.WDBFLD_CREATEDATE_ID, ref ulval);
				// Both dates are stored as Windows file times and shown in local time through
				// DateTime.FromFileTime.
				etdlg.m_txtCreationDate.Text = DateTime.FromFileTime((long)ulval).ToString();
				peltatix.wdbdefs.ReadRecQWORD(dbrec, WDBID.WDBFLD_CHANGEDATE_ID, ref ulval);
				etdlg.m_txtLastModified.Text = DateTime.FromFileTime((long)ulval).ToString();
				etdlg.m_txtComment.Text = (string)dbrec[WDBID.WDBFLD_COMMENT_ID];

				etdlg.HeaderItem = new CHeaderItem("", (string)dbrec[WDBID.WDBFLD_HEADER_ID]);
				etdlg.MatchTypeItem = new CMatchTypeItem("", (WDBCondType)dbrec[WDBID.WDBFLD_COND_ID], null, false);
				etdlg.OperationItem = new COperationItem("", (WDBOperationType)dbrec[WDBID.WDBFLD_OPER_ID]);
				etdlg.ExternalPath = (string)dbrec[WDBID.WDBFLD_SET_STR0_ID];
				etdlg.SCLItem = new CSCLItem("", (int)dbrec[WDBID.WDBFLD_SCL_ID]);

				// advanced processing period
				switch((WDBScheduleType)dbrec[WDBID.WDBFLD_SCHEDTYPE_ID])
				{
					case WDBScheduleType.WDBScheduleFixed:
						etdlg.m_radScheduleFixed.Checked = true;
						break;
					case WDBScheduleType.WDBScheduleCustom:
						etdlg.m_radScheduleCustom.Checked = true;
						break;
				}
				etdlg.m_ntbh_readevery.Value = (int)dbrec[WDBID.WDBFLD_SCHEDTIME_ID];
				// read day
				WDBScheduleDay scheduleday = (WDBScheduleDay)dbrec[WDBID.WDBFLD_SCHEDDAYS_ID];
				// Each weekday checkbox is on only when that day's flag bit is set in the stored
				// day mask.
				etdlg.m_chkSunday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleSUN) == WDBScheduleDay.WDBScheduleSUN);
				etdlg.m_chkMonday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleMON) == WDBScheduleDay.WDBScheduleMON);
				etdlg.m_chkTuesday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleTUE) == WDBScheduleDay.WDBScheduleTUE);
				etdlg.m_chkWednesday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleWED) == WDBScheduleDay.WDBScheduleWED);
				etdlg.m_chkThursday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleTHU) == WDBScheduleDay.WDBScheduleTHU);
				etdlg.m_chkFriday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleFRI) == WDBScheduleDay.WDBScheduleFRI);
				etdlg.m_chkSaturday.Checked = ((scheduleday & WDBScheduleDay.WDBScheduleSAT) == WDBScheduleDay.WDBScheduleSAT);
				// advanced schedule
				uint dwmask = 0;
				// Day indices run from 0 for Sunday to 6 for Saturday, matching the field names,
				// and the same order is used when the values are written back.
				ReadAdvScheduleValues(0, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_SUN1_ID], (int)dbrec[WDBID.WDBFLD_SUN2_ID], (int)dbrec[WDBID.WDBFLD_SUN3_ID], ref dwmask);
				ReadAdvScheduleValues(1, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_MON1_ID], (int)dbrec[WDBID.WDBFLD_MON2_ID], (int)dbrec[WDBID.WDBFLD_MON3_ID], ref dwmask);
				ReadAdvScheduleValues(2, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_TUE1_ID], (int)dbrec[WDBID.WDBFLD_TUE2_ID], (int)dbrec[WDBID.WDBFLD_TUE3_ID], ref dwmask);
				ReadAdvScheduleValues(3, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_WED1_ID], (int)dbrec[WDBID.WDBFLD_WED2_ID], (int)dbrec[WDBID.WDBFLD_WED3_ID], ref dwmask);
				ReadAdvScheduleValues(4, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_THR1_ID], (int)dbrec[WDBID.WDBFLD_THR2_ID], (int)dbrec[WDBID.WDBFLD_THR3_ID], ref dwmask);
				ReadAdvScheduleValues(5, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_FRI1_ID], (int)dbrec[WDBID.WDBFLD_FRI2_ID], (int)dbrec[WDBID.WDBFLD_FRI3_ID], ref dwmask);
				ReadAdvScheduleValues(6, etdlg.m_custSchedule, (int)dbrec[WDBID.WDBFLD_SAT1_ID], (int)dbrec[WDBID.WDBFLD_SAT2_ID], (int)dbrec[WDBID.WDBFLD_SAT3_ID], ref dwmask);

				etdlg.AdvScheduleMask = dwmask;

				// Nothing in dbrec is written unless the dialog returns OK, so a cancelled edit
				// leaves the record and its row untouched.
				if (etdlg.ShowDialog()!=DialogResult.OK)
					return false;
				// read valid data back

				dwmask = etdlg.AdvScheduleMask;
				// The mask chosen in the dialog is used as the nibble for every selected hour of
				// every day.
				int[] times = GenAdvScheduleValues(0, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_SUN1_ID] = times[0];
				dbrec[WDBID.WDBFLD_SUN2_ID] = times[1];
				dbrec[WDBID.WDBFLD_SUN3_ID] = times[2];
				times = GenAdvScheduleValues(1, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_MON1_ID] = times[0];
				dbrec[WDBID.WDBFLD_MON2_ID] = times[1];
				dbrec[WDBID.WDBFLD_MON3_ID] = times[2];
				times = GenAdvScheduleValues(2, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_TUE1_ID] = times[0];
				dbrec[WDBID.WDBFLD_TUE2_ID] = times[1];
				dbrec[WDBID.WDBFLD_TUE3_ID] = times[2];
				times = GenAdvScheduleValues(3, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_WED1_ID] = times[0];
				dbrec[WDBID.WDBFLD_WED2_ID] = times[1];
				dbrec[WDBID.WDBFLD_WED3_ID] = times[2];
				times = GenAdvScheduleValues(4, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_THR1_ID] = times[0];
				dbrec[WDBID.WDBFLD_THR2_ID] = times[1];
				dbrec[WDBID.WDBFLD_THR3_ID] = times[2];
				times = GenAdvScheduleValues(5, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_FRI1_ID] = times[0];
				dbrec[WDBID.WDBFLD_FRI2_ID] = times[1];
				dbrec[WDBID.WDBFLD_FRI3_ID] = times[2];
				times = GenAdvScheduleValues(6, dwmask, etdlg.m_custSchedule);
				dbrec[WDBID.WDBFLD_SAT1_ID] = times[0];
				dbrec[WDBID.WDBFLD_SAT2_ID] = times[1];
				dbrec[WDBID.WDBFLD_SAT3_ID] = times[2];
				m_modified = true;
				// tell main form that data has been modified
				MainForm.Modified();

				dbrec[WDBID.WDBFLD_COMMENT_ID] = etdlg.m_txtComment.Text;
				// Only the change date is refreshed; the creation date is never rewritten here.
				dbrec[WDBID.WDBFLD_CHANGEDATE_ID] = (decimal)DateTime.Now.ToFileTime();
				dbrec[WDBID.WDBFLD_SET_STR0_ID] = etdlg.ExternalPath;
				dbrec[WDBID.WDBFLD_HEADER_ID] = etdlg.HeaderItem.Header;
				dbrec[WDBID.WDBFLD_COND_ID] = etdlg.MatchTypeItem.WDBCondType;
				dbrec[WDBID.WDBFLD_OPER_ID] = etdlg.OperationItem.WDBOperationType;
				dbrec[WDBID.WDBFLD_SCL_ID] = etdlg.SCLItem.SCLID;
				if (etdlg.m_radScheduleFixed.Checked)
				{
					dbrec[WDBID.WDBFLD_SCHEDTYPE_ID] = WDBScheduleType.WDBScheduleFixed;
				}
				else
				{
					dbrec[WDBID.WDBFLD_SCHEDTYPE_ID] = WDBScheduleType.WDBScheduleCustom;
				}
				dbrec[WDBID.WDBFLD_SCHEDTIME_ID] = etdlg.m_ntbh_readevery.Value;
				// The day mask is rebuilt from scratch from the checkboxes, so an unchecked day
				// clears its bit.
				WDBScheduleDay sday = 0;
				if (etdlg.m_chkSunday.Checked)
					sday |= WDBScheduleDay.WDBScheduleSUN;
				if (etdlg.m_chkMonday.Checked)
					sday |= WDBScheduleDay.WDBScheduleMON;
				if (etdlg.m_chkTuesday.Checked)
					sday |= WDBScheduleDay.WDBScheduleTUE;
				if (etdlg.m_chkWednesday.Checked)
					sday |= WDBScheduleDay.WDBScheduleWED;
				if (etdlg.m_chkThursday.Checked)
					sday |= WDBScheduleDay.WDBScheduleTHU;
				if (etdlg.m_chkFriday.Checked)
					sday |= WDBScheduleDay.WDBScheduleFRI;
				if (etdlg.m_chkSaturday.Checked)
					sday |= WDBScheduleDay.WDBScheduleSAT;

				dbrec[WDBID.WDBFLD_SCHEDDAYS_ID] = sday;
				return true;
			}
		}
		private void toolbtnEditClick(object sender, EventArgs e)
		{
			// Editing needs exactly one selected row; zero or several selected rows make this a
			// no-op.
			if (m_lvRules.SelectedItems.Count!=1)
				return;
			ListViewItem lvi = m_lvRules.SelectedItems[0];
			wdbnet20.WDBRecClass dbrec =(wdbnet20.WDBRecClass) lvi.Tag;
			// edit entry
			if (EditEntry(dbrec)==false)
				return;
			// update display
			UpdateRule(lvi, dbrec);
			m_lvRules.Sort();
			m_lvRules.Focus();
		}

		#endregion

		private void m_chkEnable_CheckedChanged(object sender, EventArgs e)
		{
			// When the feature is disabled, both the list and the whole toolbar are locked.
			m_utilitytoolbar.Enabled = m_lvRules.Enabled = m_chkEnable.Checked;
			MainForm.Modified();
		}

		private void m_lvRules_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Edit needs exactly one selected row, while Remove works on one or more.
			m_toolbtnEdit.Enabled = m_lvRules.SelectedItems.Count==1;
			m_toolbtnRemove.Enabled = m_lvRules.SelectedItems.Count>0;
		}

		private void m_lvRules_DoubleClick(object sender, EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvRules_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Only the sort column is changed on the shared comparer before sorting again.
			ListViewItemComparer lvic = (ListViewItemComparer)m_lvRules.ListViewItemSorter;
			lvic.Column = e.Column;
			m_lvRules.Sort();
		}

		private void m_lvRules_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter acts like the Edit button and Delete acts like the Remove button, so the same
			// selection rules and confirmation apply.
			if (e.KeyCode==Keys.Return)
			{
				toolbtnEditClick(null, null);
				return;
			}
			if (e.KeyCode==Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
				return;
			}
		}
	}
}
