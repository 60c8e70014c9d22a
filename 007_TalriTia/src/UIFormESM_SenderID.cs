/*
 * Shows the ESM Sender ID action as one of three radio buttons, and lists the virtual servers with
 * a checkbox showing whether Sender ID is on for each. The host calls OnActivate to load both from
 * DBMan.ESM. After the first call, they reload only while DBMan.ESMRefreshed is true. OnRefresh
 * refreshes the ESM data and then calls OnActivate. A row's Tag decides whether ItemCheck cancels
 * a checkbox change, so once a row's Tag is true its box stays as loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using wdbnet20;
using WDBUIHlps.Data;

using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	#region UIFormTuneGeneral

	public class UIFormESM_SenderID : Form, IUIForm, IUIRefreshForm
	{
		public UIFormESM_SenderID()
		{
			// Resource name of the form
			this.m_sresname = "UIFormESM_SenderID";

			InitializeComponent();
		}

		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage m_tabGeneral;
		private System.Windows.Forms.TabPage m_tabVS;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ListView m_vsItems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private Label m_lblInfo;
		private ColumnHeader columnHeader3;
		private Label m_lblAction;
		/// <summary>
		/// All three radio buttons have AutoCheck off, so clicking them does not change them; only
		/// OnActivate sets their state.
		/// </summary>
		private RadioButton m_radAccept;
		private RadioButton m_radDelete;
		private RadioButton m_radReject;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (UIFormESM_SenderID));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.m_tabGeneral = new System.Windows.Forms.TabPage();
			this.m_radReject = new System.Windows.Forms.RadioButton();
			this.m_radDelete = new System.Windows.Forms.RadioButton();
			this.m_radAccept = new System.Windows.Forms.RadioButton();
			this.m_lblAction = new System.Windows.Forms.Label();
			this.m_tabVS = new System.Windows.Forms.TabPage();
			this.m_vsItems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_lblInfo = new System.Windows.Forms.Label();
			this.m_mainpanel.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.m_tabGeneral.SuspendLayout();
			this.m_tabVS.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(16, 384);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.tabControl1);
			this.m_mainpanel.Location = new System.Drawing.Point(8, 8);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(472, 368);
			this.m_mainpanel.TabIndex = 1;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.m_tabGeneral);
			this.tabControl1.Controls.Add(this.m_tabVS);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(472, 368);
			this.tabControl1.TabIndex = 0;
			// 
			// m_tabGeneral
			// 
			this.m_tabGeneral.Controls.Add(this.m_lblAction);
			this.m_tabGeneral.Controls.Add(this.m_radReject);
			this.m_tabGeneral.Controls.Add(this.m_radDelete);
			this.m_tabGeneral.Controls.Add(this.m_radAccept);
			this.m_tabGeneral.DockPadding.All = 8;
			this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.m_tabGeneral.Name = "m_tabGeneral";
			this.m_tabGeneral.Size = new System.Drawing.Size(464, 342);
			this.m_tabGeneral.TabIndex = 0;
			this.m_tabGeneral.Text = "tabGeneral";
			// 
			// m_radReject
			// 
			this.m_radReject.AutoCheck = false;
			this.m_radReject.Location = new System.Drawing.Point(32, 144);
			this.m_radReject.Name = "m_radReject";
			this.m_radReject.Size = new System.Drawing.Size(408, 40);
			this.m_radReject.TabIndex = 3;
			this.m_radReject.Text = "radReject";
			// 
			// m_radDelete
			// 
			this.m_radDelete.AutoCheck = false;
			this.m_radDelete.Location = new System.Drawing.Point(32, 96);
			this.m_radDelete.Name = "m_radDelete";
			this.m_radDelete.Size = new System.Drawing.Size(408, 40);
			this.m_radDelete.TabIndex = 2;
			this.m_radDelete.Text = "radDelete";
			// 
			// m_radAccept
			// 
			this.m_radAccept.AutoCheck = false;
			this.m_radAccept.Location = new System.Drawing.Point(32, 48);
			this.m_radAccept.Name = "m_radAccept";
			this.m_radAccept.Size = new System.Drawing.Size(408, 40);
			this.m_radAccept.TabIndex = 1;
			this.m_radAccept.Text = "radAccept";
			// 
			// m_lblAction
			// 
			this.m_lblAction.Location = new System.Drawing.Point(16, 16);
			this.m_lblAction.Name = "m_lblAction";
			this.m_lblAction.Size = new System.Drawing.Size(432, 23);
			this.m_lblAction.TabIndex = 0;
			this.m_lblAction.Text = "lblAction";
			this.m_lblAction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_tabVS
			// 
			this.m_tabVS.Controls.Add(this.m_vsItems);
			this.m_tabVS.Controls.Add(this.panel2);
			this.m_tabVS.Controls.Add(this.panel1);
			this.m_tabVS.DockPadding.All = 8;
			this.m_tabVS.Location = new System.Drawing.Point(4, 22);
			this.m_tabVS.Name = "m_tabVS";
			this.m_tabVS.Size = new System.Drawing.Size(464, 342);
			this.m_tabVS.TabIndex = 1;
			this.m_tabVS.Text = "tabVS";
			// 
			// m_vsItems
			// 
			this.m_vsItems.CheckBoxes = true;
			this.m_vsItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.m_vsItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_vsItems.FullRowSelect = true;
			this.m_vsItems.Location = new System.Drawing.Point(8, 48);
			this.m_vsItems.Name = "m_vsItems";
			this.m_vsItems.Size = new System.Drawing.Size(448, 246);
			this.m_vsItems.TabIndex = 3;
			this.m_vsItems.View = System.Windows.Forms.View.Details;
			this.m_vsItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_vsItems_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 148;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 126;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Width = 129;
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(8, 294);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(448, 40);
			this.panel2.TabIndex = 1;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_lblInfo);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(448, 40);
			this.panel1.TabIndex = 0;
			// 
			// m_lblInfo
			// 
			this.m_lblInfo.Location = new System.Drawing.Point(0, 16);
			this.m_lblInfo.Name = "m_lblInfo";
			this.m_lblInfo.Size = new System.Drawing.Size(432, 16);
			this.m_lblInfo.TabIndex = 1;
			this.m_lblInfo.Text = "lblInfo";
			this.m_lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// UIFormESM_SenderID
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 447);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormESM_SenderID";
			this.Text = "UIFormESM_SenderID";
			this.m_mainpanel.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.m_tabGeneral.ResumeLayout(false);
			this.m_tabVS.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region IUIForm

		private string m_sresname; 
		private WDBUIHlps.Data.IniSection m_res;
		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				if (m_res == null)
				{
					m_res = WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}

		#region IUIForm Members

		public string Title
		{
			get
			{
				return this.Res["Title"].Value;
			}
		}

		public string Description
		{
			get
			{
				return this.Res["Description"].Value;
			}
		}

		#endregion

		#region IUIForm Members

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

		#endregion

		#region IUIForm Members

		/// <summary>
		/// True only until the first OnActivate; after that, OnActivate returns at once unless
		/// DBMan.ESMRefreshed is true.
		/// </summary>
		private bool m_populate = true;
		public bool OnActivate()
		{
			if ((!m_populate) && (!DBMan.ESMRefreshed)) return true;
			m_populate = false;

			WDBExchConfig senderId = (WDBExchConfig)DBMan.ESM.get_PropDat(WDBID.WDBFLD_SENDERID_ACT_ID);

			// An action value matching none of the three cases leaves the radio buttons as they
			// were.
			switch (senderId)
			{
				case WDBExchConfig.C_ACTION_ACCEPT:
					// With AutoCheck off, WinForms does not clear the other buttons, so each case
					// sets all three explicitly.
					m_radAccept.Checked = true;
					m_radDelete.Checked = false;
					m_radReject.Checked = false;
					break;

				case WDBExchConfig.C_ACTION_DELETE:
					m_radAccept.Checked = false;
					m_radDelete.Checked = true;
					m_radReject.Checked = false;
					break;

				case WDBExchConfig.C_ACTION_REJECT:
					m_radAccept.Checked = false;
					m_radDelete.Checked = false;
					m_radReject.Checked = true;
					break;
			}

			IWDBCollection colrec = (IWDBCollection)DBMan.ESM.get_PropDat(WDBID.WDBFLD_VS_LIST_OBJ_ID);
			// Cleared before filling so that a repeated activation does not add duplicate rows.
			m_vsItems.Items.Clear();
			foreach (IWDBRec rec in colrec)
			{
				ListViewItem item = m_vsItems.Items.Add((string)rec.get_PropDat(DBF.ESM_VirtualServerName));
				item.SubItems.Add((string)rec.get_PropDat(DBF.ESM_VirtualServerIP));
				item.SubItems.Add((string)rec.get_PropDat(DBF.ESM_VirtualServerPort));
				// Tag false lets ItemCheck accept exactly one check change on this row.
				item.Tag = false;
				// Checked only when the Sender ID bits are all set: flags holding that bit plus
				// other bits give a checked row, and flags without it give an unchecked row.
				item.Checked = ((((WDBExchConfig)rec.get_PropDat(DBF.ESM_VirtualServerFlags)) & WDBExchConfig.C_ACTION_VS_SENDER_ID) == WDBExchConfig.C_ACTION_VS_SENDER_ID);
				// Unchecked rows get Tag true at once, so ItemCheck cancels any attempt to check
				// them.
				if (!item.Checked)
					item.Tag = true;
			}

			return true;
		}

		public bool OnDeactivate()
		{
			return true;
		}

		#endregion

		#region IUIForm Members

		public void OnAttach()
		{
		}

		#endregion

		#endregion

		#region IUIRefreshForm Members

		public bool OnRefresh()
		{
			// Runs before OnActivate so that any reload OnActivate performs reads the refreshed
			// ESM data.
			DBMan.ESMRefresh();
			OnActivate();
			return true;
		}

		#endregion

		/// <summary>
		/// For a row with Tag true, the new state is set back to the current one, cancelling the
		/// change. A row with Tag false accepts this one change and is marked true, so every later
		/// change to it is cancelled.
		/// </summary>
		private void m_vsItems_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if ((bool)m_vsItems.Items[e.Index].Tag)
				e.NewValue = e.CurrentValue;
			else
				m_vsItems.Items[e.Index].Tag = true;
		}
	}
	#endregion
}
