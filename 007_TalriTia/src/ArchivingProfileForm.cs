/*
 * Dialog for editing one archiving profile: a name, where archived items are written (a root path,
 * a subfolder path, or a chosen override folder), several option checkboxes, and which of the
 * thirteen SCL categories the profile covers. Most controls are public, so the owner reads and
 * sets their values directly. On Load, captions come from the "ArchivingProfileForm" string
 * section, and the radio and quarantine handlers run once so the derived path text and enabled
 * states match the controls' current checked values. Paths come from native calls that fill a
 * 4096-capacity buffer, starting from the configured print folder in the main config.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;


namespace TalriTia
{
	public class ArchivingProfileForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_lblFolderOverride;
		public System.Windows.Forms.CheckBox m_chkInsertSCLSubject;
		public System.Windows.Forms.CheckBox m_chkInsertSCLHeader;
		public System.Windows.Forms.CheckBox m_chkRemoveAttachments;
		public System.Windows.Forms.CheckBox m_chkInsertHeaders;
		private System.Windows.Forms.Button m_btnBrowse;
		public System.Windows.Forms.RadioButton m_radFolderOverride;
		public System.Windows.Forms.RadioButton m_radFolderRoot;
		public System.Windows.Forms.RadioButton m_radFolderSubDir;
		private System.Windows.Forms.TabPage m_tabGeneral;
		private System.Windows.Forms.TabPage m_tabSCL;
		private System.Windows.Forms.PictureBox pictureBox1;
		public System.Windows.Forms.TextBox m_txtProfileName;
		private System.Windows.Forms.Label m_lblProfileName;
		public System.Windows.Forms.CheckBox m_chkSCL0;
		public System.Windows.Forms.CheckBox m_chkSCLWhitelisted;
		public System.Windows.Forms.CheckBox m_chkSCLBlacklisted;
		public System.Windows.Forms.CheckBox m_chkSCL5;
		public System.Windows.Forms.CheckBox m_chkSCL6;
		public System.Windows.Forms.CheckBox m_chkSCL1;
		public System.Windows.Forms.CheckBox m_chkSCL7;
		public System.Windows.Forms.CheckBox m_chkSCL2;
		public System.Windows.Forms.CheckBox m_chkSCL8;
		public System.Windows.Forms.CheckBox m_chkSCL3;
		public System.Windows.Forms.CheckBox m_chkSCL9;
		public System.Windows.Forms.CheckBox m_chkSCL4;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label m_lblSCLInfo;
		public System.Windows.Forms.CheckBox m_chkSCLUnprocessed;
		private System.Windows.Forms.Panel panel1;
		public System.Windows.Forms.TextBox m_txtFolderOverride;
		public System.Windows.Forms.TextBox m_txtFolderSubDir;
		public System.Windows.Forms.TabControl m_tabctrlMain;
		public System.Windows.Forms.CheckBox m_chkAddToQuarantine;

		/// <summary>
		/// Filled on first use of Res. If the lookup returns null, the next access tries again.
		/// </summary>
		WDBUIHlps.Data.IniSection m_res;
		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				if (m_res == null)
					m_res = WDBUIHlps.Data.IniConfig.FormStrings["ArchivingProfileForm"];
				return m_res;
			}
		}

		public ArchivingProfileForm()
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchivingProfileForm));
			this.m_lblFolderOverride = new System.Windows.Forms.Label();
			this.m_chkInsertSCLSubject = new System.Windows.Forms.CheckBox();
			this.m_chkInsertSCLHeader = new System.Windows.Forms.CheckBox();
			this.m_chkRemoveAttachments = new System.Windows.Forms.CheckBox();
			this.m_chkInsertHeaders = new System.Windows.Forms.CheckBox();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_txtFolderOverride = new System.Windows.Forms.TextBox();
			this.m_btnBrowse = new System.Windows.Forms.Button();
			this.m_radFolderOverride = new System.Windows.Forms.RadioButton();
			this.m_radFolderRoot = new System.Windows.Forms.RadioButton();
			this.m_radFolderSubDir = new System.Windows.Forms.RadioButton();
			this.m_txtFolderSubDir = new System.Windows.Forms.TextBox();
			this.m_tabctrlMain = new System.Windows.Forms.TabControl();
			this.m_tabGeneral = new System.Windows.Forms.TabPage();
			this.m_chkAddToQuarantine = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.m_txtProfileName = new System.Windows.Forms.TextBox();
			this.m_lblProfileName = new System.Windows.Forms.Label();
			this.m_tabSCL = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_lblSCLInfo = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.m_chkSCL9 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL4 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL8 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL3 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL7 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL2 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL6 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL1 = new System.Windows.Forms.CheckBox();
			this.m_chkSCL5 = new System.Windows.Forms.CheckBox();
			this.m_chkSCLBlacklisted = new System.Windows.Forms.CheckBox();
			this.m_chkSCL0 = new System.Windows.Forms.CheckBox();
			this.m_chkSCLWhitelisted = new System.Windows.Forms.CheckBox();
			this.m_chkSCLUnprocessed = new System.Windows.Forms.CheckBox();
			this.m_tabctrlMain.SuspendLayout();
			this.m_tabGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.m_tabSCL.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblFolderOverride
			// 
			this.m_lblFolderOverride.Location = new System.Drawing.Point(56, 160);
			this.m_lblFolderOverride.Name = "m_lblFolderOverride";
			this.m_lblFolderOverride.Size = new System.Drawing.Size(304, 19);
			this.m_lblFolderOverride.TabIndex = 6;
			this.m_lblFolderOverride.Text = "lblFolderOverride";
			this.m_lblFolderOverride.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_chkInsertSCLSubject
			// 
			this.m_chkInsertSCLSubject.Location = new System.Drawing.Point(24, 236);
			this.m_chkInsertSCLSubject.Name = "m_chkInsertSCLSubject";
			this.m_chkInsertSCLSubject.Size = new System.Drawing.Size(416, 19);
			this.m_chkInsertSCLSubject.TabIndex = 10;
			this.m_chkInsertSCLSubject.Text = "chkInsertSCLSubject";
			// 
			// m_chkInsertSCLHeader
			// 
			this.m_chkInsertSCLHeader.Location = new System.Drawing.Point(24, 260);
			this.m_chkInsertSCLHeader.Name = "m_chkInsertSCLHeader";
			this.m_chkInsertSCLHeader.Size = new System.Drawing.Size(416, 19);
			this.m_chkInsertSCLHeader.TabIndex = 11;
			this.m_chkInsertSCLHeader.Text = "chkInsertSCLHeader";
			// 
			// m_chkRemoveAttachments
			// 
			this.m_chkRemoveAttachments.Location = new System.Drawing.Point(24, 284);
			this.m_chkRemoveAttachments.Name = "m_chkRemoveAttachments";
			this.m_chkRemoveAttachments.Size = new System.Drawing.Size(416, 19);
			this.m_chkRemoveAttachments.TabIndex = 12;
			this.m_chkRemoveAttachments.Text = "chkRemoveAttachments";
			// 
			// m_chkInsertHeaders
			// 
			this.m_chkInsertHeaders.Location = new System.Drawing.Point(24, 308);
			this.m_chkInsertHeaders.Name = "m_chkInsertHeaders";
			this.m_chkInsertHeaders.Size = new System.Drawing.Size(416, 19);
			this.m_chkInsertHeaders.TabIndex = 13;
			this.m_chkInsertHeaders.Text = "chkInsertHeaders";
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(313, 397);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(75, 23);
			this.m_btnOK.TabIndex = 1;
			this.m_btnOK.Text = "btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(393, 397);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.TabIndex = 2;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_txtFolderOverride
			// 
			this.m_txtFolderOverride.Location = new System.Drawing.Point(40, 184);
			this.m_txtFolderOverride.Name = "m_txtFolderOverride";
			this.m_txtFolderOverride.ReadOnly = true;
			this.m_txtFolderOverride.Size = new System.Drawing.Size(320, 20);
			this.m_txtFolderOverride.TabIndex = 7;
			// 
			// m_btnBrowse
			// 
			this.m_btnBrowse.Location = new System.Drawing.Point(368, 182);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.m_btnBrowse.TabIndex = 8;
			this.m_btnBrowse.Text = "btnBrowse";
			this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
			// 
			// m_radFolderOverride
			// 
			this.m_radFolderOverride.Location = new System.Drawing.Point(24, 136);
			this.m_radFolderOverride.Name = "m_radFolderOverride";
			this.m_radFolderOverride.Size = new System.Drawing.Size(416, 24);
			this.m_radFolderOverride.TabIndex = 5;
			this.m_radFolderOverride.Text = "radFolderOverride";
			this.m_radFolderOverride.CheckedChanged += new System.EventHandler(this.m_radFolderOverride_CheckedChanged);
			// 
			// m_radFolderRoot
			// 
			this.m_radFolderRoot.Location = new System.Drawing.Point(24, 64);
			this.m_radFolderRoot.Name = "m_radFolderRoot";
			this.m_radFolderRoot.Size = new System.Drawing.Size(416, 24);
			this.m_radFolderRoot.TabIndex = 2;
			this.m_radFolderRoot.Text = "radFolderRoot";
			this.m_radFolderRoot.CheckedChanged += new System.EventHandler(this.m_radFolderRoot_CheckedChanged);
			// 
			// m_radFolderSubDir
			// 
			this.m_radFolderSubDir.Location = new System.Drawing.Point(24, 88);
			this.m_radFolderSubDir.Name = "m_radFolderSubDir";
			this.m_radFolderSubDir.Size = new System.Drawing.Size(416, 24);
			this.m_radFolderSubDir.TabIndex = 3;
			this.m_radFolderSubDir.Text = "radFolderSubDir";
			this.m_radFolderSubDir.CheckedChanged += new System.EventHandler(this.m_radFolderSubDir_CheckedChanged);
			// 
			// m_txtFolderSubDir
			// 
			this.m_txtFolderSubDir.Location = new System.Drawing.Point(40, 112);
			this.m_txtFolderSubDir.Name = "m_txtFolderSubDir";
			this.m_txtFolderSubDir.ReadOnly = true;
			this.m_txtFolderSubDir.Size = new System.Drawing.Size(400, 20);
			this.m_txtFolderSubDir.TabIndex = 4;
			// 
			// m_tabctrlMain
			// 
			this.m_tabctrlMain.Controls.Add(this.m_tabGeneral);
			this.m_tabctrlMain.Controls.Add(this.m_tabSCL);
			this.m_tabctrlMain.Location = new System.Drawing.Point(8, 8);
			this.m_tabctrlMain.Name = "m_tabctrlMain";
			this.m_tabctrlMain.SelectedIndex = 0;
			this.m_tabctrlMain.Size = new System.Drawing.Size(464, 383);
			this.m_tabctrlMain.TabIndex = 0;
			// 
			// m_tabGeneral
			// 
			this.m_tabGeneral.Controls.Add(this.m_chkAddToQuarantine);
			this.m_tabGeneral.Controls.Add(this.pictureBox1);
			this.m_tabGeneral.Controls.Add(this.m_lblFolderOverride);
			this.m_tabGeneral.Controls.Add(this.m_txtFolderSubDir);
			this.m_tabGeneral.Controls.Add(this.m_radFolderSubDir);
			this.m_tabGeneral.Controls.Add(this.m_radFolderRoot);
			this.m_tabGeneral.Controls.Add(this.m_radFolderOverride);
			this.m_tabGeneral.Controls.Add(this.m_btnBrowse);
			this.m_tabGeneral.Controls.Add(this.m_txtFolderOverride);
			this.m_tabGeneral.Controls.Add(this.m_chkInsertHeaders);
			this.m_tabGeneral.Controls.Add(this.m_chkRemoveAttachments);
			this.m_tabGeneral.Controls.Add(this.m_chkInsertSCLHeader);
			this.m_tabGeneral.Controls.Add(this.m_chkInsertSCLSubject);
			this.m_tabGeneral.Controls.Add(this.m_txtProfileName);
			this.m_tabGeneral.Controls.Add(this.m_lblProfileName);
			this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.m_tabGeneral.Name = "m_tabGeneral";
			this.m_tabGeneral.Size = new System.Drawing.Size(456, 357);
			this.m_tabGeneral.TabIndex = 0;
			this.m_tabGeneral.Text = "tabGeneral";
			// 
			// m_chkAddToQuarantine
			// 
			this.m_chkAddToQuarantine.Location = new System.Drawing.Point(24, 210);
			this.m_chkAddToQuarantine.Name = "m_chkAddToQuarantine";
			this.m_chkAddToQuarantine.Size = new System.Drawing.Size(416, 19);
			this.m_chkAddToQuarantine.TabIndex = 9;
			this.m_chkAddToQuarantine.Text = "chkAddToQuarantine";
			this.m_chkAddToQuarantine.CheckedChanged += new System.EventHandler(this.m_chkAddToQuarantine_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(40, 160);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 11;
			this.pictureBox1.TabStop = false;
			// 
			// m_txtProfileName
			// 
			this.m_txtProfileName.Location = new System.Drawing.Point(40, 40);
			this.m_txtProfileName.Name = "m_txtProfileName";
			this.m_txtProfileName.Size = new System.Drawing.Size(320, 20);
			this.m_txtProfileName.TabIndex = 1;
			this.m_txtProfileName.TextChanged += new System.EventHandler(this.m_txtProfileName_TextChanged);
			// 
			// m_lblProfileName
			// 
			this.m_lblProfileName.Location = new System.Drawing.Point(24, 16);
			this.m_lblProfileName.Name = "m_lblProfileName";
			this.m_lblProfileName.Size = new System.Drawing.Size(304, 19);
			this.m_lblProfileName.TabIndex = 0;
			this.m_lblProfileName.Text = "lblProfileName";
			this.m_lblProfileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_tabSCL
			// 
			this.m_tabSCL.Controls.Add(this.panel1);
			this.m_tabSCL.Controls.Add(this.m_lblSCLInfo);
			this.m_tabSCL.Controls.Add(this.pictureBox2);
			this.m_tabSCL.Controls.Add(this.m_chkSCL9);
			this.m_tabSCL.Controls.Add(this.m_chkSCL4);
			this.m_tabSCL.Controls.Add(this.m_chkSCL8);
			this.m_tabSCL.Controls.Add(this.m_chkSCL3);
			this.m_tabSCL.Controls.Add(this.m_chkSCL7);
			this.m_tabSCL.Controls.Add(this.m_chkSCL2);
			this.m_tabSCL.Controls.Add(this.m_chkSCL6);
			this.m_tabSCL.Controls.Add(this.m_chkSCL1);
			this.m_tabSCL.Controls.Add(this.m_chkSCL5);
			this.m_tabSCL.Controls.Add(this.m_chkSCLBlacklisted);
			this.m_tabSCL.Controls.Add(this.m_chkSCL0);
			this.m_tabSCL.Controls.Add(this.m_chkSCLWhitelisted);
			this.m_tabSCL.Controls.Add(this.m_chkSCLUnprocessed);
			this.m_tabSCL.Location = new System.Drawing.Point(4, 22);
			this.m_tabSCL.Name = "m_tabSCL";
			this.m_tabSCL.Size = new System.Drawing.Size(456, 357);
			this.m_tabSCL.TabIndex = 1;
			this.m_tabSCL.Text = "tabSCL";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel1.Location = new System.Drawing.Point(48, 56);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(8, 248);
			this.panel1.TabIndex = 14;
			// 
			// m_lblSCLInfo
			// 
			this.m_lblSCLInfo.Location = new System.Drawing.Point(56, 16);
			this.m_lblSCLInfo.Name = "m_lblSCLInfo";
			this.m_lblSCLInfo.Size = new System.Drawing.Size(376, 32);
			this.m_lblSCLInfo.TabIndex = 13;
			this.m_lblSCLInfo.Text = "lblSCLInfo";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 16);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 34;
			this.pictureBox2.TabStop = false;
			// 
			// m_chkSCL9
			// 
			this.m_chkSCL9.Location = new System.Drawing.Point(64, 265);
			this.m_chkSCL9.Name = "m_chkSCL9";
			this.m_chkSCL9.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL9.TabIndex = 11;
			this.m_chkSCL9.Text = "SCL 9";
			// 
			// m_chkSCL4
			// 
			this.m_chkSCL4.Location = new System.Drawing.Point(64, 170);
			this.m_chkSCL4.Name = "m_chkSCL4";
			this.m_chkSCL4.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL4.TabIndex = 6;
			this.m_chkSCL4.Text = "SCL 4";
			// 
			// m_chkSCL8
			// 
			this.m_chkSCL8.Location = new System.Drawing.Point(64, 246);
			this.m_chkSCL8.Name = "m_chkSCL8";
			this.m_chkSCL8.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL8.TabIndex = 10;
			this.m_chkSCL8.Text = "SCL 8";
			// 
			// m_chkSCL3
			// 
			this.m_chkSCL3.Location = new System.Drawing.Point(64, 151);
			this.m_chkSCL3.Name = "m_chkSCL3";
			this.m_chkSCL3.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL3.TabIndex = 5;
			this.m_chkSCL3.Text = "SCL 3";
			// 
			// m_chkSCL7
			// 
			this.m_chkSCL7.Location = new System.Drawing.Point(64, 227);
			this.m_chkSCL7.Name = "m_chkSCL7";
			this.m_chkSCL7.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL7.TabIndex = 9;
			this.m_chkSCL7.Text = "SCL 7";
			// 
			// m_chkSCL2
			// 
			this.m_chkSCL2.Location = new System.Drawing.Point(64, 132);
			this.m_chkSCL2.Name = "m_chkSCL2";
			this.m_chkSCL2.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL2.TabIndex = 4;
			this.m_chkSCL2.Text = "SCL 2";
			// 
			// m_chkSCL6
			// 
			this.m_chkSCL6.Location = new System.Drawing.Point(64, 208);
			this.m_chkSCL6.Name = "m_chkSCL6";
			this.m_chkSCL6.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL6.TabIndex = 8;
			this.m_chkSCL6.Text = "SCL 6";
			// 
			// m_chkSCL1
			// 
			this.m_chkSCL1.Location = new System.Drawing.Point(64, 113);
			this.m_chkSCL1.Name = "m_chkSCL1";
			this.m_chkSCL1.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL1.TabIndex = 3;
			this.m_chkSCL1.Text = "SCL 1";
			// 
			// m_chkSCL5
			// 
			this.m_chkSCL5.Location = new System.Drawing.Point(64, 189);
			this.m_chkSCL5.Name = "m_chkSCL5";
			this.m_chkSCL5.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL5.TabIndex = 7;
			this.m_chkSCL5.Text = "SCL 5";
			// 
			// m_chkSCLBlacklisted
			// 
			this.m_chkSCLBlacklisted.Location = new System.Drawing.Point(64, 284);
			this.m_chkSCLBlacklisted.Name = "m_chkSCLBlacklisted";
			this.m_chkSCLBlacklisted.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLBlacklisted.TabIndex = 12;
			this.m_chkSCLBlacklisted.Text = "chkSCLBlacklisted";
			// 
			// m_chkSCL0
			// 
			this.m_chkSCL0.Location = new System.Drawing.Point(64, 94);
			this.m_chkSCL0.Name = "m_chkSCL0";
			this.m_chkSCL0.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL0.TabIndex = 2;
			this.m_chkSCL0.Text = "SCL 0";
			// 
			// m_chkSCLWhitelisted
			// 
			this.m_chkSCLWhitelisted.Location = new System.Drawing.Point(64, 75);
			this.m_chkSCLWhitelisted.Name = "m_chkSCLWhitelisted";
			this.m_chkSCLWhitelisted.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLWhitelisted.TabIndex = 1;
			this.m_chkSCLWhitelisted.Text = "chkSCLWhitelisted";
			// 
			// m_chkSCLUnprocessed
			// 
			this.m_chkSCLUnprocessed.Location = new System.Drawing.Point(64, 56);
			this.m_chkSCLUnprocessed.Name = "m_chkSCLUnprocessed";
			this.m_chkSCLUnprocessed.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLUnprocessed.TabIndex = 0;
			this.m_chkSCLUnprocessed.Text = "chkSCLUnprocessed";
			// 
			// ArchivingProfileForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(482, 432);
			this.Controls.Add(this.m_tabctrlMain);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ArchivingProfileForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ArchivingProfileForm";
			this.Load += new System.EventHandler(this.ArchivingProfileForm_Load);
			this.Activated += new System.EventHandler(this.ArchivingProfileForm_Activated);
			this.m_tabctrlMain.ResumeLayout(false);
			this.m_tabGeneral.ResumeLayout(false);
			this.m_tabGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.m_tabSCL.ResumeLayout(false);
			this.m_tabSCL.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void ArchivingProfileForm_Load(object sender, System.EventArgs e)
		{
			// resources
			this.Text = Res["Title"].Value;
			WDBUIHlps.UI.Helpers.ResourceHelpers.SetTextFromResource(Res, this.Controls);

			// click radio buttons -> recalculates print folder
			m_radFolderRoot_CheckedChanged(null, null);
			m_radFolderSubDir_CheckedChanged(null, null);
			m_radFolderOverride_CheckedChanged(null, null);
		
			// Applies the quarantine rule to the initial state. If quarantine is not set up, this
			// can show a message and clear the box before the user acts.
			m_chkAddToQuarantine_CheckedChanged(null, null);
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// The trimmed name is written back so the owner reads it trimmed. A name of only
			// spaces becomes empty and is rejected.
			m_txtProfileName.Text = m_txtProfileName.Text.Trim();

			if (m_txtProfileName.Text == string.Empty)
			{	// no profile name
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorNoProfileName"].Value);
				m_tabctrlMain.SelectedTab = this.m_tabGeneral;
				m_txtProfileName.Focus();
				return;
			}

			// Checked only for the override option, using the trimmed text. For example, "  "
			// trims to "", Directory.Exists("") is false, and the error appears.
			if (m_radFolderOverride.Checked == true &&
				System.IO.Directory.Exists(m_txtFolderOverride.Text.Trim()) != true)
			{	// another folder and folder doesn't exist
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(
					Res["errorFolderNoExist"].Value.Replace("{folder}", m_txtFolderOverride.Text.Trim())
					);
				m_tabctrlMain.SelectedTab = this.m_tabGeneral;
				m_txtFolderOverride.Focus();
				return;
			}

			// At least one of the thirteen SCL boxes must be checked.
			if (m_chkSCLUnprocessed.Checked == false &&
				m_chkSCLWhitelisted.Checked == false &&
				m_chkSCL0.Checked == false &&
				m_chkSCL1.Checked == false &&
				m_chkSCL2.Checked == false &&
				m_chkSCL3.Checked == false &&
				m_chkSCL4.Checked == false &&
				m_chkSCL5.Checked == false &&
				m_chkSCL6.Checked == false &&
				m_chkSCL7.Checked == false &&
				m_chkSCL8.Checked == false &&
				m_chkSCL9.Checked == false &&
				m_chkSCLBlacklisted.Checked == false)
			{
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorNoSCLAssigned"].Value);
				m_tabctrlMain.SelectedTab = this.m_tabSCL;
				return;
			}

			// Only this path sets OK. Each failed check returns and leaves the dialog open on the
			// tab that needs attention.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void m_radFolderOverride_CheckedChanged(object sender, System.EventArgs e)
		{
			this.m_btnBrowse.Enabled = m_radFolderOverride.Checked;
		}

		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
			string strFolder = "";
			// The picker starts at the current override text, or at the configured print folder if
			// that text is blank.
			if (m_txtFolderOverride.Text.Trim() == string.Empty)
				// no folder -> fetch existing print folder from database
				strFolder = (string)TalriTia.DBMan.MainCfg[WDBMeta.WdbID.MAINCFG_INSTANCE].get_PropDat(WDBMeta.WdbID.PROP_ARC_PRINT_FOLDER);
			else strFolder = this.m_txtFolderOverride.Text;

			// The buffer's capacity is passed as its size, so the native call writes at most 4096
			// characters.
			StringBuilder sb = new StringBuilder(4096);
			uint n = peltatix.wdbdefs.HrFolderPicker(
				(UInt64)this.Handle.ToInt64(),
				Res["infoBrowse"].Value,
				strFolder, sb, sb.Capacity);
			// Only a zero result updates the text. Any other result leaves the previous override
			// folder in place.
			if (n == 0)
				m_txtFolderOverride.Text = sb.ToString();
		}

		private void m_radFolderRoot_CheckedChanged(object sender, System.EventArgs e)
		{
			// Switching options raises CheckedChanged on both radios. The one being unchecked
			// returns here, and the newly checked one writes the path.
			if (m_radFolderRoot.Checked == false) return;

			StringBuilder sb = new StringBuilder(4096);
			peltatix.wdbdefs.MainArcCmnPath(
				(string)TalriTia.DBMan.MainCfg[WDBMeta.WdbID.MAINCFG_INSTANCE].get_PropDat(WDBMeta.WdbID.PROP_ARC_PRINT_FOLDER),
				sb, sb.Capacity);
			m_txtFolderSubDir.Text = sb.ToString();
		}

		private void m_radFolderSubDir_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_radFolderSubDir.Checked == false) return;

			StringBuilder sb = new StringBuilder(4096);
			// Uses MainArcPath, while the root option uses MainArcCmnPath. Both start from the
			// same configured print folder and write to the same box.
			peltatix.wdbdefs.MainArcPath(
				(string)TalriTia.DBMan.MainCfg[WDBMeta.WdbID.MAINCFG_INSTANCE].get_PropDat(WDBMeta.WdbID.PROP_ARC_PRINT_FOLDER),
				sb, sb.Capacity);
			m_txtFolderSubDir.Text = sb.ToString();
		}

		private void m_txtProfileName_TextChanged(object sender, System.EventArgs e)
		{
			// change directory
			m_radFolderSubDir_CheckedChanged(null, null);
		}

		private void ArchivingProfileForm_Activated(object sender, System.EventArgs e)
		{
			// Runs on every activation, so returning to the dialog always puts focus back in the
			// name box.
			m_txtProfileName.Focus();
		}

		private void m_chkAddToQuarantine_CheckedChanged(object sender, System.EventArgs e)
		{
			// A quarantine setting of -1 is treated as not set up. Setting Checked to false raises
			// this handler again; that nested run skips this block and re-enables the headers box.
			if (m_chkAddToQuarantine.Checked &&
				(int)TalriTia.DBMan.MainCfg[WDBMeta.WdbID.MAINCFG_INSTANCE].get_PropDat(WDBMeta.WdbID.PROP_QUARANTINE) == -1)
			{
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxInfo(Res["errorQuarantineNotSetupOptions"].Value);
				m_chkAddToQuarantine.Checked = false;
			}

			// While quarantine is on, inserting headers is forced on and locked. Clearing
			// quarantine unlocks the box but keeps it checked.
			m_chkInsertHeaders.Enabled = (m_chkAddToQuarantine.Checked == false);
			if (m_chkAddToQuarantine.Checked) m_chkInsertHeaders.Checked = true;
		}

	}
}
