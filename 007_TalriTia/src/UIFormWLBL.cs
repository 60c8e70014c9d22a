/*
 * Hosts an editor for one accept or block list, whose main panel and texts are handed out through
 * the IUIForm members. The constructor maps the action and data kind to a backing DBEntity, a
 * control id, a header id and a condition type, and everything else reads those fields. OnActivate
 * loads the enable flag and, when the ListView is empty, fills it from the store. The toolbar, key
 * and label-edit handlers then change only the ListView and raise m_modified. OnDeactivate writes
 * the list back only when m_modified is set: IP lists become two rule records (single addresses
 * and ranges), and other lists become a string collection in the rule's "if" subrecord.
 */
#region using
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.Helpers;
using WDBUIHlps.UI.Helpers;
using wdbnet20;
using peltatix;
#endregion

namespace TalriTia {
	/// <summary>
	/// Page for editing an accept or block list.
	/// </summary>
	public class UIFormWLBL : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm {
#region Public Enums
		public enum ActionTypes {
			Accept,
			Block
		}
		public enum ItemTypes {
			IPs,
			Emails,
			Expressions,
			Filenames
		}
		public enum DataTypes {
			IPs,
			Senders,
			Recipients,
			Subjects,
			Bodies,
			SubjectsBodies,
			Attachments

		}
#endregion

#region Public Properties
		public ActionTypes ActionType {
			get {return m_at;}
		}
		public ItemTypes ItemType {
			get {return m_it;}
		}
		public DataTypes DataType {
			get {return m_dt;}
		}
#endregion

#region Variables

		/// <summary>
		/// Field id of the string list inside the rule's "if" subrecord. Non-IP lists are read from
		/// it and written to it.
		/// </summary>
		private const WDBID TEXT_VALUES_ID = WDBID.WDBFLD_STRLIST_OBJ_ID;

		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox m_chkEnable;
		private WDBUIHlps.Controls.XPToolBar m_utilitytoolbar;
		private System.Windows.Forms.TextBox m_txtDescription;
		private System.Windows.Forms.ListView m_lvitems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.PictureBox m_imglargeWL;
		private System.Windows.Forms.PictureBox m_imglargeBL;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Backing store picked by the constructor. Each read and write of the enable flag and the
		/// rules goes through it.
		/// </summary>
		private DBEntity m_db;
		/// <summary>
		/// Control id stamped into every rule statement on save: SCL_WHITELISTED for Accept,
		/// SCL_BLACKLISTED for Block.
		/// </summary>
		private int m_scl_id;
		private ActionTypes m_at;
		private ItemTypes m_it;
		private DataTypes m_dt;

		private string m_sresname;
		private IniSection m_res;

