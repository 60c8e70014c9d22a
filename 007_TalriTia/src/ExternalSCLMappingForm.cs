/*
 * Runs a modal dialog that edits one rule: a message header to match, a match type, an operation
 * on a spam confidence level (SCL) value, an external file path and a read schedule. The caller
 * sets the public properties and schedule fields and shows the form. The Load handler copies those
 * values into the combo boxes and calls the dependent change handlers in a fixed order. The OK
 * handler validates the inputs, then writes the selections back to the same properties with
 * DialogResult OK. The Browse handler converts a chosen file to a UNC path through mpr.dll.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using wdbnet20;
using WDBUIHlps.Controls;
using WDBUIHlps.Log;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.UI;

namespace TalriTia
{
	/// <summary>
	/// The public properties carry values in and out of the dialog, so they must be set before the
	/// form loads and read only after it returns OK.
	/// </summary>
	public class ExternalSCLMappingForm : System.Windows.Forms.Form
	{
		#region Variables/declarations
		/// <summary>
		/// Loaded on first use and then cached in m_res, because the constructor already reads
		/// strings from it before Load runs.
		/// </summary>
		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				if (m_res == null)
				{
					m_res = WDBUIHlps.Data.IniConfig.FormStrings["ExternalSCLMappingForm"];
				}
				return m_res;
			}
		}
		/// <summary>
		/// Win32 return codes that GetUNCPath compares against the results of WNetGetUniversalName.
		/// </summary>
		private const int NO_ERROR = 0;
		private const int ERROR_MORE_DATA = 234;
		private const int ERROR_NOT_CONNECTED = 2250;
		/// <summary>
		/// Info level passed to WNetGetUniversalName so that the buffer it fills starts with a
		/// UNIVERSAL_NAME_INFO.
		/// </summary>
		private const int UNIVERSAL_NAME_INFO_LEVEL = 0x00000001;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TabControl m_maintabcontrol;
		private System.Windows.Forms.TabPage m_tabGeneral;
		private System.Windows.Forms.Label m_lblHeader;
		private System.Windows.Forms.Label m_lblMatchType;
		private System.Windows.Forms.Label m_lblSCLChange;
		private System.Windows.Forms.Label m_lblOperation;
		private System.Windows.Forms.ComboBox m_cmbMatchType;
		private System.Windows.Forms.ComboBox m_cmbHeader;
		private System.Windows.Forms.ComboBox m_cmbOperation;
		private System.Windows.Forms.ComboBox m_cmbSCLChange;
		private System.Windows.Forms.TabPage m_tabDetails;
		private System.Windows.Forms.Label m_lblAdminNote;
		public System.Windows.Forms.TextBox m_txtLastModified;
		public System.Windows.Forms.TextBox m_txtCreationDate;
		private System.Windows.Forms.Label m_lblLastModified;
		private System.Windows.Forms.Label m_lblCreationDate;
		public System.Windows.Forms.TextBox m_txtComment;
		private System.Windows.Forms.Label m_lblExternalPath;
		private System.Windows.Forms.TextBox m_txtExternalPath;
		private System.Windows.Forms.Button m_btnBrowse;
		private System.Windows.Forms.TabPage m_tabSchedule;
		public System.Windows.Forms.RadioButton m_radScheduleFixed;
		public System.Windows.Forms.RadioButton m_radScheduleCustom;
		private System.Windows.Forms.Panel m_panelScheduleFixed;
		public System.Windows.Forms.CheckBox m_chkSaturday;
		public System.Windows.Forms.CheckBox m_chkFriday;
		public System.Windows.Forms.CheckBox m_chkThursday;
		public System.Windows.Forms.CheckBox m_chkWednesday;
		public System.Windows.Forms.CheckBox m_chkTuesday;
		public System.Windows.Forms.CheckBox m_chkMonday;
		public System.Windows.Forms.CheckBox m_chkSunday;
		public System.Windows.Forms.TextBox m_txtReadEvery;
		private System.Windows.Forms.Label m_lblReadEvery;
		private System.Windows.Forms.Label m_lblDays;
		private System.Windows.Forms.Panel m_panelScheduleCustom;
		/// <summary>
		/// Cache behind Res; it stays null until Res is first read.
		/// </summary>
		private IniSection m_res = null;
		internal WDBUIHlps.Controls.AdvancedSchedule m_custSchedule;
		private System.Windows.Forms.ComboBox m_cmbHourType;
		private System.Windows.Forms.Label m_lblHourType;
		#endregion
		/// <summary>
		/// Keeps m_txtReadEvery within 15 to 1440, the bounds set in the constructor.
		/// </summary>
		internal WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_readevery;
		/// <summary>
		/// Backing fields for the public properties; Load reads them and m_btnOK_Click replaces
		/// them.
		/// </summary>
		public CHeaderItem m_selheaderitem;
		public CMatchTypeItem m_selmatchtypeitem;
		public COperationItem m_seloperationitem;
		public CSCLItem m_selsclitem;
		private string m_externalpath;
		/// <summary>
		/// Hour-type mask; Load and m_btnOK_Click map it to and from m_cmbHourType indexes 0, 1 and
		/// 2.
		/// </summary>
		private uint m_mask;

		#region Constructor/destructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ExternalSCLMappingForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The handler wraps the read-every text box and enforces the range set on the next two
			// lines.
			m_ntbh_readevery = new NumericTextBoxHandler(this.m_txtReadEvery);
			m_ntbh_readevery.Minimum = 15;
			m_ntbh_readevery.Maximum = 1440;

			// Create header list items
			this.m_cmbHeader.Items.AddRange(new CHeaderItem[] 
															{
																new CHeaderItem("<Remote IP>", "::IP::", HeaderType.IP),
																new CHeaderItem("<Sender>", "::MAIL FROM::", HeaderType.Address),
																new CHeaderItem("<Recipient>", "::RCPT TO::", HeaderType.Address),
																new CHeaderItem("<Body>", "::BDY::", HeaderType.SpecialExpression),
																new CHeaderItem("<Body/Subject>", "::BDYSBJ::", HeaderType.SpecialExpression),
																new CHeaderItem("<Attachment>", "::FILENAME::", HeaderType.Filename),
																new CHeaderItem("Action"),
																new CHeaderItem("Arrival-Date"),
																new CHeaderItem("Bcc"),
																new CHeaderItem("CC"),
																new CHeaderItem("Comments"),
																new CHeaderItem("Content-Description"),
																new CHeaderItem("Content-Disposition"),
																new CHeaderItem("Content-ID"),
																new CHeaderItem("Content-Location"),
																new CHeaderItem("Content-Transfer-Encoding"),
																new CHeaderItem("Content-Type"),
																new CHeaderItem("Date"),
																new CHeaderItem("Diagnostic-Code"),
																new CHeaderItem("Disposition"),
																new CHeaderItem("DSN-Gateway"),
																new CHeaderItem("Encrypted"),
																new CHeaderItem("Error"),
																new CHeaderItem("Failure"),
																new CHeaderItem("Final-Log-Id"),
																new CHeaderItem("Final-Recipient"),
																new CHeaderItem("From"),
																new CHeaderItem("In-Reply-To"),
																new CHeaderItem("Keywords"),
																new CHeaderItem("Last-Attempt-Date"),
																new CHeaderItem("MDN-Gateway"),
																new CHeaderItem("Message-ID"),
																new CHeaderItem("MIME-Version"),
																new CHeaderItem("Original-Envelope-Id"),
																new CHeaderItem("Original-Message-id"),
																new CHeaderItem("Original-Recipient"),
																new CHeaderItem("Received"),
																new CHeaderItem("Received-From-MTA"),
																new CHeaderItem("References"),
																new CHeaderItem("Remote-MTA"),
																new CHeaderItem("Reply-To"),
																new CHeaderItem("Reporting-MTA"),
																new CHeaderItem("Reporting-UA"),
																new CHeaderItem("Resent-bcc"),
																new CHeaderItem("Resent-cc"),
																new CHeaderItem("Resent-Date"),
																new CHeaderItem("Resent-From"),
																new CHeaderItem("Resent-Message-ID"),
																new CHeaderItem("Resent-Reply-To"),
																new CHeaderItem("Resent-Sender"),
																new CHeaderItem("Resent-To"),
																new CHeaderItem("Return-path"),
																new CHeaderItem("Sender"),
																new CHeaderItem("Status"),
																new CHeaderItem("Subject"),
																new CHeaderItem("To"),
																new CHeaderItem("Warning"),
																new CHeaderItem("Will-Retry-Until")
															});

			// Create SCL change list items
			for (int i = 1; i < 10; i++)
				m_cmbSCLChange.Items.Add(new CSCLItem(i.ToString(), i));

			// Create matchtype list items
			this.m_cmbMatchType.Items.AddRange(new CMatchTypeItem[]
				{
					new CMatchTypeItem(Res["matchContains"].Value, WDBCondType.COND_TYPE_INCLUDE, "::ANYHDR::"), 
					new CMatchTypeItem(Res["matchExact"].Value, WDBCondType.COND_TYPE_EQUAL, "::ONEPHRASE::"), 
					new CMatchTypeItem(Res["matchStartsWith"].Value, WDBCondType.COND_TYPE_START, "::ONEPHRASE::")
				});
			// Index 0 is the contains entry, which m_cmbHeader_SelectedIndexChanged also forces
			// for list headers.
			this.m_cmbMatchType.SelectedIndex = 0;
	
			// Create operation list items
			this.m_cmbOperation.Items.AddRange(new COperationItem[]
				{
					new COperationItem(Res["operDecrementBy"].Value, WDBOperationType.OPER_TYPE_DEC), 
					new COperationItem(Res["operIncrementBy"].Value, WDBOperationType.OPER_TYPE_INC), 
					new COperationItem(Res["operSetVal"].Value, WDBOperationType.OPER_TYPE_OVERRIDE)
				});
			// Index 2 is OPER_TYPE_OVERRIDE; setting it fires m_cmbOperation_SelectedIndexChanged,
			// which grows the nine-entry SCL list to twelve and selects its first entry.
			this.m_cmbOperation.SelectedIndex = 2;
		}

		/// <summary>
		/// Dispose resources
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released on the disposing path; base.Dispose still runs
			// in every case.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExternalSCLMappingForm));
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_cmbMatchType = new System.Windows.Forms.ComboBox();
			this.m_lblHeader = new System.Windows.Forms.Label();
			this.m_cmbHeader = new System.Windows.Forms.ComboBox();
			this.m_lblMatchType = new System.Windows.Forms.Label();
			this.m_lblSCLChange = new System.Windows.Forms.Label();
			this.m_lblOperation = new System.Windows.Forms.Label();
			this.m_cmbOperation = new System.Windows.Forms.ComboBox();
			this.m_cmbSCLChange = new System.Windows.Forms.ComboBox();
			this.m_maintabcontrol = new System.Windows.Forms.TabControl();
			this.m_tabGeneral = new System.Windows.Forms.TabPage();
			this.m_btnBrowse = new System.Windows.Forms.Button();
			this.m_txtExternalPath = new System.Windows.Forms.TextBox();
			this.m_lblExternalPath = new System.Windows.Forms.Label();
			this.m_tabDetails = new System.Windows.Forms.TabPage();
			this.m_txtComment = new System.Windows.Forms.TextBox();
			this.m_lblAdminNote = new System.Windows.Forms.Label();
			this.m_txtLastModified = new System.Windows.Forms.TextBox();
			this.m_txtCreationDate = new System.Windows.Forms.TextBox();
			this.m_lblLastModified = new System.Windows.Forms.Label();
			this.m_lblCreationDate = new System.Windows.Forms.Label();
			this.m_tabSchedule = new System.Windows.Forms.TabPage();
			this.m_panelScheduleCustom = new System.Windows.Forms.Panel();
			this.m_lblHourType = new System.Windows.Forms.Label();
			this.m_cmbHourType = new System.Windows.Forms.ComboBox();
			this.m_custSchedule = new WDBUIHlps.Controls.AdvancedSchedule();
			this.m_panelScheduleFixed = new System.Windows.Forms.Panel();
			this.m_txtReadEvery = new System.Windows.Forms.TextBox();
			this.m_lblReadEvery = new System.Windows.Forms.Label();
			this.m_chkSaturday = new System.Windows.Forms.CheckBox();
			this.m_chkFriday = new System.Windows.Forms.CheckBox();
			this.m_chkThursday = new System.Windows.Forms.CheckBox();
			this.m_chkWednesday = new System.Windows.Forms.CheckBox();
			this.m_chkTuesday = new System.Windows.Forms.CheckBox();
			this.m_chkMonday = new System.Windows.Forms.CheckBox();
			this.m_chkSunday = new System.Windows.Forms.CheckBox();
			this.m_lblDays = new System.Windows.Forms.Label();
			this.m_radScheduleFixed = new System.Windows.Forms.RadioButton();
			this.m_radScheduleCustom = new System.Windows.Forms.RadioButton();
			this.m_maintabcontrol.SuspendLayout();
			this.m_tabGeneral.SuspendLayout();
			this.m_tabDetails.SuspendLayout();
			this.m_tabSchedule.SuspendLayout();
			this.m_panelScheduleCustom.SuspendLayout();
			this.m_panelScheduleFixed.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(320, 384);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.TabIndex = 12;
			this.m_btnOK.Text = "btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(400, 384);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 13;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_cmbMatchType
			// 
			this.m_cmbMatchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbMatchType.ItemHeight = 13;
			this.m_cmbMatchType.Location = new System.Drawing.Point(296, 32);
			this.m_cmbMatchType.Name = "m_cmbMatchType";
			this.m_cmbMatchType.Size = new System.Drawing.Size(144, 21);
			this.m_cmbMatchType.TabIndex = 3;
			// 
			// m_lblHeader
			// 
			this.m_lblHeader.Location = new System.Drawing.Point(16, 8);
			this.m_lblHeader.Name = "m_lblHeader";
			this.m_lblHeader.Size = new System.Drawing.Size(272, 19);
			this.m_lblHeader.TabIndex = 0;
			this.m_lblHeader.Text = "lblHeader";
			this.m_lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_cmbHeader
			// 
			this.m_cmbHeader.ItemHeight = 13;
			this.m_cmbHeader.Location = new System.Drawing.Point(16, 32);
			this.m_cmbHeader.MaxDropDownItems = 16;
			this.m_cmbHeader.Name = "m_cmbHeader";
			this.m_cmbHeader.Size = new System.Drawing.Size(272, 21);
			this.m_cmbHeader.TabIndex = 1;
			this.m_cmbHeader.SelectedIndexChanged += new System.EventHandler(this.m_cmbHeader_SelectedIndexChanged);
			this.m_cmbHeader.Leave += new System.EventHandler(this.m_cmbHeader_Leave);
			// 
			// m_lblMatchType
			// 
			this.m_lblMatchType.Location = new System.Drawing.Point(296, 8);
			this.m_lblMatchType.Name = "m_lblMatchType";
			this.m_lblMatchType.Size = new System.Drawing.Size(144, 19);
			this.m_lblMatchType.TabIndex = 2;
			this.m_lblMatchType.Text = "lblMatchType";
			this.m_lblMatchType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblSCLChange
			// 
			this.m_lblSCLChange.Location = new System.Drawing.Point(296, 56);
			this.m_lblSCLChange.Name = "m_lblSCLChange";
			this.m_lblSCLChange.Size = new System.Drawing.Size(144, 19);
			this.m_lblSCLChange.TabIndex = 6;
			this.m_lblSCLChange.Text = "lblSCLChange";
			this.m_lblSCLChange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblOperation
			// 
			this.m_lblOperation.Location = new System.Drawing.Point(16, 56);
			this.m_lblOperation.Name = "m_lblOperation";
			this.m_lblOperation.Size = new System.Drawing.Size(272, 19);
			this.m_lblOperation.TabIndex = 4;
			this.m_lblOperation.Text = "lblOperation";
			this.m_lblOperation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_cmbOperation
			// 
			this.m_cmbOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbOperation.ItemHeight = 13;
			this.m_cmbOperation.Location = new System.Drawing.Point(16, 80);
			this.m_cmbOperation.MaxDropDownItems = 16;
			this.m_cmbOperation.Name = "m_cmbOperation";
			this.m_cmbOperation.Size = new System.Drawing.Size(272, 21);
			this.m_cmbOperation.TabIndex = 5;
			this.m_cmbOperation.SelectedIndexChanged += new System.EventHandler(this.m_cmbOperation_SelectedIndexChanged);
			// 
			// m_cmbSCLChange
			// 
			this.m_cmbSCLChange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbSCLChange.ItemHeight = 13;
			this.m_cmbSCLChange.Location = new System.Drawing.Point(296, 80);
			this.m_cmbSCLChange.MaxDropDownItems = 16;
			this.m_cmbSCLChange.Name = "m_cmbSCLChange";
			this.m_cmbSCLChange.Size = new System.Drawing.Size(144, 21);
			this.m_cmbSCLChange.TabIndex = 7;
			// 
			// m_maintabcontrol
			// 
			this.m_maintabcontrol.Controls.Add(this.m_tabGeneral);
			this.m_maintabcontrol.Controls.Add(this.m_tabSchedule);
			this.m_maintabcontrol.Controls.Add(this.m_tabDetails);
			this.m_maintabcontrol.Location = new System.Drawing.Point(8, 8);
			this.m_maintabcontrol.Name = "m_maintabcontrol";
			this.m_maintabcontrol.SelectedIndex = 0;
			this.m_maintabcontrol.Size = new System.Drawing.Size(472, 368);
			this.m_maintabcontrol.TabIndex = 0;
			// 
			// m_tabGeneral
			// 
			this.m_tabGeneral.Controls.Add(this.m_btnBrowse);
			this.m_tabGeneral.Controls.Add(this.m_txtExternalPath);
			this.m_tabGeneral.Controls.Add(this.m_cmbHeader);
			this.m_tabGeneral.Controls.Add(this.m_lblHeader);
			this.m_tabGeneral.Controls.Add(this.m_cmbMatchType);
			this.m_tabGeneral.Controls.Add(this.m_cmbSCLChange);
			this.m_tabGeneral.Controls.Add(this.m_cmbOperation);
			this.m_tabGeneral.Controls.Add(this.m_lblOperation);
			this.m_tabGeneral.Controls.Add(this.m_lblSCLChange);
			this.m_tabGeneral.Controls.Add(this.m_lblMatchType);
			this.m_tabGeneral.Controls.Add(this.m_lblExternalPath);
			this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.m_tabGeneral.Name = "m_tabGeneral";
			this.m_tabGeneral.Size = new System.Drawing.Size(464, 342);
			this.m_tabGeneral.TabIndex = 0;
			this.m_tabGeneral.Text = "tabGeneral";
			// 
			// m_btnBrowse
			// 
			this.m_btnBrowse.Location = new System.Drawing.Point(352, 160);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.Size = new System.Drawing.Size(88, 23);
			this.m_btnBrowse.TabIndex = 10;
			this.m_btnBrowse.Text = "btnBrowse";
			this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
			// 
			// m_txtExternalPath
			// 
			this.m_txtExternalPath.Location = new System.Drawing.Point(16, 136);
			this.m_txtExternalPath.Name = "m_txtExternalPath";
			this.m_txtExternalPath.ReadOnly = true;
			this.m_txtExternalPath.Size = new System.Drawing.Size(424, 20);
			this.m_txtExternalPath.TabIndex = 9;
			this.m_txtExternalPath.Text = "";
			// 
			// m_lblExternalPath
			// 
			this.m_lblExternalPath.Location = new System.Drawing.Point(16, 112);
			this.m_lblExternalPath.Name = "m_lblExternalPath";
			this.m_lblExternalPath.Size = new System.Drawing.Size(424, 19);
			this.m_lblExternalPath.TabIndex = 8;
			this.m_lblExternalPath.Text = "lblExternalPath";
			this.m_lblExternalPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_tabDetails
			// 
			this.m_tabDetails.Controls.Add(this.m_txtComment);
			this.m_tabDetails.Controls.Add(this.m_lblAdminNote);
			this.m_tabDetails.Controls.Add(this.m_txtLastModified);
			this.m_tabDetails.Controls.Add(this.m_txtCreationDate);
			this.m_tabDetails.Controls.Add(this.m_lblLastModified);
			this.m_tabDetails.Controls.Add(this.m_lblCreationDate);
			this.m_tabDetails.Location = new System.Drawing.Point(4, 22);
			this.m_tabDetails.Name = "m_tabDetails";
			this.m_tabDetails.Size = new System.Drawing.Size(464, 342);
			this.m_tabDetails.TabIndex = 1;
			this.m_tabDetails.Text = "tabDetails";
			// 
			// m_txtComment
			// 
			this.m_txtComment.Location = new System.Drawing.Point(16, 88);
			this.m_txtComment.Multiline = true;
			this.m_txtComment.Name = "m_txtComment";
			this.m_txtComment.Size = new System.Drawing.Size(436, 240);
			this.m_txtComment.TabIndex = 5;
			this.m_txtComment.Text = "";
			// 
			// m_lblAdminNote
			// 
			this.m_lblAdminNote.Location = new System.Drawing.Point(8, 72);
			this.m_lblAdminNote.Name = "m_lblAdminNote";
			this.m_lblAdminNote.Size = new System.Drawing.Size(432, 16);
			this.m_lblAdminNote.TabIndex = 4;
			this.m_lblAdminNote.Text = "lblAdminNote";
			this.m_lblAdminNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtLastModified
			// 
			this.m_txtLastModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_txtLastModified.Location = new System.Drawing.Point(32, 56);
			this.m_txtLastModified.Name = "m_txtLastModified";
			this.m_txtLastModified.ReadOnly = true;
			this.m_txtLastModified.Size = new System.Drawing.Size(360, 13);
			this.m_txtLastModified.TabIndex = 3;
			this.m_txtLastModified.Text = "";
			// 
			// m_txtCreationDate
			// 
			this.m_txtCreationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_txtCreationDate.Location = new System.Drawing.Point(32, 24);
			this.m_txtCreationDate.Name = "m_txtCreationDate";
			this.m_txtCreationDate.ReadOnly = true;
			this.m_txtCreationDate.Size = new System.Drawing.Size(360, 13);
			this.m_txtCreationDate.TabIndex = 1;
			this.m_txtCreationDate.Text = "";
			// 
			// m_lblLastModified
			// 
			this.m_lblLastModified.Location = new System.Drawing.Point(8, 40);
			this.m_lblLastModified.Name = "m_lblLastModified";
			this.m_lblLastModified.Size = new System.Drawing.Size(432, 16);
			this.m_lblLastModified.TabIndex = 2;
			this.m_lblLastModified.Text = "lblLastModified";
			this.m_lblLastModified.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblCreationDate
			// 
			this.m_lblCreationDate.Location = new System.Drawing.Point(8, 8);
			this.m_lblCreationDate.Name = "m_lblCreationDate";
			this.m_lblCreationDate.Size = new System.Drawing.Size(432, 16);
			this.m_lblCreationDate.TabIndex = 0;
			this.m_lblCreationDate.Text = "lblCreationDate";
			this.m_lblCreationDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_tabSchedule
			// 
			this.m_tabSchedule.Controls.Add(this.m_panelScheduleCustom);
			this.m_tabSchedule.Controls.Add(this.m_panelScheduleFixed);
			this.m_tabSchedule.Controls.Add(this.m_radScheduleFixed);
			this.m_tabSchedule.Controls.Add(this.m_radScheduleCustom);
			this.m_tabSchedule.Location = new System.Drawing.Point(4, 22);
			this.m_tabSchedule.Name = "m_tabSchedule";
			this.m_tabSchedule.Size = new System.Drawing.Size(464, 342);
			this.m_tabSchedule.TabIndex = 2;
			this.m_tabSchedule.Text = "tabSchedule";
			// 
			// m_panelScheduleCustom
			// 
			this.m_panelScheduleCustom.Controls.Add(this.m_lblHourType);
			this.m_panelScheduleCustom.Controls.Add(this.m_cmbHourType);
			this.m_panelScheduleCustom.Controls.Add(this.m_custSchedule);
			this.m_panelScheduleCustom.Location = new System.Drawing.Point(16, 32);
			this.m_panelScheduleCustom.Name = "m_panelScheduleCustom";
			this.m_panelScheduleCustom.Size = new System.Drawing.Size(432, 304);
			this.m_panelScheduleCustom.TabIndex = 3;
			// 
			// m_lblHourType
			// 
			this.m_lblHourType.Location = new System.Drawing.Point(16, 248);
			this.m_lblHourType.Name = "m_lblHourType";
			this.m_lblHourType.Size = new System.Drawing.Size(392, 19);
			this.m_lblHourType.TabIndex = 1;
			this.m_lblHourType.Text = "lblHourType";
			this.m_lblHourType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_cmbHourType
			// 
			this.m_cmbHourType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbHourType.Location = new System.Drawing.Point(16, 272);
			this.m_cmbHourType.Name = "m_cmbHourType";
			this.m_cmbHourType.Size = new System.Drawing.Size(288, 21);
			this.m_cmbHourType.TabIndex = 2;
			// 
			// m_custSchedule
			// 
			this.m_custSchedule.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_custSchedule.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_custSchedule.BorderFixedSingle = false;
			this.m_custSchedule.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_custSchedule.ImageDay = ((System.Drawing.Image)(resources.GetObject("m_custSchedule.ImageDay")));
			this.m_custSchedule.ImageNight = ((System.Drawing.Image)(resources.GetObject("m_custSchedule.ImageNight")));
			this.m_custSchedule.Location = new System.Drawing.Point(16, 8);
			this.m_custSchedule.Name = "m_custSchedule";
			this.m_custSchedule.Size = new System.Drawing.Size(408, 240);
			this.m_custSchedule.TabIndex = 0;
			this.m_custSchedule.TextFriday = "Friday";
			this.m_custSchedule.TextMonday = "Monday";
			this.m_custSchedule.TextSaturday = "Saturday";
			this.m_custSchedule.TextSunday = "Sunday";
			this.m_custSchedule.TextThursday = "Thursday";
			this.m_custSchedule.TextTuesday = "Tuesday";
			this.m_custSchedule.TextWednesday = "Wednesday";
			// 
			// m_panelScheduleFixed
			// 
			this.m_panelScheduleFixed.Controls.Add(this.m_txtReadEvery);
			this.m_panelScheduleFixed.Controls.Add(this.m_lblReadEvery);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkSaturday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkFriday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkThursday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkWednesday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkTuesday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkMonday);
			this.m_panelScheduleFixed.Controls.Add(this.m_chkSunday);
			this.m_panelScheduleFixed.Controls.Add(this.m_lblDays);
			this.m_panelScheduleFixed.Location = new System.Drawing.Point(16, 32);
			this.m_panelScheduleFixed.Name = "m_panelScheduleFixed";
			this.m_panelScheduleFixed.Size = new System.Drawing.Size(432, 264);
			this.m_panelScheduleFixed.TabIndex = 2;
			// 
			// m_txtReadEvery
			// 
			this.m_txtReadEvery.Location = new System.Drawing.Point(32, 32);
			this.m_txtReadEvery.Name = "m_txtReadEvery";
			this.m_txtReadEvery.Size = new System.Drawing.Size(72, 20);
			this.m_txtReadEvery.TabIndex = 1;
			this.m_txtReadEvery.Text = "";
			// 
			// m_lblReadEvery
			// 
			this.m_lblReadEvery.Location = new System.Drawing.Point(16, 8);
			this.m_lblReadEvery.Name = "m_lblReadEvery";
			this.m_lblReadEvery.Size = new System.Drawing.Size(392, 19);
			this.m_lblReadEvery.TabIndex = 0;
			this.m_lblReadEvery.Text = "lblReadEvery";
			this.m_lblReadEvery.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_chkSaturday
			// 
			this.m_chkSaturday.Location = new System.Drawing.Point(32, 232);
			this.m_chkSaturday.Name = "m_chkSaturday";
			this.m_chkSaturday.Size = new System.Drawing.Size(280, 24);
			this.m_chkSaturday.TabIndex = 9;
			this.m_chkSaturday.Text = "chkSaturday";
			// 
			// m_chkFriday
			// 
			this.m_chkFriday.Location = new System.Drawing.Point(40, 208);
			this.m_chkFriday.Name = "m_chkFriday";
			this.m_chkFriday.Size = new System.Drawing.Size(280, 24);
			this.m_chkFriday.TabIndex = 8;
			this.m_chkFriday.Text = "chkFriday";
			// 
			// m_chkThursday
			// 
			this.m_chkThursday.Location = new System.Drawing.Point(40, 184);
			this.m_chkThursday.Name = "m_chkThursday";
			this.m_chkThursday.Size = new System.Drawing.Size(280, 24);
			this.m_chkThursday.TabIndex = 7;
			this.m_chkThursday.Text = "chkThursday";
			// 
			// m_chkWednesday
			// 
			this.m_chkWednesday.Location = new System.Drawing.Point(40, 160);
			this.m_chkWednesday.Name = "m_chkWednesday";
			this.m_chkWednesday.Size = new System.Drawing.Size(280, 24);
			this.m_chkWednesday.TabIndex = 6;
			this.m_chkWednesday.Text = "chkWednesday";
			// 
			// m_chkTuesday
			// 
			this.m_chkTuesday.Location = new System.Drawing.Point(40, 136);
			this.m_chkTuesday.Name = "m_chkTuesday";
			this.m_chkTuesday.Size = new System.Drawing.Size(280, 24);
			this.m_chkTuesday.TabIndex = 5;
			this.m_chkTuesday.Text = "chkTuesday";
			// 
			// m_chkMonday
			// 
			this.m_chkMonday.Location = new System.Drawing.Point(40, 112);
			this.m_chkMonday.Name = "m_chkMonday";
			this.m_chkMonday.Size = new System.Drawing.Size(280, 24);
			this.m_chkMonday.TabIndex = 4;
			this.m_chkMonday.Text = "chkMonday";
			// 
			// m_chkSunday
			// 
			this.m_chkSunday.Location = new System.Drawing.Point(32, 88);
			this.m_chkSunday.Name = "m_chkSunday";
			this.m_chkSunday.Size = new System.Drawing.Size(280, 24);
			this.m_chkSunday.TabIndex = 3;
			this.m_chkSunday.Text = "chkSunday";
			// 
			// m_lblDays
			// 
			this.m_lblDays.Location = new System.Drawing.Point(16, 64);
			this.m_lblDays.Name = "m_lblDays";
			this.m_lblDays.Size = new System.Drawing.Size(392, 19);
			this.m_lblDays.TabIndex = 2;
			this.m_lblDays.Text = "lblDays";
			this.m_lblDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_radScheduleFixed
			// 
			this.m_radScheduleFixed.Location = new System.Drawing.Point(16, 8);
			this.m_radScheduleFixed.Name = "m_radScheduleFixed";
			this.m_radScheduleFixed.Size = new System.Drawing.Size(208, 24);
			this.m_radScheduleFixed.TabIndex = 0;
			this.m_radScheduleFixed.Text = "radScheduleFixed";
			this.m_radScheduleFixed.CheckedChanged += new System.EventHandler(this.m_radScheduleFixed_CheckedChanged);
			// 
			// m_radScheduleCustom
			// 
			this.m_radScheduleCustom.Location = new System.Drawing.Point(232, 8);
			this.m_radScheduleCustom.Name = "m_radScheduleCustom";
			this.m_radScheduleCustom.Size = new System.Drawing.Size(208, 24);
			this.m_radScheduleCustom.TabIndex = 1;
			this.m_radScheduleCustom.Text = "radScheduleCustom";
			this.m_radScheduleCustom.CheckedChanged += new System.EventHandler(this.m_radScheduleCustom_CheckedChanged);
			// 
			// ExternalSCLMappingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(490, 417);
			this.Controls.Add(this.m_maintabcontrol);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExternalSCLMappingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ExternalSCLMappingForm";
			this.Load += new System.EventHandler(this.ExternalSCLMappingForm_Load);
			this.m_maintabcontrol.ResumeLayout(false);
			this.m_tabGeneral.ResumeLayout(false);
			this.m_tabDetails.ResumeLayout(false);
			this.m_tabSchedule.ResumeLayout(false);
			this.m_panelScheduleCustom.ResumeLayout(false);
			this.m_panelScheduleFixed.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		/// <summary>
		/// Selected header; it is null until the caller sets it or OK builds one.
		/// </summary>
		public CHeaderItem HeaderItem
		{
			get
			{
				return m_selheaderitem;
			}
			set
			{
				m_selheaderitem = value;
			}
		}
		public CMatchTypeItem MatchTypeItem
		{
			get
			{
				return m_selmatchtypeitem;
			}
			set
			{
				m_selmatchtypeitem = value;
			}
		}
		public COperationItem OperationItem
		{
			get
			{
				return m_seloperationitem;
			}
			set
			{
				m_seloperationitem = value;
			}
		}
		public CSCLItem SCLItem
		{
			get
			{
				return m_selsclitem;
			}
			set
			{
				m_selsclitem = value;
			}
		}

		public string ExternalPath
		{
			get
			{
				return m_externalpath;
			}
			set
			{
				m_externalpath = value;
			}
		}

		/// <summary>
		/// Raw mask; values other than the three known ones fall back to index 0 in Load.
		/// </summary>
		public uint AdvScheduleMask
		{
			get
			{
				return m_mask;
			}
			set
			{
				m_mask = value;
			}
		}
		#endregion

		#region UI events
		#region General
		private void ExternalSCLMappingForm_Load(object sender, System.EventArgs e)
		{
			// Runs each time the form is shown; the call order below matters, because each handler
			// call depends on the selections made before it.
			this.Text = Res["Title"].Value;

			// Set Resources text
			WDBUIHlps.UI.Helpers.ResourceHelpers.SetTextFromResource(this.Res, this.Controls);

			m_custSchedule.TextFriday = Res["chkFriday"].Value;
			m_custSchedule.TextMonday = Res["chkMonday"].Value;
			m_custSchedule.TextSaturday = Res["chkSaturday"].Value;
			m_custSchedule.TextSunday = Res["chkSunday"].Value;
			m_custSchedule.TextThursday = Res["chkThursday"].Value;
			m_custSchedule.TextTuesday = Res["chkTuesday"].Value;
			m_custSchedule.TextWednesday = Res["chkWednesday"].Value;

			// Set differently than typical: if selected item from one of DB's header set selecteditem of combobox
			// otherwise the text is based on combobox entries
			if (this.HeaderItem != null)
			{
				// A stored header that is not in the list, such as a custom header name, falls
				// through and is shown as free text instead.
				bool foundheader = false;
				foreach (CHeaderItem item in m_cmbHeader.Items) 
				{
					if(item.Header == this.HeaderItem.Header)
					{
						// we found the item
						m_cmbHeader.SelectedItem = item;
						foundheader = true;
						break; 
					}
				}
				// The text is set without selecting an item, so SelectedItem stays null and OK
				// later treats it as a typed header.
				if (!foundheader)
					m_cmbHeader.Text = HeaderItem.Header;
			}

			// Set forced enabling or disabling of matchtype based on header selection
			m_cmbHeader_Leave(null, null);

			// Set proper matchtype
			if(this.MatchTypeItem != null)
			{
				// This runs after m_cmbHeader_Leave, so a stored match type replaces the index 0
				// that a list header forces. Both the condition type and the Exception value must
				// match.
				foreach (CMatchTypeItem item in m_cmbMatchType.Items) 
				{
					if (item.WDBCondType == MatchTypeItem.WDBCondType && item.Exception == MatchTypeItem.Exception)
					{
						m_cmbMatchType.SelectedItem = item;
						break; 
					}
				}
			}

			// Set proper operation
			if(this.OperationItem != null)
			{
				// The operation is selected before the SCL value, because the SCL list contents
				// depend on it.
				foreach (COperationItem item in m_cmbOperation.Items) 
				{
					if (item.WDBOperationType == OperationItem.WDBOperationType)
					{
						m_cmbOperation.SelectedItem = item;
						break; 
					}
				}
			}

			// Set enabling or disabling of SCL change settings based on Operation selection
			m_cmbOperation_SelectedIndexChanged(null, null);

			// Set proper scl change value
			if(this.SCLItem != null)
			{
				// Whitelisted, blacklisted and 0 exist in the list only when the operation is
				// index 2. A stored SCLID of that kind is found only after the handler call above
				// has extended the list.
				foreach (CSCLItem item in m_cmbSCLChange.Items) 
				{
					if (item.SCLID == SCLItem.SCLID)
					{
						m_cmbSCLChange.SelectedItem = item;
						break; 
					}
				}
			}

			// The browse box is read-only, so a path can only come from this property or from
			// m_btnBrowse_Click.
			m_txtExternalPath.Text = this.ExternalPath;

			// Add resource strings
			m_cmbHourType.Items.Add(Res["txtBox1x"].Value);
			// These three entries must stay in this order, because the switch below and the one in
			// m_btnOK_Click use their indexes.
			m_cmbHourType.Items.Add(Res["txtBox2x"].Value);
			m_cmbHourType.Items.Add(Res["txtBox4x"].Value);

			// Example: a mask of 0x50000000 selects index 1. Any unrecognised mask, including 0,
			// selects index 0, so OK then saves 0x10000000.
			switch (this.AdvScheduleMask)
			{
				case 0x10000000u:
					m_cmbHourType.SelectedIndex = 0;
					break;
				case 0x50000000u:
					m_cmbHourType.SelectedIndex = 1;
					break;
				case 0xF0000000u:
					m_cmbHourType.SelectedIndex = 2;
					break;
				default:
					m_cmbHourType.SelectedIndex = 0;
					break;
			}

			// Shows the panel that matches the radio button the caller checked; if neither is
			// checked, both panels stay hidden.
			m_radScheduleFixed_CheckedChanged(null, null);
		}

		/// <summary>
		/// Each failed check switches to the relevant tab, may show an error and returns with the
		/// dialog still open. Properties change only after every check passes.
		/// </summary>
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// Do appropriate validations
			// Make sure path is not empty
			this.m_txtExternalPath.Text = this.m_txtExternalPath.Text.Trim();
			// The path is trimmed before this check, so a path made only of spaces counts as
			// empty. The Browse dialog then opens at once.
			if (this.m_txtExternalPath.Text == string.Empty)
			{
				m_maintabcontrol.SelectedTab = this.m_tabGeneral;
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorPathEmpty"].Value);
				m_btnBrowse_Click(null, null);
				return;
			}
			// Make sure the file exits
			if (!File.Exists(this.m_txtExternalPath.Text))
			{
				m_maintabcontrol.SelectedTab = this.m_tabGeneral;
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorPathNoExist"].Value);
				m_btnBrowse_Click(null, null);
				return;
			}
			// Make sure it is a file
			if (Directory.Exists(this.m_txtExternalPath.Text))
			{
				m_maintabcontrol.SelectedTab = this.m_tabGeneral;
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorPathFolder"].Value);
				m_btnBrowse_Click(null, null);
				return;
			}

			// Make sure at least one day is set
			if (m_radScheduleFixed.Checked)
			{
				// In fixed mode at least one of the seven day boxes must be checked; the
				// read-every value is not checked here.
				if (!this.m_chkSunday.Checked &&
					!this.m_chkMonday.Checked &&
					!this.m_chkTuesday.Checked &&
					!this.m_chkWednesday.Checked &&
					!this.m_chkThursday.Checked &&
					!this.m_chkFriday.Checked &&
					!this.m_chkSaturday.Checked)
				{
					m_maintabcontrol.SelectedTab = this.m_tabSchedule;
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorScheduleFixed"].Value);
					return;
				}	
			}
			else
			{
				// In custom mode the schedule grid must have at least one hour selected.
				if (m_custSchedule.SelectionCountHours() <= 0)
				{
					m_maintabcontrol.SelectedTab = this.m_tabSchedule;
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorScheduleCustom"].Value);
					return;
				}	
			}

			// Validate header as a expression header - set it to user entered header if header is not selected from list
			if (m_cmbHeader.SelectedItem == null) 
			{
				string headerText = m_cmbHeader.Text;
				// Only free-typed headers are checked here; the helper may rewrite headerText
				// through the ref, and on failure focus returns to the combo with no message from
				// this method.
				if(!DBMan.ValidateTextData("::HDRLIST::", ref headerText))
				{
					m_maintabcontrol.SelectedTab = this.m_tabGeneral;
					m_cmbHeader.Focus();
					return;
				}

				// Writes back only when the helper changed the text.
				if (m_cmbHeader.Text.CompareTo(headerText) != 0)
					m_cmbHeader.Text = headerText;
			}

			// A typed header becomes a new single-argument CHeaderItem; a list selection is stored
			// as the list object itself.
			this.HeaderItem = m_cmbHeader.SelectedItem == null ? new CHeaderItem(m_cmbHeader.Text) : m_cmbHeader.SelectedItem as CHeaderItem;
			this.MatchTypeItem = m_cmbMatchType.SelectedItem as CMatchTypeItem;
			this.OperationItem = m_cmbOperation.SelectedItem as COperationItem;
			this.SCLItem = m_cmbSCLChange.SelectedItem as CSCLItem;
			this.ExternalPath = this.m_txtExternalPath.Text;

			// The inverse of the switch in Load; the default leaves the mask unchanged, though the
			// list always has an item selected after Load.
			switch (m_cmbHourType.SelectedIndex)
			{
				case 0:
					this.AdvScheduleMask = 0x10000000u;
					break;
				case 1:
					this.AdvScheduleMask = 0x50000000u;
					break;
				case 2:
					this.AdvScheduleMask = 0xF0000000u;
					break;
				default:
					break;
			}

			// DialogResult is set before Close so the caller of ShowDialog receives OK.
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			// The Cancel button also closes through its DialogResult property and through
			// CancelButton on Escape; this sets the same result directly.
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Keeps the SCL list in step with the operation. With index 2 the list holds twelve
		/// entries: whitelisted, 0, 1 to 9, blacklisted. Otherwise it holds only 1 to 9. The counts
		/// 9 and 12 identify which form the list is in, so any other count leaves it unchanged.
		/// </summary>
		private void m_cmbOperation_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CSCLItem selItem = m_cmbSCLChange.SelectedItem as CSCLItem;
			if (m_cmbOperation.SelectedIndex == 2) // operation is SetVal, so we should allow blackisting/whitelisting
			{
				// The insert order is needed: "0" goes to position 0 first, then whitelisted is
				// inserted ahead of it, giving whitelisted, 0, 1 ... 9.
				if (m_cmbSCLChange.Items.Count == 9)
				{
					// start item
					m_cmbSCLChange.Items.Insert(0, new CSCLItem("0", 0));
					m_cmbSCLChange.Items.Insert(0, new CSCLItem(this.Res["strWhitelisted"].Value, WDBCONST.SCL_WHITELISTED));
					//end item
					m_cmbSCLChange.Items.Add(new CSCLItem(this.Res["strBlacklisted"].Value, WDBCONST.SCL_BLACKLISTED));
				}
			}
			else
			{
				// Removes blacklisted at the end first, while index 11 is still valid, then
				// removes the two leading entries.
				if (m_cmbSCLChange.Items.Count == 12) // blacklisting/whitelisting was allowed but now not
				{
					m_cmbSCLChange.Items.RemoveAt(11);
					m_cmbSCLChange.Items.RemoveAt(0);
					m_cmbSCLChange.Items.RemoveAt(0);
				}
			}
			// Restores the earlier selection by reference; if it was one of the removed entries,
			// the combo has no selection and the next check picks index 0.
			if (selItem != null)
				m_cmbSCLChange.SelectedItem = selItem;

			// If we still didn't have a proper selection, set first in list as selected
			if (m_cmbSCLChange.SelectedItem == null)
				m_cmbSCLChange.SelectedIndex = 0;
		}

		/// <summary>
		/// A typed header (null item) or an Expression item allows any match type; every other list
		/// item locks the match type to index 0.
		/// </summary>
		private void m_cmbHeader_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CHeaderItem selectedHeaderItem = m_cmbHeader.SelectedItem as CHeaderItem;
			// if user entered text or selected expression, lift restriction
			if (selectedHeaderItem == null || selectedHeaderItem.HeaderType == HeaderType.Expression)
			{
				m_cmbMatchType.Enabled = true;
			}
			else // typed header
			{
				m_cmbMatchType.Enabled = false;
				m_cmbMatchType.SelectedIndex = 0;
			}
		}

		private void m_cmbHeader_Leave(object sender, System.EventArgs e)
		{
			// Also runs from Load with null arguments, so it works from the combo's text alone.
			string headerText = m_cmbHeader.Text.Trim();

			// If text is empty set text as 'Subject'
			if (headerText == string.Empty)
				m_cmbHeader.Text = headerText = "Subject";

			// Check if the typed text matches a list item, and if so select it
			foreach (CHeaderItem item in m_cmbHeader.Items) 
			{
				// The comparison ignores case, so typing "subject" selects the Subject item; the
				// item's own selection change then updates the match-type lock.
				if (string.Compare(headerText, item.Display, true) == 0)
				{
					// Returns early, because selecting the item already raised
					// SelectedIndexChanged.
					m_cmbHeader.SelectedItem = item;	// select member in typed
					return;
				}
			}

			// set typed text to be uppercase
			m_cmbHeader.Text = headerText.ToUpper();
			// invoke method for determining if match type is enabled
			this.m_cmbHeader_SelectedIndexChanged(null, null);
									
		}
		#endregion

		#region HelperMethods
		/// <summary>
		/// Returns a UNC path for a file on a mapped drive. It returns the input unchanged when the
		/// API reports ERROR_NOT_CONNECTED, and an empty string on any other failure.
		/// </summary>
		private String GetUNCPath(String sLocal)
		{
			UNIVERSAL_NAME_INFO ObjectInfo;
			ObjectInfo = new UNIVERSAL_NAME_INFO();

			IntPtr IntPtrStruct = IntPtr.Zero;
			string sUNC = string.Empty;
			// dwSize starts at 0, so the first call only asks how large a buffer is needed.
			int dwSize = 0;
            
			// Get the buffer size
			int nReturn = WNetGetUniversalName(sLocal, UNIVERSAL_NAME_INFO_LEVEL, ref ObjectInfo, ref dwSize);

			// If it fails with a more_data return code
			if(nReturn == ERROR_MORE_DATA)
			{
				// Any exception here is discarded and sUNC stays empty, which m_btnBrowse_Click
				// reports as a failed conversion. The finally block still frees the buffer.
				try
				{
					// Allocate memory
					IntPtrStruct = Marshal.AllocHGlobal(dwSize);

					// Get the UNC path
					nReturn = WNetGetUniversalName(sLocal,UNIVERSAL_NAME_INFO_LEVEL, IntPtrStruct, ref dwSize);

					// A second call with the allocated buffer of dwSize bytes fills in the
					// structure and the string data that follows it.
					if(nReturn == NO_ERROR)
					{
						// Marshal the returned struct to an OBJECT_INFO struct
						ObjectInfo = (UNIVERSAL_NAME_INFO) Marshal.PtrToStructure(IntPtrStruct, typeof(UNIVERSAL_NAME_INFO));
						// Reads the string through the pointer stored at the start of the buffer,
						// so the copy must be made before the buffer is freed.
						sUNC = ObjectInfo.lpUniversalName;
					}
				}
				catch(Exception)
				{
				}
				finally
				{
					// Always destroy data
					if (IntPtrStruct != IntPtr.Zero)
						Marshal.FreeHGlobal(IntPtrStruct);
				}
			}
			else if(nReturn == ERROR_NOT_CONNECTED)
				sUNC = sLocal;

			// An empty result means failure for every caller in this class.
			return sUNC;
		}

		/// <summary>
		/// This overload is used only for the size query, passing a structure by ref.
		/// </summary>
		[DllImport("mpr.dll", CharSet=CharSet.Unicode)] 
		private static extern int WNetGetUniversalName(string sLocal, int dwLevel, ref UNIVERSAL_NAME_INFO Buffer, ref int cbSize);

		/// <summary>
		/// This overload takes a raw buffer, because the data returned is larger than the managed
		/// structure.
		/// </summary>
		[DllImport("mpr", CharSet=CharSet.Unicode)]
		private static extern int WNetGetUniversalName(string sLocal, int dwLevel, IntPtr Buffer, ref int cbSize);

		/// <summary>
		/// Matches the native layout, which holds a single string pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
			private struct UNIVERSAL_NAME_INFO
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpUniversalName;
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Repeats the file dialog until the user cancels or picks a file that has a usable UNC
		/// form. Cancelling leaves the current path unchanged.
		/// </summary>
		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
			using(OpenFileDialog ofd = new OpenFileDialog())
			{
				string correctedPath = string.Empty;
				// set filter and filepath
				ofd.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*||";
				// Starts the dialog on the current file only when it still exists.
				if (File.Exists(this.m_txtExternalPath.Text))
					ofd.FileName = this.m_txtExternalPath.Text;

				while(true)
				{
					// show dialog
					if (ofd.ShowDialog() != DialogResult.OK)
						return;

					// check if file is in UNC, if so no conversion is needed
					if (ofd.FileName.StartsWith(@"\\") == true)
					{
						// A path that already begins with two backslashes is taken as it is.
						correctedPath = ofd.FileName;
						break;
					}

					// conversion of mapped drive to UNC needed
					correctedPath = GetUNCPath(ofd.FileName);
					// valid UNC must be non-empty string
					if (correctedPath != string.Empty)
						break;

					// The conversion failed, so the loop reopens the dialog after the message.
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(this.Res["errorPathUNC"].Value);
				}

				// Reached only through a break, so the box never receives an empty path from here.
				this.m_txtExternalPath.Text = correctedPath;
			}
		}
		#endregion
		#region Schedule
		private void m_radScheduleFixed_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each panel is shown and enabled only while its own radio button is checked; Load
			// calls this with null arguments.
			this.m_panelScheduleFixed.Enabled = this.m_panelScheduleFixed.Visible = this.m_radScheduleFixed.Checked;
			this.m_panelScheduleCustom.Enabled = this.m_panelScheduleCustom.Visible = this.m_radScheduleCustom.Checked;
		}

		private void m_radScheduleCustom_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio buttons share one handler, because either change affects both panels.
			this.m_radScheduleFixed_CheckedChanged(sender, e);
		}
		#endregion
		#endregion	
	}
	
}
