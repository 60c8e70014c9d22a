namespace WDBUIHlps {
	partial class RightsForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_panelCustomRights = new System.Windows.Forms.Panel();
			this.m_lblCustomRights = new System.Windows.Forms.Label();
			this.m_panelEmailAccess = new System.Windows.Forms.Panel();
			this.m_lblEmailViewing = new System.Windows.Forms.Label();
			this.m_cmbEmailViewing = new System.Windows.Forms.ComboBox();
			this.m_cmbMsgProcView = new System.Windows.Forms.ComboBox();
			this.m_lblEmailResubRights = new System.Windows.Forms.Label();
			this.m_lblMsgProcView = new System.Windows.Forms.Label();
			this.m_cmbEmailResubRights = new System.Windows.Forms.ComboBox();
			this.m_cmbEmailDelRights = new System.Windows.Forms.ComboBox();
			this.m_lblEmailDelRights = new System.Windows.Forms.Label();
			this.m_chkDetailedSpamRep = new System.Windows.Forms.CheckBox();
			this.m_chkGeneralSpamRep = new System.Windows.Forms.CheckBox();
			this.m_chkAllowEmailAccess = new System.Windows.Forms.CheckBox();
			this.m_lblRole = new System.Windows.Forms.Label();
			this.m_cmbRole = new System.Windows.Forms.ComboBox();
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel.SuspendLayout();
			this.m_panelCustomRights.SuspendLayout();
			this.m_panelEmailAccess.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.AutoScroll = true;
			this.m_mainpanel.Controls.Add(this.m_panelCustomRights);
			this.m_mainpanel.Controls.Add(this.m_lblRole);
			this.m_mainpanel.Controls.Add(this.m_cmbRole);
			this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(544, 300);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_panelCustomRights
			// 
			this.m_panelCustomRights.AutoSize = true;
			this.m_panelCustomRights.Controls.Add(this.m_lblCustomRights);
			this.m_panelCustomRights.Controls.Add(this.m_panelEmailAccess);
			this.m_panelCustomRights.Controls.Add(this.m_chkDetailedSpamRep);
			this.m_panelCustomRights.Controls.Add(this.m_chkGeneralSpamRep);
			this.m_panelCustomRights.Controls.Add(this.m_chkAllowEmailAccess);
			this.m_panelCustomRights.Location = new System.Drawing.Point(68, 33);
			this.m_panelCustomRights.Name = "m_panelCustomRights";
			this.m_panelCustomRights.Size = new System.Drawing.Size(408, 262);
			this.m_panelCustomRights.TabIndex = 2;
			// 
			// m_lblCustomRights
			// 
			this.m_lblCustomRights.AutoSize = true;
			this.m_lblCustomRights.Location = new System.Drawing.Point(3, 0);
			this.m_lblCustomRights.Name = "m_lblCustomRights";
			this.m_lblCustomRights.Size = new System.Drawing.Size(82, 13);
			this.m_lblCustomRights.TabIndex = 0;
			this.m_lblCustomRights.Text = "lblCustomRights";
			// 
			// m_panelEmailAccess
			// 
			this.m_panelEmailAccess.Controls.Add(this.m_lblEmailViewing);
			this.m_panelEmailAccess.Controls.Add(this.m_cmbEmailViewing);
			this.m_panelEmailAccess.Controls.Add(this.m_cmbMsgProcView);
			this.m_panelEmailAccess.Controls.Add(this.m_lblEmailResubRights);
			this.m_panelEmailAccess.Controls.Add(this.m_lblMsgProcView);
			this.m_panelEmailAccess.Controls.Add(this.m_cmbEmailResubRights);
			this.m_panelEmailAccess.Controls.Add(this.m_cmbEmailDelRights);
			this.m_panelEmailAccess.Controls.Add(this.m_lblEmailDelRights);
			this.m_panelEmailAccess.Location = new System.Drawing.Point(26, 43);
			this.m_panelEmailAccess.Name = "m_panelEmailAccess";
			this.m_panelEmailAccess.Size = new System.Drawing.Size(373, 170);
			this.m_panelEmailAccess.TabIndex = 2;
			// 
			// m_lblEmailViewing
			// 
			this.m_lblEmailViewing.AutoSize = true;
			this.m_lblEmailViewing.Location = new System.Drawing.Point(3, 2);
			this.m_lblEmailViewing.Name = "m_lblEmailViewing";
			this.m_lblEmailViewing.Size = new System.Drawing.Size(79, 13);
			this.m_lblEmailViewing.TabIndex = 0;
			this.m_lblEmailViewing.Text = "lblEmailViewing";
			// 
			// m_cmbEmailViewing
			// 
			this.m_cmbEmailViewing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbEmailViewing.FormattingEnabled = true;
			this.m_cmbEmailViewing.Location = new System.Drawing.Point(14, 19);
			this.m_cmbEmailViewing.Name = "m_cmbEmailViewing";
			this.m_cmbEmailViewing.Size = new System.Drawing.Size(353, 21);
			this.m_cmbEmailViewing.TabIndex = 1;
			this.m_cmbEmailViewing.SelectedIndexChanged += new System.EventHandler(this.m_cmbEmailViewing_SelectedIndexChanged);
			// 
			// m_cmbMsgProcView
			// 
			this.m_cmbMsgProcView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbMsgProcView.FormattingEnabled = true;
			this.m_cmbMsgProcView.Location = new System.Drawing.Point(14, 61);
			this.m_cmbMsgProcView.Name = "m_cmbMsgProcView";
			this.m_cmbMsgProcView.Size = new System.Drawing.Size(353, 21);
			this.m_cmbMsgProcView.TabIndex = 3;
			this.m_cmbMsgProcView.SelectedIndexChanged += new System.EventHandler(this.m_cmbMsgProcView_SelectedIndexChanged);
			// 
			// m_lblEmailResubRights
			// 
			this.m_lblEmailResubRights.AutoSize = true;
			this.m_lblEmailResubRights.Location = new System.Drawing.Point(3, 128);
			this.m_lblEmailResubRights.Name = "m_lblEmailResubRights";
			this.m_lblEmailResubRights.Size = new System.Drawing.Size(103, 13);
			this.m_lblEmailResubRights.TabIndex = 6;
			this.m_lblEmailResubRights.Text = "lblEmailResubRights";
			// 
			// m_lblMsgProcView
			// 
			this.m_lblMsgProcView.AutoSize = true;
			this.m_lblMsgProcView.Location = new System.Drawing.Point(3, 44);
			this.m_lblMsgProcView.Name = "m_lblMsgProcView";
			this.m_lblMsgProcView.Size = new System.Drawing.Size(82, 13);
			this.m_lblMsgProcView.TabIndex = 2;
			this.m_lblMsgProcView.Text = "lblMsgProcView";
			// 
			// m_cmbEmailResubRights
			// 
			this.m_cmbEmailResubRights.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbEmailResubRights.FormattingEnabled = true;
			this.m_cmbEmailResubRights.Location = new System.Drawing.Point(14, 145);
			this.m_cmbEmailResubRights.Name = "m_cmbEmailResubRights";
			this.m_cmbEmailResubRights.Size = new System.Drawing.Size(353, 21);
			this.m_cmbEmailResubRights.TabIndex = 7;
			this.m_cmbEmailResubRights.SelectedIndexChanged += new System.EventHandler(this.m_cmbEmailResubRights_SelectedIndexChanged);
			// 
			// m_cmbEmailDelRights
			// 
			this.m_cmbEmailDelRights.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbEmailDelRights.FormattingEnabled = true;
			this.m_cmbEmailDelRights.Location = new System.Drawing.Point(14, 103);
			this.m_cmbEmailDelRights.Name = "m_cmbEmailDelRights";
			this.m_cmbEmailDelRights.Size = new System.Drawing.Size(353, 21);
			this.m_cmbEmailDelRights.TabIndex = 5;
			this.m_cmbEmailDelRights.SelectedIndexChanged += new System.EventHandler(this.m_cmbEmailDelRights_SelectedIndexChanged);
			// 
			// m_lblEmailDelRights
			// 
			this.m_lblEmailDelRights.AutoSize = true;
			this.m_lblEmailDelRights.Location = new System.Drawing.Point(3, 86);
			this.m_lblEmailDelRights.Name = "m_lblEmailDelRights";
			this.m_lblEmailDelRights.Size = new System.Drawing.Size(88, 13);
			this.m_lblEmailDelRights.TabIndex = 4;
			this.m_lblEmailDelRights.Text = "lblEmailDelRights";
			// 
			// m_chkDetailedSpamRep
			// 
			this.m_chkDetailedSpamRep.AutoSize = true;
			this.m_chkDetailedSpamRep.Location = new System.Drawing.Point(16, 242);
			this.m_chkDetailedSpamRep.Name = "m_chkDetailedSpamRep";
			this.m_chkDetailedSpamRep.Size = new System.Drawing.Size(130, 17);
			this.m_chkDetailedSpamRep.TabIndex = 4;
			this.m_chkDetailedSpamRep.Text = "chkDetailedSpamRep";
			this.m_chkDetailedSpamRep.UseVisualStyleBackColor = true;
			this.m_chkDetailedSpamRep.CheckedChanged += new System.EventHandler(this.m_chkDetailedSpamRep_CheckedChanged);
			// 
			// m_chkGeneralSpamRep
			// 
			this.m_chkGeneralSpamRep.AutoSize = true;
			this.m_chkGeneralSpamRep.Location = new System.Drawing.Point(16, 219);
			this.m_chkGeneralSpamRep.Name = "m_chkGeneralSpamRep";
			this.m_chkGeneralSpamRep.Size = new System.Drawing.Size(128, 17);
			this.m_chkGeneralSpamRep.TabIndex = 3;
			this.m_chkGeneralSpamRep.Text = "chkGeneralSpamRep";
			this.m_chkGeneralSpamRep.UseVisualStyleBackColor = true;
			this.m_chkGeneralSpamRep.CheckedChanged += new System.EventHandler(this.m_chkGeneralSpamRep_CheckedChanged);
			// 
			// m_chkAllowEmailAccess
			// 
			this.m_chkAllowEmailAccess.AutoSize = true;
			this.m_chkAllowEmailAccess.Location = new System.Drawing.Point(16, 20);
			this.m_chkAllowEmailAccess.Name = "m_chkAllowEmailAccess";
			this.m_chkAllowEmailAccess.Size = new System.Drawing.Size(129, 17);
			this.m_chkAllowEmailAccess.TabIndex = 1;
			this.m_chkAllowEmailAccess.Text = "chkAllowEmailAccess";
			this.m_chkAllowEmailAccess.UseVisualStyleBackColor = true;
			this.m_chkAllowEmailAccess.CheckedChanged += new System.EventHandler(this.m_chkAllowEmailAccess_CheckedChanged);
			// 
			// m_lblRole
			// 
			this.m_lblRole.Location = new System.Drawing.Point(3, 7);
			this.m_lblRole.Name = "m_lblRole";
			this.m_lblRole.Size = new System.Drawing.Size(164, 17);
			this.m_lblRole.TabIndex = 0;
			this.m_lblRole.Text = "lblRole";
			this.m_lblRole.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_cmbRole
			// 
			this.m_cmbRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbRole.FormattingEnabled = true;
			this.m_cmbRole.Location = new System.Drawing.Point(173, 6);
			this.m_cmbRole.Name = "m_cmbRole";
			this.m_cmbRole.Size = new System.Drawing.Size(198, 21);
			this.m_cmbRole.TabIndex = 1;
			this.m_cmbRole.SelectedIndexChanged += new System.EventHandler(this.m_cmbRole_SelectedIndexChanged);
			// 
			// m_imglarge
			// 
			this.m_imglarge.Image = global::WDBUIHlps.Properties.Resources.Users_48x48;
			this.m_imglarge.Location = new System.Drawing.Point(562, 12);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(48, 48);
			this.m_imglarge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_imglarge.TabIndex = 3;
			this.m_imglarge.TabStop = false;
			// 
			// RightsForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 380);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "RightsForm";
			this.Text = "RightsForm";
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			this.m_panelCustomRights.ResumeLayout(false);
			this.m_panelCustomRights.PerformLayout();
			this.m_panelEmailAccess.ResumeLayout(false);
			this.m_panelEmailAccess.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Label m_lblRole;
		private System.Windows.Forms.ComboBox m_cmbRole;
		private System.Windows.Forms.CheckBox m_chkAllowEmailAccess;
		private System.Windows.Forms.Panel m_panelCustomRights;
		private System.Windows.Forms.Label m_lblEmailViewing;
		private System.Windows.Forms.ComboBox m_cmbEmailViewing;
		private System.Windows.Forms.CheckBox m_chkDetailedSpamRep;
		private System.Windows.Forms.CheckBox m_chkGeneralSpamRep;
		private System.Windows.Forms.Label m_lblEmailResubRights;
		private System.Windows.Forms.ComboBox m_cmbEmailResubRights;
		private System.Windows.Forms.Label m_lblEmailDelRights;
		private System.Windows.Forms.ComboBox m_cmbEmailDelRights;
		private System.Windows.Forms.Label m_lblMsgProcView;
		private System.Windows.Forms.ComboBox m_cmbMsgProcView;
		private System.Windows.Forms.Label m_lblCustomRights;
		private System.Windows.Forms.Panel m_panelEmailAccess;
	}
}
