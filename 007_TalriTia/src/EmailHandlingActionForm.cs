/*
 * Edits one email-handling rule stored in an EmailHandlingItem's m_dbrec record: which action
 * applies to an SCL range, and that action's options. On load, the record's SCLHI value decides
 * how the SCL combo is seeded and sets the special, unprocessed and numeric flags. PopulateAction
 * then builds the action list from those flags and the prior action. Each action has its own
 * panel, and only the selected action's panel is shown. OK validates the visible panel, writes
 * every field back to m_dbrec and closes with DialogResult.OK; tag-format edits are written to the
 * record as soon as that subdialog is confirmed.
 */
#region using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

#endregion using

namespace TalriTia
{
	/// <summary>
	/// Summary for EmailHandlingActionForm
	/// </summary>
	public class EmailHandlingActionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public because the numeric SCL case reads its SelectedItem as an EmailSCLItem; for that
		/// case it must be filled and have a selection before Load runs.
		/// </summary>
		public System.Windows.Forms.ComboBox		m_cmbSCLfrom;
		private System.Windows.Forms.Label			m_lblSCLlevel;
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			m_lblSCLaction;
		private System.Windows.Forms.ComboBox		m_cmbAction;
		private System.Windows.Forms.CheckBox		m_chkAcceptBCC;
		private System.Windows.Forms.TextBox		m_txtAcceptEmail;
		private System.Windows.Forms.Button			m_btnAcceptUsers;
		private System.Windows.Forms.Button			m_btnAcceptTagFormat;
		private System.Windows.Forms.Panel			panelAccept;
		private System.Windows.Forms.CheckBox		m_chkAcceptTag;
		private System.Windows.Forms.CheckBox		m_chkAcceptSCL;
		private System.Windows.Forms.CheckBox		m_chkAcceptAtt;
		private System.Windows.Forms.Panel			panelReroute;
		private System.Windows.Forms.Button			m_btnRerouteTagFormat;
		private System.Windows.Forms.Button			m_btnRerouteUsers;
		private System.Windows.Forms.TextBox		m_txtRerouteEmail;
		private System.Windows.Forms.CheckBox		m_chkRerouteTag;
		private System.Windows.Forms.CheckBox		m_chkRerouteSCL;
		private System.Windows.Forms.CheckBox		m_chkRerouteAtt;
		private System.Windows.Forms.Label			m_lblRerouteEmail;
		private System.Windows.Forms.CheckBox		m_chkRerouteIns;
		private System.Windows.Forms.Panel			panelDelete;
		private System.Windows.Forms.Panel			panelReject;
		private System.Windows.Forms.TextBox		m_txtRejectMessage;
		private System.Windows.Forms.CheckBox		m_chkRejectMessage;
		private System.Windows.Forms.Button			m_btnOK;
		private System.Windows.Forms.Button			m_btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox m_txtSCLto;

		private IniSection	m_res;
		/// <summary>
		/// Loads the string section on first use and caches it in m_res.
		/// </summary>
		public IniSection Res { get { return m_res ?? (m_res = IniConfig.FormStrings["EmailHandlingActionForm"]); } }

		public EmailHandlingItem			m_ehi;
		/// <summary>
		/// Set only for the unprocessed SCL; PopulateAction then disables the tag and tag-SCL
		/// options on both panels.
		/// </summary>
		private bool							m_bunprocessed;
		/// <summary>
		/// Set for unprocessed, whitelisted and zero SCLs; such rules can only Accept, and the
		/// action and SCL combos are locked.
		/// </summary>
		private bool							m_bspecial;
		/// <summary>
		/// True only when SCLHI matched none of the special cases; SetSCLTo and the SCLHI write in
		/// OK depend on it.
		/// </summary>
		private bool							m_numericscl;
	