		/// <summary>
		/// Set by every add, edit, remove and import, and cleared in OnActivate. OnDeactivate
		/// rewrites the stored rules only when it is true, so an edit path that skips it is never
		/// saved.
		/// </summary>
		private bool m_modified;
		/// <summary>
		/// Header string used for validation, import and the saved "if" subrecord, for example
		/// "::MAIL FROM::" for sender lists.
		/// </summary>
		private string m_header_id = "";
		private WDBCondType m_condtype = WDBCondType.WDBCT_IPADDR;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnAdd;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnAddList;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnRemove;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnEdit;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnImport;
		private WDBUIHlps.Controls.XPToolBarButton m_toolbtnExport;
#endregion

#region Constructor
		/// <summary>
		/// Example: (Block, Senders) gives the resource section "UIFormWLBLBlockSenders", control
		/// id SCL_BLACKLISTED, store DBMan.FromDeny, item type Emails, header "::MAIL FROM::" and a
		/// phrasing-match condition. Both switches cover every DataTypes value, so the fields are
		/// always set before the controls are built.
		/// </summary>
		public UIFormWLBL(ActionTypes at, DataTypes dt) {
			m_at = at;
			m_dt = dt;
			m_sresname = string.Format("UIFormWLBL{0}{1}", ActionType.ToString(), DataType.ToString());
            if (ActionType == ActionTypes.Accept) {
				m_scl_id = WDBCONST.SCL_WHITELISTED;
                switch (DataType) {
					case DataTypes.IPs:
						m_header_id = "::IP::";
                        m_db = DBMan.IPAccept;
						m_it = ItemTypes.IPs;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Senders:
						m_header_id = "::MAIL FROM::";
                        m_db = DBMan.FromAccept;
						m_it = ItemTypes.Emails;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
					case DataTypes.Recipients:
						m_header_id = "::RCPT TO::";
                        m_db = DBMan.ToAccept;
						m_it = ItemTypes.Emails;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
					case DataTypes.Subjects:
						m_header_id = "subject";
                        m_db = DBMan.SbjAccept;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Bodies:
						m_header_id = "::BDY::";
                        m_db = DBMan.BdyAccept;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.SubjectsBodies:
						m_header_id = "::BDYSBJ::";
                        m_db = DBMan.BdySbjAccept;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Attachments:
						m_header_id = "::FILENAME::";
                        m_db = DBMan.AttachAccept;
						m_it = ItemTypes.Filenames;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
				}
            }
            else {
				m_scl_id = WDBCONST.SCL_BLACKLISTED;
                switch (DataType) {
					case DataTypes.IPs:
						m_header_id = "::IP::";
                        m_db = DBMan.IPDeny;
						m_it = ItemTypes.IPs;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Senders:
						m_header_id = "::MAIL FROM::";
                        m_db = DBMan.FromDeny;
						m_it = ItemTypes.Emails;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
					case DataTypes.Recipients:
						m_header_id = "::RCPT TO::";
                        m_db = DBMan.ToDeny;
						m_it = ItemTypes.Emails;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
					case DataTypes.Subjects:
						m_header_id = "subject";
                        m_db = DBMan.SbjDeny;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Bodies:
						m_header_id = "::BDY::";
                        m_db = DBMan.BdyDeny;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.SubjectsBodies:
						m_header_id = "::BDYSBJ::";
                        m_db = DBMan.BdySbjDeny;
						m_it = ItemTypes.Expressions;
						m_condtype = WDBCondType.WDBCT_IPADDR;
						break;
					case DataTypes.Attachments:
						m_header_id = "::FILENAME::";
                        m_db = DBMan.AttachDeny;
						m_it = ItemTypes.Filenames;
						m_condtype = WDBCondType.WDBCT_PHRASING_MATCH;
						break;
				}
			}

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent because it adds buttons to m_utilitytoolbar,
			// which is created there. The selection handler also needs m_toolbtnEdit and
			// m_toolbtnRemove, which only exist from this point on.
			InitializeToolbar();
			// The comparer's Column is changed later by m_lvitems_ColumnClick, and every Sort call
			// uses it.
			m_lvitems.ListViewItemSorter = new ListViewItemComparer();
		}
#endregion

#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
				// The toolbar buttons are created in code rather than by the designer, so they are
				// not in components and are disposed one by one. Add-list exists only for
				// expression lists, which is why each button is null-checked.
				if (m_toolbtnAdd != null) {
					m_toolbtnAdd.Dispose();
				}
				if (m_toolbtnAddList != null) {
					m_toolbtnAddList.Dispose();
				}
				if (m_toolbtnRemove != null) {
					m_toolbtnRemove.Dispose();
				}
				if (m_toolbtnEdit != null) {
					m_toolbtnEdit.Dispose();
				}
				if (m_toolbtnImport != null) {
					m_toolbtnImport.Dispose();
				}
				if (m_toolbtnExport != null) {
					m_toolbtnExport.Dispose();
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
		private void InitializeComponent() {
            ResourceManager resources = new ResourceManager(typeof(UIFormWLBL));
            this.m_imglargeWL = new System.Windows.Forms.PictureBox();
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_lvitems = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_txtDescription = new System.Windows.Forms.TextBox();
            this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_chkEnable = new System.Windows.Forms.CheckBox();
            this.m_imglargeBL = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_imglargeWL
            // 
            this.m_imglargeWL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_imglargeWL.Image = ((System.Drawing.Image)(resources.GetObject("m_imglargeWL.Image")));
            this.m_imglargeWL.Location = new System.Drawing.Point(24, 312);
            this.m_imglargeWL.Name = "m_imglargeWL";
            this.m_imglargeWL.Size = new System.Drawing.Size(50, 50);
            this.m_imglargeWL.TabIndex = 2;
            this.m_imglargeWL.TabStop = false;
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.Controls.Add(this.m_lvitems);
            this.m_mainpanel.Controls.Add(this.m_txtDescription);
            this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
            this.m_mainpanel.Controls.Add(this.panel1);
            this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(504, 288);
            this.m_mainpanel.TabIndex = 1;
            // 
            // m_lvitems
            // 
            this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvitems.FullRowSelect = true;
            this.m_lvitems.HideSelection = false;
            this.m_lvitems.Location = new System.Drawing.Point(0, 74);
            this.m_lvitems.Name = "m_lvitems";
            this.m_lvitems.Size = new System.Drawing.Size(504, 150);
            this.m_lvitems.TabIndex = 2;
            this.m_lvitems.View = System.Windows.Forms.View.Details;
            this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
            this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
            this.m_lvitems.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvitems_AfterLabelEdit);
            this.m_lvitems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvitems_ColumnClick);
            this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 300;
            // 
            // m_txtDescription
            // 
            this.m_txtDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_txtDescription.Location = new System.Drawing.Point(0, 224);
            this.m_txtDescription.Multiline = true;
            this.m_txtDescription.Name = "m_txtDescription";
            this.m_txtDescription.ReadOnly = true;
            this.m_txtDescription.Size = new System.Drawing.Size(504, 64);
            this.m_txtDescription.TabIndex = 3;
            this.m_txtDescription.Text = "";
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
            this.m_utilitytoolbar.Location = new System.Drawing.Point(0, 40);
            this.m_utilitytoolbar.Name = "m_utilitytoolbar";
            this.m_utilitytoolbar.Size = new System.Drawing.Size(504, 34);
            this.m_utilitytoolbar.TabIndex = 1;
            this.m_utilitytoolbar.UniformWidth = false;
            this.m_utilitytoolbar.Vertical = false;
            this.m_utilitytoolbar.WrapButtons = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_chkEnable);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(504, 40);
            this.panel1.TabIndex = 0;
            // 
            // m_chkEnable
            // 
            this.m_chkEnable.Location = new System.Drawing.Point(8, 8);
            this.m_chkEnable.Name = "m_chkEnable";
            this.m_chkEnable.Size = new System.Drawing.Size(480, 24);
            this.m_chkEnable.TabIndex = 0;
            this.m_chkEnable.Text = "Enable";
            this.m_chkEnable.CheckedChanged += new System.EventHandler(this.m_chkEnable_CheckedChanged);
            // 
            // m_imglargeBL
            // 
            this.m_imglargeBL.Image = ((System.Drawing.Image)(resources.GetObject("m_imglargeBL.Image")));
            this.m_imglargeBL.Location = new System.Drawing.Point(80, 312);
            this.m_imglargeBL.Name = "m_imglargeBL";
            this.m_imglargeBL.Size = new System.Drawing.Size(48, 48);
            this.m_imglargeBL.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_imglargeBL.TabIndex = 3;
            this.m_imglargeBL.TabStop = false;
            // 
            // UIFormWLBL
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(552, 383);
            this.Controls.Add(this.m_imglargeBL);
            this.Controls.Add(this.m_imglargeWL);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormWLBL";
            this.Text = "UIFormWLBL";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
            this.m_mainpanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

#region IUIForm
		public IniSection Res {
			get {
				// Loaded once on first use and cached, from the form-strings section named after
				// the action and data kind.
				if (m_res == null) {
					m_res = IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}
		public string Title {
			get {return Res["Title"].Value;}
		}
		public string Description {
			get {return Res["Description"].Value;}
		}
		public System.Drawing.Image LargeImage {
			get {
				// The two picture boxes sit outside m_mainpanel. Only their images are used,
				// chosen here by action.
				if (ActionType == UIFormWLBL.ActionTypes.Block) {
					return this.m_imglargeBL.Image;
				}
				return this.m_imglargeWL.Image;
			}
		}
		public Control MainPanel {
			get {return m_mainpanel;}
		}
#endregion

#region Rule_Methods
		private ListViewItem AddRule (string str) {
			foreach (ListViewItem lvi in m_lvitems.Items) {
				if (string.Compare(lvi.Text, str, true) == 0) {
					//already exists, done.
					UpdateRule(lvi, str);
					return lvi;
				}
			}
			ListViewItem newlvi = m_lvitems.Items.Add(str);
			// Called directly with nulls to refresh the description box and button states. The
			// handler reads only the current selection.
			m_lvitems_SelectedIndexChanged(null, null);
			return newlvi;
		}
		/// <summary>
		/// Returns null when a different item already has the same text ignoring case. A match on
		/// the edited item itself is allowed, so a change in case alone still succeeds.
		/// </summary>
		private ListViewItem EditRule (ListViewItem lvi, string str) {
			foreach (ListViewItem lvi1 in m_lvitems.Items) {
				if (string.Compare(lvi1.Text, str, true) == 0) {
					if (lvi1 != lvi) {
						//already exists! fail.
						return null;
					}
				}
			}
			return UpdateRule(lvi, str);
		}
		private ListViewItem UpdateRule (ListViewItem lvi, string str) {
			lvi.Text = str;
			m_lvitems_SelectedIndexChanged(null, null);
			return lvi;
		}
#endregion

#region Rule_Collection_Methods
		/// <summary>
		/// Rebuilds the ListView from the store, clearing it first. IP items carry a CWdbIP in Tag,
		/// which the selection handler, edit and save paths cast back. Text items carry only their
		/// text.
		/// </summary>
		private void PopulateItems () {
			m_lvitems.Items.Clear();

			if (ItemType == ItemTypes.IPs) {	// The DataType being edited is an IP address
				#region IP_Rules
				ArrayList recs = m_db.GetRecordList(RulesWizardConstants.RULE_REFERENCE_ID);	//Get all the if/then conditions from the control
				foreach (WDBRecClass rec in recs) {	//For each condition...
					IWDBRec subrec = DBEntity.GetSubRecord(rec,RulesWizardConstants.IF_ID);	//Get the "if" sub-record
					string hdrid = (string)subrec[RulesWizardConstants.HEADER_HEADER_ID];	//Is the id for an IP address or an IP range?

					WDBIPPair pType;	//This data type is just an enumerated constant used to indicate the type of IP (single = IPPR_IPADDR or range = IPPR_IPADDRRANGE)
					// Records whose header is neither "::IP::" nor "::IPRANGE::" are skipped.
					// Their values never reach the list, so a later save drops them.
					if (string.Compare("::IP::", hdrid, true) == 0) { //IPs...
						pType = WDBIPPair.IPPR_IPADDR;
					}
					else if (string.Compare("::IPRANGE::", hdrid, true) == 0) {//IP ranges...
						pType = WDBIPPair.IPPR_IPADDRRANGE;
					}
					else {//neither, ignore item.
						continue;
					}

					IWDBCollection items = (IWDBCollection)subrec[RulesWizardConstants.VALUES_ID];	//Get a collection of the IP addresses or IP address ranges
					int cnt = items.Count;
					ulong quadword = 0;
					ListViewItem[] lvitems = new ListViewItem[cnt];	//Create an array of ListViewItems of the same size as the list of IP addresses or IP address ranges
					int numlvitems = 0;
					for (int i = 0; i < cnt; ++i) {	//Go through the list of IP addresses or IP address ranges
						// Each stored value is read as a 64-bit word and decoded with the pair
						// type of its record. That type decides whether the text shows a single
						// address or a range.
						wdbdefs.ReadQWORD(items,(uint)i,ref quadword);
						CWdbIP cip = new CWdbIP(quadword, pType);
						ListViewItem item = new ListViewItem(cip.ToString());
						item.Tag = cip;
						lvitems[numlvitems] = item;
						++numlvitems;
					}
					if (numlvitems > 0) {
						m_lvitems.Items.AddRange(lvitems);
					}
					lvitems = null;
				}
				#endregion
			}

			else {	// The DataType being edited is not IP
				#region NonIP_Rules

				// Non-IP lists keep all entries as strings in one collection of the rule's "if"
				// subrecord.
				IWDBCollection items = (IWDBCollection)(m_db.GetRuleSubRecord(RulesWizardConstants.IF_ID)[TEXT_VALUES_ID]);	//The strings from the "if" subrecord
				ListViewItem [] lvitems = new ListViewItem[items.Count];
				int i = 0;
				foreach (string s in items) {
					lvitems[i++] = new ListViewItem(s);
				}
				if (i > 0) {
					m_lvitems.Items.AddRange(lvitems);
				}
				lvitems = null;
				#endregion
			}
			m_lvitems_SelectedIndexChanged(null, null);
		}
#endregion

#region Methods
		/// <summary>
		/// Called each time the page is shown. The list is reloaded only when it has no items, so
		/// entries edited earlier stay in place across page switches. A genuinely empty list is
		/// re-read every time.
		/// </summary>
		public bool OnActivate() {
			m_modified = false;
			m_chkEnable.Checked = (bool)m_db.WDB[RulesWizardConstants.ENABLE_CONTROLID];
			if(m_lvitems.Items.Count <= 0) {
				PopulateItems();
			}
			// Called directly so the enabled state of the controls and the description box match
			// the stored values.
			m_chkEnable_CheckedChanged(null,null);
			m_lvitems_SelectedIndexChanged(null,null);
			return true;
		}

		public bool OnDeactivate() {
			// The enable flag is written only when it differs from the stored value.
			if ((bool)m_db.WDB[RulesWizardConstants.ENABLE_CONTROLID] != m_chkEnable.Checked) {
				m_db.WDB[RulesWizardConstants.ENABLE_CONTROLID] = m_chkEnable.Checked;
			}
			if (m_modified) {
				if (ItemType == ItemTypes.IPs) {	// Accept IPs or Block IPs
					#region IP_RULES
					// Items are split by their Tag's pair type: single addresses go into rec1
					// under "::IP::" and ranges into rec2 under "::IPRANGE::". Each value is
					// stored as its composite number.
					WDBRecClass rec1 = new WDBRecClass();	// Single IP addresses
					WDBRecClass rec2 = new WDBRecClass();	// IP address ranges

					rec1.SetType((WDBID)RulesWizardConstants.WDBFL_VALUE_HDR_NAME_VALUE_ID);	// The IP condition record is a name/value header record
					rec1[RulesWizardConstants.HEADER_HEADER_ID] = "::IP::";
					rec1[RulesWizardConstants.COND_OPERATION_ID] = WDBCondType.WDBCT_IPADDR;
					IWDBCollection subrecvalues1 = (IWDBCollection)rec1[RulesWizardConstants.VALUES_ID];

					rec2.SetType((WDBID)RulesWizardConstants.WDBFL_VALUE_HDR_NAME_VALUE_ID);	// The IP condition record is a name/value header record
					rec2[RulesWizardConstants.HEADER_HEADER_ID] = "::IPRANGE::";
					rec2[RulesWizardConstants.COND_OPERATION_ID] = WDBCondType.WDBCT_IPADDRRABGE;
					IWDBCollection subrecvalues2 = (IWDBCollection)rec2[RulesWizardConstants.VALUES_ID];
					foreach (ListViewItem item in m_lvitems.Items) {
						CWdbIP cip = (CWdbIP)item.Tag;
						if (cip.PType == WDBIPPair.IPPR_IPADDR) {
							subrecvalues1.Add((decimal)cip.IPComposite);
						}
						else if (cip.PType == WDBIPPair.IPPR_IPADDRRANGE) {
							subrecvalues2.Add((decimal)cip.IPComposite);
						}
					}
					// All existing records are deleted first. The list is then saved as exactly
					// two rule records, each an insert for m_scl_id, one holding rec1 and one
					// holding rec2.
					m_db.WDB.DeleteAll();
					WDBRecClass iprecs = new WDBRecClass();											// The rule record
					iprecs.SetType(RulesWizardConstants.RULE_REFERENCE_ID);	// The record type is the toplevel record in a rule set
					((IWDBRec)iprecs[RulesWizardConstants.RULE_STATEMENT_ID])[RulesWizardConstants.RULE_OPERATION_ID] = WDBOperationType.WDBOPER_INSERT;	// Operation type = insert
					((IWDBRec)iprecs[RulesWizardConstants.RULE_STATEMENT_ID])[RulesWizardConstants.RULE_CONTROLID_ID] = m_scl_id;	// Control ID of the list control
					IWDBCollection coll = (IWDBCollection)iprecs[RulesWizardConstants.IF_ID];	// Collection of subrecords off the rule record
					coll.Add(rec1);
					m_db.WDB.Append(iprecs);

					// The same rule record object is cleared and refilled for the second record,
					// holding the ranges.
					iprecs.Clear();																	// Clear the record for use as another WDB append datatype
					((IWDBRec)iprecs[RulesWizardConstants.RULE_STATEMENT_ID])[RulesWizardConstants.RULE_OPERATION_ID] = WDBOperationType.WDBOPER_INSERT;	// Operation type = insert
					((IWDBRec)iprecs[RulesWizardConstants.RULE_STATEMENT_ID])[RulesWizardConstants.RULE_CONTROLID_ID] = m_scl_id;	// Control ID of the list control
					coll = (IWDBCollection)iprecs[RulesWizardConstants.IF_ID];	// Collection of subrecords off the rule record
					coll.Add(rec2);
					m_db.WDB.Append(iprecs);
					#endregion RULES_BLOCK_RECIPIENTS
				}

				else {	// Accept Addresses, Accept Filenames, Block Addresses, Block Filenames etc
					#region NonIpRules

					// The statement and "if" fields are rewritten on every save, so the stored
					// rule always matches this page's action and data kind.
					m_db.GetRuleSubRecord(RulesWizardConstants.RULE_STATEMENT_ID)[RulesWizardConstants.RULE_OPERATION_ID] = WDBOperationType.WDBOPER_INSERT;	// Operation type = insert
					m_db.GetRuleSubRecord(RulesWizardConstants.RULE_STATEMENT_ID)[RulesWizardConstants.RULE_CONTROLID_ID] = m_scl_id;	// Control ID of the list control
					m_db.GetRuleSubRecord(RulesWizardConstants.IF_ID)[RulesWizardConstants.HEADER_HEADER_ID] = m_header_id;
					m_db.GetRuleSubRecord(RulesWizardConstants.IF_ID)[RulesWizardConstants.COND_OPERATION_ID] = m_condtype;

					IWDBCollection items = (IWDBCollection)m_db.GetRuleSubRecord(RulesWizardConstants.IF_ID)[TEXT_VALUES_ID];
					// Entries are removed from index 0 until the collection is empty. The list is
					// then copied in its current display order, so the saved order follows the
					// last sort.
					while (items.Count >0) {
						items.Remove(0);
					}
					foreach (ListViewItem lvi in m_lvitems.Items) {
						items.Add(lvi.Text);
					}
					#endregion
				}
			}
			// Runs on every deactivation, modified or not. OnAttach restores the same state by the
			// same name.
			ListViewStatePersist.SaveState(m_sresname, m_lvitems);
			return true;
		}
		public void OnAttach() {
			ListViewStatePersist.LoadState(m_sresname, m_lvitems);
		}
#endregion

#region XPToolbar
		private void InitializeToolbar() {
			// Email, filename and IP lists get one Add button that uses toolbtnAddClick.
			// Expression lists get the expression builder for Add, plus an "Add list" button that
			// opens the multiple-entry dialog through toolbtnAddClick.
			if (ItemType == ItemTypes.Emails || ItemType == ItemTypes.Filenames || ItemType == ItemTypes.IPs) {
				m_toolbtnAdd = new XPToolBarButton("new_24x24.png","Add",new System.EventHandler (this.toolbtnAddClick));
				m_utilitytoolbar.AddButton(m_toolbtnAdd);
			}
			else {	// Expressions use the expression builder dialog, plus a list input dialog for multiple entries
				m_toolbtnAdd = new XPToolBarButton("new_24x24.png","Add",new System.EventHandler (this.toolbtnAddExpressionClick));
				m_utilitytoolbar.AddButton(m_toolbtnAdd);
				m_toolbtnAddList = new XPToolBarButton("new_24x24.png","Add list",new System.EventHandler (this.toolbtnAddClick));
				m_utilitytoolbar.AddButton(m_toolbtnAddList);
			}
			m_toolbtnRemove = new XPToolBarButton("remove_24x24.png","Remove",new System.EventHandler(this.toolbtnRemoveClick));
			m_utilitytoolbar.AddButton(m_toolbtnRemove);
			// A button built with no arguments goes between the Remove group and the Edit group,
			// and again before Import.
			m_utilitytoolbar.AddButton(new XPToolBarButton());

			if (ItemType == ItemTypes.Emails || ItemType == ItemTypes.Filenames || ItemType == ItemTypes.IPs) {
				m_toolbtnEdit = new XPToolBarButton("edit_24x24.png","Edit",new System.EventHandler (this.toolbtnEditClick));
				m_utilitytoolbar.AddButton(m_toolbtnEdit);
			}
			else {
				m_toolbtnEdit = new XPToolBarButton("edit_24x24.png","Edit",new System.EventHandler (this.toolbtnEditExpressionClick));
				m_utilitytoolbar.AddButton(m_toolbtnEdit);
			}
			m_utilitytoolbar.AddButton(new XPToolBarButton());
			m_toolbtnImport = new XPToolBarButton("import_24x24.png","Import",new System.EventHandler(this.toolbtnImportClick));
			m_utilitytoolbar.AddButton(m_toolbtnImport);
			m_toolbtnExport = new XPToolBarButton("export_24x24.png","Export",new System.EventHandler(this.toolbtnExportClick));
			m_utilitytoolbar.AddButton(m_toolbtnExport);
		}

		/// <summary>
		/// Passed to the entry dialogs and used by label editing. The validator may rewrite the
		/// entry through the ref argument, and callers store the rewritten text.
		/// </summary>
		private bool CheckEntryHandler(ref string sentry) {
			return DBMan.ValidateTextData(m_header_id,ref sentry);
		}
#endregion

#region XPToolbarHandlers
		private void toolbtnAddClick(object sender, EventArgs e) {
			// Expressions reach this branch only from the "Add list" button. The caption key picks
			// the dialog's texts, and each returned entry goes through AddRule, so entries already
			// listed are updated rather than duplicated.
			if (ItemType == ItemTypes.Emails || ItemType == ItemTypes.Filenames || ItemType == ItemTypes.Expressions) {	// Display another UI form that does more error checking
				string scaption = "AddressesForm";
				switch (ItemType) {
					case ItemTypes.Emails:
						scaption = "AddressesForm";
						break;
					case ItemTypes.Filenames:
						scaption = "AttachmentFilenamesForm";
						break;
					case ItemTypes.Expressions:
					default:
						scaption = "ExpressionsForm";
						break;
				}
				using (MultipleEntryForm dlg = new MultipleEntryForm(scaption,new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler))) {
					if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						return;
					m_modified = true;
					MainForm.Modified();
					m_lvitems.SelectedItems.Clear();
					foreach (string s in dlg.Entries) {
						ListViewItem lvi = AddRule(s);
						lvi.Selected = true;
					}
					m_lvitems.Sort();
					m_lvitems.Focus();
				}
			}
			else if (ItemType == ItemTypes.IPs) {
				// The dialog's address also becomes the Tag, as a new CWdbIP. This replaces any
				// Tag on an existing item that AddRule matched.
				using (IPEditForm dlg = new IPEditForm()) {
					if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						return;
					m_modified = true;
					MainForm.Modified();
					m_lvitems.SelectedItems.Clear();
					ListViewItem lvi = AddRule(dlg.AddressEntry.ToString());
					lvi.Tag = new CWdbIP(dlg.AddressEntry);
					lvi.Selected = true;
					m_lvitems.Sort();
					m_lvitems.Focus();
				}
			}
		}
		private void toolbtnAddExpressionClick(object sender, EventArgs e) {
			// The first argument is true for every data kind except Subjects.
			using (ExpressionBuilderForm expressionForm = new ExpressionBuilderForm (DataType != DataTypes.Subjects,
				new ExpressionBuilderForm.CheckEntryEvent(CheckEntryHandler))) {
				if (expressionForm.ShowDialog() == DialogResult.OK) {
					m_lvitems.SelectedItems.Clear();
					ListViewItem lvi = AddRule(expressionForm.Expression);
					lvi.Selected = true;
					m_modified = true;
					MainForm.Modified();
					m_lvitems.Sort();
					m_lvitems.Focus();
				}
			}
		}
		private void toolbtnRemoveClick(object sender, EventArgs e) {
			if (m_lvitems.SelectedItems.Count <= 0) {
				return;
			}
			// Asks once for the whole selection. Cancelling the question leaves the list and the
			// modified flag unchanged.
			if (!WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) {
				return;
			}
			foreach (ListViewItem lvi in m_lvitems.SelectedItems) {
				lvi.Remove();
				m_modified = true;
				MainForm.Modified();
			}
		}
		private void toolbtnEditClick(object sender, EventArgs e) {
			// Editing needs exactly one selected item, which matches the Edit button's enabled
			// rule.
			if (m_lvitems.SelectedItems.Count != 1) {
				return;
			}
			ListViewItem lvi = m_lvitems.SelectedItems[0];

			// Email and filename edits happen in place. m_lvitems_AfterLabelEdit validates the
			// result and turns label editing off again. Expression items are not handled here;
			// they go to toolbtnEditExpressionClick.
			if (ItemType == ItemTypes.Emails || ItemType == ItemTypes.Filenames) {
				m_lvitems.LabelEdit = true;
				lvi.BeginEdit();
			}
			else if (ItemType == ItemTypes.IPs) {
				ListViewItem newlvi;
				using (IPEditForm dlg = new IPEditForm()) {
					// Each pass re-seeds the dialog from the item's current Tag, so a rejected
					// duplicate is discarded and the user starts again from the stored value.
					// Cancelling at any pass returns with nothing changed.
					while (true) {
						dlg.AddressEntry = new CWdbIP((CWdbIP)lvi.Tag);
						if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
							return;
						}
						if (null != (newlvi = EditRule(lvi, dlg.AddressEntry.ToString()))) {
							break;
						}
						WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
					}
					m_modified = true;
					MainForm.Modified();
					newlvi.Tag = new CWdbIP(dlg.AddressEntry);
				}
				m_lvitems_SelectedIndexChanged(null,null);
				m_lvitems.Sort();
			}
		}
		private void toolbtnEditExpressionClick(object sender, EventArgs e) {
			if (m_lvitems.SelectedItems.Count != 1) {
				return;
			}
			ListViewItem lvi = m_lvitems.SelectedItems[0];
			using (ExpressionBuilderForm expressionForm = new ExpressionBuilderForm (DataType != DataTypes.Subjects,
				new ExpressionBuilderForm.CheckEntryEvent(CheckEntryHandler))) {
				// Like the IP edit loop, each pass restarts from the item's current text. The loop
				// ends only on a unique expression or on cancel.
				while (true) {
					expressionForm.Expression = lvi.Text;
					if (expressionForm.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
						return;
					}
					if (EditRule(lvi, expressionForm.Expression) != null) {
						break;
					}
					MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
				}
				m_modified = true;
				MainForm.Modified();
				m_lvitems_SelectedIndexChanged(null,null);
				m_lvitems.Sort();
			}
		}

