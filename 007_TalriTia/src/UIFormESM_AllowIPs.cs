/*
 * Shows ESM data read-only in two tabs. The first lists the IPSec permit addresses; the second
 * lists virtual servers by name, IP and port, with a checkbox showing the SSL-on flag. OnActivate
 * fills both lists on its first call and otherwise only when DBMan reports an ESM refresh;
 * OnRefresh refreshes ESM and then repopulates. The export button writes the address list to a
 * file the user picks. Nothing is written back to the configuration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;
using wdbnet20;

namespace TalriTia
{
	public class UIFormESM_AllowIPs : System.Windows.Forms.Form, IUIForm, IUIRefreshForm
	{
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
		private System.Windows.Forms.Label m_lblInfo;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ListView m_lvItems;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label m_lblTitle;
		private System.Windows.Forms.Button m_btnExport;
		
		private System.ComponentModel.Container components = null;

		private string			m_sresname;
		private IniSection		m_res;
		
		/// <summary>
		/// Stays true until the first OnActivate, so the first activation always fills the lists.
		/// </summary>
		private bool			m_populate = true;
		
		public UIFormESM_AllowIPs()
		{
			m_sresname = "UIFormESM_AllowIPs";
			InitializeComponent();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormESM_AllowIPs));
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.m_tabGeneral = new System.Windows.Forms.TabPage();
            this.m_lvItems = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.panel3 = new System.Windows.Forms.Panel();
            this.m_btnExport = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.m_lblTitle = new System.Windows.Forms.Label();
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
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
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
            this.m_tabGeneral.Controls.Add(this.m_lvItems);
            this.m_tabGeneral.Controls.Add(this.panel3);
            this.m_tabGeneral.Controls.Add(this.panel4);
            this.m_tabGeneral.DockPadding.All = 8;
            this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.m_tabGeneral.Name = "m_tabGeneral";
            this.m_tabGeneral.Size = new System.Drawing.Size(464, 342);
            this.m_tabGeneral.TabIndex = 0;
            this.m_tabGeneral.Text = "tabGeneral";
            // 
            // m_lvItems
            // 
            this.m_lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeader4});
            this.m_lvItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvItems.Location = new System.Drawing.Point(8, 48);
            this.m_lvItems.Name = "m_lvItems";
            this.m_lvItems.Size = new System.Drawing.Size(448, 246);
            this.m_lvItems.TabIndex = 6;
            this.m_lvItems.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Width = 387;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.m_btnExport);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(8, 294);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(448, 40);
            this.panel3.TabIndex = 5;
            // 
            // m_btnExport
            // 
            this.m_btnExport.Location = new System.Drawing.Point(8, 8);
            this.m_btnExport.Name = "m_btnExport";
            this.m_btnExport.TabIndex = 0;
            this.m_btnExport.Text = "btnExport";
            this.m_btnExport.Click += new System.EventHandler(this.m_btnExport_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.m_lblTitle);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(8, 8);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(448, 40);
            this.panel4.TabIndex = 4;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Location = new System.Drawing.Point(0, 16);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(432, 16);
            this.m_lblTitle.TabIndex = 1;
            this.m_lblTitle.Text = "lblTitle";
            this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // UIFormESM_AllowIPs
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(528, 447);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormESM_AllowIPs";
            this.Text = "UIFormESM_AllowIPs";
            this.m_mainpanel.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.m_tabGeneral.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.m_tabVS.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#region IUIForm Implementation

		public IniSection Res
		{
			get
			{
				if (m_res==null)
				{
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
			// Already filled and not refreshed: the existing rows are kept as they are.
			if (!m_populate && !DBMan.ESMRefreshed)
			{
				return true;
			}
			m_populate = false;

			// Populate the tabGeneral
			IWDBCollection AIList = (IWDBCollection)DBMan.ESM.get_PropDat(DBF.ESM_IPSecPermitIPAddress);
			m_lvItems.Items.Clear();
			foreach(string ip in AIList)
			{
				m_lvItems.Items.Add(ip);
			}

			// Populate the tabVS
			IWDBCollection VSList = (IWDBCollection)DBMan.ESM.get_PropDat(DBF.ESM_VirtualServerCol);
			m_vsItems.Items.Clear();
			foreach(IWDBRec virtualServer in VSList)
			{
				ListViewItem lvi = m_vsItems.Items.Add((string)virtualServer.get_PropDat(DBF.ESM_VirtualServerName));
				lvi.SubItems.Add((string)virtualServer.get_PropDat(DBF.ESM_VirtualServerIP));
				lvi.SubItems.Add((string)virtualServer.get_PropDat(DBF.ESM_VirtualServerPort));
				// Tag works as a lock for m_vsItems_ItemCheck. While it is false the first check
				// change on this row goes through and the handler sets it true; unchecked rows are
				// locked directly below.
				lvi.Tag = false;
				// Checked only when every bit of ESM_FLAG_SSL_ON is set in the server's flags.
				lvi.Checked = ((ESMNetExchConfig)virtualServer.get_PropDat(DBF.ESM_VirtualServerFlags) & ESMNetExchConfig.ESM_FLAG_SSL_ON) == ESMNetExchConfig.ESM_FLAG_SSL_ON;
				if (!lvi.Checked)
				{
					lvi.Tag = true;
				}
			}

			return true;
		}

		public bool OnDeactivate()
		{
			return true;
		}

		public void OnAttach()
		{
		}

		#endregion

		#region IUIRefreshForm Implementation

		public bool OnRefresh()
		{
			// ESM data is refreshed before OnActivate so repopulating reads the new values.
			DBMan.ESMRefresh();
			OnActivate();
			return true;
		}

		#endregion

		private void m_vsItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Locked rows get NewValue reset to CurrentValue, which cancels the user's toggle; the
			// checkbox only displays the flag.
			if (((bool)m_vsItems.Items[e.Index].Tag)==true)
			{
				e.NewValue = e.CurrentValue;
			}
			else
			{
				m_vsItems.Items[e.Index].Tag = true;
			}
		}

		private void m_btnExport_Click(object sender, System.EventArgs e)
		{
			using(SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*||";
				if (sfd.ShowDialog()!=DialogResult.OK)
				{
					return;
				}
				// Only the permit-address list on the general tab is exported; the virtual server
				// list is not.
				ListViewHelpers.ExportItemsToFile(sfd.FileName, this.m_lvItems);
			}
		}
	}
}