		public EmailHandlingActionForm(EmailHandlingItem	ehi)
		{
			// Stored before InitializeComponent; the record is not read until the Load handler
			// runs.
			m_ehi = ehi;

			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_cmbSCLfrom = new System.Windows.Forms.ComboBox();
			this.m_lblSCLlevel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.m_lblSCLaction = new System.Windows.Forms.Label();
			this.m_cmbAction = new System.Windows.Forms.ComboBox();
			this.panelAccept = new System.Windows.Forms.Panel();
			this.m_btnAcceptTagFormat = new System.Windows.Forms.Button();
			this.m_btnAcceptUsers = new System.Windows.Forms.Button();
			this.m_txtAcceptEmail = new System.Windows.Forms.TextBox();
			this.m_chkAcceptBCC = new System.Windows.Forms.CheckBox();
			this.m_chkAcceptTag = new System.Windows.Forms.CheckBox();
			this.m_chkAcceptSCL = new System.Windows.Forms.CheckBox();
			this.m_chkAcceptAtt = new System.Windows.Forms.CheckBox();
			this.panelReroute = new System.Windows.Forms.Panel();
			this.m_btnRerouteTagFormat = new System.Windows.Forms.Button();
			this.m_btnRerouteUsers = new System.Windows.Forms.Button();
			this.m_txtRerouteEmail = new System.Windows.Forms.TextBox();
			this.m_chkRerouteTag = new System.Windows.Forms.CheckBox();
			this.m_chkRerouteSCL = new System.Windows.Forms.CheckBox();
			this.m_chkRerouteAtt = new System.Windows.Forms.CheckBox();
			this.m_lblRerouteEmail = new System.Windows.Forms.Label();
			this.m_chkRerouteIns = new System.Windows.Forms.CheckBox();
			this.panelDelete = new System.Windows.Forms.Panel();
			this.panelReject = new System.Windows.Forms.Panel();
			this.m_txtRejectMessage = new System.Windows.Forms.TextBox();
			this.m_chkRejectMessage = new System.Windows.Forms.CheckBox();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_txtSCLto = new System.Windows.Forms.TextBox();
			this.panelAccept.SuspendLayout();
			this.panelReroute.SuspendLayout();
			this.panelReject.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_cmbSCLfrom
			// 
			this.m_cmbSCLfrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbSCLfrom.Location = new System.Drawing.Point(24, 40);
			this.m_cmbSCLfrom.Name = "m_cmbSCLfrom";
			this.m_cmbSCLfrom.Size = new System.Drawing.Size(136, 21);
			this.m_cmbSCLfrom.TabIndex = 1;
			this.m_cmbSCLfrom.SelectedIndexChanged += new System.EventHandler(this.m_cmbSCLfrom_SelectedIndexChanged);
			// 
			// m_lblSCLlevel
			// 
			this.m_lblSCLlevel.Location = new System.Drawing.Point(16, 16);
			this.m_lblSCLlevel.Name = "m_lblSCLlevel";
			this.m_lblSCLlevel.Size = new System.Drawing.Size(304, 19);
			this.m_lblSCLlevel.TabIndex = 0;
			this.m_lblSCLlevel.Text = "lblSCLlevel";
			this.m_lblSCLlevel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(168, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "->";
			// 
			// m_lblSCLaction
			// 
			this.m_lblSCLaction.Location = new System.Drawing.Point(16, 64);
			this.m_lblSCLaction.Name = "m_lblSCLaction";
			this.m_lblSCLaction.Size = new System.Drawing.Size(304, 19);
			this.m_lblSCLaction.TabIndex = 4;
			this.m_lblSCLaction.Text = "lblSCLaction";
			this.m_lblSCLaction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_cmbAction
			// 
			this.m_cmbAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbAction.Location = new System.Drawing.Point(24, 88);
			this.m_cmbAction.Name = "m_cmbAction";
			this.m_cmbAction.Size = new System.Drawing.Size(136, 21);
			this.m_cmbAction.TabIndex = 5;
			this.m_cmbAction.SelectedIndexChanged += new System.EventHandler(this.m_cmbAction_SelectedIndexChanged);
			// 
			// panelAccept
			// 
			this.panelAccept.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.m_btnAcceptTagFormat,
																					  this.m_btnAcceptUsers,
																					  this.m_txtAcceptEmail,
																					  this.m_chkAcceptBCC,
																					  this.m_chkAcceptTag,
																					  this.m_chkAcceptSCL,
																					  this.m_chkAcceptAtt});
			this.panelAccept.Location = new System.Drawing.Point(8, 112);
			this.panelAccept.Name = "panelAccept";
			this.panelAccept.Size = new System.Drawing.Size(448, 144);
			this.panelAccept.TabIndex = 6;
			// 
			// m_btnAcceptTagFormat
			// 
			this.m_btnAcceptTagFormat.Location = new System.Drawing.Point(320, 60);
			this.m_btnAcceptTagFormat.Name = "m_btnAcceptTagFormat";
			this.m_btnAcceptTagFormat.Size = new System.Drawing.Size(104, 23);
			this.m_btnAcceptTagFormat.TabIndex = 4;
			this.m_btnAcceptTagFormat.Text = "btnAcceptTagFormat";
			this.m_btnAcceptTagFormat.Click += new System.EventHandler(this.m_btnAcceptTagFormat_Click);
			// 
			// m_btnAcceptUsers
			// 
			this.m_btnAcceptUsers.Location = new System.Drawing.Point(320, 31);
			this.m_btnAcceptUsers.Name = "m_btnAcceptUsers";
			this.m_btnAcceptUsers.Size = new System.Drawing.Size(104, 23);
			this.m_btnAcceptUsers.TabIndex = 2;
			this.m_btnAcceptUsers.Text = "btnAcceptUsers";
			this.m_btnAcceptUsers.Click += new System.EventHandler(this.m_btnAcceptUsers_Click);
			// 
			// m_txtAcceptEmail
			// 
			this.m_txtAcceptEmail.Location = new System.Drawing.Point(16, 32);
			this.m_txtAcceptEmail.Name = "m_txtAcceptEmail";
			this.m_txtAcceptEmail.Size = new System.Drawing.Size(296, 20);
			this.m_txtAcceptEmail.TabIndex = 1;
			this.m_txtAcceptEmail.Text = "";
			// 
			// m_chkAcceptBCC
			// 
			this.m_chkAcceptBCC.Location = new System.Drawing.Point(8, 8);
			this.m_chkAcceptBCC.Name = "m_chkAcceptBCC";
			this.m_chkAcceptBCC.Size = new System.Drawing.Size(304, 19);
			this.m_chkAcceptBCC.TabIndex = 0;
			this.m_chkAcceptBCC.Text = "chkAcceptBCC";
			this.m_chkAcceptBCC.CheckedChanged += new System.EventHandler(this.m_chkAcceptBCC_CheckedChanged);
			// 
			// m_chkAcceptTag
			// 
			this.m_chkAcceptTag.Location = new System.Drawing.Point(8, 64);
			this.m_chkAcceptTag.Name = "m_chkAcceptTag";
			this.m_chkAcceptTag.Size = new System.Drawing.Size(304, 19);
			this.m_chkAcceptTag.TabIndex = 3;
			this.m_chkAcceptTag.Text = "chkAcceptTag";
			this.m_chkAcceptTag.CheckedChanged += new System.EventHandler(this.m_chkAcceptTag_CheckedChanged);
			// 
			// m_chkAcceptSCL
			// 
			this.m_chkAcceptSCL.Location = new System.Drawing.Point(8, 88);
			this.m_chkAcceptSCL.Name = "m_chkAcceptSCL";
			this.m_chkAcceptSCL.Size = new System.Drawing.Size(304, 19);
			this.m_chkAcceptSCL.TabIndex = 5;
			this.m_chkAcceptSCL.Text = "chkAcceptSCL";
			// 
			// m_chkAcceptAtt
			// 
			this.m_chkAcceptAtt.Location = new System.Drawing.Point(8, 112);
			this.m_chkAcceptAtt.Name = "m_chkAcceptAtt";
			this.m_chkAcceptAtt.Size = new System.Drawing.Size(304, 19);
			this.m_chkAcceptAtt.TabIndex = 6;
			this.m_chkAcceptAtt.Text = "chkAcceptAtt";
			// 
			// panelReroute
			// 
			this.panelReroute.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.m_btnRerouteTagFormat,
																					   this.m_btnRerouteUsers,
																					   this.m_txtRerouteEmail,
																					   this.m_chkRerouteTag,
																					   this.m_chkRerouteSCL,
																					   this.m_chkRerouteAtt,
																					   this.m_lblRerouteEmail,
																					   this.m_chkRerouteIns});
			this.panelReroute.Location = new System.Drawing.Point(8, 112);
			this.panelReroute.Name = "panelReroute";
			this.panelReroute.Size = new System.Drawing.Size(448, 163);
			this.panelReroute.TabIndex = 7;
			// 
			// m_btnRerouteTagFormat
			// 
			this.m_btnRerouteTagFormat.Location = new System.Drawing.Point(320, 60);
			this.m_btnRerouteTagFormat.Name = "m_btnRerouteTagFormat";
			this.m_btnRerouteTagFormat.Size = new System.Drawing.Size(104, 23);
			this.m_btnRerouteTagFormat.TabIndex = 4;
			this.m_btnRerouteTagFormat.Text = "btnRerouteTagFormat";
			this.m_btnRerouteTagFormat.Click += new System.EventHandler(this.m_btnRerouteTagFormat_Click);
			// 
			// m_btnRerouteUsers
			// 
			this.m_btnRerouteUsers.Location = new System.Drawing.Point(320, 31);
			this.m_btnRerouteUsers.Name = "m_btnRerouteUsers";
			this.m_btnRerouteUsers.Size = new System.Drawing.Size(104, 23);
			this.m_btnRerouteUsers.TabIndex = 2;
			this.m_btnRerouteUsers.Text = "btnRerouteUsers";
			this.m_btnRerouteUsers.Click += new System.EventHandler(this.m_btnRerouteUsers_Click);
			// 
			// m_txtRerouteEmail
			// 
			this.m_txtRerouteEmail.Location = new System.Drawing.Point(16, 32);
			this.m_txtRerouteEmail.Name = "m_txtRerouteEmail";
			this.m_txtRerouteEmail.Size = new System.Drawing.Size(296, 20);
			this.m_txtRerouteEmail.TabIndex = 1;
			this.m_txtRerouteEmail.Text = "";
			// 
			// m_chkRerouteTag
			// 
			this.m_chkRerouteTag.Location = new System.Drawing.Point(8, 64);
			this.m_chkRerouteTag.Name = "m_chkRerouteTag";
			this.m_chkRerouteTag.Size = new System.Drawing.Size(304, 19);
			this.m_chkRerouteTag.TabIndex = 3;
			this.m_chkRerouteTag.Text = "chkRerouteTag";
			this.m_chkRerouteTag.CheckedChanged += new System.EventHandler(this.m_chkRerouteTag_CheckedChanged);
			// 
			// m_chkRerouteSCL
			// 
			this.m_chkRerouteSCL.Location = new System.Drawing.Point(8, 88);
			this.m_chkRerouteSCL.Name = "m_chkRerouteSCL";
			this.m_chkRerouteSCL.Size = new System.Drawing.Size(304, 19);
			this.m_chkRerouteSCL.TabIndex = 5;
			this.m_chkRerouteSCL.Text = "chkRerouteSCL";
			// 
			// m_chkRerouteAtt
			// 
			this.m_chkRerouteAtt.Location = new System.Drawing.Point(8, 112);
			this.m_chkRerouteAtt.Name = "m_chkRerouteAtt";
			this.m_chkRerouteAtt.Size = new System.Drawing.Size(304, 19);
			this.m_chkRerouteAtt.TabIndex = 6;
			this.m_chkRerouteAtt.Text = "chkRerouteAtt";
			// 
			// m_lblRerouteEmail
			// 
			this.m_lblRerouteEmail.Location = new System.Drawing.Point(8, 8);
			this.m_lblRerouteEmail.Name = "m_lblRerouteEmail";
			this.m_lblRerouteEmail.Size = new System.Drawing.Size(304, 19);
			this.m_lblRerouteEmail.TabIndex = 0;
			this.m_lblRerouteEmail.Text = "lblRerouteEmail";
			this.m_lblRerouteEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_chkRerouteIns
			// 
			this.m_chkRerouteIns.Location = new System.Drawing.Point(8, 136);
			this.m_chkRerouteIns.Name = "m_chkRerouteIns";
			this.m_chkRerouteIns.Size = new System.Drawing.Size(416, 19);
			this.m_chkRerouteIns.TabIndex = 7;
			this.m_chkRerouteIns.Text = "chkRerouteIns";
			// 
			// panelDelete
			// 
			this.panelDelete.Location = new System.Drawing.Point(8, 112);
			this.panelDelete.Name = "panelDelete";
			this.panelDelete.Size = new System.Drawing.Size(448, 40);
			this.panelDelete.TabIndex = 8;
			// 
			// panelReject
			// 
			this.panelReject.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.m_txtRejectMessage,
																					  this.m_chkRejectMessage});
			this.panelReject.Location = new System.Drawing.Point(8, 112);
			this.panelReject.Name = "panelReject";
			this.panelReject.Size = new System.Drawing.Size(448, 72);
			this.panelReject.TabIndex = 9;
			// 
			// m_txtRejectMessage
			// 
			this.m_txtRejectMessage.Location = new System.Drawing.Point(16, 32);
			this.m_txtRejectMessage.Name = "m_txtRejectMessage";
			this.m_txtRejectMessage.Size = new System.Drawing.Size(408, 20);
			this.m_txtRejectMessage.TabIndex = 1;
			this.m_txtRejectMessage.Text = "";
			// 
			// m_chkRejectMessage
			// 
			this.m_chkRejectMessage.Location = new System.Drawing.Point(8, 8);
			this.m_chkRejectMessage.Name = "m_chkRejectMessage";
			this.m_chkRejectMessage.Size = new System.Drawing.Size(304, 19);
			this.m_chkRejectMessage.TabIndex = 0;
			this.m_chkRejectMessage.Text = "chkRejectMessage";
			this.m_chkRejectMessage.CheckedChanged += new System.EventHandler(this.m_chkRejectMessage_CheckedChanged);
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(280, 288);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.TabIndex = 10;
			this.m_btnOK.Text = "btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(360, 288);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 11;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_txtSCLto
			// 
			this.m_txtSCLto.Location = new System.Drawing.Point(184, 40);
			this.m_txtSCLto.Name = "m_txtSCLto";
			this.m_txtSCLto.ReadOnly = true;
			this.m_txtSCLto.Size = new System.Drawing.Size(136, 20);
			this.m_txtSCLto.TabIndex = 3;
			this.m_txtSCLto.Text = "";
			// 
			// EmailHandlingActionForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(466, 321);
			this.Controls.Add(this.m_txtSCLto);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.panelDelete);
			this.Controls.Add(this.panelReroute);
			this.Controls.Add(this.panelAccept);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_lblSCLlevel);
			this.Controls.Add(this.m_cmbSCLfrom);
			this.Controls.Add(this.m_lblSCLaction);
			this.Controls.Add(this.m_cmbAction);
			this.Controls.Add(this.panelReject);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmailHandlingActionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EmailHandlingActionForm";
			this.Load += new System.EventHandler(this.EmailHandlingActionForm_Load);
			this.panelAccept.ResumeLayout(false);
			this.panelReroute.ResumeLayout(false);
			this.panelReject.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the top of the unbroken run of SCL ids that starts at the selected one, assuming
		/// the items are in ascending order. With ids 1,2,3,5,6 and 2 selected, iprev reaches 3; at
		/// 5 the id is above 2 and not 3+1, so the loop stops and "3" is shown.
		/// </summary>
		private void SetSCLTo()
		{
			if(!m_numericscl)
				return;

			int			iscl = ((EmailSCLItem)m_cmbSCLfrom.SelectedItem).m_sclid;
			int			iprev = 0;

			foreach(EmailSCLItem ei in m_cmbSCLfrom.Items)
			{
				// Ids at or below the selection never stop the walk; only a gap above it does.
				if(ei.m_sclid > iscl && ei.m_sclid != (iprev + 1))
					break;
				iprev = ei.m_sclid;
			}

			m_txtSCLto.Text = iprev.ToString();
		}

		private void PopulateAction()
		{			
			// Saved before the list is cleared so the same action can be reselected if it is still
			// offered.
			EmailActionItem		ea = (EmailActionItem)m_cmbAction.SelectedItem;
			// Each rebuild starts with these enabled; only the unprocessed branch below turns them
			// off again.
			m_chkAcceptSCL.Enabled = m_chkRerouteSCL.Enabled = true;
			m_cmbAction.Items.Clear();

			if(m_bspecial)
			{
				m_cmbAction.Items.Add(new EmailActionItem(Res["action.Accept"].Value, wdbnet20.WDBEmailAction.wdbEmailActionAccept));
				m_chkAcceptAtt.Enabled = m_cmbAction.Enabled = m_cmbSCLfrom.Enabled = false;
				m_cmbAction.SelectedIndex = 0;

				if(m_bunprocessed)
				{
					m_chkAcceptTag.Enabled = m_chkAcceptSCL.Enabled = m_btnAcceptTagFormat.Enabled = false;
					m_chkRerouteTag.Enabled = m_chkRerouteSCL.Enabled = m_btnRerouteTagFormat.Enabled = false;
					// Doesn't matter what SCL/Action is used for unprocessed...
				}
			}
			else
			{
				// get previous actions
				wdbnet20.WDBEmailAction		prioraction = wdbnet20.WDBEmailAction.wdbEmailActionAccept;

				// For the blacklisted case the combo holds a plain string, so the prior action
				// comes from the item itself.
				if(m_cmbSCLfrom.SelectedItem is EmailSCLItem)
				{
					EmailSCLItem	ei = (EmailSCLItem)m_cmbSCLfrom.SelectedItem;
					prioraction = ei.m_prioraction;
				}
				else
					prioraction = m_ehi.m_prioraction;

				// Offered actions narrow with the prior action. Accept is listed only after
				// Accept. Reroute is listed after Accept or Reroute. Delete and Reject are always
				// listed; a prior Reroute yields Reroute, Delete, Reject.
				if(prioraction == wdbnet20.WDBEmailAction.wdbEmailActionAccept)
					m_cmbAction.Items.Add(new EmailActionItem(Res["action.Accept"].Value, wdbnet20.WDBEmailAction.wdbEmailActionAccept));
				if(prioraction == wdbnet20.WDBEmailAction.wdbEmailActionAccept || prioraction == wdbnet20.WDBEmailAction.wdbEmailActionReroute)
					m_cmbAction.Items.Add(new EmailActionItem(Res["action.Reroute"].Value, wdbnet20.WDBEmailAction.wdbEmailActionReroute));
				m_cmbAction.Items.Add(new EmailActionItem(Res["action.Delete"].Value, wdbnet20.WDBEmailAction.wdbEmailActionDelete));
				m_cmbAction.Items.Add(new EmailActionItem(Res["action.Reject"].Value, wdbnet20.WDBEmailAction.wdbEmailActionReject));
			}

			// select appropriate item
			wdbnet20.WDBEmailAction		eaaction = (wdbnet20.WDBEmailAction)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ACTION];

			// The user's current choice wins over the stored action when both exist.
			if(ea != null)
				eaaction = ea.WDBEmailAction;

			foreach(EmailActionItem eai in m_cmbAction.Items)
			{
				if(eai.WDBEmailAction == eaaction)
				{
					m_cmbAction.SelectedItem = eai;
					break;
				}
			}
			
			// Falls back to the first entry when the wanted action is no longer offered.
			if(m_cmbAction.SelectedItem == null)
				m_cmbAction.SelectedIndex = 0;
		}

		#region Form Event Handling

		private void EmailHandlingActionForm_Load(object sender, System.EventArgs e)
		{
			this.Text = Res["Title"].Value;
			// Replaces the placeholder control texts with strings from the resource section.
			WDBUIHlps.UI.Helpers.ResourceHelpers.SetTextFromResource(Res, this.Controls);

			int			isclhi = (int)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_SCLHI];

			switch(isclhi)
			{
				case WDBCONST.SCL_UNPROCESSED:
					m_cmbSCLfrom.Items.Add(Res["strUnprocessed"].Value);
					m_txtSCLto.Text = Res["strUnprocessed"].Value;
					// Setting SelectedIndex raises m_cmbSCLfrom_SelectedIndexChanged here, before
					// the flags below are set. The explicit PopulateAction call after the switch
					// is what applies them.
					m_cmbSCLfrom.SelectedIndex = 0;
					m_bspecial = true;
					m_bunprocessed = true;
					break;
				case WDBCONST.SCL_WHITELISTED:
					m_cmbSCLfrom.Items.Add(Res["strWhitelisted"].Value);
					m_txtSCLto.Text = Res["strWhitelisted"].Value;
					m_cmbSCLfrom.SelectedIndex = 0;
					m_bspecial = true;
					break;
				// Blacklisted does not set m_bspecial, so its actions follow the prior action in
				// m_ehi.
				case WDBCONST.SCL_BLACKLISTED:
					m_cmbSCLfrom.Items.Add(Res["strBlacklisted"].Value);
					m_txtSCLto.Text = Res["strBlacklisted"].Value;
					m_cmbSCLfrom.SelectedIndex = 0;
					break;
				case 0:
					// A zero SCLHI shows 0 as the lower bound and m_ehi.m_sclhi as the upper one.
					m_cmbSCLfrom.Items.Add(0);
					m_txtSCLto.Text = m_ehi.m_sclhi.ToString();
					m_cmbSCLfrom.SelectedIndex = 0;
					m_bspecial = true;
					break;
				default:
					// The flag must be set before SetSCLTo, which returns at once without it.
					m_numericscl = true;
					SetSCLTo();
					break;
			}

			PopulateAction();

			// Accept and Reroute share the tag, tag-SCL and attachment fields, so both panels
			// start with the same values.
			m_chkAcceptTag.Checked = m_chkRerouteTag.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAG];
			m_chkAcceptSCL.Checked = m_chkRerouteSCL.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCL];
			m_chkAcceptAtt.Checked = m_chkRerouteAtt.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_INCLUDEATT];
			m_chkRerouteIns.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEINSTRUCT];
			m_chkAcceptBCC.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCC];
			m_txtAcceptEmail.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCCEMAIL];
			m_txtRerouteEmail.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEEMAIL];
			m_chkRejectMessage.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGE];
			m_txtRejectMessage.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGETEXT];

			// Called by hand because assigning Checked raises CheckedChanged only when the value
			// changes. This syncs panel visibility and enabled states with the loaded data.
			m_cmbAction_SelectedIndexChanged(null, null);
			m_chkAcceptBCC_CheckedChanged(null, null);
			m_chkAcceptTag_CheckedChanged(null, null);
			m_chkRerouteTag_CheckedChanged(null, null);
			m_chkRejectMessage_CheckedChanged(null, null);

		}

		#endregion

		private void m_cmbAction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EmailActionItem		eai = (EmailActionItem)m_cmbAction.SelectedItem;

			// All four panels sit at the same location, so exactly one is shown and enabled at a
			// time.
			panelAccept.Enabled = panelAccept.Visible = (eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionAccept);
			panelReroute.Enabled = panelReroute.Visible = (eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionReroute);
			panelDelete.Enabled = panelDelete.Visible = (eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionDelete);
			panelReject.Enabled = panelReject.Visible = (eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionReject);
		}

		private void m_chkAcceptBCC_CheckedChanged(object sender, System.EventArgs e)
		{
			// The BCC address and its picker button only matter while BCC is checked.
			m_txtAcceptEmail.Enabled = m_btnAcceptUsers.Enabled = m_chkAcceptBCC.Checked;
		}

		private void m_chkAcceptTag_CheckedChanged(object sender, System.EventArgs e)
		{
			m_btnAcceptTagFormat.Enabled = m_chkAcceptTag.Checked;
		}

		private void m_chkRerouteTag_CheckedChanged(object sender, System.EventArgs e)
		{
			m_btnRerouteTagFormat.Enabled = m_chkRerouteTag.Checked;
		}

		private void m_chkRejectMessage_CheckedChanged(object sender, System.EventArgs e)
		{
			m_txtRejectMessage.Enabled = m_chkRejectMessage.Checked;
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			EmailActionItem		eai = (EmailActionItem)m_cmbAction.SelectedItem;
			string				sAddr;

			// Only the active action's inputs are checked; a Delete rule passes straight through.
			if(eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionAccept)
			{
				if(m_chkAcceptBCC.Checked)
				{
					sAddr = m_txtAcceptEmail.Text;

					// The validator takes the address by ref and may rewrite it. The rewritten
					// form is put back in the text box, which is what gets stored.
					if(!DBMan.ValidateEmailAddress(ref sAddr))
					{
						MsgBoxHlps.MsgBoxError(Res["errorEmail"].Value);
						m_txtAcceptEmail.Focus();
						return;
					}

					m_txtAcceptEmail.Text = sAddr;
				}

				// The tag fields are written from whichever panel is active, since both share the
				// same record fields.
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAG] = m_chkAcceptTag.Checked;
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCL] = m_chkAcceptSCL.Checked;
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_INCLUDEATT] = m_chkAcceptAtt.Checked;
			}
			else if(eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionReroute)
			{
				sAddr = m_txtRerouteEmail.Text;

				if(!DBMan.ValidateEmailAddress(ref sAddr))
				{
					MsgBoxHlps.MsgBoxError(Res["errorEmail"].Value);
					m_txtRerouteEmail.Focus();
					return;
				}

				m_txtRerouteEmail.Text = sAddr;

				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAG] = m_chkRerouteTag.Checked;
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCL] = m_chkRerouteSCL.Checked;
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_INCLUDEATT] = m_chkRerouteAtt.Checked;
			}
			else if(eai.WDBEmailAction == wdbnet20.WDBEmailAction.wdbEmailActionReject)
			{
				if(m_chkRejectMessage.Checked)
				{
					// First, trim white space from the ends
					m_txtRejectMessage.Text = m_txtRejectMessage.Text.Trim();

					if(m_txtRejectMessage.Text == string.Empty)
					{
						MsgBoxHlps.MsgBoxError(Res["errorResponse"].Value);
						m_txtRejectMessage.Focus();
						return;
					}

					// Pull out all chars & make sure it doesn't contain invalid chars (professional attitude)
					string		sResponse = m_txtRejectMessage.Text;

					for(int i = 0; i < sResponse.Length; i++)
					{
						char	cCharI = sResponse[i];
						// Only characters 31 to 127 pass. A tab (9) or any non-ASCII letter is
						// refused.
						if(cCharI < 31 || cCharI > 127)
						{
							MsgBoxHlps.MsgBoxError(Res["errorResponseCharacters"].Value);
							m_txtRejectMessage.Focus();
							return;
						}
					}
				}
			}

			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ACTION] = eai.WDBEmailAction;

			// Special SCLs keep their stored SCLHI; only a numeric range takes the newly selected
			// lower id.
			if(m_numericscl)
				m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_SCLHI] = ((EmailSCLItem)m_cmbSCLfrom.SelectedItem).m_sclid;

			// Addresses of inactive actions are cleared, so the record stores only the address the
			// chosen action uses.
			if(eai.WDBEmailAction != wdbnet20.WDBEmailAction.wdbEmailActionAccept)
				m_txtAcceptEmail.Text = string.Empty;
			if(eai.WDBEmailAction != wdbnet20.WDBEmailAction.wdbEmailActionReroute)
				m_txtRerouteEmail.Text = string.Empty;

			// These options are saved for every action, as their controls currently stand.
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEINSTRUCT] = m_chkRerouteIns.Checked;
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCC] = m_chkAcceptBCC.Checked;
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_ADDBCCEMAIL] = m_txtAcceptEmail.Text;
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REROUTEEMAIL] = m_txtRerouteEmail.Text;
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGE] = m_chkRejectMessage.Checked;
			m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_REJECTMESSAGETEXT] = m_txtRejectMessage.Text;

			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			// Also reached through Escape, since this button is the form's CancelButton.
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Shared by both panels. The record's tag settings are copied into TagFormatForm, and each
		/// radio pair is set as complements. Results go straight into m_dbrec on OK, so they remain
		/// even if this dialog is later cancelled.
		/// </summary>
		private void m_btnRerouteTagFormat_Click(object sender, System.EventArgs e)
		{
			using(TagFormatForm	tff = new TagFormatForm())
			{
				tff.m_radAppend.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGAPPEND];
				tff.m_radPrefix.Checked = !tff.m_radAppend.Checked;
				tff.m_radFixedText.Checked = (bool)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXED];
				tff.m_radIncludeSCL.Checked = !tff.m_radFixedText.Checked;
				tff.m_txtFixedText.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXEDTEXT];
				tff.m_txtSCLpre.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPREFIX];
				tff.m_txtSCLpost.Text = (string)m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPOSTFIX];

				if(tff.ShowDialog() == DialogResult.OK)
				{
					m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGAPPEND] = tff.m_radAppend.Checked;
					m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXED] = tff.m_radFixedText.Checked;
					m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGFIXEDTEXT] = tff.m_txtFixedText.Text;
					m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPREFIX] = tff.m_txtSCLpre.Text;
					m_ehi.m_dbrec[wdbnet20.WDBID.WDBID_EMAILHANDLER_RECIPIENT_ACTION_TAGSCLPOSTFIX] = tff.m_txtSCLpost.Text;
				}
			}
		}

		private void m_btnAcceptTagFormat_Click(object sender, System.EventArgs e)
		{
			// Both tag-format buttons edit the same record fields, so the Accept button reuses the
			// Reroute handler.
			m_btnRerouteTagFormat_Click(sender, e);
		}

		private void m_cmbSCLfrom_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The upper bound must be updated and the action list rebuilt, because the offered
			// actions depend on the selected item's prior action.
			SetSCLTo();
			PopulateAction();
		}

		private void m_btnAcceptUsers_Click(object sender, System.EventArgs e)
		{
			System.Text.StringBuilder	sb = new System.Text.StringBuilder(1024);			

			// The picker gets the window handle, the current address text and a 1024-character
			// buffer; the text is replaced only when it returns 0.
			if(peltatix.wdbdefs.HrUserPicker((ulong)this.Handle.ToInt64(), m_txtAcceptEmail.Text, sb, sb.Capacity) == 0)
				m_txtAcceptEmail.Text = sb.ToString();
		}

		private void m_btnRerouteUsers_Click(object sender, System.EventArgs e)
		{
			System.Text.StringBuilder	sb = new System.Text.StringBuilder(1024);			

			// Same as the Accept picker, but reads and fills the reroute address.
			if(peltatix.wdbdefs.HrUserPicker((ulong)this.Handle.ToInt64(), m_txtRerouteEmail.Text, sb, sb.Capacity) == 0)
				m_txtRerouteEmail.Text = sb.ToString();
		}
	}

}