		/// <summary>
		/// With no import report on disk, only the message is shown, as an error or as information.
		/// When the report exists, the same message is shown with a question, and a yes opens the
		/// report through the shell.
		/// </summary>
		private void HandleImportReportandMessage (string smessage, bool berror) {
			string sfile = PathHelpers.NormalizePath(".\\ImportReport.log");	// Just the log location (there are variations)
			if (!System.IO.File.Exists(sfile)) {
				if (berror) {
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(smessage);
				}
				else {
					WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxInfo(smessage);
				}
				return;
			}
			if (berror) {
				if (!WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxQuestionWarning(string.Format("{0}\r\n\r\n{1}",smessage, Res["questionImportReport"].Value))) {
					return;
				}
			}
			else {
				if (!WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxQuestion(string.Format("{0}\r\n\r\n{1}",smessage, Res["questionImportReport"].Value))) {
					return;
				}
			}
			try {
				System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo(sfile);
				pi.UseShellExecute = true;
				System.Diagnostics.Process.Start(pi);
			}
			catch {
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorExecuting"].Value);
			}
		}

		private void toolbtnImportClick(object sender, EventArgs e) {
			using (OpenFileDialog ofd = new OpenFileDialog()) {
				ofd.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*||";
				if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
					return;
				}
				WDBRecClass rec = new WDBRecClass();
				WDB_ERROR err;
				string serror = null;
				// Both IP lists import with the "::IP::" header. Any other result besides SUCCESS
				// and SOMEICONVERTED shows the returned error text and leaves the list unchanged.
				err = (WDB_ERROR)peltatix.wdbdefs.ListImport((DataType == DataTypes.IPs) ? "::IP::" : m_header_id,
					ofd.FileName,rec,ref serror);
				switch ((int)err) {
					case (int)WDB_ERROR.SUCCESS:
						HandleImportReportandMessage(Res["msgImportSuccessful"].Value, false);
						break;
					case (int)WDB_ERROR.SOMEICONVERTED:
						HandleImportReportandMessage(serror,true);
						break;
					default:
						WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(serror);
						return;
				}
				m_modified = true;
				MainForm.Modified();
				m_lvitems.SelectedItems.Clear();
				// Both sorted lists use a comparer that ignores case. dict holds the current
				// items, and toadd collects new ones, so a value repeated in the file is added
				// only once.
				SortedList dict = new SortedList(new NonCaseSensitiveComparer(), m_lvitems.Items.Count);
				SortedList toadd = new SortedList(new NonCaseSensitiveComparer());

				foreach (ListViewItem lvi in m_lvitems.Items) {
					dict.Add(lvi, lvi);
				}

				if (ItemType == ItemTypes.IPs) {
					IWDBCollection iprecs = (IWDBCollection)rec[RulesWizardConstants.IF_ID];
					WDBIPPair pType = WDBIPPair.IPPR_IPADDR;
					IWDBCollection iprecs0 = null;
					int cnt = 0;
					ulong quadword = 0;
					// The imported "if" collection is read as two records: the first decoded as
					// single addresses and the second as ranges, since pType changes after the
					// first pass.
					for (int i = 0; i < 2; ++i) {
						iprecs0 = (IWDBCollection)((IWDBRec)iprecs[i])[RulesWizardConstants.VALUES_ID];
						cnt = iprecs0.Count;
						for (int i0 = 0; i0 < cnt; ++i0) {
							peltatix.wdbdefs.ReadQWORD(iprecs0,(uint)i0,ref quadword);
							CWdbIP cip = new CWdbIP(quadword, pType);
							string stext = cip.ToString();
							ListViewItem newlvi = new ListViewItem(stext);
							if (dict.ContainsKey(newlvi) == false) {
								if (toadd.ContainsKey(newlvi) == false) {
									newlvi.Tag = cip;
									newlvi.Selected = true;
									toadd.Add(newlvi,null);
								}
							}
							else {
								// A value that is already listed is not added again. The existing
								// item gets the imported Tag and text and is marked selected.
								newlvi = (ListViewItem)dict[newlvi];
								newlvi.Tag = cip;
								newlvi.Selected = true;
								newlvi.Text = stext;
							}
						}
						pType = WDBIPPair.IPPR_IPADDRRANGE;
					}
				}
				else {
					IWDBCollection vals = (IWDBCollection)DBEntity.GetSubRecord
						(rec,RulesWizardConstants.IF_ID)
						[TEXT_VALUES_ID];
					foreach (string str in vals) {
						ListViewItem newlvi = new ListViewItem(str);
						if (dict.ContainsKey(newlvi) == false) {
							if (toadd.ContainsKey(newlvi) == false) {
								newlvi.Selected = true;
								toadd.Add(newlvi,null);
							}
						}
						else {
							newlvi = (ListViewItem)dict[newlvi];
							newlvi.Selected = true;
							newlvi.Text = str;
						}
					}
				}
				// New items go in with one AddRange call, in the comparer's order. The final Sort
				// then applies the ListView's own comparer.
				if (toadd.Count > 0) {
					ListViewItem [] lvitems = new ListViewItem[toadd.Keys.Count];
					int i = 0;
					foreach (ListViewItem lvi in toadd.Keys) {
						lvitems[i++] = lvi;
					}
					m_lvitems.Items.AddRange(lvitems);
				}
				m_lvitems.Sort();
				m_lvitems.Focus();
			}
		}
		private void toolbtnExportClick(object sender, EventArgs e) {
			bool bselected = false;
			// bselected is set only when items are selected and the user answers yes to the common
			// export question ("Export only the selected entries?").
			if (m_lvitems.SelectedItems.Count > 0 && WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxQuestion(IniConfig.FormStrings["common"]["questionWLBLExport"].Value)) {
				bselected = true;
			}

			using (SaveFileDialog sfd = new SaveFileDialog()) {
				sfd.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*||";
				if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
					return;
				}
				// Writes either all items or only the selected ones, depending on the answer
				// above.
				ListViewHelpers.ExportItemsToFile(sfd.FileName,m_lvitems,bselected);
			}
		}
