/*
 * Shows the users of the quarantine user list with their roles, as one page of the main window,
 * and lets them be added, edited and removed. Unlike pages that save when left, each change is
 * made at once on the shared DBMan.QuarantineUserList through helper wizards or
 * QUSRCFG.RemoveUser. Each change then sets DBMan.QuarantineUserListModified and calls
 * MainForm.Modified. OnActivate fills the list only when the quarantine control state is not -1
 * and the user list exists. Otherwise, or if reading fails, the toolbar and list are disabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using QDBUsers;
using wdbnet20;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormQuarantineUsers.
	/// </summary>
	public class UIFormQuarantineUsers : System.Windows.Forms.Form, IUIForm
	{
		private PictureBox m_imglarge;
		private Panel m_mainpanel;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private XPToolBar m_utilitytoolbar;
		private ListView m_lvitems;

		private string m_sresname;
		private IniSection m_res;
		private XPToolBarButton m_toolbtnAdd;
		private XPToolBarButton m_toolbtnRemove;
		private XPToolBarButton m_toolbtnEdit;

		/// <summary>
		/// Constructor
		/// </summary>
		public UIFormQuarantineUsers()
		{
			// Key of the localized string section used by Res.
			m_sresname = "UIFormQuarantineUsers";
			InitializeComponent();
			// Must follow InitializeComponent, which creates the toolbar the buttons are added to.
			InitializeToolbar();
			m_lvitems.ListViewItemSorter = new ListViewItemComparer();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();

				// These buttons are created in InitializeToolbar and never added to components, so
				// they are disposed here.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormQuarantineUsers));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lvitems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = global::TalriTia.Properties.Resources.Users_48x48;
			this.m_imglarge.Location = new System.Drawing.Point(456, 176);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lvitems);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(424, 208);
			this.m_mainpanel.TabIndex = 1;
			// 
			// m_lvitems
			// 
			this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvitems.FullRowSelect = true;
			this.m_lvitems.HideSelection = false;
			this.m_lvitems.Location = new System.Drawing.Point(0, 34);
			this.m_lvitems.Name = "m_lvitems";
			this.m_lvitems.Size = new System.Drawing.Size(424, 174);
			this.m_lvitems.SmallImageList = this.imageList1;
			this.m_lvitems.TabIndex = 2;
			this.m_lvitems.UseCompatibleStateImageBehavior = false;
			this.m_lvitems.View = System.Windows.Forms.View.Details;
			this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
			this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
			this.m_lvitems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvitems_ColumnClick);
			this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 125;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 232;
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
			this.m_utilitytoolbar.Size = new System.Drawing.Size(424, 34);
			this.m_utilitytoolbar.TabIndex = 1;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "user_16x16.png");
			this.imageList1.Images.SetKeyName(1, "user_greyed_16x16.png");
			// 
			// UIFormQuarantineUsers
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 239);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormQuarantineUsers";
			this.Text = "UIFormQuarantineUsers";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		#region IUIForm Members

		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				// Looked up on first use and cached.
				if (m_res == null)
					m_res = IniConfig.FormStrings[m_sresname];

				return m_res;
			}
		}

		public string Title { get { return Res["Title"].Value; } }
		public string Description { get { return Res["Description"].Value; } }

		public Image LargeImage { get { return m_imglarge.Image; } }
		
		/// <summary>
		/// Main form panel
		/// </summary>
		public Control MainPanel { get { return m_mainpanel; } }

		/// <summary>
		/// Main UI panel has been activated (so, repopulate it)
		/// </summary>
		public bool OnActivate()
		{
			int state = (int)(DBMan.MainCfg[WDBID.WDBIDTUNEMAINQRTNCTL].get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLSTATE));
			bool bDisabled = true;

			//  Only enable it if quarantine is enabled.
			if (state != -1 && DBMan.QuarantineUserList != null)
			{
				// Clearing happens only inside this branch; when the page stays disabled, rows
				// from an earlier activation are left in place.
				m_lvitems.Items.Clear();
				//  See if we have a list of quarantine users.
				try
				{
					IWDBCollection userlist = (IWDBCollection)DBMan.QuarantineUserList.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENT);
					foreach (IWDBRec c in userlist)
						AddItem(c);
					// Reached only if every record was added without an exception.
					bDisabled = false;
				}
				catch (Exception)
				{
				}
			}

			// The list and the toolbar are enabled or disabled together.
			m_utilitytoolbar.Enabled = m_lvitems.Enabled = !bDisabled;
			UpdateEnablement();

			return true;
		}

		public bool OnDeactivate()
		{
			// State is stored under the form object here, not under m_sresname.
			ListViewStatePersist.SaveState(this, m_lvitems);
			return true;
		}

		/// <summary>
		/// From IUIForm
		/// </summary>
		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvitems);
		}

		#endregion

		/// <summary>
		/// Add an WDBRec to the list
		/// </summary>
		/// <param name="dbrec"></param>
		private ListViewItem AddItem(IWDBRec dbrec)
		{
			string user = (string)dbrec.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENTSMTPAUTHCUST);
			QDBRight nRights = (QDBRight)dbrec.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENTRIGHTS);
			// Image 0 (normal user icon) when the rights include the read flag, otherwise image 1
			// (greyed icon). UpdateItem applies the same rule and must stay in step with it.
			ListViewItem lvi = new ListViewItem(user, (((int)nRights & (int)QDBRight.qdbrFlagRead) != 0) ? 0 : 1);

			// Second column: the role text that QuarantineUserHlps.GetRole derives from the
			// rights.
			lvi.SubItems.Add(QuarantineUserHlps.GetRole(nRights, "QuarUsers"));
			lvi.Tag = dbrec;
			return m_lvitems.Items.Add(lvi);
		}

		private void UpdateItem(ListViewItem lvi, IWDBRec dbrec)
		{
			string user = (string)dbrec.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENTSMTPAUTHCUST);
			QDBRight nRights = (QDBRight)dbrec.get_PropDat(WDBID.WDBIDTUNEMAINQRTNCTLIDENTRIGHTS);
			lvi.SubItems[0].Text = user;
			lvi.SubItems[1].Text = QuarantineUserHlps.GetRole(nRights, "QuarUsers");
			
			lvi.ImageIndex = (((int)nRights & (int)QDBRight.qdbrFlagRead) != 0) ? 0 : 1;
			lvi.Tag = dbrec;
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
		}


		#region Toolbar and other element handlers
		private void toolbtnAddClick(object sender, EventArgs e)
		{
			// The wizard returns null when no user is added; only a non-null record is shown and
			// marked as a change.
			IWDBRec dbrec = QuarantineUserHlps.WizardAddUser(DBMan.QuarantineUserList, "QuarUsers");

			if (dbrec != null)
			{
				m_lvitems.SelectedItems.Clear();
				AddItem(dbrec).Selected = true;
				m_lvitems.Sort();
				m_lvitems.Focus();
				DBMan.QuarantineUserListModified = true;
				MainForm.Modified();
			}
		}

		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			if (m_lvitems.SelectedItems.Count <= 0)
				return;

			if (!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value))
				return;

			foreach (ListViewItem lvi in m_lvitems.SelectedItems)
			{
				// The user is removed from the shared list by the row's display text before the
				// row itself goes.
				QUSRCFG.RemoveUser(DBMan.QuarantineUserList, lvi.Text);
				lvi.Remove();
			}
			// Set once after the loop, whatever number of rows was removed.
			DBMan.QuarantineUserListModified = true;
			MainForm.Modified();
		}

		private void toolbtnEditClick(object sender, EventArgs e)
		{
			if (m_lvitems.SelectedItems.Count != 1)
				return;

			// A non-null result replaces the row's text, role, icon and Tag; null leaves the row
			// unchanged.
			IWDBRec dbRec = QuarantineUserHlps.WizardEditUser(DBMan.QuarantineUserList, (IWDBRec)m_lvitems.SelectedItems[0].Tag, "QuarUsers");

			if (dbRec != null)
			{
				UpdateItem(m_lvitems.SelectedItems[0], dbRec);
				m_lvitems.Sort();
				m_lvitems.Focus();
				DBMan.QuarantineUserListModified = true;
				MainForm.Modified();
			}
		}

		private void m_lvitems_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
		}

		private void m_lvitems_DoubleClick(object sender, EventArgs e)
		{
			toolbtnEditClick(null, null);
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
			comp.Column = e.Column;
			m_lvitems.Sort();
		}

		private void UpdateEnablement()
		{
			// Edit needs exactly one selected row; Remove needs one or more.
			m_toolbtnEdit.Enabled = m_lvitems.SelectedItems.Count == 1;
			m_toolbtnRemove.Enabled = (m_lvitems.SelectedItems.Count > 0);
		}
		#endregion


	}
}
