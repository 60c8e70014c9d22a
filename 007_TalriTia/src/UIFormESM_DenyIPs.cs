/*
 * Shows data from DBMan.ESM on two tabs: the denied IP strings, and the VS records, each checked
 * when its VSUse_CL value holds ConfVSShield. The host reads Res, Title, Description and MainPanel
 * through IUIForm and calls OnActivate to fill both lists. OnRefresh calls DBMan.ESMRefresh before
 * OnActivate. Each VS row's Tag is a lock read by the ItemCheck handler, and the export button
 * writes the IP list to a file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormESM_DenyIPs
	/// </summary>
	public class UIFormESM_DenyIPs : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm, WDBUIHlps.UI.Helpers.IUIRefreshForm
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

        /// <summary>
        /// Key of this form's section in IniConfig.FormStrings, set in the constructor before Res
        /// can be read.
        /// </summary>
        private string m_sresname;
        /// <summary>
        /// Null until Res first reads the section; then it holds that section.
        /// </summary>
        private WDBUIHlps.Data.IniSection m_res;
        /// <summary>
        /// True until the first OnActivate, so the first activation fills the lists even when
        /// DBMan.ESMRefreshed is false.
        /// </summary>
        private bool m_populate=true;

		public UIFormESM_DenyIPs()
		{
			m_sresname="UIFormESM_DenyIPs";
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormESM_DenyIPs));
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
			// UIFormESM_DenyIPs
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 447);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormESM_DenyIPs";
			this.Text = "UIFormESM_DenyIPs";
			this.m_mainpanel.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.m_tabGeneral.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.m_tabVS.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region IUIForm Members

		/// <summary>
		/// Looks the section up on first read and keeps it, so Title and Description share one
		/// lookup.
		/// </summary>
		public WDBUIHlps.Data.IniSection Res
		{
			get 
			{
				if(m_res==null)
					m_res=WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
				return m_res;
			}
		}

		public string Title
		{
			get {return Res["Title"].Value;}
		}

		public string Description
		{
			get {return Res["Description"].Value;}
		}

		public System.Drawing.Image LargeImage
		{
			get {return m_imglarge.Image;}
		}

		public System.Windows.Forms.Control MainPanel
		{
			get {return m_mainpanel;}
		}

		public bool OnActivate()
		{
            // After the first call the lists are reloaded only when DBMan.ESMRefreshed is true;
            // otherwise they keep their rows.
            if (!m_populate && !DBMan.ESMRefreshed)
                return true;
            m_populate=false;
            wdbnet20.IWDBCollection val;
            val = (wdbnet20.IWDBCollection)DBMan.ESM.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_IP_Deny_3.value);
            // Cleared first so a reload replaces the rows instead of appending duplicates.
            m_lvItems.Items.Clear();

            foreach (string ip in val)
            {
                m_lvItems.Items.Add(ip);
            }


            val = (wdbnet20.IWDBCollection)DBMan.ESM.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_VSs_L.value);
            m_vsItems.Items.Clear();
            foreach (wdbnet20.IWDBRec rec in val)
            {
                ListViewItem item = m_vsItems.Items.Add((string)rec.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_ESM_Config_VSs.VSName_I));
                item.SubItems.Add((string)rec.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_ESM_Config_VSs.VSRejRepl_I));
                item.SubItems.Add((string)rec.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_ESM_Config_VSs.VSRejFrwd_I));
                // While Tag is false, the ItemCheck handler lets a change through; if the Checked
                // assignment below raises that event, the handler sets Tag to true.
                item.Tag = false;
                // Checked only when all bits of ConfVSShield are set. For example, ConfVSShield
                // together with other flags gives true, and a value without it gives false.
                item.Checked = (((wdbnet20.WDBExchConfig)(rec.get_PropDat(QDBUsers.Stuff.WDBID_v1_0_ESM_Config_VSs.VSUse_CL)) & wdbnet20.WDBExchConfig.ConfVSShield) == wdbnet20.WDBExchConfig.ConfVSShield);
                // Unchecked rows are locked at once, so every click on them is reverted.
                if (!item.Checked)
                    item.Tag = true;
            }

            return true;
		}

		public bool OnDeactivate()
		{
            return true;
		}

		public void OnAttach()
		{}

		#endregion	

        #region IUIRefreshForm Members
        public bool OnRefresh()
        {
            // Refreshes the ESM data before OnActivate reads it. OnActivate's result is ignored,
            // and true is returned.
            DBMan.ESMRefresh();
            OnActivate();
            return true;
        }
        #endregion

        /// <summary>
        /// While Tag is false the change goes through and Tag becomes true. Once Tag is true,
        /// NewValue is reset to CurrentValue, so each row accepts at most one change.
        /// </summary>
        private void m_vsItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if ((bool)m_vsItems.Items[e.Index].Tag)
                e.NewValue = e.CurrentValue;
            else
                m_vsItems.Items[e.Index].Tag = true;
        }

        private void m_btnExport_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*||";

                // Cancelling the dialog leaves without writing anything.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                // Exports only m_lvItems, the IP list, not the VS table.
                WDBUIHlps.UI.Helpers.ListViewHelpers.ExportItemsToFile(dlg.FileName, m_lvItems);
            }
        }

	}
}
