/*
 * Dialog for editing a logging profile: a profile name, where the log is written (common path,
 * specific path, or a user-chosen override file), and which SCL values are logged. The caller
 * reads and sets the public controls directly, and reads DialogResult after the dialog closes. On
 * Load, the captions come from an INI string section and the Browse button is synced to the
 * override radio. The Common and Specific radios fill the read-only path box from native path
 * queries. OK checks the name, the override file and the SCL selection in turn, and closes with OK
 * only when all three pass.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using wdbnet20;
using System.Text;
using peltatix;
using TalriTia;

namespace TalriTia
{
	/// <summary>
	/// Summary description for LoggingProfileForm.
	/// </summary>
	public class LoggingProfileForm : System.Windows.Forms.Form
	{
		#region Form's controls

		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button m_btnBrowse;
		private System.Windows.Forms.TabPage m_tabGeneral;
		private System.Windows.Forms.TabPage m_tabSCL;
		private System.Windows.Forms.Label m_lblWarning;
		public System.Windows.Forms.RadioButton m_radOverride;
		public System.Windows.Forms.RadioButton m_radCommon;
		public System.Windows.Forms.RadioButton m_radSpecific;
		private System.Windows.Forms.PictureBox pictureBox1;
		public System.Windows.Forms.TextBox m_txtProfileName;
		private System.Windows.Forms.Label m_lblProfileName;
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
		public System.Windows.Forms.TextBox m_txtFileOverride;
		public System.Windows.Forms.TextBox m_txtFileSpecific;
		private System.Windows.Forms.TabControl m_tabctrlMain;

		#endregion

		/// <summary>
		/// Looked up on first access and cached in m_res; if the lookup yields null, it is tried
		/// again on the next access.
		/// </summary>
		public IniSection Res
		{
			get
			{
				if(m_res == null)
					m_res = IniConfig.FormStrings["LoggingProfileForm"];
				return m_res;
			}
		}
		private IniSection m_res;

		#region Form management

		public LoggingProfileForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LoggingProfileForm));
			this.m_lblWarning = new System.Windows.Forms.Label();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_txtFileOverride = new System.Windows.Forms.TextBox();
			this.m_btnBrowse = new System.Windows.Forms.Button();
			this.m_radOverride = new System.Windows.Forms.RadioButton();
			this.m_radCommon = new System.Windows.Forms.RadioButton();
			this.m_radSpecific = new System.Windows.Forms.RadioButton();
			this.m_txtFileSpecific = new System.Windows.Forms.TextBox();
			this.m_tabctrlMain = new System.Windows.Forms.TabControl();
			this.m_tabGeneral = new System.Windows.Forms.TabPage();
			this.m_txtProfileName = new System.Windows.Forms.TextBox();
			this.m_lblProfileName = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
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
			// m_lblWarning
			// 
			this.m_lblWarning.Location = new System.Drawing.Point(56, 160);
			this.m_lblWarning.Name = "m_lblWarning";
			this.m_lblWarning.Size = new System.Drawing.Size(304, 19);
			this.m_lblWarning.TabIndex = 6;
			this.m_lblWarning.Text = "lblWarning";
			this.m_lblWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			// m_txtFileOverride
			// 
			this.m_txtFileOverride.Location = new System.Drawing.Point(40, 184);
			this.m_txtFileOverride.Name = "m_txtFileOverride";
			this.m_txtFileOverride.ReadOnly = true;
			this.m_txtFileOverride.Size = new System.Drawing.Size(320, 20);
			this.m_txtFileOverride.TabIndex = 7;
			this.m_txtFileOverride.Text = "";
			// 
			// m_btnBrowse
			// 
			this.m_btnBrowse.Location = new System.Drawing.Point(368, 182);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.TabIndex = 8;
			this.m_btnBrowse.Text = "btnBrowse";
			this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
			// 
			// m_radOverride
			// 
			this.m_radOverride.Location = new System.Drawing.Point(24, 136);
			this.m_radOverride.Name = "m_radOverride";
			this.m_radOverride.Size = new System.Drawing.Size(416, 24);
			this.m_radOverride.TabIndex = 5;
			this.m_radOverride.Text = "radOverride";
			this.m_radOverride.CheckedChanged += new System.EventHandler(this.m_radOverride_CheckedChanged);
			// 
			// m_radCommon
			// 
			this.m_radCommon.Location = new System.Drawing.Point(24, 64);
			this.m_radCommon.Name = "m_radCommon";
			this.m_radCommon.Size = new System.Drawing.Size(416, 24);
			this.m_radCommon.TabIndex = 2;
			this.m_radCommon.Text = "radCommon";
			this.m_radCommon.CheckedChanged += new System.EventHandler(this.m_radCommon_CheckedChanged);
			// 
			// m_radSpecific
			// 
			this.m_radSpecific.Location = new System.Drawing.Point(24, 88);
			this.m_radSpecific.Name = "m_radSpecific";
			this.m_radSpecific.Size = new System.Drawing.Size(416, 24);
			this.m_radSpecific.TabIndex = 3;
			this.m_radSpecific.Text = "radSpecific";
			this.m_radSpecific.CheckedChanged += new System.EventHandler(this.m_radSpecific_CheckedChanged);
			// 
			// m_txtFileSpecific
			// 
			this.m_txtFileSpecific.Location = new System.Drawing.Point(40, 112);
			this.m_txtFileSpecific.Name = "m_txtFileSpecific";
			this.m_txtFileSpecific.ReadOnly = true;
			this.m_txtFileSpecific.Size = new System.Drawing.Size(400, 20);
			this.m_txtFileSpecific.TabIndex = 4;
			this.m_txtFileSpecific.Text = "";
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
			this.m_tabGeneral.Controls.Add(this.pictureBox1);
			this.m_tabGeneral.Controls.Add(this.m_lblWarning);
			this.m_tabGeneral.Controls.Add(this.m_txtFileSpecific);
			this.m_tabGeneral.Controls.Add(this.m_radSpecific);
			this.m_tabGeneral.Controls.Add(this.m_radCommon);
			this.m_tabGeneral.Controls.Add(this.m_radOverride);
			this.m_tabGeneral.Controls.Add(this.m_btnBrowse);
			this.m_tabGeneral.Controls.Add(this.m_txtFileOverride);
			this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.m_tabGeneral.Name = "m_tabGeneral";
			this.m_tabGeneral.Size = new System.Drawing.Size(456, 318);
			this.m_tabGeneral.TabIndex = 0;
			this.m_tabGeneral.Text = "tabGeneral";
			// 
			// m_txtProfileName
			// 
			this.m_txtProfileName.Location = new System.Drawing.Point(40, 40);
			this.m_txtProfileName.Name = "m_txtProfileName";
			this.m_txtProfileName.Size = new System.Drawing.Size(320, 20);
			this.m_txtProfileName.TabIndex = 1;
			this.m_txtProfileName.Text = "";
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
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(40, 160);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 7;
			this.pictureBox1.TabStop = false;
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
			this.panel1.TabIndex = 65;
			// 
			// m_lblSCLInfo
			// 
			this.m_lblSCLInfo.Location = new System.Drawing.Point(56, 16);
			this.m_lblSCLInfo.Name = "m_lblSCLInfo";
			this.m_lblSCLInfo.Size = new System.Drawing.Size(376, 32);
			this.m_lblSCLInfo.TabIndex = 64;
			this.m_lblSCLInfo.Text = "lblSCLInfo";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 16);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 66;
			this.pictureBox2.TabStop = false;
			// 
			// m_chkSCL9
			// 
			this.m_chkSCL9.Location = new System.Drawing.Point(64, 265);
			this.m_chkSCL9.Name = "m_chkSCL9";
			this.m_chkSCL9.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL9.TabIndex = 62;
			this.m_chkSCL9.Text = "SCL 9";
			// 
			// m_chkSCL4
			// 
			this.m_chkSCL4.Location = new System.Drawing.Point(64, 170);
			this.m_chkSCL4.Name = "m_chkSCL4";
			this.m_chkSCL4.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL4.TabIndex = 57;
			this.m_chkSCL4.Text = "SCL 4";
			// 
			// m_chkSCL8
			// 
			this.m_chkSCL8.Location = new System.Drawing.Point(64, 246);
			this.m_chkSCL8.Name = "m_chkSCL8";
			this.m_chkSCL8.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL8.TabIndex = 61;
			this.m_chkSCL8.Text = "SCL 8";
			// 
			// m_chkSCL3
			// 
			this.m_chkSCL3.Location = new System.Drawing.Point(64, 151);
			this.m_chkSCL3.Name = "m_chkSCL3";
			this.m_chkSCL3.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL3.TabIndex = 56;
			this.m_chkSCL3.Text = "SCL 3";
			// 
			// m_chkSCL7
			// 
			this.m_chkSCL7.Location = new System.Drawing.Point(64, 227);
			this.m_chkSCL7.Name = "m_chkSCL7";
			this.m_chkSCL7.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL7.TabIndex = 60;
			this.m_chkSCL7.Text = "SCL 7";
			// 
			// m_chkSCL2
			// 
			this.m_chkSCL2.Location = new System.Drawing.Point(64, 132);
			this.m_chkSCL2.Name = "m_chkSCL2";
			this.m_chkSCL2.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL2.TabIndex = 55;
			this.m_chkSCL2.Text = "SCL 2";
			// 
			// m_chkSCL6
			// 
			this.m_chkSCL6.Location = new System.Drawing.Point(64, 208);
			this.m_chkSCL6.Name = "m_chkSCL6";
			this.m_chkSCL6.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL6.TabIndex = 59;
			this.m_chkSCL6.Text = "SCL 6";
			// 
			// m_chkSCL1
			// 
			this.m_chkSCL1.Location = new System.Drawing.Point(64, 113);
			this.m_chkSCL1.Name = "m_chkSCL1";
			this.m_chkSCL1.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL1.TabIndex = 54;
			this.m_chkSCL1.Text = "SCL 1";
			// 
			// m_chkSCL5
			// 
			this.m_chkSCL5.Location = new System.Drawing.Point(64, 189);
			this.m_chkSCL5.Name = "m_chkSCL5";
			this.m_chkSCL5.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL5.TabIndex = 58;
			this.m_chkSCL5.Text = "SCL 5";
			// 
			// m_chkSCLBlacklisted
			// 
			this.m_chkSCLBlacklisted.Location = new System.Drawing.Point(64, 284);
			this.m_chkSCLBlacklisted.Name = "m_chkSCLBlacklisted";
			this.m_chkSCLBlacklisted.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLBlacklisted.TabIndex = 63;
			this.m_chkSCLBlacklisted.Text = "chkSCLBlacklisted";
			// 
			// m_chkSCL0
			// 
			this.m_chkSCL0.Location = new System.Drawing.Point(64, 94);
			this.m_chkSCL0.Name = "m_chkSCL0";
			this.m_chkSCL0.Size = new System.Drawing.Size(80, 19);
			this.m_chkSCL0.TabIndex = 53;
			this.m_chkSCL0.Text = "SCL 0";
			// 
			// m_chkSCLWhitelisted
			// 
			this.m_chkSCLWhitelisted.Location = new System.Drawing.Point(64, 75);
			this.m_chkSCLWhitelisted.Name = "m_chkSCLWhitelisted";
			this.m_chkSCLWhitelisted.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLWhitelisted.TabIndex = 52;
			this.m_chkSCLWhitelisted.Text = "chkSCLWhitelisted";
			// 
			// m_chkSCLUnprocessed
			// 
			this.m_chkSCLUnprocessed.Location = new System.Drawing.Point(64, 56);
			this.m_chkSCLUnprocessed.Name = "m_chkSCLUnprocessed";
			this.m_chkSCLUnprocessed.Size = new System.Drawing.Size(312, 19);
			this.m_chkSCLUnprocessed.TabIndex = 51;
			this.m_chkSCLUnprocessed.Text = "chkSCLUnprocessed";
			// 
			// LoggingProfileForm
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
			this.Name = "LoggingProfileForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LoggingProfileForm";
			this.Load += new System.EventHandler(this.LoggingProfileForm_Load);
			this.Activated += new System.EventHandler(this.LoggingProfileForm_Activated);
			this.m_tabctrlMain.ResumeLayout(false);
			this.m_tabGeneral.ResumeLayout(false);
			this.m_tabSCL.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Buttons start enabled while m_radOverride starts unchecked, so this direct call disables
		/// Browse unless the override radio is already checked.
		/// </summary>
		private void LoggingProfileForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Res["Title"].Value;
			ResourceHelpers.SetTextFromResource(Res, Controls);

			m_radOverride_CheckedChanged(null, null);
		}

		/// <summary>
		/// Each failed check shows an error, switches to the relevant tab and returns, so the
		/// dialog stays open. The name is trimmed in place, so the caller reads the trimmed text.
		/// </summary>
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// Validate profile name
			m_txtProfileName.Text = m_txtProfileName.Text.Trim();
			if(m_txtProfileName.Text == String.Empty)
			{
				MsgBoxHlps.MsgBoxError(Res["errorNoProfileName"].Value);
				m_tabctrlMain.SelectedTab = m_tabGeneral;
				m_txtProfileName.Focus();
				return;
			}
			if (m_radOverride.Checked && m_txtFileOverride.Text.Trim() == String.Empty)
			{
				MsgBoxHlps.MsgBoxError(Res["errorFileEmpty"].Value);
				m_tabctrlMain.SelectedTab = m_tabGeneral;
				// An empty override path opens the file picker at once instead of only pointing at
				// the field.
				m_btnBrowse_Click(sender, e);
				return;
			}

			// Validate SCL assignment
			if (!( m_chkSCLUnprocessed.Checked ||
				 m_chkSCLWhitelisted.Checked ||
				 m_chkSCL0.Checked ||
				 m_chkSCL1.Checked ||
				 m_chkSCL2.Checked ||
				 m_chkSCL3.Checked ||
				 m_chkSCL4.Checked ||
				 m_chkSCL5.Checked ||
				 m_chkSCL6.Checked ||
				 m_chkSCL7.Checked ||
				 m_chkSCL8.Checked ||
				 m_chkSCL9.Checked ||
				 m_chkSCLBlacklisted.Checked))
			{
				// Reached only when none of the thirteen SCL boxes is checked.
				MsgBoxHlps.MsgBoxError(Res["errorNoSCLAssigned"].Value);
				m_tabctrlMain.SelectedTab = m_tabSCL;
				return;
			}

			// m_btnOK has no DialogResult of its own, so OK is set here before closing ends
			// ShowDialog.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void m_radOverride_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disable browse button if "override" is unchecked
			m_btnBrowse.Enabled = m_radOverride.Checked;
		}

		/// <summary>
		/// The picker starts at the current override path and repeats until the user picks a path
		/// that doesn't begin with two backslashes (after trimming) or cancels. Cancelling leaves
		/// the override text unchanged.
		/// </summary>
		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
			using(SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = "Log Files (*.log; *.txt)|*.log;*.txt|All files (*.*)|*.*||";
				dlg.FileName = m_txtFileOverride.Text;
				while (true)
				{
					if(dlg.ShowDialog() != DialogResult.OK) return;
					if (dlg.FileName.Trim().StartsWith("\\\\"))
						MsgBoxHlps.MsgBoxError(Res["errorNoUNC"].Value);
					else
						break;
				}
				m_txtFileOverride.Text = dlg.FileName;
			}
		}

		/// <summary>
		/// CheckedChanged also fires when a radio becomes unchecked, so only the newly checked
		/// radio fills the box. The native call writes into a 4096-character buffer built from the
		/// application's process-data property. Common and Specific both write to
		/// m_txtFileSpecific.
		/// </summary>
		private void m_radCommon_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_radCommon.Checked) return;

			StringBuilder path = new StringBuilder(4096);
			peltatix.wdbdefs.MainLogCmnPath(DBMan.MainCfg[WDBID.WDB_ID_APPL_INIFILE].get_PropDat(WDBID.WDB_IDM_APPL_PROCESSDATA), path, path.Capacity);
			m_txtFileSpecific.Text = path.ToString();

		}

		/// <summary>
		/// Same as the Common handler, but uses MainLogPath instead of MainLogCmnPath.
		/// </summary>
		private void m_radSpecific_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_radSpecific.Checked) return;

			StringBuilder path = new StringBuilder(4096);
			peltatix.wdbdefs.MainLogPath(DBMan.MainCfg[WDBID.WDB_ID_APPL_INIFILE].get_PropDat(WDBID.WDB_IDM_APPL_PROCESSDATA), path, path.Capacity);
			m_txtFileSpecific.Text = path.ToString();
		}

		/// <summary>
		/// Runs on every activation, so returning to the dialog puts focus back on the profile
		/// name.
		/// </summary>
		private void LoggingProfileForm_Activated(object sender, System.EventArgs e)
		{
			m_txtProfileName.Focus();
		}

		#endregion

	}
}
