/*
 * Lets the user edit a server setting that holds a list of domains and two related yes/no flags.
 * OnActivate reads the id_IMFDLNLicensed and id_IMFDLRequire flags and the id_IMFDLDomains
 * collection from DBMan.MainCfg into the radio buttons and list view. Edits then stay in the
 * controls until OnDeactivate validates them, asks for a service restart if anything differs, and
 * writes them back. The m_modified field is set by the add, remove and rename handlers and tells
 * OnDeactivate whether to rewrite the stored collection. UpdateEnablement keeps the list, toolbar
 * and handling panel usable only while "specific domains" is checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using peltatix;

namespace TalriTia
{
	public class UIFormLicenseDomains : Form, IUIForm
	{
		private Panel panel1;
		private XPToolBar m_utilitytoolbar;
		private ColumnHeader columnHeader1;
		private PictureBox m_imglarge;
		private ListView m_lvDomains;
		private Panel panel2;
		private RadioButton m_radAllDomains;
		private RadioButton m_radSpecificDomains;
		private RadioButton m_radProcessIfAll;
		private RadioButton m_radProcessIfOne;
		private Label m_lblHandling;
		private TableLayoutPanel m_mainpanel;
		private System.ComponentModel.Container components;

		private string m_sresname;
		private IniSection m_res;
		/// <summary>
		/// Set only by list changes (add, remove, rename), not by radio buttons. Cleared on
		/// activate and after the collection is saved.
		/// </summary>
		private bool m_modified;
		private XPToolBarButton m_toolbtnAdd;
		private XPToolBarButton m_toolbtnRemove;
		private XPToolBarButton m_toolbtnEdit;

		public UIFormLicenseDomains()
		{
			// Key into IniConfig.FormStrings that the Res property looks up on first use.
			m_sresname = "UIFormLicenseDomains";

			InitializeComponent();
			InitializeToolbar();

			// ColumnClick casts ListViewItemSorter back to ListViewItemComparer, so a sorter of
			// any other type would throw there.
			m_lvDomains.ListViewItemSorter = new ListViewItemComparer();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				// These buttons are created in InitializeToolbar and are not in the components
				// container, so they are disposed here directly.
				if (m_toolbtnAdd != null)
				{
					m_toolbtnAdd.Dispose();
				}
				if (m_toolbtnRemove != null)
				{
					m_toolbtnRemove.Dispose();
				}
				if (m_toolbtnEdit != null)
				{
					m_toolbtnEdit.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormLicenseDomains));
			this.m_imglarge = new PictureBox();
			this.panel2 = new Panel();
			this.m_lblHandling = new Label();
			this.m_radProcessIfAll = new RadioButton();
			this.m_radProcessIfOne = new RadioButton();
			this.m_lvDomains = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.m_utilitytoolbar = new XPToolBar();
			this.panel1 = new Panel();
			this.m_radSpecificDomains = new RadioButton();
			this.m_radAllDomains = new RadioButton();
			this.m_mainpanel = new TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = BorderStyle.FixedSingle;
			this.m_imglarge.Image = (System.Drawing.Image)(resources.GetObject("m_imglarge.Image"));
			this.m_imglarge.Location = new System.Drawing.Point(24, 312);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.m_lblHandling);
			this.panel2.Controls.Add(this.m_radProcessIfAll);
			this.panel2.Controls.Add(this.m_radProcessIfOne);
			this.panel2.Location = new System.Drawing.Point(3, 205);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(498, 80);
			this.panel2.TabIndex = 5;
			// 
			// m_lblHandling
			// 
			this.m_lblHandling.Location = new System.Drawing.Point(8, 8);
			this.m_lblHandling.Name = "m_lblHandling";
			this.m_lblHandling.Size = new System.Drawing.Size(480, 16);
			this.m_lblHandling.TabIndex = 4;
			this.m_lblHandling.Text = "lblHandling";
			// 
			// m_radProcessIfAll
			// 
			this.m_radProcessIfAll.Location = new System.Drawing.Point(16, 48);
			this.m_radProcessIfAll.Name = "m_radProcessIfAll";
			this.m_radProcessIfAll.Size = new System.Drawing.Size(472, 24);
			this.m_radProcessIfAll.TabIndex = 3;
			this.m_radProcessIfAll.Text = "radProcessIfAll";
			this.m_radProcessIfAll.CheckedChanged += new System.EventHandler(this.m_radProcessIfAll_CheckedChanged);
			// 
			// m_radProcessIfOne
			// 
			this.m_radProcessIfOne.Location = new System.Drawing.Point(16, 24);
			this.m_radProcessIfOne.Name = "m_radProcessIfOne";
			this.m_radProcessIfOne.Size = new System.Drawing.Size(472, 24);
			this.m_radProcessIfOne.TabIndex = 2;
			this.m_radProcessIfOne.Text = "radProcessIfOne";
			this.m_radProcessIfOne.CheckedChanged += new System.EventHandler(this.m_radProcessIfOne_CheckedChanged);
			// 
			// m_lvDomains
			// 
			this.m_lvDomains.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.m_lvDomains.Dock = DockStyle.Fill;
			this.m_lvDomains.FullRowSelect = true;
			this.m_lvDomains.HideSelection = false;
			this.m_lvDomains.Location = new System.Drawing.Point(3, 113);
			this.m_lvDomains.Name = "m_lvDomains";
			this.m_lvDomains.Size = new System.Drawing.Size(498, 86);
			this.m_lvDomains.TabIndex = 4;
			this.m_lvDomains.UseCompatibleStateImageBehavior = false;
			this.m_lvDomains.View = View.Details;
			this.m_lvDomains.AfterLabelEdit += new LabelEditEventHandler(this.m_lvDomains_AfterLabelEdit);
			this.m_lvDomains.SelectedIndexChanged += new System.EventHandler(this.m_lvDomains_SelectedIndexChanged);
			this.m_lvDomains.DoubleClick += new System.EventHandler(this.m_lvDomains_DoubleClick);
			this.m_lvDomains.ColumnClick += new ColumnClickEventHandler(this.m_lvDomains_ColumnClick);
			this.m_lvDomains.KeyDown += new KeyEventHandler(this.m_lvDomains_KeyDown);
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
			this.m_utilitytoolbar.Dock = DockStyle.Top;
			this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
			this.m_utilitytoolbar.Location = new System.Drawing.Point(3, 73);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(498, 34);
			this.m_utilitytoolbar.TabIndex = 2;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_radSpecificDomains);
			this.panel1.Controls.Add(this.m_radAllDomains);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(498, 64);
			this.panel1.TabIndex = 0;
			// 
			// m_radSpecificDomains
			// 
			this.m_radSpecificDomains.Location = new System.Drawing.Point(8, 32);
			this.m_radSpecificDomains.Name = "m_radSpecificDomains";
			this.m_radSpecificDomains.Size = new System.Drawing.Size(488, 24);
			this.m_radSpecificDomains.TabIndex = 1;
			this.m_radSpecificDomains.Text = "radSpecificDomains";
			this.m_radSpecificDomains.CheckedChanged += new System.EventHandler(this.m_radSpecificDomains_CheckedChanged);
			// 
			// m_radAllDomains
			// 
			this.m_radAllDomains.Location = new System.Drawing.Point(8, 8);
			this.m_radAllDomains.Name = "m_radAllDomains";
			this.m_radAllDomains.Size = new System.Drawing.Size(488, 24);
			this.m_radAllDomains.TabIndex = 0;
			this.m_radAllDomains.Text = "radAllDomains";
			this.m_radAllDomains.CheckedChanged += new System.EventHandler(this.m_radAllDomains_CheckedChanged);
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.ColumnCount = 1;
			this.m_mainpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.m_mainpanel.Controls.Add(this.panel2, 0, 3);
			this.m_mainpanel.Controls.Add(this.panel1, 0, 0);
			this.m_mainpanel.Controls.Add(this.m_lvDomains, 0, 2);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar, 0, 1);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 21);
			this.m_mainpanel.Margin = new Padding(0);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.RowCount = 4;
			this.m_mainpanel.RowStyles.Add(new RowStyle());
			this.m_mainpanel.RowStyles.Add(new RowStyle());
			this.m_mainpanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.m_mainpanel.RowStyles.Add(new RowStyle());
			this.m_mainpanel.Size = new System.Drawing.Size(504, 288);
			this.m_mainpanel.TabIndex = 3;
			// 
			// UIFormLicenseDomains
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(558, 378);
			this.Controls.Add(this.m_mainpanel);
			this.Controls.Add(this.m_imglarge);
			this.Name = "UIFormLicenseDomains";
			this.Text = "UIFormLicenseDomains";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public IniSection Res
		{
			get
			{
				if (m_res == null)
				{
					// Looked up on first access and cached for later calls.
					m_res = IniConfig.FormStrings[m_sresname];;
					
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

		public Image LargeImage
		{
			get
			{
				return (m_imglarge.Image);
			}
		}
		
		public Control MainPanel
		{
			get
			{
				return (m_mainpanel);
			}
		}

		public bool OnActivate()
		{
			m_modified = false;
			// Assigning Checked raises the CheckedChanged handlers, which call MainForm.Modified()
			// whenever the value actually changes.
			m_radSpecificDomains.Checked = (bool)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLNLicensed);
			m_radAllDomains.Checked = !m_radSpecificDomains.Checked;
			m_radProcessIfAll.Checked = (bool)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLRequire);
			m_radProcessIfOne.Checked = !m_radProcessIfAll.Checked;

			wdbnet20.IWDBCollection col = (wdbnet20.IWDBCollection)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLDomains);
			// Cleared before reloading so activating the page again does not stack entries.
			// AddDomain also merges stored entries that differ only by case.
			m_lvDomains.Items.Clear();
			foreach (string dom in col)
			{
				AddDomain(dom);
			}
			
			// Force handling if the force setting is on, or if this domain is forced
			if ((bool)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLForceProc) || wdbdefs.ForceThisDomain(DBMan.MainCfg.WDB) != 0)
			{
				// Do not let user switch away from "Check domains specified below"
				m_radAllDomains.Enabled = m_radSpecificDomains.Enabled = false;
				// When forced and the stored mode was "all domains", the page switches modes and
				// marks the form modified so the change can be saved.
				if (!m_radSpecificDomains.Checked)
				{
					m_radSpecificDomains.Checked = true;
					MainForm.Modified();
				}
			}
			else
			{
				m_radAllDomains.Enabled = m_radSpecificDomains.Enabled = true;
			}

			UpdateEnablement();
			return true;
		}

		public bool OnDeactivate()
		{
			// Returns false with an error instead of saving an empty list in specific-domains
			// mode.
			if (m_radSpecificDomains.Checked && m_lvDomains.Items.Count <= 0)
			{
				MsgBoxHlps.MsgBoxError(Res["errorDomainListEmpty"].Value);
				return false;
			}
			
			// Restart the service if something changed
			if ((bool)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLNLicensed) != m_radSpecificDomains.Checked
				|| (bool)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLRequire) != m_radProcessIfAll.Checked
				|| m_modified)
			{
				// The comparisons above read the stored values before the writes below overwrite
				// them. Moving the writes earlier would hide flag changes from this check.
				MainForm.ServiceNeedsRestart(true);
			}

			DBMan.MainCfg[WDBConfig.ID.id_Server].set_PropDat(WDBConfig.ID.id_IMFDLNLicensed, m_radSpecificDomains.Checked);
			DBMan.MainCfg[WDBConfig.ID.id_Server].set_PropDat(WDBConfig.ID.id_IMFDLRequire, m_radProcessIfAll.Checked);

			if (m_modified)
			{
				wdbnet20.IWDBCollection col = (wdbnet20.IWDBCollection)DBMan.MainCfg[WDBConfig.ID.id_Server].get_PropDat(WDBConfig.ID.id_IMFDLDomains);
				// Empties the stored collection by repeatedly removing index 0. It is then
				// refilled in the list view's current, sorted order.
				while (col.Count > 0)
				{
					col.Remove(0);
				}
				foreach (ListViewItem lvi in m_lvDomains.Items)
				{
					col.Add(lvi.Text);
				}
				m_modified = false;
			}

			// Column state is saved here and restored by OnAttach through
			// ListViewStatePersist.LoadState.
			ListViewStatePersist.SaveState(this, m_lvDomains);
			return true;
		}
	
		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvDomains);
		}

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

		/// <summary>
		/// Add a domain. Replace it if it exists already (in any case).
		/// Return the listviewitem.
		/// </summary>
		private ListViewItem AddDomain(string str)
		{
			foreach (ListViewItem lvi in m_lvDomains.Items)
			{
				// The match ignores case. If "Example.com" is listed and "example.COM" is added,
				// the existing item takes the new casing and is returned, so no duplicate appears.
				if (String.Compare(lvi.Text, str, true) == 0)
				{
					lvi.Text = str;
					return lvi;
				}
			}
			return m_lvDomains.Items.Add(str);
		}

		/// <summary>
		/// Edit a domain by replacing the text of 'lvi' with 'str'
		/// Return null if 'str' already exists (other than in listviewitem 'lvi')
		/// Return the listviewitem if successful
		/// </summary>
		private ListViewItem EditDomain(ListViewItem lvi, string str)
		{
			foreach (ListViewItem L_lvi in m_lvDomains.Items)
			{
				// The item being edited is skipped, so changing only the case of its own text
				// succeeds.
				if (String.Compare(L_lvi.Text, str, true) == 0 && L_lvi != lvi)
				{
					return null;
				}
			}
			return UpdateDomain(lvi, str);
		}
		
		private ListViewItem UpdateDomain(ListViewItem lvi, string str)
		{
			lvi.Text = str;
			return lvi;
		}

		private void toolbtnAddClick(object sender, EventArgs e)
		{
			// CheckEntryHandler is passed so the entry form can validate each domain before
			// returning.
			using (MultipleEntryForm entryform = new MultipleEntryForm("DomainsForm", new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler)))
			{
				if (entryform.ShowDialog() == DialogResult.OK)
				{
					m_modified = true;
					MainForm.Modified();
					// Clearing the selection first leaves only the entries just added or merged
					// selected after the sort.
					m_lvDomains.SelectedItems.Clear();
					foreach (string sentry in entryform.Entries)
					{
						AddDomain(sentry).Selected = true;
					}
					m_lvDomains.Sort();
					m_lvDomains.Focus();
				}
			}
		}

		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			if (m_lvDomains.SelectedItems.Count > 0)
			{
				if (MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value))
				{
					foreach (ListViewItem lvi in m_lvDomains.SelectedItems)
					{
						lvi.Remove();
						m_modified = true;
						MainForm.Modified();
					}
				}
			}
		}

		private void toolbtnEditClick(object sender, EventArgs e)
		{
			if (m_lvDomains.SelectedItems.Count != 1)
			{
				return;
			}
			ListViewItem lvi = m_lvDomains.SelectedItems[0];
			// Label editing is switched on only for this one edit. AfterLabelEdit switches it off,
			// so clicking an item otherwise does not start an edit.
			m_lvDomains.LabelEdit = true;
			lvi.BeginEdit();
		}

		private bool CheckEntryHandler(ref string sentry)
		{
			return DBMan.ValidateTextData("::LICDOM::", ref sentry);
		}

		private void m_lvDomains_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			m_lvDomains.LabelEdit = false;
			// A null label means the edit was cancelled or left unchanged.
			if (e.Label == null)
			{
				return;
			}
			string sentry = e.Label;
			// The typed text is never applied by the list view itself. Only the value returned
			// from CheckEntryHandler, which receives it by ref, is written through EditDomain.
			e.CancelEdit = true;
			
			if (!CheckEntryHandler(ref sentry))
			{
				return;
			}

			if (EditDomain(m_lvDomains.Items[e.Item], sentry) == null)
			{
				MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
				return;
			}
			m_modified = true;
			MainForm.Modified();
			m_lvDomains.Sort();
		}

		private void m_lvDomains_KeyDown(object sender, KeyEventArgs e)
		{
			// F2 counts only without modifiers, while Enter and Delete act with any modifier.
			if (e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift)
			{
				toolbtnEditClick(null, null);
				return;
			}
			if (e.KeyCode == Keys.Enter)
			{
				toolbtnEditClick(null, null);
				return;
			}
			if (e.KeyCode == Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
				return;
			}
		}

		private void m_lvDomains_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Just do a normal sort on the column clicked.
			ListViewItemComparer cmp = (ListViewItemComparer)m_lvDomains.ListViewItemSorter;
			// Sets the column on the one shared comparer before sorting.
			cmp.Column = e.Column;
			m_lvDomains.Sort();
		}

		private void m_lvDomains_DoubleClick(object sender, EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvDomains_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
		}

		private void m_radSpecificDomains_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}

		private void m_radAllDomains_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}

		private void m_radProcessIfOne_CheckedChanged(object sender, EventArgs e)
		{
			MainForm.Modified();
		}

		private void m_radProcessIfAll_CheckedChanged(object sender, EventArgs e)
		{
			MainForm.Modified();
		}

		private void UpdateEnablement()
		{
			bool enablelist = m_radSpecificDomains.Checked;
			m_lvDomains.Enabled = enablelist;
			m_utilitytoolbar.Enabled = enablelist;
			// panel2 holds the two handling radio buttons, so they are locked together with the
			// list.
			panel2.Enabled = enablelist;

			// Edit needs exactly one selected item, which matches the guard in toolbtnEditClick.
			// Remove works with any non-empty selection.
			m_toolbtnEdit.Enabled = (m_lvDomains.SelectedItems.Count == 1);
			m_toolbtnRemove.Enabled = (m_lvDomains.SelectedItems.Count > 0);
		}

	
	}
}
