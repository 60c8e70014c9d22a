/*
 * Edits a list of address exceptions kept in the main configuration, in the IP-range collection of
 * the main NIC target record. OnActivate loads the stored strings into the list view and enables
 * the toolbar and list from a general-setup flag. Toolbar buttons, F2, Enter, Delete and
 * double-click add, remove or rename entries; each change sets m_modified and calls
 * MainForm.Modified. OnDeactivate writes the whole list back only when modified, then saves the
 * list view state that OnAttach restores. Entries are compared ignoring case, so no two rows
 * differ only by case.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WDBUIHlps;
using WDBUIHlps.Controls;
using WDBUIHlps.UI.Helpers;

using wdbnet20;

namespace TalriTia
{
	public class UIFormAWLExcept : Form, IUIForm
	{
		private XPToolBar			m_utilitytoolbar;
		private ColumnHeader columnHeader1;
		private ListView m_lvAWLExcept;
		private TableLayoutPanel m_mainpanel;
		private PictureBox m_imglarge;
		
		private Container components = null;

		private string							m_sresname;
		private WDBUIHlps.Data.IniSection		m_res;
		
		private XPToolBarButton	m_toolbtnAdd;
		private XPToolBarButton	m_toolbtnRemove;
		private XPToolBarButton	m_toolbtnEdit;

		/// <summary>
		/// Set by add, remove and edit and cleared by OnActivate; it decides whether OnDeactivate
		/// rewrites the stored collection.
		/// </summary>
		private bool			m_modified;
		
		public UIFormAWLExcept()
		{
			m_sresname = "UIFormAWLExcept";
			InitializeComponent();
			InitializeToolbar();
			// m_lvAWLExcept_ColumnClick casts the sorter back to ListViewItemComparer, so a sorter
			// of another type would throw there.
			m_lvAWLExcept.ListViewItemSorter = new ListViewItemComparer();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(UIFormAWLExcept));
			this.m_lvAWLExcept = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.m_mainpanel = new System.Windows.Forms.TableLayoutPanel();
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lvAWLExcept
			// 
			this.m_lvAWLExcept.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1});
			this.m_lvAWLExcept.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvAWLExcept.FullRowSelect = true;
			this.m_lvAWLExcept.HideSelection = false;
			this.m_lvAWLExcept.Location = new System.Drawing.Point(3, 43);
			this.m_lvAWLExcept.Name = "m_lvAWLExcept";
			this.m_lvAWLExcept.Size = new System.Drawing.Size(498, 302);
			this.m_lvAWLExcept.TabIndex = 1;
			this.m_lvAWLExcept.UseCompatibleStateImageBehavior = false;
			this.m_lvAWLExcept.View = System.Windows.Forms.View.Details;
			this.m_lvAWLExcept.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvAWLExcept_AfterLabelEdit);
			this.m_lvAWLExcept.SelectedIndexChanged += new System.EventHandler(this.m_lvAWLExcept_SelectedIndexChanged);
			this.m_lvAWLExcept.DoubleClick += new System.EventHandler(this.m_lvAWLExcept_DoubleClick);
			this.m_lvAWLExcept.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvAWLExcept_ColumnClick);
			this.m_lvAWLExcept.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvAWLExcept_KeyDown);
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
			this.m_utilitytoolbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
			this.m_utilitytoolbar.Location = new System.Drawing.Point(3, 3);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(498, 34);
			this.m_utilitytoolbar.TabIndex = 0;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.ColumnCount = 1;
			this.m_mainpanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_mainpanel.Controls.Add(this.m_lvAWLExcept, 0, 2);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar, 0, 1);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 21);
			this.m_mainpanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.RowCount = 4;
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.Size = new System.Drawing.Size(504, 348);
			this.m_mainpanel.TabIndex = 3;
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(531, 24);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 4;
			this.m_imglarge.TabStop = false;
			// 
			// UIFormAWLExcept
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(590, 378);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormAWLExcept";
			this.Text = "UIFormAWLExcept";
			this.m_mainpanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);

		}

		#region IUIForm Implementation

		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				if (m_res==null)
				{
					// Looked up once and cached; m_sresname is set in the constructor before any
					// access can happen.
					m_res = WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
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
				return m_imglarge.Image;
			}
		}

		public Control MainPanel
		{
			get
			{
				return m_mainpanel;
			}
		}

		public bool OnActivate()
		{
			m_modified = false;
			// The casts expect the field to hold a collection of strings; any other shape throws
			// InvalidCastException.
			IWDBCollection IPList = (IWDBCollection)((IWDBRec)DBMan.MainCfg[(WDBID)DBT.VSRV_TARGETS][(WDBID)DBF.MAINNIC])[DBF.VSRV_AWL_TER_IP_RANGE];

			// Clear all controls
			m_lvAWLExcept.Items.Clear();

			// Loading goes through AddAWLException, so stored entries that differ only by case
			// become a single row.
			foreach (string ip in IPList)
			{
				AddAWLException(ip);
			}

			// When the flag is false, both the toolbar and the list are disabled; UpdateEnablement
			// then sets Edit and Remove from the current selection.
			m_utilitytoolbar.Enabled = m_lvAWLExcept.Enabled = (bool)DBMan.MainCfg[DBT.VSRV_GENERALSETUP][DBF.VSRV_GENSETUP_AWL_TERMINAL];
			UpdateEnablement();

			return true;
		}

		public bool OnDeactivate()
		{
			if (m_modified)
			{
				IWDBCollection IPList = (IWDBCollection)((IWDBRec)DBMan.MainCfg[(WDBID)DBT.VSRV_TARGETS][(WDBID)DBF.MAINNIC])[DBF.VSRV_AWL_TER_IP_RANGE];

				// The stored collection is replaced wholesale. It is emptied by removing index 0
				// until the count is zero, then refilled in the list view's current order.
				while (IPList.Count > 0)
				{
					IPList.Remove(0);
				}
				foreach (ListViewItem lvi in m_lvAWLExcept.Items)
				{
					IPList.Add(lvi.Text);
				}
			}

			// List view state is saved even when nothing was modified.
			ListViewStatePersist.SaveState(this, m_lvAWLExcept);
			return true;
		}

		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvAWLExcept);
		}

		#endregion

		private void InitializeToolbar()
		{
			m_toolbtnAdd = new XPToolBarButton("new_24x24.png",					"Add",				new EventHandler(toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png",			"Remove",			new EventHandler(toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			m_utilitytoolbar.AddButton(new XPToolBarButton());	// separator
			m_toolbtnEdit = new XPToolBarButton("edit_24x24.png",				"Edit",				new EventHandler(toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new XPToolBarButton());	// separator
		}

		/// <summary>
		/// If a row already matches ignoring case, its text takes the new casing and that row is
		/// returned, so nothing is added. For example, adding "Host" while "host" exists leaves one
		/// row reading "Host".
		/// </summary>
		private ListViewItem AddAWLException(string str)
		{
			foreach (ListViewItem lvib in m_lvAWLExcept.Items)
			{
				if (string.Compare(lvib.Text, str, true)==0)
				{
					lvib.Text = str;
					return lvib;
				}
			}

			// should be unique so we can add
			return m_lvAWLExcept.Items.Add(str);
		}

		/// <summary>
		/// Returns null if another row already holds the same text ignoring case. The edited row is
		/// excluded from the check, so changing only the case of its own text succeeds.
		/// </summary>
		private ListViewItem EditAWLException(ListViewItem lvi, string str)
		{
			foreach (ListViewItem lvib in m_lvAWLExcept.Items)
			{
				if (string.Compare(lvib.Text, str, true)==0 && lvib!=lvi)
				{
					return null;
				}
			}

			return UpdateAWLException(lvi, str);
		}
		
		private ListViewItem UpdateAWLException(ListViewItem lvi, string str)
		{
			lvi.Text = str;
			return lvi;
		}


		private void toolbtnAddClick(object sender, System.EventArgs e)
		{
			using(MultipleEntryForm mef = new MultipleEntryForm("AddressesForm", new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler)))
			{
				if (mef.ShowDialog()!=DialogResult.OK)
				{
					return;
				}

				m_modified = true;
				MainForm.Modified();

				// After the add, only the rows returned by AddAWLException are selected.
				m_lvAWLExcept.SelectedItems.Clear();
				foreach (string sentry in mef.Entries)
				{
					AddAWLException(sentry).Selected = true;
				}
				m_lvAWLExcept.Sort();
				m_lvAWLExcept.Focus();
			}
		}

		private void toolbtnRemoveClick(object sender, System.EventArgs e)
		{
			if (m_lvAWLExcept.SelectedItems.Count <= 0)
			{
				return;
			}

			foreach (ListViewItem lvi in m_lvAWLExcept.SelectedItems)
			{
				lvi.Remove();
			
				m_modified = true;
				MainForm.Modified();
			}
		}

		private void toolbtnEditClick(object sender, System.EventArgs e)
		{
			if (m_lvAWLExcept.SelectedItems.Count != 1)
			{
				return;
			}

			ListViewItem lvi = m_lvAWLExcept.SelectedItems[0];
			// LabelEdit is turned on only for this edit, and AfterLabelEdit turns it off, so
			// clicking a label does not start an edit.
			m_lvAWLExcept.LabelEdit = true;
			lvi.BeginEdit();
		}


		private bool CheckEntryHandler(ref string sentry)
		{
			// Validation can rewrite the entry through ref; callers use the rewritten value.
			return DBMan.ValidateTextData("::AWL::", ref sentry);
		}

		private void m_lvAWLExcept_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			m_lvAWLExcept.LabelEdit = false;

			// A null label means the user cancelled the edit or left the text unchanged.
			if (e.Label==null)
			{
				return;
			}

			string str = e.Label;
			// Cancelling stops the list view from applying the typed text itself. The text is
			// applied only after validation, by EditAWLException, in the possibly rewritten form.
			e.CancelEdit = true;
			if (!CheckEntryHandler(ref str))
			{
				return;
			}

			if (EditAWLException(m_lvAWLExcept.Items[e.Item], str)==null)
			{
				MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
				return;
			}

			m_modified = true;
			MainForm.Modified();

			m_lvAWLExcept.Sort();
		}

		private void m_lvAWLExcept_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// F2 counts only without modifiers, while Return and Delete are handled with any
			// modifiers.
			if (e.KeyCode==Keys.F2 && !e.Alt && !e.Control && !e.Shift)
			{
				toolbtnEditClick(null, null);
			}
			else if (e.KeyCode==Keys.Return)
			{
				toolbtnEditClick(null, null);
			}
			else if (e.KeyCode==Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
			}
		}

		private void m_lvAWLExcept_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewItemComparer comparer = (ListViewItemComparer)m_lvAWLExcept.ListViewItemSorter;
			comparer.Column = e.Column;
			m_lvAWLExcept.Sort();
		}

		private void m_lvAWLExcept_DoubleClick(object sender, System.EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvAWLExcept_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateEnablement();
		}

		private void UpdateEnablement()
		{
			// Edit needs exactly one selected row, which matches the guard in toolbtnEditClick.
			m_toolbtnEdit.Enabled = m_lvAWLExcept.SelectedItems.Count==1;
			m_toolbtnRemove.Enabled = m_lvAWLExcept.SelectedItems.Count>0;
		}
	}
}
