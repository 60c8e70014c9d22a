/*
 * Wizard page that collects a user's login name, password and sign-in flag, and passes them to its
 * wizard container as named entries. The container must be assigned through SetParent or
 * WizardParent first, because that setter loads the string section that every title, description
 * and message reads from. OnAttach fills the controls from the container's "userrecord" and
 * "editmode" entries. OnNext also runs for Back and Finish; it validates the input and writes
 * "loginname", "passhash" and "enabled" back. In edit mode, or once a password has been accepted,
 * the password box shows a read-only placeholder until the reset link reopens it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QDBUsers;
using wdbnet20;
using peltatix;
using WDBUIHlps.Data;
using WDBUIHlps.Properties;
using WDBUIHlps.UI.Helpers;

namespace WDBUIHlps {
	public class CredentialsForm : Form, IUIWizardForm {
		/// <summary>
		/// String section for this page, looked up when the parent is assigned and null until then.
		/// </summary>
		private IniSection m_res;
		private IUIWizardContainer m_parent;
		private System.ComponentModel.IContainer components = null;
		private Panel m_mainpanel;
		private PictureBox m_imglarge;
		private TextBox m_txtLogin;
		private Label m_lblLogin;
		private Label m_lblPassword;
		private TextBox m_txtPassword;
		private Label m_lblConfirmPassword;
		private TextBox m_txtConfirmPassword;
		private CheckBox m_chkEnabled;
		private LinkLabel m_lnkResetPassword;

		public CredentialsForm() {
			InitializeComponent();
		}

		#region IUserForm Members

		public string Title {
			get { return m_res["Title"].Value; }
		}

		public string Description {
			get { return m_res["Description"].Value; }
		}

		public Image LargeImage {
			get { return m_imglarge.Image; }
		}

		public Control MainPanel {
			get { return m_mainpanel; }
		}

		public bool OnActivate() {
			WizardParent.EnableFinish(false);
			return true;
		}

		public bool OnDeactivate() {
			return true;
		}

		public void OnAttach() {
			// The record is optional; without one the login box and check box keep their designer
			// defaults.
			if (null != WizardParent["userrecord"]) {
				var usrrec = (IWDBRec) WizardParent["userrecord"];
				m_txtLogin.Text = (string) usrrec.get_PropDat(WDBID.QDB_ATTR_USR_NAME);
				// Only the sign-in bit of the stored rights sets the check box: rights of
				// User|SIGNIN check it, while User alone leaves it clear.
				m_chkEnabled.Checked = (0 != ((int) ((QDBRight) usrrec.get_PropDat(WDBID.QDB_ATTR_USR_RIGHTS)) & (int) QDBRight.QDB_RIGHT_SIGNIN));
			}

			// The cast requires the container to already hold a bool under "editmode"; a missing
			// entry throws here.
			if (true == (bool) WizardParent["editmode"]) {
				// An existing user's login cannot change, and the stored password is never shown:
				// the box gets a placeholder, and only the reset link can reopen it.
				m_txtLogin.ReadOnly = true;

				m_lnkResetPassword.Enabled = m_lnkResetPassword.Visible = true;
				m_lblConfirmPassword.Enabled = m_lblConfirmPassword.Visible = false;
				m_txtConfirmPassword.Enabled = m_txtConfirmPassword.Visible = false;

				m_txtPassword.ReadOnly = true;
				m_txtPassword.Text = "-      -";
				m_txtConfirmPassword.Text = "";
			}
			else {
				m_lnkResetPassword.Enabled = m_lnkResetPassword.Visible = false;
				m_lblConfirmPassword.Enabled = m_lblConfirmPassword.Visible = true;
				m_txtConfirmPassword.Enabled = m_txtConfirmPassword.Visible = true;
				m_txtPassword.ReadOnly = false;
			}
		}

		#endregion

		#region IUIWizardForm Members

		public IniSection Res {
			get { return m_res; }
		}

		public IUIWizardContainer WizardParent {
			get { return m_parent; }
			set {
				m_parent = value;
				// The section name is the container's prefix plus this class name, so Title,
				// Description and Res cannot be read until a parent is set.
				m_res = IniConfig.FormStrings[(string) m_parent["__ressectprefix"] + "CredentialsForm"];
			}
		}

		public void SetParent(IUIWizardContainer parent) {
			WizardParent = parent;
		}

		public bool OnBack() {
			// Going back runs the same validation and storing as going forward, so the page cannot
			// be left with invalid input in either direction.
			return OnNext();
		}

		public bool OnFinish() {
			return OnNext();
		}

		public bool OnNext() {
			var editmode = (bool) WizardParent["editmode"];

			m_txtLogin.Text = m_txtLogin.Text.Trim();
			if (string.IsNullOrEmpty(m_txtLogin.Text)) {
				MsgBoxHlps.MsgBoxError(Res["errLogin"].Value);
				m_txtLogin.Focus();
				return false;
			}
			// Duplicate logins are checked only when adding, against the container's user list
			// record.
			if (!editmode && (null != QUSRCFG.GetUser((IWDBRec) WizardParent["userlistrecord"], m_txtLogin.Text))) {
				MsgBoxHlps.MsgBoxError(Res["errDuplicateLogin"].Value);
				m_txtLogin.Focus();
				return false;
			}

			// The confirm box is enabled only while a new password is being entered (add mode, or
			// after a reset), so password checks and hashing are skipped otherwise.
			if (true == m_txtConfirmPassword.Enabled) {
				m_txtPassword.Text = m_txtPassword.Text.Trim();
				m_txtConfirmPassword.Text = m_txtConfirmPassword.Text.Trim();
				if (m_txtPassword.Text != m_txtConfirmPassword.Text) {
					MsgBoxHlps.MsgBoxError(Res["errPasswordMismatch"].Value);
					// On a mismatch both boxes are cleared, so the user retypes both.
					m_txtPassword.Text = string.Empty;
					m_txtConfirmPassword.Text = string.Empty;
					m_txtPassword.Focus();
					return false;
				}
				if (string.IsNullOrEmpty(m_txtPassword.Text)) {
					MsgBoxHlps.MsgBoxError(Res["errEmptyPassword"].Value);
					m_txtPassword.Focus();
					return false;
				}
			}

			// A disabled account needs explicit confirmation; declining keeps the user on the
			// page.
			if ((!m_chkEnabled.Checked) && (!MsgBoxHlps.MsgBoxQuestionWarning(Res["warnDisabled"].Value))) {
				m_chkEnabled.Focus();
				return false;
			}

			if (!editmode) {
				WizardParent["loginname"] = m_txtLogin.Text;
			}

			if (true == m_txtConfirmPassword.Enabled) {
				string strHash = null;
				// Only the hash goes to the container; the typed text is replaced by the
				// placeholder just below.
				wdbdefs.HashTextString(m_txtPassword.Text, ref strHash);
				WizardParent["passhash"] = strHash;

				// After a password is accepted the page switches to the edit-mode layout, so
				// revisiting it neither asks for the password again nor hashes the placeholder.
				m_lnkResetPassword.Enabled = m_lnkResetPassword.Visible = true;
				m_lblConfirmPassword.Enabled = m_lblConfirmPassword.Visible = false;
				m_txtConfirmPassword.Enabled = m_txtConfirmPassword.Visible = false;

				m_txtPassword.ReadOnly = true;
				m_txtPassword.Text = "-      -";
				m_txtConfirmPassword.Text = "";
			}
			WizardParent["enabled"] = m_chkEnabled.Checked;

			return true;
		}

		public bool CanClose {
			get { return true; }
		}

		public bool Skip {
			get { return false; }
		}

		public void OnActivated() {
		}

		public void OnDeactivated() {
		}

		#endregion

		private void m_lnkResetPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Reset only reopens the boxes; the earlier "passhash" stays in the container until
			// OnNext accepts a new password.
			if (!MsgBoxHlps.MsgBoxQuestionWarning(Res["warnResetPassword"].Value)) {
				return;
			}

			m_lnkResetPassword.Enabled = m_lnkResetPassword.Visible = false;
			m_lblConfirmPassword.Enabled = m_lblConfirmPassword.Visible = true;
			m_txtConfirmPassword.Enabled = m_txtConfirmPassword.Visible = true;

			m_txtPassword.ReadOnly = false;
			m_txtPassword.Text = string.Empty;
			m_txtConfirmPassword.Text = string.Empty;
			m_txtPassword.Focus();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_chkEnabled = new System.Windows.Forms.CheckBox();
			this.m_lblConfirmPassword = new System.Windows.Forms.Label();
			this.m_txtConfirmPassword = new System.Windows.Forms.TextBox();
			this.m_lblPassword = new System.Windows.Forms.Label();
			this.m_txtPassword = new System.Windows.Forms.TextBox();
			this.m_lblLogin = new System.Windows.Forms.Label();
			this.m_txtLogin = new System.Windows.Forms.TextBox();
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_lnkResetPassword = new System.Windows.Forms.LinkLabel();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.AutoScroll = true;
			this.m_mainpanel.Controls.Add(this.m_lnkResetPassword);
			this.m_mainpanel.Controls.Add(this.m_chkEnabled);
			this.m_mainpanel.Controls.Add(this.m_lblConfirmPassword);
			this.m_mainpanel.Controls.Add(this.m_txtConfirmPassword);
			this.m_mainpanel.Controls.Add(this.m_lblPassword);
			this.m_mainpanel.Controls.Add(this.m_txtPassword);
			this.m_mainpanel.Controls.Add(this.m_lblLogin);
			this.m_mainpanel.Controls.Add(this.m_txtLogin);
			this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_chkEnabled
			// 
			this.m_chkEnabled.AutoSize = true;
			this.m_chkEnabled.Location = new System.Drawing.Point(24, 154);
			this.m_chkEnabled.Name = "m_chkEnabled";
			this.m_chkEnabled.Size = new System.Drawing.Size(83, 17);
			this.m_chkEnabled.TabIndex = 7;
			this.m_chkEnabled.Text = "chkEnabled";
			this.m_chkEnabled.UseVisualStyleBackColor = true;
			// 
			// m_lblConfirmPassword
			// 
			this.m_lblConfirmPassword.AutoSize = true;
			this.m_lblConfirmPassword.Location = new System.Drawing.Point(24, 108);
			this.m_lblConfirmPassword.Name = "m_lblConfirmPassword";
			this.m_lblConfirmPassword.Size = new System.Drawing.Size(98, 13);
			this.m_lblConfirmPassword.TabIndex = 4;
			this.m_lblConfirmPassword.Text = "lblConfirmPassword";
			// 
			// m_txtConfirmPassword
			// 
			this.m_txtConfirmPassword.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.m_txtConfirmPassword.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.m_txtConfirmPassword.Location = new System.Drawing.Point(42, 127);
			this.m_txtConfirmPassword.Name = "m_txtConfirmPassword";
			this.m_txtConfirmPassword.Size = new System.Drawing.Size(210, 20);
			this.m_txtConfirmPassword.TabIndex = 5;
			this.m_txtConfirmPassword.UseSystemPasswordChar = true;
			// 
			// m_lblPassword
			// 
			this.m_lblPassword.AutoSize = true;
			this.m_lblPassword.Location = new System.Drawing.Point(24, 66);
			this.m_lblPassword.Name = "m_lblPassword";
			this.m_lblPassword.Size = new System.Drawing.Size(63, 13);
			this.m_lblPassword.TabIndex = 2;
			this.m_lblPassword.Text = "lblPassword";
			// 
			// m_txtPassword
			// 
			this.m_txtPassword.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.m_txtPassword.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.m_txtPassword.Location = new System.Drawing.Point(42, 85);
			this.m_txtPassword.Name = "m_txtPassword";
			this.m_txtPassword.Size = new System.Drawing.Size(210, 20);
			this.m_txtPassword.TabIndex = 3;
			this.m_txtPassword.UseSystemPasswordChar = true;
			// 
			// m_lblLogin
			// 
			this.m_lblLogin.AutoSize = true;
			this.m_lblLogin.Location = new System.Drawing.Point(24, 24);
			this.m_lblLogin.Name = "m_lblLogin";
			this.m_lblLogin.Size = new System.Drawing.Size(43, 13);
			this.m_lblLogin.TabIndex = 0;
			this.m_lblLogin.Text = "lblLogin";
			// 
			// m_txtLogin
			// 
			this.m_txtLogin.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.m_txtLogin.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.m_txtLogin.Location = new System.Drawing.Point(42, 43);
			this.m_txtLogin.Name = "m_txtLogin";
			this.m_txtLogin.Size = new System.Drawing.Size(210, 20);
			this.m_txtLogin.TabIndex = 1;
			// 
			// m_imglarge
			// 
			this.m_imglarge.Image = global::WDBUIHlps.Properties.Resources.Users_48x48;
			this.m_imglarge.Location = new System.Drawing.Point(562, 171);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(48, 48);
			this.m_imglarge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_imglarge.TabIndex = 3;
			this.m_imglarge.TabStop = false;
			// 
			// m_lnkResetPassword
			// 
			this.m_lnkResetPassword.AutoSize = true;
			this.m_lnkResetPassword.Location = new System.Drawing.Point(258, 88);
			this.m_lnkResetPassword.Name = "m_lnkResetPassword";
			this.m_lnkResetPassword.Size = new System.Drawing.Size(95, 13);
			this.m_lnkResetPassword.TabIndex = 6;
			this.m_lnkResetPassword.TabStop = true;
			this.m_lnkResetPassword.Text = "lnkResetPassword";
			this.m_lnkResetPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_lnkResetPassword_LinkClicked);
			// 
			// CredentialsForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 237);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "CredentialsForm";
			this.Text = "CredentialsForm";
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
