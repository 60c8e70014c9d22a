/*
 * Edits one auto-reply profile in a modal dialog: the profile name, sender address, subject, body,
 * and which SCL categories it covers. The controls are public fields, so values go in and come out
 * through them. On load, captions come from an INI section. OK checks the name, then the sender,
 * then that at least one SCL box is ticked; a failure shows an error, switches to the tab
 * concerned and keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using peltatix;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	public class AutoReplyProfileForm : Form
	{
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.TabPage m_tabGeneral;
		private System.Windows.Forms.TabPage m_tabSCL;
		private System.Windows.Forms.Label m_lblSubject;
		public System.Windows.Forms.CheckBox m_chkOriginalSubject;
		public System.Windows.Forms.TextBox m_txtSubject;
		private System.Windows.Forms.Button m_btnUsers;
		public System.Windows.Forms.TextBox m_txtFrom;
		private System.Windows.Forms.Label m_lblFrom;
		private System.Windows.Forms.Label m_lblBody;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label m_lblSCLInfo;
		private System.Windows.Forms.PictureBox pictureBox2;
		public System.Windows.Forms.CheckBox m_chkSCL9;
		public System.Windows.Forms.CheckBox m_chkSCL4;
		public System.Windows.Forms.CheckBox m_chkSCL8;
		public System.Windows.Forms.CheckBox m_chkSCL3;
		public System.Windows.Forms.CheckBox m_chkSCL7;
		public System.Windows.Forms.CheckBox m_chkSCL2;
		public System.Windows.Forms.CheckBox m_chkSCL6;
		public System.Windows.Forms.CheckBox m_chkSCL1;
		public System.Windows.Forms.CheckBox m_chkSCL5;
		public System.Windows.Forms.CheckBox m_chkSCLBlacklisted;
		public System.Windows.Forms.CheckBox m_chkSCL0;
		public System.Windows.Forms.CheckBox m_chkSCLWhitelisted;
		public System.Windows.Forms.CheckBox m_chkSCLUnprocessed;
		public System.Windows.Forms.TextBox m_txtProfileName;
		private System.Windows.Forms.Label m_lblProfileName;
		public System.Windows.Forms.TextBox m_txtBody;
        private TabControl m_tabctrlMain;

		/// <summary>
		/// Cached INI section, filled on first access to Res.
		/// </summary>
		private IniSection m_res;
		/// <summary>
		/// Reference to the resources section INI file
		/// </summary>
		public IniSection Res
		{
			get
			{
				// The lookup runs only while the cache is null, so later reads reuse the same
				// section.
				if(m_res==null)
				{
					m_res=IniConfig.FormStrings["AutoReplyProfileForm"];
				}
				return m_res; 
			}
		}

		public AutoReplyProfileForm()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AutoReplyProfileForm));
            this.m_lblSubject = new System.Windows.Forms.Label();
            this.m_chkOriginalSubject = new System.Windows.Forms.CheckBox();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_txtSubject = new System.Windows.Forms.TextBox();
            this.m_btnUsers = new System.Windows.Forms.Button();
            this.m_txtFrom = new System.Windows.Forms.TextBox();
            this.m_tabctrlMain = new System.Windows.Forms.TabControl();
            this.m_tabGeneral = new System.Windows.Forms.TabPage();
            this.m_txtProfileName = new System.Windows.Forms.TextBox();
            this.m_lblProfileName = new System.Windows.Forms.Label();
            this.m_lblFrom = new System.Windows.Forms.Label();
            this.m_lblBody = new System.Windows.Forms.Label();
            this.m_txtBody = new System.Windows.Forms.TextBox();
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
            this.m_tabSCL.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblSubject
            // 
            this.m_lblSubject.Location = new System.Drawing.Point(16, 112);
            this.m_lblSubject.Name = "m_lblSubject";
            this.m_lblSubject.Size = new System.Drawing.Size(304, 19);
            this.m_lblSubject.TabIndex = 5;
            this.m_lblSubject.Text = "lblSubject";
            this.m_lblSubject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_chkOriginalSubject
            // 
            this.m_chkOriginalSubject.Location = new System.Drawing.Point(32, 160);
            this.m_chkOriginalSubject.Name = "m_chkOriginalSubject";
            this.m_chkOriginalSubject.Size = new System.Drawing.Size(384, 19);
            this.m_chkOriginalSubject.TabIndex = 7;
            this.m_chkOriginalSubject.Text = "chkOriginalSubject";
            this.m_chkOriginalSubject.CheckedChanged += new System.EventHandler(this.m_chkOriginalSubject_CheckedChanged);
            // 
            // m_btnOK
            // 
            this.m_btnOK.Location = new System.Drawing.Point(312, 360);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.TabIndex = 1;
            this.m_btnOK.Text = "btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(392, 360);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.TabIndex = 2;
            this.m_btnCancel.Text = "btnCancel";
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_txtSubject
            // 
            this.m_txtSubject.Location = new System.Drawing.Point(32, 136);
            this.m_txtSubject.Name = "m_txtSubject";
            this.m_txtSubject.Size = new System.Drawing.Size(400, 20);
            this.m_txtSubject.TabIndex = 6;
            this.m_txtSubject.Text = "";
            // 
            // m_btnUsers
            // 
            this.m_btnUsers.Location = new System.Drawing.Point(360, 88);
            this.m_btnUsers.Name = "m_btnUsers";
            this.m_btnUsers.TabIndex = 4;
            this.m_btnUsers.Text = "btnUsers";
            this.m_btnUsers.Click += new System.EventHandler(this.m_btnUsers_Click);
            // 
            // m_txtFrom
            // 
            this.m_txtFrom.Location = new System.Drawing.Point(32, 88);
            this.m_txtFrom.Name = "m_txtFrom";
            this.m_txtFrom.Size = new System.Drawing.Size(320, 20);
            this.m_txtFrom.TabIndex = 3;
            this.m_txtFrom.Text = "";
            // 
            // m_tabctrlMain
            // 
            this.m_tabctrlMain.Controls.Add(this.m_tabGeneral);
            this.m_tabctrlMain.Controls.Add(this.m_tabSCL);
            this.m_tabctrlMain.Location = new System.Drawing.Point(8, 8);
            this.m_tabctrlMain.Name = "m_tabctrlMain";
            this.m_tabctrlMain.SelectedIndex = 0;
            this.m_tabctrlMain.Size = new System.Drawing.Size(464, 344);
            this.m_tabctrlMain.TabIndex = 0;
            // 
            // m_tabGeneral
            // 
            this.m_tabGeneral.Controls.Add(this.m_txtProfileName);
            this.m_tabGeneral.Controls.Add(this.m_lblProfileName);
            this.m_tabGeneral.Controls.Add(this.m_lblSubject);
            this.m_tabGeneral.Controls.Add(this.m_txtFrom);
            this.m_tabGeneral.Controls.Add(this.m_btnUsers);
            this.m_tabGeneral.Controls.Add(this.m_txtSubject);
            this.m_tabGeneral.Controls.Add(this.m_chkOriginalSubject);
            this.m_tabGeneral.Controls.Add(this.m_lblFrom);
            this.m_tabGeneral.Controls.Add(this.m_lblBody);
            this.m_tabGeneral.Controls.Add(this.m_txtBody);
            this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.m_tabGeneral.Name = "m_tabGeneral";
            this.m_tabGeneral.Size = new System.Drawing.Size(456, 318);
            this.m_tabGeneral.TabIndex = 0;
            this.m_tabGeneral.Text = "tabGeneral";
            // 
            // m_txtProfileName
            // 
            this.m_txtProfileName.Location = new System.Drawing.Point(32, 40);
            this.m_txtProfileName.Name = "m_txtProfileName";
            this.m_txtProfileName.Size = new System.Drawing.Size(320, 20);
            this.m_txtProfileName.TabIndex = 1;
            this.m_txtProfileName.Text = "";
            // 
            // m_lblProfileName
            // 
            this.m_lblProfileName.Location = new System.Drawing.Point(16, 16);
            this.m_lblProfileName.Name = "m_lblProfileName";
            this.m_lblProfileName.Size = new System.Drawing.Size(304, 19);
            this.m_lblProfileName.TabIndex = 0;
            this.m_lblProfileName.Text = "lblProfileName";
            this.m_lblProfileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblFrom
            // 
            this.m_lblFrom.Location = new System.Drawing.Point(16, 64);
            this.m_lblFrom.Name = "m_lblFrom";
            this.m_lblFrom.Size = new System.Drawing.Size(304, 19);
            this.m_lblFrom.TabIndex = 2;
            this.m_lblFrom.Text = "lblFrom";
            this.m_lblFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_lblBody
            // 
            this.m_lblBody.Location = new System.Drawing.Point(16, 184);
            this.m_lblBody.Name = "m_lblBody";
            this.m_lblBody.Size = new System.Drawing.Size(304, 19);
            this.m_lblBody.TabIndex = 8;
            this.m_lblBody.Text = "lblBody";
            this.m_lblBody.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_txtBody
            // 
            this.m_txtBody.AcceptsReturn = true;
            this.m_txtBody.Location = new System.Drawing.Point(32, 208);
            this.m_txtBody.Multiline = true;
            this.m_txtBody.Name = "m_txtBody";
            this.m_txtBody.Size = new System.Drawing.Size(400, 96);
            this.m_txtBody.TabIndex = 9;
            this.m_txtBody.Text = "";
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
            this.m_tabSCL.Size = new System.Drawing.Size(456, 318);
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
            this.pictureBox2.TabIndex = 50;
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
            // AutoReplyProfileForm
            // 
            this.AcceptButton = this.m_btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(482, 393);
            this.Controls.Add(this.m_tabctrlMain);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoReplyProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AutoReplyProfileForm";
            this.Load += new System.EventHandler(this.AutoReplyProfileForm_Load);
            this.Activated += new System.EventHandler(this.AutoReplyProfileForm_Activated);
            this.m_tabctrlMain.ResumeLayout(false);
            this.m_tabGeneral.ResumeLayout(false);
            this.m_tabSCL.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Event handlers
		/// <summary>
		/// Runs once before first display; the resource captions replace the designer placeholder
		/// texts.
		/// </summary>
		private void AutoReplyProfileForm_Load(object sender, System.EventArgs e)
		{
			// Set labels
			Text = Res["Title"].Value;

			// Set texts for controls
			ResourceHelpers.SetTextFromResource(Res, Controls);

			// Misc
			m_chkOriginalSubject_CheckedChanged(null, null);
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// Process profile name
			m_txtProfileName.Text=m_txtProfileName.Text.Trim();
			// The trim is written back first, so a name made only of spaces counts as empty and
			// the caller reads the trimmed value.
			if(m_txtProfileName.Text==string.Empty)
			{
				MsgBoxHlps.MsgBoxError(Res["errorNoProfileName"].Value);
				m_tabctrlMain.SelectedTab=m_tabGeneral;
				m_txtProfileName.Focus();
				return;
			}

			// Process from
			string fromEmailAddress=m_txtFrom.Text;
			// The address is passed by ref, and whatever comes back is stored in the box at 478.
			if(!DBMan.ValidateEmailAddress(ref fromEmailAddress))
			{
				MsgBoxHlps.MsgBoxError(Res["errorFrom"].Value);
				m_tabctrlMain.SelectedTab=m_tabGeneral;
				m_txtFrom.Focus();
				return;
			}
			m_txtFrom.Text=fromEmailAddress;

			// Process SCL
			if(!m_chkSCLUnprocessed.Checked
				&&!m_chkSCLWhitelisted.Checked
				&&!m_chkSCL0.Checked&&!m_chkSCL1.Checked&&!m_chkSCL2.Checked
				&&!m_chkSCL3.Checked&&!m_chkSCL4.Checked&&!m_chkSCL5.Checked
				&&!m_chkSCL6.Checked&&!m_chkSCL7.Checked&&!m_chkSCL8.Checked
				&&!m_chkSCL9.Checked&&!m_chkSCLBlacklisted.Checked)
			{
				MsgBoxHlps.MsgBoxError(Res["errorNoSCLAssigned"].Value);
				m_tabctrlMain.SelectedTab=m_tabSCL;
				return;
			}

			// Close
			DialogResult=DialogResult.OK;
			// DialogResult is set before Close, so ShowDialog returns OK.
			Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult=DialogResult.Cancel;
			Close();
		}
		#endregion

		private void m_chkOriginalSubject_CheckedChanged(object sender, System.EventArgs e)
		{
			// The custom subject box is disabled while the original-subject box is checked.
			m_txtSubject.Enabled=!m_chkOriginalSubject.Checked;
		}

		private void m_btnUsers_Click(object sender, System.EventArgs e)
		{
			// Get users
			System.Text.StringBuilder sbUsers=new StringBuilder(1024);

			// Show Account Picker
			if(wdbdefs.HrUserPicker((ulong)Handle.ToInt64(), m_txtFrom.Text,
				sbUsers, sbUsers.Capacity)!=0)
			{
				return; 
			}

			// Get val
			m_txtFrom.Text=sbUsers.ToString();
		}

		/// <summary>
		/// Activated fires each time the form becomes active, not only on first show, and moves
		/// focus to the profile name each time.
		/// </summary>
		private void AutoReplyProfileForm_Activated(object sender, System.EventArgs e)
		{
			m_txtProfileName.Focus();
		}
	}
}
