/*
 * Edits the list of advanced rule records held by DBMan.AdvRules, shown in a list view whose items
 * carry each record in their Tag. OnActivate loads the enabled flag and the records into the view
 * and clears m_modified. Add, edit, remove and import change only the view's items and set
 * m_modified. OnDeactivate writes the enabled flag back if it differs and, when m_modified is set,
 * replaces the stored records with the view's items. List-view layout is loaded in OnAttach and
 * saved in OnDeactivate.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;
using wdbnet20;

namespace TalriTia
{
	public class UIFormSCLRulesAdvanced : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm
	{
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox m_chkEnable;
		private WDBUIHlps.Controls.XPToolBar m_utilitytoolbar;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnAdd;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnRemove;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnEdit;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnImport;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnExport;
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.ImageList m_imglistRules;
		private System.Windows.Forms.TextBox m_txtDescription;
		private System.Windows.Forms.ListView m_lvRules;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.ComponentModel.IContainer components;

		private string m_sresname;
		private IniSection m_res;
		/// <summary>
		/// Set by any change to the rule list and read by OnDeactivate to decide whether to rewrite
		/// the stored records; the enable checkbox is compared directly instead of using this flag.
		/// </summary>
		private bool m_modified;

		public UIFormSCLRulesAdvanced()
		{
			//
			// Required for Windows Form Designer support
			//
			m_sresname = "UIFormSCLRulesAdvanced";

			InitializeComponent();
			InitializeToolbar();

			// The sorter must be set after InitializeComponent creates the list; column clicks
			// later change its Column and re-sort.
			m_lvRules.ListViewItemSorter = new ListViewItemComparer();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The toolbar buttons are created in InitializeToolbar rather than through
				// components, so each one is disposed here separately.
				if(m_toolbtnAdd!=null)m_toolbtnAdd.Dispose();
				if(m_toolbtnRemove!=null)m_toolbtnRemove.Dispose();
				if(m_toolbtnEdit!=null)m_toolbtnEdit.Dispose();
				if(m_toolbtnImport!=null)m_toolbtnImport.Dispose();
				if(m_toolbtnExport!=null)m_toolbtnExport.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormSCLRulesAdvanced));
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_lvRules = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_imglistRules = new System.Windows.Forms.ImageList(this.components);
            this.m_txtDescription = new System.Windows.Forms.TextBox();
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
            this.m_mainpanel.Controls.Add(this.m_txtDescription);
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
            this.columnHeader1});
            this.m_lvRules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvRules.FullRowSelect = true;
            this.m_lvRules.HideSelection = false;
            this.m_lvRules.Location = new System.Drawing.Point(0, 74);
            this.m_lvRules.Name = "m_lvRules";
            this.m_lvRules.Size = new System.Drawing.Size(504, 126);
            this.m_lvRules.SmallImageList = this.m_imglistRules;
            this.m_lvRules.TabIndex = 4;
            this.m_lvRules.View = System.Windows.Forms.View.Details;
            this.m_lvRules.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvRules_KeyDown);
            this.m_lvRules.DoubleClick += new System.EventHandler(this.m_lvRules_DoubleClick);
            this.m_lvRules.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvRules_ColumnClick);
            this.m_lvRules.SelectedIndexChanged += new System.EventHandler(this.m_lvRules_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 430;
            // 
            // m_imglistRules
            // 
            this.m_imglistRules.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.m_imglistRules.ImageSize = new System.Drawing.Size(16, 16);
            this.m_imglistRules.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imglistRules.ImageStream")));
            this.m_imglistRules.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_txtDescription
            // 
            this.m_txtDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_txtDescription.Location = new System.Drawing.Point(0, 200);
            this.m_txtDescription.Multiline = true;
            this.m_txtDescription.Name = "m_txtDescription";
            this.m_txtDescription.ReadOnly = true;
            this.m_txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_txtDescription.Size = new System.Drawing.Size(504, 88);
            this.m_txtDescription.TabIndex = 3;
            this.m_txtDescription.Text = "";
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
            this.m_utilitytoolbar.TabIndex = 1;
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
            // UIFormSCLRulesAdvanced
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(560, 391);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormSCLRulesAdvanced";
            this.Text = "UIFormSCLRulesAdvanced";
            this.m_mainpanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		public IniSection Res
		{
			get
			{
				// Looked up once on first use and then served from m_res.
				if(m_res==null)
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

		private ListViewItem AddRule(WDBRecClass dbrec)
		{
			// The image index is 0 for an enabled rule and 1 for a disabled one, so a disabled
			// rule shows the second image of m_imglistRules. The Tag keeps the record so the edit,
			// description and save code can reach it.
			ListViewItem lvi = m_lvRules.Items.Add((string)dbrec[WDBID.ID_DLGVW_RULE_FILTER_NAME], dbrec.Get_NoLock(WDBID.ID_FLD_RUL_ISENABLED)?0:1);
			lvi.Tag = dbrec;
			return lvi;
		}

		/// <summary>
		/// Refreshes an existing item after an edit, using the same name and icon mapping as
		/// AddRule.
		/// </summary>
		private void UpdateRule(ListViewItem lvi, WDBRecClass dbrec)
		{
			lvi.SubItems[0].Text = (string)dbrec[WDBID.ID_DLGVW_RULE_FILTER_NAME];
			lvi.ImageIndex = dbrec.Get_NoLock(WDBID.ID_FLD_RUL_ISENABLED)?0:1;
		}

		public bool OnActivate()
		{
			m_modified = false;
			m_chkEnable.Checked = (bool)DBMan.AdvRules.WDB[WDBID.ID_DBMGR_ADVRULESSETTINGS_ENABLED];
			
			ArrayList reclist = DBMan.AdvRules.GetRecordList(WDBID.REC_FLT_ADVFILTER);

			// The list is hidden and disabled while it is emptied and refilled with one item per
			// record.
			m_lvRules.Enabled = m_lvRules.Visible = false;
			m_lvRules.Items.Clear();

			foreach(WDBRecClass dbrec in reclist)
				AddRule(dbrec);

			m_lvRules.Enabled = m_lvRules.Visible = true;

			// The handlers are called directly so the toolbar and list follow the checkbox, and
			// the description and buttons follow the now empty selection; this can disable the
			// list again right after it was enabled above.
			m_chkEnable_CheckedChanged(null, null);
			m_lvRules_SelectedIndexChanged(null, null);

			return true;
		}

		public bool OnDeactivate()
		{
			// The setting is written only when the checkbox differs from the stored value.
			if((bool)DBMan.AdvRules.WDB[WDBID.ID_DBMGR_ADVRULESSETTINGS_ENABLED] != m_chkEnable.Checked)
				DBMan.AdvRules.WDB[WDBID.ID_DBMGR_ADVRULESSETTINGS_ENABLED] = m_chkEnable.Checked;

			if(m_modified)
			{
				// The stored set is rebuilt in full, so removed rules disappear and the stored
				// order follows the view's current sort.
				DBMan.AdvRules.WDB.DeleteAll();
				foreach(ListViewItem lvi in m_lvRules.Items)
					DBMan.AdvRules.WDB.Append((WDBRecClass)lvi.Tag);
			}

			ListViewStatePersist.SaveState(this, m_lvRules);

			return true;
		}
		
		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvRules);
		}

		#region Utility Toolbar
		private void InitializeToolbar()
		{
			m_toolbtnAdd = new WDBUIHlps.Controls.XPToolBarButton("new_24x24.png", "Add", new EventHandler(toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new WDBUIHlps.Controls.XPToolBarButton("remove_24x24.png", "Remove", new EventHandler(toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			m_utilitytoolbar.AddButton(new WDBUIHlps.Controls.XPToolBarButton());
			m_toolbtnEdit = new WDBUIHlps.Controls.XPToolBarButton("edit_24x24.png", "Edit", new EventHandler(toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new WDBUIHlps.Controls.XPToolBarButton());
			m_toolbtnImport = new WDBUIHlps.Controls.XPToolBarButton("import_24x24.png", "Import", new EventHandler(toolbtnImportClick));
			m_utilitytoolbar.AddButton(m_toolbtnImport);
			m_toolbtnExport = new WDBUIHlps.Controls.XPToolBarButton("export_24x24.png", "Export", new EventHandler(toolbtnExportClick));
			m_utilitytoolbar.AddButton(m_toolbtnExport);
		}

		private void toolbtnImportClick(object sender, System.EventArgs e)
		{
			// The import adds items through AddRule and returns how many were added; only a
			// positive count marks the list as modified.
			if(DBMan.ListViewSCLRulesImport(m_lvRules, "advrules.dat", WDBID.REC_FLT_ADVFILTER, new DBMan.AddRuleDelegate(AddRule))>0)
			{
				m_modified = true;
				MainForm.Modified();
			}
		}

		private void toolbtnExportClick(object sender, System.EventArgs e)
		{
			DBMan.ListViewSCLRulesExport(m_lvRules, "advrules.dat");
		}

		private void toolbtnAddClick(object sender, System.EventArgs e)
		{
			// A new record starts enabled, with both dates set to the current file time; if the
			// wizard returns false, nothing is added.
			WDBRecClass dbrec = new WDBRecClass();
			dbrec.SetType(WDBID.REC_FLT_ADVFILTER);
			dbrec[WDBID.ID_FLD_RUL_ISENABLED] = true;
			dbrec[WDBID.ID_FLD_RUL_CREATIONDATE] = System.DateTime.Now.ToFileTime();
			dbrec[WDBID.ID_FLD_RUL_MODIFICATIONDATE] = System.DateTime.Now.ToFileTime();

			if(!ZaldeRia.RulesWizard.MainForm.Run(MainForm.Form, dbrec, true))
				return;

			// The selection is cleared so that only the new item ends up selected before sorting
			// and focusing.
			m_lvRules.SelectedItems.Clear();
			AddRule(dbrec).Selected = true;
			
			m_modified = true;
			MainForm.Modified();
			m_lvRules.Sort();
			m_lvRules.Focus();
		}

		private void toolbtnRemoveClick(object sender, System.EventArgs e)
		{
			// Remove does nothing unless at least one item is selected and the user confirms.
			if(m_lvRules.SelectedItems.Count<=0)
				return;

			if(!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value))
				return;

			foreach(ListViewItem lvi in m_lvRules.SelectedItems)
			{
				lvi.Remove();
				m_modified = true;
				MainForm.Modified();
			}

		}

		private void toolbtnEditClick(object sender, System.EventArgs e)
		{
			// Editing needs exactly one selected item. The wizard works on the record in the
			// item's Tag, so UpdateRule reads the changes back from the same object.
			if(m_lvRules.SelectedItems.Count!=1)
				return;

			WDBRecClass dbrec = (WDBRecClass)(m_lvRules.SelectedItems[0].Tag);

			if(!ZaldeRia.RulesWizard.MainForm.Run(MainForm.Form, dbrec, false))
				return;
			
			// The modification date is stamped only when the wizard reports success.
			dbrec[WDBID.ID_FLD_RUL_MODIFICATIONDATE] = System.DateTime.Now.ToFileTime();

			UpdateRule(m_lvRules.SelectedItems[0], dbrec);
			// The description is refreshed because the edit may have changed the rule's comment.
			m_lvRules_SelectedIndexChanged(null, null);
			m_modified = true;
			MainForm.Modified();
			m_lvRules.Sort();
		}
		#endregion
		#region Handlers
		private void m_chkEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox gates both the toolbar and the list at once.
			m_utilitytoolbar.Enabled = m_lvRules.Enabled = m_chkEnable.Checked;
			MainForm.Modified();
		}

		private void m_lvRules_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// For example, with two items selected, Remove is enabled, Edit is disabled and the
			// description shows the none-selected text.
			m_toolbtnEdit.Enabled = m_lvRules.SelectedItems.Count==1;
			m_toolbtnRemove.Enabled = m_lvRules.SelectedItems.Count>=1;

			if(m_lvRules.SelectedItems.Count!=1)
			{
				m_txtDescription.Text = Res["txtNoneSelected"].Value;
				return;
			}

			WDBRecClass dbrec = (WDBRecClass)(m_lvRules.SelectedItems[0].Tag);
			m_txtDescription.Text = (string)dbrec[WDBID.ID_FLD_RUL_COMMENT];

		}

		private void m_lvRules_DoubleClick(object sender, System.EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvRules_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Return and Delete go through the same selection checks as the Edit and Remove
			// buttons.
			if(e.KeyCode==Keys.Return)
			{
				toolbtnEditClick(null, null);
				return;
			} 
 
			if(e.KeyCode==Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
				return;
			}
		}

		private void m_lvRules_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// The cast relies on the comparer set in the constructor.
			ListViewItemComparer lvic = (ListViewItemComparer)m_lvRules.ListViewItemSorter;
			lvic.Column = e.Column;
			m_lvRules.Sort();
		}
		#endregion

	}
}
