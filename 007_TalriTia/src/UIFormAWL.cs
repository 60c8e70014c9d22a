/*
 * A settings page that shows and edits the AWL options stored on the license-domain object of
 * DBMan.MainCfg, plus that object's user list. OnActivate copies the stored values into the
 * checkboxes, numeric boxes, combo boxes, radio buttons and list view. OnDeactivate validates them
 * and writes them back, and returns false to keep the page open when the input is refused. The
 * user list is edited through the toolbar, keys and in-place label editing, and m_modified records
 * whether the stored collection must be rebuilt. UpdateEnablement recomputes which controls are
 * usable after every relevant change.
 */
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using wdbnet20;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormAWL.
	/// </summary>
	public class UIFormAWL : Form, IUIForm
	{
		private Panel panel1;
		private XPToolBar m_utilitytoolbar;
		private ColumnHeader columnHeader1;
		private PictureBox m_imglarge;
		private ListView m_lvAWLUsers;
		private TableLayoutPanel m_mainpanel;
		private Panel panel2;
		private CheckBox m_chkEnableAWL;
		private Label m_lblSizeUnit;
		private TextBox m_txtListSize;
		private Label m_lblListSize;
		private Label m_lblAgeUnit;
		private TextBox m_txtAge;
		private CheckBox m_chkEnableAge;
		private RadioButton m_radAllExcept;
		private RadioButton m_radAllUsers;
		private Label m_lblAWLUsers;
		private RadioButton m_radOnlyThese;

		private System.ComponentModel.Container components = null;

		private NumericTextBoxHandler	m_ntbh_ListSize;
		private NumericTextBoxHandler	m_ntbh_Age;
		/// <summary>
		/// Set while m_chkEnableAWL_CheckedChanged reverts the checkbox itself, so the
		/// CheckedChanged event that the revert raises is ignored instead of re-entering the check.
		/// </summary>
		private bool				m_bIgnoreChange;
		private Label m_lblOperation;
		private ComboBox m_cmbOperation;
		private ComboBox m_cmbSCLChange;
		private Label m_lblSCLChange;

		// Resource stuff
		private string		m_sresname;
		/// <summary>
		/// Cached string section, filled on first use of Res.
		/// </summary>
		private IniSection	m_res;

		// AWL Users
		private bool	m_modified = false;

		private XPToolBarButton	m_toolbtnAdd;
		private XPToolBarButton	m_toolbtnRemove;
		private XPToolBarButton	m_toolbtnEdit;

		public UIFormAWL()
		{
			// Must be set before InitializeComponent and before the Res lookups below, because Res
			// resolves its section by this name on first access.
			m_sresname = "UIFormAWL";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitializeToolbar();

			// The SCL combo starts with 11 entries: the whitelisted item followed by 0 through 9.
			// m_cmbOperation_SelectedIndexChanged later trims or restores the first two depending
			// on the operation.
			this.m_cmbSCLChange.Items.Add(new CSCLItem(Res["strWhitelisted"].Value, WDBCONST.SCL_WHITELISTED));
			for(int i=0; i<10; i++)
			{
				this.m_cmbSCLChange.Items.Add(new CSCLItem(i.ToString(), i));
			}
			this.m_cmbSCLChange.SelectedIndex = 0;
			
			this.m_cmbOperation.Items.AddRange(new object[] {
				new COperationItem(Res["operDecrementBy"].Value, WDBOperationType.mfDBOPERATION_DECREMENT),
				new COperationItem(Res["operSetVal"].Value, WDBOperationType.mfDBOPERATION_NULL)});
			// Index 1 is the set-value operation, which keeps all 11 SCL entries.
			this.m_cmbOperation.SelectedIndex = 1;

			m_lvAWLUsers.ListViewItemSorter = new ListViewItemComparer();

			// Add NumericTextBox Handlers
			m_ntbh_ListSize = new NumericTextBoxHandler(m_txtListSize);
			m_ntbh_Age = new NumericTextBoxHandler(m_txtAge);

			// The handlers bound the numbers: list size 1000 to 100000, age 30 to 100000.
			m_ntbh_ListSize.Minimum = 1000;
			m_ntbh_ListSize.Maximum = 100000;
			m_ntbh_Age.Minimum = 30;
			m_ntbh_Age.Maximum = 100000;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				// The toolbar buttons are created in InitializeToolbar rather than registered in
				// components, so they are disposed here explicitly.
				if(m_toolbtnAdd!=null) m_toolbtnAdd.Dispose();
				if(m_toolbtnRemove!=null) m_toolbtnRemove.Dispose();
				if(m_toolbtnEdit!=null) m_toolbtnEdit.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormAWL));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_lvAWLUsers = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_cmbSCLChange = new System.Windows.Forms.ComboBox();
			this.m_lblSCLChange = new System.Windows.Forms.Label();
			this.m_cmbOperation = new System.Windows.Forms.ComboBox();
			this.m_lblOperation = new System.Windows.Forms.Label();
			this.m_lblAgeUnit = new System.Windows.Forms.Label();
			this.m_txtAge = new System.Windows.Forms.TextBox();
			this.m_chkEnableAge = new System.Windows.Forms.CheckBox();
			this.m_lblSizeUnit = new System.Windows.Forms.Label();
			this.m_txtListSize = new System.Windows.Forms.TextBox();
			this.m_lblListSize = new System.Windows.Forms.Label();
			this.m_chkEnableAWL = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.m_radOnlyThese = new System.Windows.Forms.RadioButton();
			this.m_radAllExcept = new System.Windows.Forms.RadioButton();
			this.m_radAllUsers = new System.Windows.Forms.RadioButton();
			this.m_lblAWLUsers = new System.Windows.Forms.Label();
			this.m_mainpanel = new TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(531, 27);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 4;
			this.m_imglarge.TabStop = false;
			// 
			// m_lvAWLUsers
			// 
			this.m_lvAWLUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeader1});
			this.m_lvAWLUsers.Dock = DockStyle.Fill;
			this.m_lvAWLUsers.FullRowSelect = true;
			this.m_lvAWLUsers.HideSelection = false;
			this.m_lvAWLUsers.Location = new System.Drawing.Point(3, 319);
			this.m_lvAWLUsers.Name = "m_lvAWLUsers";
			this.m_lvAWLUsers.Size = new System.Drawing.Size(498, 48);
			this.m_lvAWLUsers.TabIndex = 2;
			this.m_lvAWLUsers.UseCompatibleStateImageBehavior = false;
			this.m_lvAWLUsers.View = System.Windows.Forms.View.Details;
			this.m_lvAWLUsers.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvAWLUsers_AfterLabelEdit);
			this.m_lvAWLUsers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvAWLUsers_ColumnClick);
			this.m_lvAWLUsers.SelectedIndexChanged += new System.EventHandler(this.m_lvAWLUsers_SelectedIndexChanged);
			this.m_lvAWLUsers.DoubleClick += new System.EventHandler(this.m_lvAWLUsers_DoubleClick);
			this.m_lvAWLUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvAWLUsers_KeyDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 430;
			// 
			// m_utilitytoolbar
			// 
			this.m_utilitytoolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.m_utilitytoolbar.BackColor2 = System.Drawing.SystemColors.Control;
			this.m_utilitytoolbar.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this.m_utilitytoolbar.BorderFixedSingle = false;
			this.m_utilitytoolbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_utilitytoolbar.GradientType = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.m_utilitytoolbar.ImageSize = new System.Drawing.Size(24, 24);
			this.m_utilitytoolbar.Location = new System.Drawing.Point(3, 279);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(498, 34);
			this.m_utilitytoolbar.TabIndex = 1;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_cmbSCLChange);
			this.panel1.Controls.Add(this.m_lblSCLChange);
			this.panel1.Controls.Add(this.m_cmbOperation);
			this.panel1.Controls.Add(this.m_lblOperation);
			this.panel1.Controls.Add(this.m_lblAgeUnit);
			this.panel1.Controls.Add(this.m_txtAge);
			this.panel1.Controls.Add(this.m_chkEnableAge);
			this.panel1.Controls.Add(this.m_lblSizeUnit);
			this.panel1.Controls.Add(this.m_txtListSize);
			this.panel1.Controls.Add(this.m_lblListSize);
			this.panel1.Controls.Add(this.m_chkEnableAWL);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(498, 270);
			this.panel1.TabIndex = 0;
			// 
			// m_cmbSCLChange
			// 
			this.m_cmbSCLChange.FormattingEnabled = true;
			this.m_cmbSCLChange.Location = new System.Drawing.Point(206, 159);
			this.m_cmbSCLChange.Name = "m_cmbSCLChange";
			this.m_cmbSCLChange.Size = new System.Drawing.Size(161, 21);
			this.m_cmbSCLChange.TabIndex = 10;
			this.m_cmbSCLChange.SelectedIndexChanged += new System.EventHandler(this.m_cmbSCLChange_SelectedIndexChanged);
			// 
			// m_lblSCLChange
			// 
			this.m_lblSCLChange.AutoSize = true;
			this.m_lblSCLChange.Location = new System.Drawing.Point(203, 143);
			this.m_lblSCLChange.Name = "m_lblSCLChange";
			this.m_lblSCLChange.Size = new System.Drawing.Size(74, 13);
			this.m_lblSCLChange.TabIndex = 9;
			this.m_lblSCLChange.Text = "lblSCLChange";
			// 
			// m_cmbOperation
			// 
			this.m_cmbOperation.FormattingEnabled = true;
			this.m_cmbOperation.Location = new System.Drawing.Point(33, 159);
			this.m_cmbOperation.Name = "m_cmbOperation";
			this.m_cmbOperation.Size = new System.Drawing.Size(161, 21);
			this.m_cmbOperation.TabIndex = 8;
			this.m_cmbOperation.SelectedIndexChanged += new System.EventHandler(this.m_cmbOperation_SelectedIndexChanged);
			// 
			// m_lblOperation
			// 
			this.m_lblOperation.AutoSize = true;
			this.m_lblOperation.Location = new System.Drawing.Point(30, 143);
			this.m_lblOperation.Name = "m_lblOperation";
			this.m_lblOperation.Size = new System.Drawing.Size(63, 13);
			this.m_lblOperation.TabIndex = 7;
			this.m_lblOperation.Text = "lblOperation";
			// 
			// m_lblAgeUnit
			// 
			this.m_lblAgeUnit.AutoSize = true;
			this.m_lblAgeUnit.Location = new System.Drawing.Point(203, 114);
			this.m_lblAgeUnit.Name = "m_lblAgeUnit";
			this.m_lblAgeUnit.Size = new System.Drawing.Size(55, 13);
			this.m_lblAgeUnit.TabIndex = 6;
			this.m_lblAgeUnit.Text = "lblAgeUnit";
			// 
			// m_txtAge
			// 
			this.m_txtAge.Location = new System.Drawing.Point(33, 111);
			this.m_txtAge.Name = "m_txtAge";
			this.m_txtAge.Size = new System.Drawing.Size(161, 20);
			this.m_txtAge.TabIndex = 5;
			this.m_txtAge.TextChanged += new System.EventHandler(this.m_txtAge_TextChanged);
			// 
			// m_chkEnableAge
			// 
			this.m_chkEnableAge.AutoSize = true;
			this.m_chkEnableAge.Location = new System.Drawing.Point(33, 88);
			this.m_chkEnableAge.Name = "m_chkEnableAge";
			this.m_chkEnableAge.Size = new System.Drawing.Size(96, 17);
			this.m_chkEnableAge.TabIndex = 4;
			this.m_chkEnableAge.Text = "chkEnableAge";
			this.m_chkEnableAge.UseVisualStyleBackColor = true;
			this.m_chkEnableAge.CheckedChanged += new System.EventHandler(this.m_chkEnableAge_CheckedChanged);
			// 
			// m_lblSizeUnit
			// 
			this.m_lblSizeUnit.AutoSize = true;
			this.m_lblSizeUnit.Location = new System.Drawing.Point(203, 59);
			this.m_lblSizeUnit.Name = "m_lblSizeUnit";
			this.m_lblSizeUnit.Size = new System.Drawing.Size(56, 13);
			this.m_lblSizeUnit.TabIndex = 3;
			this.m_lblSizeUnit.Text = "lblSizeUnit";
			// 
			// m_txtListSize
			// 
			this.m_txtListSize.Location = new System.Drawing.Point(33, 56);
			this.m_txtListSize.Name = "m_txtListSize";
			this.m_txtListSize.Size = new System.Drawing.Size(161, 20);
			this.m_txtListSize.TabIndex = 2;
			this.m_txtListSize.TextChanged += new System.EventHandler(this.m_txtListSize_TextChanged);
			// 
			// m_lblListSize
			// 
			this.m_lblListSize.AutoSize = true;
			this.m_lblListSize.Location = new System.Drawing.Point(30, 40);
			this.m_lblListSize.Name = "m_lblListSize";
			this.m_lblListSize.Size = new System.Drawing.Size(53, 13);
			this.m_lblListSize.TabIndex = 1;
			this.m_lblListSize.Text = "lblListSize";
			// 
			// m_chkEnableAWL
			// 
			this.m_chkEnableAWL.AutoSize = true;
			this.m_chkEnableAWL.Location = new System.Drawing.Point(12, 12);
			this.m_chkEnableAWL.Name = "m_chkEnableAWL";
			this.m_chkEnableAWL.Size = new System.Drawing.Size(101, 17);
			this.m_chkEnableAWL.TabIndex = 0;
			this.m_chkEnableAWL.Text = "chkEnableAWL";
			this.m_chkEnableAWL.UseVisualStyleBackColor = true;
			this.m_chkEnableAWL.CheckedChanged += new System.EventHandler(this.m_chkEnableAWL_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.AutoSize = true;
			this.panel2.Controls.Add(this.m_radOnlyThese);
			this.panel2.Controls.Add(this.m_radAllExcept);
			this.panel2.Controls.Add(this.m_radAllUsers);
			this.panel2.Controls.Add(this.m_lblAWLUsers);
			this.panel2.Location = new System.Drawing.Point(0, 189);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(498, 81);
			this.panel2.TabIndex = 11;
			// 
			// m_radOnlyThese
			// 
			this.m_radOnlyThese.AutoSize = true;
			this.m_radOnlyThese.Location = new System.Drawing.Point(51, 61);
			this.m_radOnlyThese.Name = "m_radOnlyThese";
			this.m_radOnlyThese.Size = new System.Drawing.Size(91, 17);
			this.m_radOnlyThese.TabIndex = 3;
			this.m_radOnlyThese.TabStop = true;
			this.m_radOnlyThese.Text = "radOnlyThese";
			this.m_radOnlyThese.UseVisualStyleBackColor = true;
			this.m_radOnlyThese.CheckedChanged += new System.EventHandler(this.m_radOnlyThese_CheckedChanged);
			// 
			// m_radAllExcept
			// 
			this.m_radAllExcept.AutoSize = true;
			this.m_radAllExcept.Location = new System.Drawing.Point(51, 38);
			this.m_radAllExcept.Name = "m_radAllExcept";
			this.m_radAllExcept.Size = new System.Drawing.Size(84, 17);
			this.m_radAllExcept.TabIndex = 2;
			this.m_radAllExcept.TabStop = true;
			this.m_radAllExcept.Text = "radAllExcept";
			this.m_radAllExcept.UseVisualStyleBackColor = true;
			this.m_radAllExcept.CheckedChanged += new System.EventHandler(this.m_radAllExcept_CheckedChanged);
			// 
			// m_radAllUsers
			// 
			this.m_radAllUsers.AutoSize = true;
			this.m_radAllUsers.Location = new System.Drawing.Point(51, 16);
			this.m_radAllUsers.Name = "m_radAllUsers";
			this.m_radAllUsers.Size = new System.Drawing.Size(78, 17);
			this.m_radAllUsers.TabIndex = 1;
			this.m_radAllUsers.TabStop = true;
			this.m_radAllUsers.Text = "radAllUsers";
			this.m_radAllUsers.UseVisualStyleBackColor = true;
			this.m_radAllUsers.CheckedChanged += new System.EventHandler(this.m_radAllUsers_CheckedChanged);
			// 
			// m_lblAWLUsers
			// 
			this.m_lblAWLUsers.AutoSize = true;
			this.m_lblAWLUsers.Location = new System.Drawing.Point(30, 0);
			this.m_lblAWLUsers.Name = "m_lblAWLUsers";
			this.m_lblAWLUsers.Size = new System.Drawing.Size(68, 13);
			this.m_lblAWLUsers.TabIndex = 0;
			this.m_lblAWLUsers.Text = "lblAWLUsers";
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.ColumnCount = 1;
			this.m_mainpanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F));
			this.m_mainpanel.Controls.Add(this.panel1,0,0);
			this.m_mainpanel.Controls.Add(this.m_lvAWLUsers, 0, 2);	
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar, 0, 1);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 21);
			this.m_mainpanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.RowCount = 4;
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent,100.0F));
			this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_mainpanel.Size = new System.Drawing.Size(504, 370);
			this.m_mainpanel.TabIndex = 3;
			// 
			// UIFormAWL
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(590, 400);
			this.Controls.Add(this.m_mainpanel);
			this.Controls.Add(this.m_imglarge);
			this.Name = "UIFormAWL";
			this.Text = "UIFormAWL";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public IniSection Res
		{
			get
			{
				// Looked up once and then reused for every later string request.
				if(m_res==null)
					m_res = IniConfig.FormStrings[m_sresname];
				return m_res;
			}
		}

		public string Title
		{
			get
			{
				return Res["Title"].Value;
			}
		}

		public string Description
		{
			get
			{
				return Res["Description"].Value;
			}
		}

		public Image LargeImage
		{
			get
			{
				return m_imglarge.Image;
			}
		}

		public Control MainPanel
		{
			get
			{
				return m_mainpanel;
			}
		}

		public bool OnActivate()
		{
			// A fresh activation starts with the list unchanged, so OnDeactivate leaves the stored
			// collection alone unless the user edits the list.
			m_modified = false;
			// When the value changes, setting Checked raises the same CheckedChanged handlers as a
			// user click.
			m_chkEnableAWL.Checked = (bool)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_ENABLE_AWL);
			m_chkEnableAge.Checked = (bool)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_ENABLE_AWL_AGING);
			m_ntbh_ListSize.Value = (int)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_AWL_LIST_SIZE);
			m_ntbh_Age.Value = (int)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_AWL_LIST_AGE);
			WDBOperationType ot =
				(WDBOperationType)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_BW_SUSPEND_OPERATION);
			// If no item matches the stored operation, the current selection is kept.
			foreach(COperationItem coi in this.m_cmbOperation.Items)
			{
				if(coi.WDBOperationType == ot)
				{
					this.m_cmbOperation.SelectedItem = coi;
					break;
				}
			}
			// Run explicitly so the SCL combo holds the item set for this operation before the
			// stored SCL value is searched in it.
			this.m_cmbOperation_SelectedIndexChanged(null, null);
			int scl = (int)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_BW_SUSPEND_CHANGE);
			foreach(CSCLItem csclitem in this.m_cmbSCLChange.Items)
			{
				if(csclitem.SCLID == scl)
				{
					this.m_cmbSCLChange.SelectedItem = csclitem;
					break;
				}
			}
			this.m_cmbSCLChange_SelectedIndexChanged(null, null);

			// AWL list use
			AWL choice = (AWL)(int)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_AWL_LIST_USE);
			// All three are cleared first so exactly one ends up checked. Any unknown stored value
			// falls back to all users.
			m_radAllUsers.Checked = false;
			m_radAllExcept.Checked = false;
			m_radOnlyThese.Checked = false;
			switch(choice)
			{
				case AWL.AWL_ALL_USERS:
					m_radAllUsers.Checked = true;
					break;
				case AWL.AWL_ALL_EXCEPT:
					m_radAllExcept.Checked = true;
					break;
				case AWL.AWL_ONLY_THESE:
					m_radOnlyThese.Checked = true;
					break;
				default:
					m_radAllUsers.Checked = true;
					break;
			}

			IWDBCollection lwlist = (IWDBCollection)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_WD_SERVER_WL);
			// Refilled through AddAWLUsers, so stored entries that differ only in letter case
			// collapse into one row.
			m_lvAWLUsers.Items.Clear();
			foreach(string str in lwlist)
			{
				this.AddAWLUsers(str);
			}
			UpdateEnablement();
			return true;
		}

		public bool OnDeactivate()
		{
			// Enabling AWL in only-these mode with an empty list is refused, and the page stays
			// active.
			if(m_chkEnableAWL.Checked && m_radOnlyThese.Checked && m_lvAWLUsers.Items.Count <= 0)
			{
				MsgBoxHlps.MsgBoxError(Res["errorAWLUsersListEmpty"].Value);
				return false;
			}
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_ENABLE_AWL, m_chkEnableAWL.Checked);
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_ENABLE_AWL_AGING, m_chkEnableAge.Checked);
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_AWL_LIST_SIZE, m_ntbh_ListSize.Value);
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_AWL_LIST_AGE, m_ntbh_Age.Value);
			COperationItem coi = (COperationItem)this.m_cmbOperation.SelectedItem;
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_BW_SUSPEND_OPERATION, coi.WDBOperationType);
			CSCLItem csclitem = (CSCLItem)this.m_cmbSCLChange.SelectedItem;
			DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_BW_SUSPEND_CHANGE, csclitem.SCLID);

			// AWL list use
			if(m_radAllUsers.Checked == true)
				DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_AWL_LIST_USE, AWL.AWL_ALL_USERS);
			else if(m_radAllExcept.Checked)
				DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_AWL_LIST_USE, AWL.AWL_ALL_EXCEPT);
			else if(m_radOnlyThese.Checked)
				DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].set_PropDat(WDBID.mfLICDOM_AWL_LIST_USE, AWL.AWL_ONLY_THESE);

			// AWL is Modified
			if(m_modified)
			{
				IWDBCollection lwlist = (IWDBCollection)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_WD_SERVER_WL);
				// The stored collection is emptied by removing its first element until none
				// remain. It is then rebuilt in the list view's current order.
				while(lwlist.Count > 0)
					lwlist.Remove(0);
				foreach(ListViewItem lvi in m_lvAWLUsers.Items)
				{
					lwlist.Add(lvi.Text);
				}
			}
			// Paired with LoadState in OnAttach.
			ListViewStatePersist.SaveState(this, m_lvAWLUsers);
			return true;
		}

		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvAWLUsers);
		}

		#region AWL Users ListView Members

		private void InitializeToolbar()
		{
			m_toolbtnAdd = new XPToolBarButton("new_24x24.png", "Add", 
				new System.EventHandler(this.toolbtnAddClick));
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png", "Remove", 
				new System.EventHandler(this.toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			// Buttons built without arguments are added after Remove and after Edit.
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnEdit = new XPToolBarButton("edit_24x24.png", "Edit", 
				new System.EventHandler(this.toolbtnEditClick));
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
			m_utilitytoolbar.AddButton(new XPToolBarButton());
		}

		private ListViewItem AddAWLUsers(string str)
		{
			foreach(ListViewItem lvi in m_lvAWLUsers.Items)
			{
				// The match ignores case. The existing row takes the new spelling and no row is
				// added; for example, adding "BOB" when "Bob" is listed turns that row into "BOB".
				if(string.Compare(lvi.Text, str, true)==0)
				{
					lvi.Text = str;
					return lvi;
				}
			}
			return m_lvAWLUsers.Items.Add(str);
		}

		private ListViewItem EditAWLUsers(ListViewItem lvi, string str)
		{
			foreach(ListViewItem item in m_lvAWLUsers.Items)
			{
				// Only a different row with the same text (ignoring case) blocks the edit.
				// Renaming a row to another casing of its own text, such as "Bob" to "BOB", is
				// allowed.
				if(string.Compare(item.Text, str, true)==0 && item!=lvi)
				{
					return null;
				}
			}
			return UpdateAWLUsers(lvi, str);
		}

		private ListViewItem UpdateAWLUsers(ListViewItem lvi, string str)
		{
			lvi.Text = str;
			return lvi;
		}

		private void toolbtnAddClick(object sender, EventArgs e)
		{
			// Each entry typed in the dialog is passed through CheckEntryHandler.
			using(MultipleEntryForm mef = new MultipleEntryForm("AddressesForm",
				   new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler)))
			{
				if(mef.ShowDialog() != DialogResult.OK)
					return;
				m_modified = true;
				MainForm.Modified();
				// Cleared first so that only the added or merged rows end up selected.
				m_lvAWLUsers.SelectedItems.Clear();
				foreach(string s in mef.Entries)
				{
					this.AddAWLUsers(s).Selected = true;
				}
				m_lvAWLUsers.Sort();
				m_lvAWLUsers.Focus();
			}
		}

		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			if(m_lvAWLUsers.SelectedItems.Count <= 0) return;
			// Nothing is removed unless the user confirms.
			if(!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) return;
			foreach(ListViewItem lvi in m_lvAWLUsers.SelectedItems)
			{
				lvi.Remove();
				m_modified = true;
				MainForm.Modified();
			}
		}

		private void toolbtnEditClick(object sender, EventArgs e)
		{
			// Editing needs exactly one selected row.
			if(m_lvAWLUsers.SelectedItems.Count != 1) return;
			ListViewItem lvi = m_lvAWLUsers.SelectedItems[0];
			// Label editing is turned on only for this edit; AfterLabelEdit switches it off again.
			m_lvAWLUsers.LabelEdit = true;
			lvi.BeginEdit();
		}

		private bool CheckEntryHandler(ref string sentry)
		{
			// The entry is passed by ref, so the validator can replace the text that gets stored.
			return DBMan.ValidateTextData("::AWL::", ref sentry);
		}

		private void m_lvAWLUsers_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			m_lvAWLUsers.LabelEdit = false;
			// A null label means the edit produced no new text, so nothing changes.
			if(e.Label==null) return;
			string newlabel = e.Label.ToString();
			// The ListView is told to discard the typed text. The row is instead updated through
			// EditAWLUsers with the validated, possibly rewritten value, or left unchanged if
			// validation or the duplicate check fails.
			e.CancelEdit = true;
			if(!CheckEntryHandler(ref newlabel)) return;
			ListViewItem lviResult = this.EditAWLUsers(
				m_lvAWLUsers.Items[e.Item], newlabel);

			if(lviResult==null)
			{
				MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
				return;
			}
			m_modified = true;
			MainForm.Modified();
			m_lvAWLUsers.Sort();
		}

		private void m_lvAWLUsers_KeyDown(object sender, KeyEventArgs e)
		{
			// F2 starts an edit only without modifier keys. Enter and Delete below react whatever
			// modifiers are held.
			if(e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift)
			{
				toolbtnEditClick(null, null);
				return;
			}
			if(e.KeyCode == Keys.Enter)
			{
				toolbtnEditClick(null, null);
				return;
			}
			if(e.KeyCode == Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
				return;
			}
			return;
		}

		private void m_lvAWLUsers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewItemComparer lvc = (ListViewItemComparer)m_lvAWLUsers.ListViewItemSorter;
			// The comparer keeps the clicked column and sorts by it.
			lvc.Column = e.Column;
			m_lvAWLUsers.Sort();
		}

		private void m_lvAWLUsers_DoubleClick(object sender, EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		private void m_lvAWLUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnablement();
		}

		#endregion

		private void m_chkEnableAWL_CheckedChanged(object sender, System.EventArgs e)
		{
			if(m_bIgnoreChange)
				return;
			// AWL can only be enabled when the enforce-domain flag of the license domain is set.
			if(m_chkEnableAWL.Checked && 
				((bool)DBMan.MainCfg[WDBID.mfDBOBJ_LICENSE_DOMAIN].get_PropDat(WDBID.mfLICDOM_SERVER_ENFORCE_DOMAIN) == false))
			{
				// The guard flag stops the revert from re-running this handler.
				m_bIgnoreChange = true;
				m_chkEnableAWL.Checked = false;
				m_bIgnoreChange = false;
				// The user may choose to jump to the license-domains page. Either way this path
				// ends without calling UpdateEnablement or MainForm.Modified.
				if(!MsgBoxHlps.MsgBoxQuestionWarning(Res["errorLocalDomNotSetup"].Value))
					return;
				MainForm.SelectCategory(typeof(UIFormLicenseDomains));
				return;
			}
			UpdateEnablement();
			MainForm.Modified();
		}

		private void m_chkEnableAge_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}

		private void m_radAllUsers_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}
		private void m_radAllExcept_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}
		private void m_radOnlyThese_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnablement();
			MainForm.Modified();
		}
		
		private void m_txtListSize_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}

		private void m_txtAge_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}

		private void UpdateEnablement()
		{
			// With AWL off, every dependent control is disabled and the per-button states below
			// are not touched.
			if(!m_chkEnableAWL.Checked)
			{
				m_lblListSize.Enabled =
				m_txtListSize.Enabled =
				m_lblSizeUnit.Enabled =
				m_chkEnableAge.Enabled =
				m_txtAge.Enabled =
				m_lblAgeUnit.Enabled =
				m_lblSCLChange.Enabled =
				m_lblOperation.Enabled =
				m_cmbOperation.Enabled =
				m_cmbSCLChange.Enabled =
				panel2.Enabled =
				m_utilitytoolbar.Enabled =
				m_lvAWLUsers.Enabled = false;
				return;
			}
			m_lblListSize.Enabled = 
			m_txtListSize.Enabled = 
			m_lblSizeUnit.Enabled = true;
			m_chkEnableAge.Enabled = true;
			// The age box and unit label follow the age checkbox.
			m_txtAge.Enabled =  
			m_lblAgeUnit.Enabled = m_chkEnableAge.Checked;

			// AWL Combo Boxes Enablement
			m_lblSCLChange.Enabled =
			m_lblOperation.Enabled = true;
			m_cmbOperation.Enabled =
				m_cmbSCLChange.Enabled = true;

			// AWL Users list
			panel2.Enabled = true;
			// The user list and its toolbar are only usable when the list matters, in the
			// all-except or only-these modes.
			m_utilitytoolbar.Enabled =
				m_lvAWLUsers.Enabled = m_radAllExcept.Checked || m_radOnlyThese.Checked;
			
			// Edit needs exactly one selected row and Remove at least one, matching the checks in
			// their click handlers.
			m_toolbtnEdit.Enabled = m_utilitytoolbar.Enabled &&
				m_lvAWLUsers.SelectedItems.Count == 1;
			m_toolbtnRemove.Enabled= m_utilitytoolbar.Enabled &&
				m_lvAWLUsers.SelectedItems.Count > 0;
		}

		private void m_cmbOperation_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The current choice is kept so it can be selected again after the item set changes.
			CSCLItem csclitemOld = (CSCLItem)this.m_cmbSCLChange.SelectedItem;

			if(this.m_cmbOperation.SelectedIndex == 1)
			{
				// A count of 9 means the first two entries were removed earlier. The "0" entry is
				// inserted, then the whitelisted entry in front of it, restoring the 11-entry
				// order.
				if(this.m_cmbSCLChange.Items.Count == 9)
				{
					this.m_cmbSCLChange.Items.Insert(0, 
						new CSCLItem("0", 0));
					this.m_cmbSCLChange.Items.Insert(0, 
						new CSCLItem(Res["strWhitelisted"].Value, WDBCONST.SCL_WHITELISTED));
				}
			}
			else
			{
				// Any operation other than index 1 drops the whitelisted and "0" entries, leaving
				// 1 through 9.
				if(this.m_cmbSCLChange.Items.Count > 9)
				{
					this.m_cmbSCLChange.Items.RemoveAt(0);
					this.m_cmbSCLChange.Items.RemoveAt(0);
				}
			}
			if(csclitemOld != null)
				this.m_cmbSCLChange.SelectedItem = csclitemOld;
			// When no selection survives the change, the first entry is selected.
			if(this.m_cmbSCLChange.SelectedItem == null)
				this.m_cmbSCLChange.SelectedIndex = 0;
			MainForm.Modified();
		}

		private void m_cmbSCLChange_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}
	}
}