#endregion

#region Control_Handlers
		private void m_chkEnable_CheckedChanged(object sender, System.EventArgs e) {
			// A single flag enables or disables the description box, toolbar and list together.
			m_txtDescription.Enabled = m_utilitytoolbar.Enabled = m_lvitems.Enabled = m_chkEnable.Checked;
			MainForm.Modified();
		}

		private void m_lvitems_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Edit requires exactly one selected item and Remove at least one. With any other
			// count the description shows the "none selected" text.
			m_toolbtnEdit.Enabled = m_lvitems.SelectedItems.Count == 1;
			m_toolbtnRemove.Enabled = m_lvitems.SelectedItems.Count > 0;

			if (m_lvitems.SelectedItems.Count != 1) {
				m_txtDescription.Text = Res["txtNoneSelected"].Value;
				return;
			}
			ListViewItem lvi = m_lvitems.SelectedItems[0];
			string stext = null;
			if (ItemType == ItemTypes.IPs) {
				// IP items must carry a CWdbIP Tag. Every path that creates IP items sets one.
				CWdbIP cip = (CWdbIP)lvi.Tag;
				wdbdefs.IPTxtDesc(cip.IPComposite, cip.PType, ref stext);
			}
			else if (ItemType == ItemTypes.Emails) {
				wdbdefs.AddressTxtDesc(lvi.Text, ref stext);
			}
			else if (ItemType == ItemTypes.Filenames) {
				wdbdefs.FilenameTxtDesc(lvi.Text, ref stext);
			}
			else {
				wdbdefs.ExpressionTxtDesc(lvi.Text,ref stext);
			}
			m_txtDescription.Text = stext;
		}

		private void m_lvitems_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e) {
			// Label editing is turned off again at once, so only the Edit path starts it. A null
			// label means the user cancelled the edit.
			m_lvitems.LabelEdit = false;
			if (e.Label == null) {
				return;
			}
			string str = e.Label;
			// The control's own label change is cancelled. The text is applied through EditRule
			// instead, after validation and any rewrite by the validator, or not at all.
			e.CancelEdit = true;
			if (!CheckEntryHandler(ref str))
				return;
			if (EditRule(m_lvitems.Items[e.Item], str) == null) {
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
				return;
			}
			m_lvitems_SelectedIndexChanged(null,null);
			m_modified = true;
			MainForm.Modified();
			m_lvitems.Sort();
		}

		private void m_lvitems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// F2 with no modifiers, or Enter, opens the edit path for the current selection, and
			// Delete removes it. The form's KeyDown is wired to this handler too.
			if (e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift) {
				m_lvitems_DoubleClick(sender,e);
			}
			else if (e.KeyCode == Keys.Return) {
				m_lvitems_DoubleClick(null, null);
			}
			else if (e.KeyCode == Keys.Delete) {
				toolbtnRemoveClick(null,null);
			}
		}

		private void m_lvitems_DoubleClick(object sender, System.EventArgs e) {
			// Expression items open the expression builder. Other types use the common edit
			// handler, which edits email and filename items in place and opens the address dialog
			// for IPs.
			if (ItemType == ItemTypes.Expressions) {
				toolbtnEditExpressionClick(null,null);
			}
			else {
				toolbtnEditClick(null,null);
			}
		}

		private void m_lvitems_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			// The list has one column, so e.Column is 0 in practice. Sort is called again so the
			// new setting takes effect at once.
			ListViewItemComparer comparer = (ListViewItemComparer)m_lvitems.ListViewItemSorter;
			comparer.Column = e.Column;
			m_lvitems.Sort();
		}
#endregion
	}
}
