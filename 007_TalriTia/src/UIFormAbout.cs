/*
 * An IUIForm page that supplies a title and description from its string section, a large image,
 * and its gradient panel as the content to host. OnActivate fills the product name, version and
 * build from a registry key under LocalMachine. It also loads a checkbox that shows the inverse of
 * the auto-delete-disable flag in the main configuration. OnDeactivate writes the box back only
 * when it differs from the stored value. The link labels open web pages or a mail client through
 * Process.Start.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	public class UIFormAbout : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.PictureBox m_imglarge;
		private WDBUIHlps.Controls.GradientPanel m_mainpanel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.LinkLabel m_lnkProductName;
		private System.Windows.Forms.Label m_lblBuild;
		private System.Windows.Forms.Label m_lblTechSupport;
		private System.Windows.Forms.Label m_lblContact;
		private System.Windows.Forms.CheckBox m_chkDisable;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Section name used by Res; it is set before InitializeComponent so later lookups find it.
		/// </summary>
		private string m_sresname;
		public UIFormAbout()
		{
			m_sresname="UIFormAbout";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormAbout));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new WDBUIHlps.Controls.GradientPanel();
			this.m_chkDisable = new System.Windows.Forms.CheckBox();
			this.m_lnkProductName = new System.Windows.Forms.LinkLabel();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.m_lblTechSupport = new System.Windows.Forms.Label();
			this.m_lblBuild = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.m_lblContact = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(496, 248);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.BackColor = System.Drawing.SystemColors.Window;
			this.m_mainpanel.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_mainpanel.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.m_mainpanel.Controls.Add(this.panel1);
			this.m_mainpanel.Controls.Add(this.m_chkDisable);
			this.m_mainpanel.Controls.Add(this.m_lnkProductName);
			this.m_mainpanel.Controls.Add(this.linkLabel3);
			this.m_mainpanel.Controls.Add(this.linkLabel2);
			this.m_mainpanel.Controls.Add(this.m_lblTechSupport);
			this.m_mainpanel.Controls.Add(this.m_lblBuild);
			this.m_mainpanel.Controls.Add(this.label1);
			this.m_mainpanel.Controls.Add(this.linkLabel1);
			this.m_mainpanel.Controls.Add(this.pictureBox1);
			this.m_mainpanel.Controls.Add(this.m_lblContact);
			this.m_mainpanel.Controls.Add(this.panel2);
			this.m_mainpanel.GradientType = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
			this.m_mainpanel.GripColor = System.Drawing.Color.Transparent;
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
			this.m_mainpanel.Size = new System.Drawing.Size(464, 280);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_chkDisable
			// 
			this.m_chkDisable.BackColor = System.Drawing.Color.Transparent;
			this.m_chkDisable.Location = new System.Drawing.Point(24, 232);
			this.m_chkDisable.Name = "m_chkDisable";
			this.m_chkDisable.Size = new System.Drawing.Size(400, 24);
			this.m_chkDisable.TabIndex = 9;
			this.m_chkDisable.Text = "chkDisable";
			this.m_chkDisable.UseVisualStyleBackColor = false;
			this.m_chkDisable.CheckedChanged += new System.EventHandler(this.m_chkDisable_CheckedChanged);
			// 
			// m_lnkProductName
			// 
			this.m_lnkProductName.BackColor = System.Drawing.Color.Transparent;
			this.m_lnkProductName.Location = new System.Drawing.Point(160, 24);
			this.m_lnkProductName.Name = "m_lnkProductName";
			this.m_lnkProductName.Size = new System.Drawing.Size(160, 16);
			this.m_lnkProductName.TabIndex = 0;
			this.m_lnkProductName.TabStop = true;
			this.m_lnkProductName.Text = "lnkProductName";
			this.m_lnkProductName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_lnkProductName_LinkClicked);
			// 
			// linkLabel3
			// 
			this.linkLabel3.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel3.Location = new System.Drawing.Point(16, 184);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(168, 16);
			this.linkLabel3.TabIndex = 7;
			this.linkLabel3.TabStop = true;
			this.linkLabel3.Text = "support@zalderia.example";
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
			// 
			// linkLabel2
			// 
			this.linkLabel2.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel2.Location = new System.Drawing.Point(16, 128);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(168, 16);
			this.linkLabel2.TabIndex = 5;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "sales@zalderia.example";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// m_lblTechSupport
			// 
			this.m_lblTechSupport.BackColor = System.Drawing.Color.Transparent;
			this.m_lblTechSupport.Location = new System.Drawing.Point(16, 160);
			this.m_lblTechSupport.Name = "m_lblTechSupport";
			this.m_lblTechSupport.Size = new System.Drawing.Size(320, 16);
			this.m_lblTechSupport.TabIndex = 6;
			this.m_lblTechSupport.Text = "lblTechSupport";
			// 
			// m_lblBuild
			// 
			this.m_lblBuild.BackColor = System.Drawing.Color.Transparent;
			this.m_lblBuild.Location = new System.Drawing.Point(328, 24);
			this.m_lblBuild.Name = "m_lblBuild";
			this.m_lblBuild.Size = new System.Drawing.Size(88, 16);
			this.m_lblBuild.TabIndex = 1;
			this.m_lblBuild.Text = "lblBuild";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(160, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(208, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Copyright (c) 2019. All Rights Reserved.";
			// 
			// linkLabel1
			// 
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel1.Location = new System.Drawing.Point(160, 64);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(168, 16);
			this.linkLabel1.TabIndex = 3;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "ZaldeRia Software Ltd.";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(128, 72);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// m_lblContact
			// 
			this.m_lblContact.BackColor = System.Drawing.Color.Transparent;
			this.m_lblContact.Location = new System.Drawing.Point(16, 104);
			this.m_lblContact.Name = "m_lblContact";
			this.m_lblContact.Size = new System.Drawing.Size(320, 16);
			this.m_lblContact.TabIndex = 4;
			this.m_lblContact.Text = "lblContact";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel1.Location = new System.Drawing.Point(16, 216);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(432, 8);
			this.panel1.TabIndex = 8;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel2.Location = new System.Drawing.Point(16, 264);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(432, 8);
			this.panel2.TabIndex = 10;
			// 
			// UIFormAbout
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 311);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormAbout";
			this.Text = "UIFormAbout";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private IniSection m_res;
		public IniSection Res
		{
			get
			{
				if(m_res==null)
				{
					m_res=IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}

		#region IUIForm Members

		public string Title {
			get {
				return Res["Title"].Value;
			}
		}

		public string Description {
			get {
				return Res["Description"].Value;
			}
		}

		/// <summary>
		/// The image comes from a picture box that sits on the form outside the main panel, so
		/// hosting only MainPanel does not show it.
		/// </summary>
		public System.Drawing.Image LargeImage {
			get {
				return this.m_imglarge.Image;
			}
		}

		public System.Windows.Forms.Control MainPanel {
			get {
				return m_mainpanel;
			}
		}

		/// <summary>
		/// A missing key makes OpenSubKey return null, so GetValue throws. That, or a non-string
		/// value, lands in the catch, which shows a fixed name and an empty build. Name "X",
		/// Version "2.1" and Build "305" give "X v2.1" and "(305)".
		/// </summary>
		public bool OnActivate() {
			try
			{
				// Get Product Name and Version from Registry
				//
				Microsoft.Win32.RegistryKey regWDB=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZaldeRia Software\\ZaldeRia IMF Tune");
				string strName=(string)regWDB.GetValue("Name");
				string strVersion=(string)regWDB.GetValue("Version");
				string strBuild=(string)regWDB.GetValue("Build");

				m_lnkProductName.Text=string.Format("{0} v{1}",strName,strVersion);
				m_lblBuild.Text=string.Format("({0})",strBuild);
			}
			catch
			{
				m_lnkProductName.Text="ZaldeRia IMF Tune";
				m_lblBuild.Text="";
			}

			// The box is the inverse of the flag: a stored true shows unchecked. Changing Checked
			// here raises CheckedChanged.
			m_chkDisable.Checked=!(bool)DBMan.MainCfg.WDB[wdbnet20.WDBID.ID_DISABLEAUTODBDELETE];

			return true;
		}

		public bool OnDeactivate() {
			// Since the box is inverted, a flag equal to Checked means the user toggled it.
			// Example: the flag is false and the box loads checked; the user unchecks it, Checked
			// becomes false, and true is stored.
			if((bool)DBMan.MainCfg.WDB[wdbnet20.WDBID.ID_DISABLEAUTODBDELETE]==m_chkDisable.Checked)
				DBMan.MainCfg.WDB[wdbnet20.WDBID.ID_DISABLEAUTODBDELETE]=!m_chkDisable.Checked;

			return true;
		}

		public void OnAttach()
		{
		}

		#endregion

		/// <summary>
		/// Runs on every change of the box, whether by the user or by OnActivate.
		/// </summary>
		private void m_chkDisable_CheckedChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}

		private void m_lnkProductName_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.zalderia.example/imftune/");
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.zalderia.example/");
		}

		private void linkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The recipient is the label's displayed text, so changing that text changes the
			// address used.
			Process.Start("mailto:" + this.linkLabel2.Text);
		}

		private void linkLabel3_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("mailto:" + this.linkLabel3.Text);
		}
	}
}
