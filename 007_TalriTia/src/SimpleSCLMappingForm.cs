/*
 * Implements a modal dialog that edits one simple rule: a header or pseudo-header, a match type,
 * an operation and an SCL value, plus either a text expression or an IP specification. Load reads
 * the values held in HdrItem, MatchTypeItem, OperationItem, SCLItem, Value and AddressEntry,
 * pushes them into the controls, and then calls the change handlers directly so that visibility
 * and enabled state match the loaded data. The OK handler validates the input, writes the result
 * back into those same properties, and closes with DialogResult.OK. Almost every handler ends in
 * UpdateDescription, which rebuilds the read-only description text from the current selections.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using wdbnet20;
using peltatix;

namespace TalriTia
{
	/// <summary>
	/// Holds no rule state apart from the public properties and fields, which serve as both input
	/// before Load and output after OK.
	/// </summary>
	public class SimpleSCLMappingForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each handler wraps one text box, and the code treats a null IP from a handler as a
		/// missing or invalid address.
		/// </summary>
		private WDBUIHlps.Controls.IPTextBoxHandler m_iphandler_address;
		private WDBUIHlps.Controls.IPTextBoxHandler m_iphandler_subnet;
		private WDBUIHlps.Controls.IPTextBoxHandler m_iphandler_range;

		/// <summary>
		/// Lazily cached resource section: the first access, from the constructor, looks up the
		/// "SimpleSCLMappingForm" section, and later accesses reuse it.
		/// </summary>
		WDBUIHlps.Data.IniSection m_res;
		public WDBUIHlps.Data.IniSection Res 
		{ 
			get 
			{
				if ( m_res == null )
				{
					m_res = WDBUIHlps.Data.IniConfig.FormStrings["SimpleSCLMappingForm"];
				}
				return m_res;
			}
		}

        // Setting for external object
        public string m_value = string.Empty;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label m_lblExpressionContains;
        private System.Windows.Forms.Label m_lblHeader;
        private System.Windows.Forms.Button m_btnAdvanced;
        private System.Windows.Forms.Label m_lblMatchType;
        private System.Windows.Forms.Label m_lblSCLChange;
        private System.Windows.Forms.Label m_lblOperation;
        private System.Windows.Forms.Label m_lblExpressionExact;
        private System.Windows.Forms.Label m_lblExpressionStartsWith;
        private System.Windows.Forms.Label m_lblDescription;
        private System.Windows.Forms.ComboBox m_cmbMatchType;
        private System.Windows.Forms.ComboBox m_cmbHeader;
        private System.Windows.Forms.TextBox m_txtExpression;
        private System.Windows.Forms.ComboBox m_cmbOperation;
        private System.Windows.Forms.ComboBox m_cmbSCLChange;
        private System.Windows.Forms.TextBox m_txtDescription;
        private System.Windows.Forms.Panel m_panelMatch;
        private System.Windows.Forms.TextBox m_txtIPAddress;
        private System.Windows.Forms.RadioButton m_radIPSingle;
        private System.Windows.Forms.Label m_lblIPAddress;
        private System.Windows.Forms.RadioButton m_radIPGroup;
        private System.Windows.Forms.Label m_lblSubnet;
        private System.Windows.Forms.TextBox m_txtSubnet;
        private System.Windows.Forms.Panel m_panelIP;
        private System.Windows.Forms.Label m_lblAddressMatch;
        private System.Windows.Forms.Label m_lblFilenameMatch;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage m_tabGeneral;
        private System.Windows.Forms.TabPage m_tabDetails;
        private System.Windows.Forms.Label m_lblAdminNote;
        /// <summary>
        /// These three detail boxes are public, unlike the other controls, so code outside the form
        /// can fill or read them; nothing in this form assigns their text.
        /// </summary>
        public System.Windows.Forms.TextBox m_txtLastModified;
        public System.Windows.Forms.TextBox m_txtCreationDate;
        private System.Windows.Forms.Label m_lblLastModified;
        private System.Windows.Forms.Label m_lblCreationDate;
        public System.Windows.Forms.TextBox m_txtComment;
        private System.Windows.Forms.RadioButton m_radIPRange;
        private System.Windows.Forms.TextBox m_txtRange;
        private System.Windows.Forms.Label m_lblEnd;

        private wdbnet20.IWDBRec m_dbrec;
        public wdbnet20.IWDBRec DBRec
        {
            get { return m_dbrec; }
            set
            {
                m_dbrec = value;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because every later step fills or moves controls that
        /// it creates.
        /// </summary>
        public SimpleSCLMappingForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The first six entries are pseudo-headers whose tokens and types (IP, Address,
            // SpecialExpression, Filename) drive panel and label switching; the rest use the
            // one-argument constructor.
            this.m_cmbHeader.Items.AddRange(
                new object[] {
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
					new CHeaderItem("Will-Retry-Until"),
                });

			// Adds nine items, "1" to "9"; m_cmbOperation_SelectedIndexChanged relies on this
			// count of 9 to decide whether the extra Set-value entries are present.
			for ( int i = 1; i < 10; i++ )
			{
				m_cmbSCLChange.Items.Add(new CSCLItem(i.ToString(),i));
			}

			// Other code hard-codes these positions: 0 is contains, 1 is empty (no expression), 2
			// is exact and 3 is starts-with, so reordering the entries breaks the handlers.
			this.m_cmbMatchType.Items.AddRange(
				new object[] {
							     new CMatchTypeItem(Res["matchContains"].Value,  WDBCondType.eWDB_PCONTAINS, "::ANYHDR::"),
							     new CMatchTypeItem(Res["matchEmpty"].Value,  WDBCondType.eWDB_PEQUAL, null, true, WDBCondType.eWDB_PEXISTS),
							     new CMatchTypeItem(Res["matchExact"].Value,  WDBCondType.eWDB_PEQUAL, "::ONEPHRASE::"),
							     new CMatchTypeItem(Res["matchStartsWith"].Value, WDBCondType.eWDB_PMATCH, "::ONEPHRASE::"),
							 });
			// Setting SelectedIndex fires the match-type handler; the operation combo is still
			// empty at this point, so UpdateDescription only clears the description.
			m_cmbMatchType.SelectedIndex = 0;

			this.m_cmbOperation.Items.AddRange(
				new object[] {
							     new COperationItem(Res["operDecrementBy"].Value,  WDBOperationType.eWDB_OP_DECRBY),
							     new COperationItem(Res["operIncrementBy"].Value,  WDBOperationType.eWDB_OP_INCRBY),
							     new COperationItem(Res["operSetVal"].Value,  WDBOperationType.eWDB_OP_SETVAL)
							 });
			// Index 2 is set-value, and the resulting handler call grows the SCL list from 9 to 12
			// entries and selects index 0, the whitelisted entry, because nothing was selected
			// before.
			m_cmbOperation.SelectedIndex = 2;

			m_iphandler_address = new WDBUIHlps.Controls.IPTextBoxHandler(m_txtIPAddress);
			m_iphandler_subnet = new WDBUIHlps.Controls.IPTextBoxHandler(m_txtSubnet);
			m_iphandler_range = new WDBUIHlps.Controls.IPTextBoxHandler(m_txtRange);
	
			
			// These three hooks are added here rather than in InitializeComponent, and each one
			// refreshes the description as an address is typed.
			m_txtRange.TextChanged += new EventHandler(m_txtRange_TextChanged);
			m_txtSubnet.TextChanged += new EventHandler(m_txtSubnet_TextChanged);
			m_txtIPAddress.TextChanged += new EventHandler(m_txtIPAddress_TextChanged);

			// Single-address mode is the designer default, so the subnet row is shown but
			// disabled.
			m_lblSubnet.Visible = true;
			m_lblSubnet.Enabled = false;
			m_txtSubnet.Visible = true;
			m_txtSubnet.Enabled = false;

			// The end-of-range label and box are moved into the subnet row's slot, so only one of
			// the two pairs ever occupies that position.
			m_lblEnd.Size = m_lblSubnet.Size;
			m_lblEnd.Location = m_lblSubnet.Location;
			m_lblEnd.Visible = false;
			m_lblEnd.Enabled = false;

			m_txtRange.Size = m_txtSubnet.Size;
			m_txtRange.Location = m_txtSubnet.Location;
			m_txtRange.Visible = false;
			m_txtRange.Enabled = false;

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
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_cmbMatchType = new System.Windows.Forms.ComboBox();
            this.m_lblExpressionContains = new System.Windows.Forms.Label();
            this.m_lblHeader = new System.Windows.Forms.Label();
            this.m_cmbHeader = new System.Windows.Forms.ComboBox();
            this.m_btnAdvanced = new System.Windows.Forms.Button();
            this.m_txtExpression = new System.Windows.Forms.TextBox();
            this.m_lblMatchType = new System.Windows.Forms.Label();
            this.m_lblSCLChange = new System.Windows.Forms.Label();
            this.m_lblOperation = new System.Windows.Forms.Label();
            this.m_cmbOperation = new System.Windows.Forms.ComboBox();
            this.m_cmbSCLChange = new System.Windows.Forms.ComboBox();
            this.m_lblExpressionExact = new System.Windows.Forms.Label();
            this.m_lblExpressionStartsWith = new System.Windows.Forms.Label();
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_txtDescription = new System.Windows.Forms.TextBox();
            this.m_panelMatch = new System.Windows.Forms.Panel();
            this.m_lblAddressMatch = new System.Windows.Forms.Label();
            this.m_lblFilenameMatch = new System.Windows.Forms.Label();
            this.m_txtIPAddress = new System.Windows.Forms.TextBox();
            this.m_radIPSingle = new System.Windows.Forms.RadioButton();
            this.m_lblIPAddress = new System.Windows.Forms.Label();
            this.m_radIPGroup = new System.Windows.Forms.RadioButton();
            this.m_lblSubnet = new System.Windows.Forms.Label();
            this.m_txtSubnet = new System.Windows.Forms.TextBox();
            this.m_panelIP = new System.Windows.Forms.Panel();
            this.m_radIPRange = new System.Windows.Forms.RadioButton();
            this.m_lblEnd = new System.Windows.Forms.Label();
            this.m_txtRange = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.m_tabGeneral = new System.Windows.Forms.TabPage();
            this.m_tabDetails = new System.Windows.Forms.TabPage();
            this.m_txtComment = new System.Windows.Forms.TextBox();
            this.m_lblAdminNote = new System.Windows.Forms.Label();
            this.m_txtLastModified = new System.Windows.Forms.TextBox();
            this.m_txtCreationDate = new System.Windows.Forms.TextBox();
            this.m_lblLastModified = new System.Windows.Forms.Label();
            this.m_lblCreationDate = new System.Windows.Forms.Label();
            this.m_panelMatch.SuspendLayout();
            this.m_panelIP.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.m_tabGeneral.SuspendLayout();
            this.m_tabDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnOK
            // 
            this.m_btnOK.Location = new System.Drawing.Point(320, 384);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnOK.TabIndex = 12;
            this.m_btnOK.Text = "btnOK";
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(400, 384);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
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
            this.m_cmbMatchType.SelectedIndexChanged += new System.EventHandler(this.m_cmbMatchType_SelectedIndexChanged);
            // 
            // m_lblExpressionContains
            // 
            this.m_lblExpressionContains.Location = new System.Drawing.Point(8, 8);
            this.m_lblExpressionContains.Name = "m_lblExpressionContains";
            this.m_lblExpressionContains.Size = new System.Drawing.Size(424, 40);
            this.m_lblExpressionContains.TabIndex = 0;
            this.m_lblExpressionContains.Text = "lblExpressionContains";
            this.m_lblExpressionContains.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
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
            // m_btnAdvanced
            // 
            this.m_btnAdvanced.Location = new System.Drawing.Point(328, 80);
            this.m_btnAdvanced.Name = "m_btnAdvanced";
            this.m_btnAdvanced.Size = new System.Drawing.Size(104, 23);
            this.m_btnAdvanced.TabIndex = 5;
            this.m_btnAdvanced.Text = "btnAdvanced";
            this.m_btnAdvanced.Click += new System.EventHandler(this.m_btnAdvanced_Click);
            // 
            // m_txtExpression
            // 
            this.m_txtExpression.Location = new System.Drawing.Point(8, 52);
            this.m_txtExpression.Name = "m_txtExpression";
            this.m_txtExpression.Size = new System.Drawing.Size(424, 20);
            this.m_txtExpression.TabIndex = 4;
            this.m_txtExpression.TextChanged += new System.EventHandler(this.m_txtExpression_TextChanged);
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
            this.m_cmbSCLChange.SelectedIndexChanged += new System.EventHandler(this.m_cmbSCLChange_SelectedIndexChanged);
            // 
            // m_lblExpressionExact
            // 
            this.m_lblExpressionExact.Location = new System.Drawing.Point(8, 8);
            this.m_lblExpressionExact.Name = "m_lblExpressionExact";
            this.m_lblExpressionExact.Size = new System.Drawing.Size(424, 40);
            this.m_lblExpressionExact.TabIndex = 2;
            this.m_lblExpressionExact.Text = "lblExpressionExact";
            this.m_lblExpressionExact.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // m_lblExpressionStartsWith
            // 
            this.m_lblExpressionStartsWith.Location = new System.Drawing.Point(8, 8);
            this.m_lblExpressionStartsWith.Name = "m_lblExpressionStartsWith";
            this.m_lblExpressionStartsWith.Size = new System.Drawing.Size(424, 40);
            this.m_lblExpressionStartsWith.TabIndex = 1;
            this.m_lblExpressionStartsWith.Text = "lblExpressionStartsWith";
            this.m_lblExpressionStartsWith.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.Location = new System.Drawing.Point(16, 248);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(424, 19);
            this.m_lblDescription.TabIndex = 10;
            this.m_lblDescription.Text = "lblDescription";
            this.m_lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_txtDescription
            // 
            this.m_txtDescription.Location = new System.Drawing.Point(16, 272);
            this.m_txtDescription.Multiline = true;
            this.m_txtDescription.Name = "m_txtDescription";
            this.m_txtDescription.ReadOnly = true;
            this.m_txtDescription.Size = new System.Drawing.Size(424, 56);
            this.m_txtDescription.TabIndex = 11;
            // 
            // m_panelMatch
            // 
            this.m_panelMatch.Controls.Add(this.m_lblExpressionContains);
            this.m_panelMatch.Controls.Add(this.m_lblExpressionExact);
            this.m_panelMatch.Controls.Add(this.m_lblExpressionStartsWith);
            this.m_panelMatch.Controls.Add(this.m_btnAdvanced);
            this.m_panelMatch.Controls.Add(this.m_txtExpression);
            this.m_panelMatch.Controls.Add(this.m_lblAddressMatch);
            this.m_panelMatch.Controls.Add(this.m_lblFilenameMatch);
            this.m_panelMatch.Location = new System.Drawing.Point(8, 104);
            this.m_panelMatch.Name = "m_panelMatch";
            this.m_panelMatch.Size = new System.Drawing.Size(448, 112);
            this.m_panelMatch.TabIndex = 9;
            // 
            // m_lblAddressMatch
            // 
            this.m_lblAddressMatch.Location = new System.Drawing.Point(8, 8);
            this.m_lblAddressMatch.Name = "m_lblAddressMatch";
            this.m_lblAddressMatch.Size = new System.Drawing.Size(424, 40);
            this.m_lblAddressMatch.TabIndex = 0;
            this.m_lblAddressMatch.Text = "lblAddressMatch";
            this.m_lblAddressMatch.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // m_lblFilenameMatch
            // 
            this.m_lblFilenameMatch.Location = new System.Drawing.Point(8, 8);
            this.m_lblFilenameMatch.Name = "m_lblFilenameMatch";
            this.m_lblFilenameMatch.Size = new System.Drawing.Size(424, 40);
            this.m_lblFilenameMatch.TabIndex = 0;
            this.m_lblFilenameMatch.Text = "lblFilenameMatch";
            this.m_lblFilenameMatch.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // m_txtIPAddress
            // 
            this.m_txtIPAddress.Location = new System.Drawing.Point(160, 50);
            this.m_txtIPAddress.Name = "m_txtIPAddress";
            this.m_txtIPAddress.Size = new System.Drawing.Size(152, 20);
            this.m_txtIPAddress.TabIndex = 4;
            // 
            // m_radIPSingle
            // 
            this.m_radIPSingle.Checked = true;
            this.m_radIPSingle.Location = new System.Drawing.Point(24, 8);
            this.m_radIPSingle.Name = "m_radIPSingle";
            this.m_radIPSingle.Size = new System.Drawing.Size(130, 24);
            this.m_radIPSingle.TabIndex = 0;
            this.m_radIPSingle.TabStop = true;
            this.m_radIPSingle.Text = "radIPSingle";
            this.m_radIPSingle.CheckedChanged += new System.EventHandler(this.m_radIPSingle_CheckedChanged);
            // 
            // m_lblIPAddress
            // 
            this.m_lblIPAddress.Location = new System.Drawing.Point(8, 48);
            this.m_lblIPAddress.Name = "m_lblIPAddress";
            this.m_lblIPAddress.Size = new System.Drawing.Size(144, 23);
            this.m_lblIPAddress.TabIndex = 3;
            this.m_lblIPAddress.Text = "lblIPAddress";
            this.m_lblIPAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_radIPGroup
            // 
            this.m_radIPGroup.Location = new System.Drawing.Point(167, 8);
            this.m_radIPGroup.Name = "m_radIPGroup";
            this.m_radIPGroup.Size = new System.Drawing.Size(130, 24);
            this.m_radIPGroup.TabIndex = 1;
            this.m_radIPGroup.Text = "radIPGroup";
            this.m_radIPGroup.CheckedChanged += new System.EventHandler(this.m_radIPGroup_CheckedChanged);
            // 
            // m_lblSubnet
            // 
            this.m_lblSubnet.Enabled = false;
            this.m_lblSubnet.Location = new System.Drawing.Point(8, 80);
            this.m_lblSubnet.Name = "m_lblSubnet";
            this.m_lblSubnet.Size = new System.Drawing.Size(144, 23);
            this.m_lblSubnet.TabIndex = 5;
            this.m_lblSubnet.Text = "lblSubnet";
            this.m_lblSubnet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_txtSubnet
            // 
            this.m_txtSubnet.Enabled = false;
            this.m_txtSubnet.Location = new System.Drawing.Point(160, 82);
            this.m_txtSubnet.Name = "m_txtSubnet";
            this.m_txtSubnet.Size = new System.Drawing.Size(152, 20);
            this.m_txtSubnet.TabIndex = 6;
            // 
            // m_panelIP
            // 
            this.m_panelIP.Controls.Add(this.m_radIPSingle);
            this.m_panelIP.Controls.Add(this.m_radIPGroup);
            this.m_panelIP.Controls.Add(this.m_radIPRange);
            this.m_panelIP.Controls.Add(this.m_txtIPAddress);
            this.m_panelIP.Controls.Add(this.m_lblIPAddress);
            this.m_panelIP.Controls.Add(this.m_lblSubnet);
            this.m_panelIP.Controls.Add(this.m_txtSubnet);
            this.m_panelIP.Controls.Add(this.m_lblEnd);
            this.m_panelIP.Controls.Add(this.m_txtRange);
            this.m_panelIP.Location = new System.Drawing.Point(8, 104);
            this.m_panelIP.Name = "m_panelIP";
            this.m_panelIP.Size = new System.Drawing.Size(448, 144);
            this.m_panelIP.TabIndex = 8;
            // 
            // m_radIPRange
            // 
            this.m_radIPRange.Location = new System.Drawing.Point(310, 8);
            this.m_radIPRange.Name = "m_radIPRange";
            this.m_radIPRange.Size = new System.Drawing.Size(130, 24);
            this.m_radIPRange.TabIndex = 2;
            this.m_radIPRange.Text = "radIPRange";
            this.m_radIPRange.UseVisualStyleBackColor = true;
            this.m_radIPRange.CheckedChanged += new System.EventHandler(this.m_radIPRange_CheckedChanged);
            // 
            // m_lblEnd
            // 
            this.m_lblEnd.Enabled = false;
            this.m_lblEnd.Location = new System.Drawing.Point(8, 110);
            this.m_lblEnd.Name = "m_lblEnd";
            this.m_lblEnd.Size = new System.Drawing.Size(144, 23);
            this.m_lblEnd.TabIndex = 7;
            this.m_lblEnd.Text = "lblEnd";
            this.m_lblEnd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_lblEnd.Visible = false;
            // 
            // m_txtRange
            // 
            this.m_txtRange.Enabled = false;
            this.m_txtRange.Location = new System.Drawing.Point(160, 112);
            this.m_txtRange.Name = "m_txtRange";
            this.m_txtRange.Size = new System.Drawing.Size(152, 20);
            this.m_txtRange.TabIndex = 8;
            this.m_txtRange.Visible = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.m_tabGeneral);
            this.tabControl1.Controls.Add(this.m_tabDetails);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(472, 368);
            this.tabControl1.TabIndex = 0;
            // 
            // m_tabGeneral
            // 
            this.m_tabGeneral.Controls.Add(this.m_cmbHeader);
            this.m_tabGeneral.Controls.Add(this.m_lblHeader);
            this.m_tabGeneral.Controls.Add(this.m_cmbMatchType);
            this.m_tabGeneral.Controls.Add(this.m_txtDescription);
            this.m_tabGeneral.Controls.Add(this.m_lblDescription);
            this.m_tabGeneral.Controls.Add(this.m_cmbSCLChange);
            this.m_tabGeneral.Controls.Add(this.m_cmbOperation);
            this.m_tabGeneral.Controls.Add(this.m_lblOperation);
            this.m_tabGeneral.Controls.Add(this.m_lblSCLChange);
            this.m_tabGeneral.Controls.Add(this.m_lblMatchType);
            this.m_tabGeneral.Controls.Add(this.m_panelIP);
            this.m_tabGeneral.Controls.Add(this.m_panelMatch);
            this.m_tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.m_tabGeneral.Name = "m_tabGeneral";
            this.m_tabGeneral.Size = new System.Drawing.Size(464, 342);
            this.m_tabGeneral.TabIndex = 0;
            this.m_tabGeneral.Text = "tabGeneral";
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
            // 
            // m_txtCreationDate
            // 
            this.m_txtCreationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtCreationDate.Location = new System.Drawing.Point(32, 24);
            this.m_txtCreationDate.Name = "m_txtCreationDate";
            this.m_txtCreationDate.ReadOnly = true;
            this.m_txtCreationDate.Size = new System.Drawing.Size(360, 13);
            this.m_txtCreationDate.TabIndex = 1;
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
            // SimpleSCLMappingForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(490, 417);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimpleSCLMappingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SimpleSCLMappingForm";
            this.Load += new System.EventHandler(this.SimpleSCLMappingForm_Load);
            this.m_panelMatch.ResumeLayout(false);
            this.m_panelMatch.PerformLayout();
            this.m_panelIP.ResumeLayout(false);
            this.m_panelIP.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.m_tabGeneral.ResumeLayout(false);
            this.m_tabGeneral.PerformLayout();
            this.m_tabDetails.ResumeLayout(false);
            this.m_tabDetails.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The order matters: the header is set before the match type because the header handler
		/// can force match index 0, and the operation is set before the SCL value because the
		/// operation decides which SCL entries exist.
		/// </summary>
		private void SimpleSCLMappingForm_Load(object sender, System.EventArgs e)
		{
			// Set up param
			this.Text = Res["Title"].Value;
			// Replaces control texts with strings from the form's resource section.
			WDBUIHlps.UI.Helpers.ResourceHelpers.SetTextFromResource(Res,this.Controls);

			// Default full mask, so single-address mode has a subnet value even when no
			// AddressEntry was supplied.
			m_txtSubnet.Text = "255.255.255.255";

			if ( AddressEntry != null )
			{
				m_txtIPAddress.Text = AddressEntry.IP1.ToString();
				if ( AddressEntry.PType == WDBIPPair.eWDB_IP_SUBNET )
				{
					m_txtSubnet.Text = AddressEntry.IP2.ToString();
					if ( CWdbIP.IP2UINT(AddressEntry.IP2) != UInt32.MaxValue )
					{
						m_radIPGroup.Checked = true;
					}
				}
				else if ( AddressEntry.PType == WDBIPPair.eWDB_IP_RANGE )
				{
					m_txtRange.Text = AddressEntry.IP2.ToString();
					// A range whose two ends are equal is shown as a single address.
					if ( CWdbIP.IP2UINT(AddressEntry.IP1) != CWdbIP.IP2UINT(AddressEntry.IP2) )
					{
						m_radIPRange.Checked = true;
					}
				}
			}

			// Called directly because the radio state may not have changed; this syncs the rows,
			// and in single mode it copies the address into the range box.
			m_radIPSingle_CheckedChanged(null,null);


			if ( this.HdrItem != null )
			{
				bool foundheader = false;
				// "::IPRANGE::" is the token OK writes for true ranges, and it is mapped back to
				// the remote-IP entry so the combo lookup below finds it.
				if ( HdrItem.Header.CompareTo("::IPRANGE::") == 0 )
				{
					this.HdrItem = new CHeaderItem("<Remote IP>", "::IP::", HeaderType.IP);
				}
				foreach ( CHeaderItem item in m_cmbHeader.Items )
				{
					if ( item.Header == HdrItem.Header )
					{
						m_cmbHeader.SelectedItem = item;
						foundheader = true;
						break;
					}
				}
				if ( !foundheader )
				{
					// A header that is not in the list is shown as free text.
					m_cmbHeader.Text = HdrItem.Header;
				}
			}
			// Normalises the header text and selects the matching entry, which in turn updates the
			// panels.
			m_cmbHeader_Leave(null,null);

			if ( MatchTypeItem != null )
			{
				if ( this.MatchTypeItem.WDBCondType == WDBCondType.eWDB_PNOTMATCH )
				{
					// Since range does not exist in the cutdown app
					// replace with a contains before display.
					this.MatchTypeItem = new CMatchTypeItem("",WDBCondType.eWDB_PCONTAINS,null);
				}
				// WDBCondType alone cannot tell entries 1 and 2 apart, because both use
				// eWDB_PEQUAL; comparing Exception as well separates them.
				foreach ( CMatchTypeItem item in m_cmbMatchType.Items )
				{
					if ( item.WDBCondType == this.MatchTypeItem.WDBCondType &&
						item.Exception == this.MatchTypeItem.Exception )
					{
						m_cmbMatchType.SelectedItem = item;
						break;
					}
				}
			}
			// Called unconditionally because the selection may not have changed, so labels, the
			// advanced button and the expression box still get synced.
			m_cmbMatchType_SelectedIndexChanged(null,null);

			if ( OperationItem != null )
			{
				foreach ( COperationItem item in m_cmbOperation.Items )
				{
					if ( item.WDBOperationType == this.OperationItem.WDBOperationType )
					{
						m_cmbOperation.SelectedItem = item;
						break;
					}
				}
			}
			// Ensures the SCL list holds the right set of entries before the stored SCL value is
			// searched for below.
			m_cmbOperation_SelectedIndexChanged(null,null);

			if ( SCLItem != null )
			{
				foreach ( CSCLItem item in m_cmbSCLChange.Items )
				{
					// If no entry matches, the selection the operation handler made is kept.
					if ( item.SCLID == this.m_selsclitem.SCLID )
					{
						m_cmbSCLChange.SelectedItem = item;
						break;
					}
				}
			}

			// Set last because the match-type handler clears the expression when the empty match
			// type is chosen.
			m_txtExpression.Text = Value;
			UpdateDescription();
		}



		// Properties consumed by external app;
		public CHeaderItem HdrItem
		{
			get { return m_selheaderitem;}
			set { m_selheaderitem = value; }
		}
		public CMatchTypeItem MatchTypeItem
		{
			get { return m_selmatchtypeitem;}
			set { m_selmatchtypeitem = value; }
		}
		public COperationItem OperationItem
		{
			get { return m_seloperationitem;}
			set { m_seloperationitem = value; }
		}
		public CSCLItem SCLItem
		{
			get { return m_selsclitem;}
			set { m_selsclitem = value; }
		}
		public string Value
		{
			get { return m_value;}
			set { m_value = value; }
		}


		public CHeaderItem m_selheaderitem;
		public CMatchTypeItem m_selmatchtypeitem;
		public COperationItem m_seloperationitem;
		public CSCLItem m_selsclitem;


		// Event handler
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// When no list entry is selected, the typed header text becomes a new item.
			HdrItem = (m_cmbHeader.SelectedItem == null)
				? new CHeaderItem(m_cmbHeader.Text)
				: (CHeaderItem)m_cmbHeader.SelectedItem;

			MatchTypeItem = (CMatchTypeItem)m_cmbMatchType.SelectedItem;
			OperationItem = (COperationItem)m_cmbOperation.SelectedItem;
			SCLItem = (CSCLItem)m_cmbSCLChange.SelectedItem;
			
			// IP rules validate in this order: address, subnet when in group mode, range end, then
			// start not after end; each failure switches to the General tab, focuses the box and
			// returns without closing.
			if ( HdrItem.HeaderType == HeaderType.IP )
			{
				if ( m_iphandler_address.IP == null )
				{
					tabControl1.SelectedTab = m_tabGeneral;
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorIPAddress"].Value);
					m_txtIPAddress.Focus();
					return;
				}

				if ( m_radIPGroup.Checked && m_iphandler_subnet.IP == null )
				{
					tabControl1.SelectedTab = m_tabGeneral;
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorSubnet"].Value);
					m_txtSubnet.Focus();
					return;
				}
	
				if ( m_radIPRange.Checked )
				{
					if ( m_iphandler_range.IP == null )
					{
						tabControl1.SelectedTab = m_tabGeneral;
						WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorIPAddress"].Value);
						m_txtRange.Focus();
						return;
					}
					if ( CWdbIP.IP2UINT(m_iphandler_address.IP) > CWdbIP.IP2UINT(m_iphandler_range.IP) )
					{
						tabControl1.SelectedTab = m_tabGeneral;
						WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorIPRange"].Value);
						m_txtRange.Focus();
						return;
					}
				}


				if ( m_radIPSingle.Checked )
				{
					this.AddressEntry = new CWdbIP( m_iphandler_address.IP, new System.Net.IPAddress(UInt32.MaxValue), WDBIPPair.eWDB_IP_SUBNET );
				}
				else if ( m_radIPGroup.Checked )
				{
					this.AddressEntry = new CWdbIP( m_iphandler_address.IP, m_iphandler_subnet.IP, WDBIPPair.eWDB_IP_SUBNET );
				}
				else if ( m_radIPRange.Checked )
				{
					// A range with equal ends becomes a single-host subnet, so reopening the rule
					// shows it as single.
					if ( CWdbIP.IP2UINT(m_iphandler_address.IP) == CWdbIP.IP2UINT(m_iphandler_range.IP) )
					{
						this.AddressEntry = new CWdbIP( m_iphandler_address.IP, new System.Net.IPAddress(UInt32.MaxValue), WDBIPPair.eWDB_IP_SUBNET );
					}
					else
					{
						// A true range also replaces the header and match type with "::IPRANGE::"
						// and eWDB_PNOTMATCH, which Load maps back on reopen.
						this.AddressEntry = new CWdbIP( m_iphandler_address.IP, m_iphandler_range.IP, WDBIPPair.eWDB_IP_RANGE );
						HdrItem = new CHeaderItem("<Remote IP>","::IPRANGE::",HeaderType.IP);
						MatchTypeItem = new CMatchTypeItem("", WDBCondType.eWDB_PNOTMATCH, null);
					}
				}
			}
			else
			{
				string strIn;

				// Free-text headers are checked against "::HDRLIST::"; validation can trim the
				// text, and the item is rebuilt only when the text changed.
				if ( m_cmbHeader.SelectedItem == null )
				{
					// Validate & trim entries
					strIn = m_cmbHeader.Text;
					if ( !DBMan.ValidateTextData("::HDRLIST::",ref strIn ) )
					{
						tabControl1.SelectedTab = m_tabGeneral;
						m_cmbHeader.Focus();
						return;
					}
					if ( m_cmbHeader.Text.CompareTo(strIn) != 0 )
					{
						m_cmbHeader.Text = strIn;
						HdrItem = new CHeaderItem(strIn);
					}
				}

				// Index 1, the empty match type, skips expression validation and leaves Value as
				// it was.
				if ( m_cmbMatchType.SelectedIndex != 1 )
				{
					string txtType = null;
					// Non-expression headers validate against their own token, such as "::MAIL
					// FROM::"; expression headers use the match type's HeaderID, such as
					// "::ANYHDR::" or "::ONEPHRASE::".
					if ( HdrItem.HeaderType != HeaderType.Expression )
					{
						txtType = HdrItem.Header;
					}
					else
					{
						CMatchTypeItem matchitem = (CMatchTypeItem)m_cmbMatchType.SelectedItem;
						txtType = matchitem.HeaderID;
					}

					strIn = m_txtExpression.Text;
					// A null type skips validation and accepts the text unchanged.
					if ( txtType != null && !DBMan.ValidateTextData(txtType,ref strIn) )
					{
						tabControl1.SelectedTab = m_tabGeneral;
						m_txtExpression.Focus();
						return;
					}
					else
					{
						Value = strIn;
					}
				}
			}
		
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Index 1 disables the expression box; index 0 picks the explanatory label by header type
		/// and enables Advanced only for headers that are neither address nor filename.
		/// </summary>
		private void m_cmbMatchType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_txtExpression.Enabled = m_cmbMatchType.SelectedIndex != 1;
			if ( m_cmbMatchType.SelectedIndex == 0 )
			{
				// This is a contains {any header}
				CHeaderItem item = (CHeaderItem)m_cmbHeader.SelectedItem;
				if ( item != null && item.HeaderType == HeaderType.Address )
				{
					m_lblExpressionExact.Visible = m_lblExpressionExact.Enabled = false;
					m_lblExpressionStartsWith.Visible = m_lblExpressionStartsWith.Enabled = false;
					m_lblExpressionContains.Visible = m_lblExpressionContains.Enabled = false;
					m_lblFilenameMatch.Visible = m_lblFilenameMatch.Enabled = false;
					m_lblAddressMatch.Visible = m_lblAddressMatch.Enabled = true;
					m_btnAdvanced.Enabled = false;
				}
				else if ( item != null && item.HeaderType == HeaderType.Filename )
				{
					m_lblExpressionExact.Visible = m_lblExpressionExact.Enabled = false;
					m_lblExpressionStartsWith.Visible = m_lblExpressionStartsWith.Enabled = false;
					m_lblExpressionContains.Visible = m_lblExpressionContains.Enabled = false;
					m_lblFilenameMatch.Visible = m_lblFilenameMatch.Enabled = true;
					m_lblAddressMatch.Visible = m_lblAddressMatch.Enabled = false;
					m_btnAdvanced.Enabled = false;
				}
				else
				{
					m_lblExpressionExact.Visible = m_lblExpressionExact.Enabled = false;
					m_lblExpressionStartsWith.Visible = m_lblExpressionStartsWith.Enabled = false;
					m_lblExpressionContains.Visible = m_lblExpressionContains.Enabled = true;
					m_lblFilenameMatch.Visible = m_lblFilenameMatch.Enabled = false;
					m_lblAddressMatch.Visible = m_lblAddressMatch.Enabled = false;
					m_btnAdvanced.Enabled = true;
				}
			}
			else
			{
				m_lblExpressionExact.Visible = m_lblExpressionExact.Enabled = m_cmbMatchType.SelectedIndex == 2;
				m_lblExpressionStartsWith.Visible = m_lblExpressionStartsWith.Enabled = m_cmbMatchType.SelectedIndex == 3;
				m_lblExpressionContains.Visible = m_lblExpressionContains.Enabled = (m_cmbMatchType.SelectedIndex != 2 && m_cmbMatchType.SelectedIndex != 3);
				m_lblAddressMatch.Visible = m_lblAddressMatch.Enabled = false;
				m_btnAdvanced.Enabled = false;
				if ( m_cmbMatchType.SelectedIndex == 1 ) 
				{
					// The empty match type takes no expression, so any typed text is dropped.
					m_txtExpression.Text = string.Empty;
				}
			}

			UpdateDescription();
		}

		/// <summary>
		/// Under set-value (index 2) the list grows from 9 to 12 entries: whitelisted at 0, "0" at
		/// 1, then 1 to 9, then blacklisted at 11; the other operations shrink it back, and the
		/// count checks make repeated calls harmless.
		/// </summary>
		private void m_cmbOperation_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CSCLItem item = (CSCLItem)m_cmbSCLChange.SelectedItem;
			if ( m_cmbOperation.SelectedIndex == 2 )
			{
				if ( m_cmbSCLChange.Items.Count == 9 )
				{
					m_cmbSCLChange.Items.Insert(0,new CSCLItem("0",0));
					m_cmbSCLChange.Items.Insert(0,new CSCLItem(Res["strWhitelisted"].Value,WDBCONST.SCL_WHITELISTED));
					m_cmbSCLChange.Items.Add(new CSCLItem(Res["strBlacklisted"].Value,WDBCONST.SCL_BLACKLISTED));
				}
			}
			else
			{
				if ( m_cmbSCLChange.Items.Count == 12 )
				{
					// The last entry is removed first so that index 0 still points at the
					// whitelisted entry, then index 0 is removed twice, taking whitelisted and
					// then "0".
					m_cmbSCLChange.Items.RemoveAt(11);
					m_cmbSCLChange.Items.RemoveAt(0);
					m_cmbSCLChange.Items.RemoveAt(0);
				}
			}

			// Tries to keep the previous SCL choice; the next line falls back to index 0 when
			// nothing ends up selected, as on the first call from the constructor.
			if ( item != null ) m_cmbSCLChange.SelectedItem = item;
			if ( m_cmbSCLChange.SelectedItem == null ) m_cmbSCLChange.SelectedIndex = 0;

			UpdateDescription();
		}


		 /// <summary>
		 /// Callback for ExpressionBuilderForm that validates an entry against the selected
		 /// header's token, or against the typed header text when nothing is selected.
		 /// </summary>
		 private bool CheckEntryHandler(ref string sentry)
		{
			CHeaderItem headeritem = (CHeaderItem)m_cmbHeader.SelectedItem;
			string txtType = m_cmbHeader.Text;
			if ( headeritem != null )
			{
				txtType = headeritem.Header;
			}

			return DBMan.ValidateTextData(txtType,ref sentry);
		}

		private void m_btnAdvanced_Click(object sender, System.EventArgs e)
		{
			CHeaderItem headeritem = (CHeaderItem)m_cmbHeader.SelectedItem;
			// The first argument is true only for SpecialExpression headers, the body and
			// body/subject entries.
			using ( ExpressionBuilderForm dlg = new ExpressionBuilderForm((headeritem != null && headeritem.HeaderType == HeaderType.SpecialExpression), new ExpressionBuilderForm.CheckEntryEvent(this.CheckEntryHandler)) )
			{
				dlg.Expression = m_txtExpression.Text;
				if ( dlg.ShowDialog() == DialogResult.OK )
				{
					m_txtExpression.Text = dlg.Expression;
				}
			}
			UpdateDescription();
		}

		/// <summary>
		/// Only free-text headers or headers of type Expression may choose a match type; the others
		/// are locked to contains at index 0.
		/// </summary>
		private void m_cmbHeader_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CHeaderItem headeritem = (CHeaderItem)m_cmbHeader.SelectedItem;
			if ( headeritem == null || headeritem.HeaderType == HeaderType.Expression )
			{
				m_cmbMatchType.Enabled = true;
			}
			else
			{
				m_cmbMatchType.Enabled = false;
				m_cmbMatchType.SelectedIndex = 0;
			}

			// The IP and match panels share one location, so exactly one is shown and enabled.
			if ( headeritem != null && headeritem.HeaderType == HeaderType.IP )
			{
				m_panelIP.Visible = m_panelIP.Enabled = true;
				m_panelMatch.Visible = m_panelMatch.Enabled = false;
			}
			else
			{
				m_panelIP.Visible = m_panelIP.Enabled = false;
				m_panelMatch.Visible = m_panelMatch.Enabled = true;
			}

			m_cmbMatchType_SelectedIndexChanged(null,null);
		}

		/// <summary>
		/// Typing "subject" selects the Subject entry, while typing "x-spam" becomes "X-SPAM" free
		/// text; the comparison uses Display, so "&lt;Sender&gt;" matches but "::MAIL FROM::" does
		/// not, and empty text defaults to "Subject".
		/// </summary>
		private void m_cmbHeader_Leave(object sender, System.EventArgs e)
		{
			string compstring = m_cmbHeader.Text.Trim();
			if ( compstring == String.Empty ) m_cmbHeader.Text = compstring = "Subject"; 

			foreach ( CHeaderItem item in m_cmbHeader.Items )
			{
				if ( String.Compare( compstring, item.Display, true ) == 0 )
				{
					m_cmbHeader.SelectedItem = item;
					return;
				}
			}
			m_cmbHeader.Text = compstring.ToUpper();
			// Called by hand because free text does not change SelectedIndex.
			m_cmbHeader_SelectedIndexChanged(null,null);
		}

		/// <summary>
		/// Shared by all three radios: single shows the subnet disabled, group enables it, and
		/// range hides it and shows the end row.
		/// </summary>
		private void m_radIPSingle_CheckedChanged(object sender, System.EventArgs e)
		{
			m_lblSubnet.Enabled = m_txtSubnet.Enabled = m_radIPGroup.Checked;
			m_lblSubnet.Visible = m_txtSubnet.Visible = m_radIPGroup.Checked || m_radIPSingle.Checked;

			m_lblEnd.Enabled = m_txtRange.Enabled = m_radIPRange.Checked;
			m_lblEnd.Visible = m_txtRange.Visible = m_radIPRange.Checked;

			// Single mode resets the mask and copies the address into the range box, so switching
			// to range starts with equal ends.
			if ( m_radIPSingle.Checked )
			{
				m_txtSubnet.Text = "255.255.255.255";
				m_txtRange.Text = m_txtIPAddress.Text;
			}

			m_lblIPAddress.Text = (m_lblEnd.Visible) ? Res["lblStart"].Value : Res["lblIPAddress"].Value;

			UpdateDescription();
		}
		
		private void m_radIPGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			m_radIPSingle_CheckedChanged(null,null);
		}

		private void m_radIPRange_CheckedChanged(object sender, System.EventArgs e)
		{
			m_radIPSingle_CheckedChanged(null,null);
		}


	
		/// <summary>
		/// Called from nearly every handler, including during construction, when the combos are
		/// still empty and the early return clears the description.
		/// </summary>
		private void UpdateDescription()
		{
			// Update the description field.
			string strDesc = null;
			CHeaderItem hdritem = (CHeaderItem)m_cmbHeader.SelectedItem;
			CMatchTypeItem matchitem = (CMatchTypeItem)m_cmbMatchType.SelectedItem;
			COperationItem operitem  = (COperationItem)m_cmbOperation.SelectedItem;
			CSCLItem sclitem = (CSCLItem)m_cmbSCLChange.SelectedItem;
			string searchstring = string.Empty;

			if ( matchitem == null || operitem == null || sclitem == null )
			{
				m_txtDescription.Text = string.Empty;
				return;
			}

			// For IP headers an incomplete or invalid address leaves the search string empty
			// instead of failing.
			if ( hdritem != null && hdritem.HeaderType == HeaderType.IP )
			{
				// Special address handling
				if ( m_iphandler_address.IP != null && m_radIPSingle.Checked )
				{
					// Uses the same encodings as the OK handler, so the description matches what
					// would be saved.
					CWdbIP address = new CWdbIP(m_iphandler_address.IP,new System.Net.IPAddress(UInt32.MaxValue),WDBIPPair.eWDB_IP_SUBNET);
					searchstring = address.ToString();
				}
				else if ( m_iphandler_address.IP != null && m_iphandler_subnet.IP != null && m_radIPGroup.Checked )
				{
					CWdbIP address = new CWdbIP(m_iphandler_address.IP,m_iphandler_subnet.IP,WDBIPPair.eWDB_IP_SUBNET);
					searchstring = address.ToString();
				}
				else if ( m_iphandler_address.IP != null && m_iphandler_range.IP != null && m_radIPRange.Checked )
				{
					CWdbIP address = new CWdbIP(m_iphandler_address.IP,m_iphandler_range.IP,WDBIPPair.eWDB_IP_RANGE);
					searchstring = address.ToString();
				}
			}
			else
			{
				searchstring = m_txtExpression.Text;
			}

			// Free-text headers pass the typed text, while listed headers pass their token.
			wdbdefs.SimpleRuleTxtDesc(((hdritem==null)?m_cmbHeader.Text:hdritem.Header),
									  matchitem.WDBCondTypeDesc,
									  operitem.WDBOperationType,
									  sclitem.SCLID,
									  searchstring,
									  ref strDesc);
			m_txtDescription.Text = strDesc;
		}

		private void m_txtIPAddress_TextChanged(object sender, System.EventArgs e)
		{
			UpdateDescription();
		}

		private void m_txtSubnet_TextChanged(object sender, System.EventArgs e)
		{
			UpdateDescription();
		}

		private void m_txtRange_TextChanged(object sender, System.EventArgs e)
		{
			UpdateDescription();
		}

		private void m_txtExpression_TextChanged(object sender, System.EventArgs e)
		{
			UpdateDescription();		
		}

		private void m_cmbSCLChange_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateDescription();		
		}

		/// <summary>
		/// IP specification in and out; null means Load leaves the address fields at their
		/// defaults.
		/// </summary>
		private CWdbIP m_addressentry;
		public CWdbIP AddressEntry
		{
			get { return m_addressentry; }
			set { m_addressentry = value; }
		}

		
	}
}
