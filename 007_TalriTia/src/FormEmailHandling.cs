/*
 * Edits the table of suspect e-mail rules, each mapping an SCL value to an action for handled
 * mail. OnActivate loads the stored records into m_aitems. SortFixAddItems then sorts them by SCL,
 * raises any action that is milder than the one before it, works out each rule's upper SCL bound
 * and rebuilds the list view. The Add, Remove and Edit toolbar buttons (and double-click, Return
 * and Delete) change m_aitems, rerun SortFixAddItems and set m_modified. OnDeactivate writes the
 * table back only when m_modified is set and drops m_aitems, so the next activation reloads it.
 */
using System;
using System.Resources;
using System.Collections;
using System.Data.OleDb;
using Microsoft.Win32;
using wdbnet20;
using QDBUsers;

using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;

namespace TalriTia
{
	/// <summary>
	/// Page for the handling of suspect e-mail by SCL.
	/// </summary>
	public class UIFormEmailHandling : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private XPToolBar m_utilitytoolbar;
		private System.Windows.Forms.ListView m_lvitems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// Row icons; AddSCLItem picks them by the EmailHandlingItem.ImgIndex values.
		/// </summary>
		private System.Windows.Forms.ImageList m_imglistItems;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		// UI folder name in resource
		private string m_sresname;

		// name space for UI strings
		private IniSection m_res;

		// contents of the suspect e-mail table
		private bool m_modified;
		/// <summary>
		/// Working copy of the rules, one EmailHandlingItem per stored record. The list view is
		/// rebuilt from it by SortFixAddItems, and it is null between OnDeactivate and the next
		/// OnActivate.
		/// </summary>
		private ArrayList m_aitems;

		// toolbar buttons
		private XPToolBarButton m_toolbtnAdd;
		private XPToolBarButton m_toolbtnRemove;
		private XPToolBarButton m_toolbtnEdit;

		/// <summary>
		/// The toolbar is built after InitializeComponent because InitializeToolbar adds its
		/// buttons to m_utilitytoolbar, which InitializeComponent creates.
		/// </summary>
		public UIFormEmailHandling()
		{
			// UI folder name in resource
			m_sresname = "UIFormEmailHandling";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Initialize toolbar
			//
			InitializeToolbar();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The three toolbar buttons are created in InitializeToolbar rather than in the
			// components container, so they are disposed here separately.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				if( m_toolbtnAdd != null)
					m_toolbtnAdd.Dispose();
				if( m_toolbtnRemove != null)
					m_toolbtnRemove.Dispose();
				if( m_toolbtnEdit != null)
					m_toolbtnEdit.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormEmailHandling));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lvitems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_imglistItems = new System.Windows.Forms.ImageList(this.components);
			this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(456, 176);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lvitems);
			this.m_mainpanel.Controls.Add(this.m_utilitytoolbar);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(424, 208);
			this.m_mainpanel.TabIndex = 1;
			// 
			// m_lvitems
			// 
			this.m_lvitems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.m_lvitems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_lvitems.FullRowSelect = true;
			this.m_lvitems.HideSelection = false;
			this.m_lvitems.Location = new System.Drawing.Point(0, 34);
			this.m_lvitems.Name = "m_lvitems";
			this.m_lvitems.Size = new System.Drawing.Size(424, 174);
			this.m_lvitems.SmallImageList = this.m_imglistItems;
			this.m_lvitems.TabIndex = 2;
			this.m_lvitems.View = System.Windows.Forms.View.Details;
			this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
			this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
			this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 80;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 80;
			// 
			// m_imglistItems
			// 
			this.m_imglistItems.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.m_imglistItems.ImageSize = new System.Drawing.Size(16, 16);
			this.m_imglistItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imglistItems.ImageStream")));
			this.m_imglistItems.TransparentColor = System.Drawing.Color.Transparent;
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
			this.m_utilitytoolbar.Location = new System.Drawing.Point(0, 0);
			this.m_utilitytoolbar.Name = "m_utilitytoolbar";
			this.m_utilitytoolbar.Size = new System.Drawing.Size(424, 34);
			this.m_utilitytoolbar.TabIndex = 1;
			this.m_utilitytoolbar.UniformWidth = false;
			this.m_utilitytoolbar.Vertical = false;
			this.m_utilitytoolbar.WrapButtons = false;
			// 
			// UIFormEmailHandling
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 239);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormEmailHandling";
			this.Text = "UIFormEmailHandling";
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Loaded on first use from the form-strings section named by m_sresname and then cached;
		/// every UI string of this page is looked up through it.
		/// </summary>
		public IniSection Res
		{
			get
			{
				if( m_res == null ) 
				{
					m_res = IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}

		//
		// IUIForm members
		//

		public string Title
		{
			get { return Res["Title"].Value; }
		}

		public string Description
		{
			get { return Res["Description"].Value; }
		}

		public System.Drawing.Image LargeImage
		{
			get { return m_imglarge.Image; }
		}

		/// <summary>
		/// Returns the panel holding the toolbar and list view rather than the form itself.
		/// </summary>
		public System.Windows.Forms.Control MainPanel
		{
			get { return m_mainpanel; }
		}

		/// <summary>
		/// Turns the three special SCL constants into their localized names; any other value, such
		/// as 5, comes back as its digits, "5".
		/// </summary>
		public string SCL2String(int sclid)
		{
			if( sclid == WDBCONST.SCL_UNPROCESSED )
			{
				return Res["strUnprocessed"].Value;
			}
			if( sclid == WDBCONST.SCL_WHITELISTED )
			{
				return Res["strWhitelisted"].Value;
			}
			if ( sclid == WDBCONST.SCL_BLACKLISTED )
			{
				return Res["strBlacklisted"].Value;
			}
			return sclid.ToString();
		}

		/// <summary>
		/// Appends one row for ehi and returns it. Column one shows SCL 0 to 9 as a single number
		/// or, when SortFixAddItems gave the rule an upper bound m_sclhi above it, as a range such
		/// as "0 - 3"; other SCL values are shown by name. Column two and the icon follow the
		/// action, with reroute tinted light red and delete or reject a stronger red. An action
		/// outside these four gets no second column.
		/// </summary>
		private System.Windows.Forms.ListViewItem AddSCLItem(EmailHandlingItem ehi)
		{
			System.Windows.Forms.ListViewItem lvi;
			int sclid, sclhi;

			// column 1: SCL range: use the predefined name for these constants
			sclid = (int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
			if( sclid >= 0 && sclid <= 9 )
			{
				sclhi = ehi.m_sclhi;
				if((sclhi != -1) && (sclhi != sclid))
				{
					// a range from sclid to sclhi
					lvi = m_lvitems.Items.Add(
						String.Format("{0} - {1}", sclid, sclhi),
						(int)EmailHandlingItem.ImgIndex.eEHI_ACCEPT
					);
				}
				else
				{
					// a single value
					lvi = m_lvitems.Items.Add(
						sclid.ToString(),
						(int)EmailHandlingItem.ImgIndex.eEHI_ACCEPT
					);
				}
			}
			else
			{
				// the special SCL indicators are shown by name
				lvi = m_lvitems.Items.Add(SCL2String(sclid));
			}

			// column 2: this action
			switch((int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_ACTION))
			{
				case (int)WDBEmailAction.WDB_EMAIL_ACCEPT:
					lvi.SubItems.Add(Res["strActionAccept"].Value);
					lvi.ImageIndex = (int)EmailHandlingItem.ImgIndex.eEHI_ACCEPT;
					break;
				case (int)WDBEmailAction.WDB_EMAIL_REROUTE:
					lvi.SubItems.Add(Res["strActionReroute"].Value);
					lvi.ImageIndex = (int)EmailHandlingItem.ImgIndex.eEHI_REROUTE;
					lvi.BackColor = System.Drawing.Color.FromArgb(255, 224, 224);
					break;
				case (int)WDBEmailAction.WDB_EMAIL_DELETE:
					lvi.SubItems.Add(Res["strActionDelete"].Value);
					lvi.ImageIndex = (int)EmailHandlingItem.ImgIndex.eEHI_DELETE;
					lvi.BackColor = System.Drawing.Color.FromArgb(255, 196, 196);
					break;
				case (int)WDBEmailAction.WDB_EMAIL_REJECT:
					lvi.SubItems.Add(Res["strActionReject"].Value);
					lvi.ImageIndex = (int)EmailHandlingItem.ImgIndex.eEHI_REJECT;
					lvi.BackColor = System.Drawing.Color.FromArgb(255, 196, 196);
					break;
			}

			// tag
			lvi.Tag = ehi;

			// The row keeps its item in Tag, which the toolbar handlers read back to find the
			// record behind a selection.
			return lvi;
		}

		/// <summary>
		/// Rebuilds m_aitems from the stored suspect e-mail records and clears m_modified. The
		/// sort-and-fix step may already change actions in the freshly loaded records.
		/// </summary>
		public bool OnActivate()
		{
			ArrayList arrec;

			m_modified = false;
			arrec = DBMan.MainCfg.GetRecordList(WDBID.WDB_TUNE_SUSPECT_EMAIL_ID);
			m_aitems = new ArrayList(arrec.Count);
			foreach(WDBRecClass rec in arrec)
			{
				m_aitems.Add(new EmailHandlingItem(rec));
			}
			SortFixAddItems(null);
			return true;
		}

		/// <summary>
		/// Called after every change to m_aitems; ehiselect, when not null, is selected again in
		/// the rebuilt view.
		/// </summary>
		public void SortFixAddItems(EmailHandlingItem ehiselect)
		{
			// Sorting:
			//	Sort all records by scl, lowest SCL first
			m_aitems.Sort(new EmailHandlingItemComparer());

			// Fix:
			//	1) when there is a gap, for example, wl: 0-3, reject: 7 - 9,
			//	   then the records in the gap should be assigned the prior action.
			//	   In the example, SCL 4,5,6 get the action of SCL 0-3

			// pass one: reset the upper SCL bound of all records
			foreach(EmailHandlingItem ehi in m_aitems)
			{
				// m_sclhi is recomputed from scratch below, so a bound left from an earlier run or
				// from a removed neighbour does not survive.
				ehi.m_sclhi = -1;
			}

			int sclid;
			bool isrecord;						// if there was an intentional rule
			EmailHandlingItem ehiprev = null;	// prev. intentional rule
			WDBEmailAction prevaction;			// prior action
			WDBEmailAction currentaction;

			isrecord = false;
			ehiprev = null;
			// Starting from accept means the first record is never raised, and ehiprev, still null
			// then, is never read in the switch.
			prevaction = WDBEmailAction.WDB_EMAIL_ACCEPT;
			currentaction = WDBEmailAction.WDB_EMAIL_ACCEPT;
			// pass two: an action may not be milder than the prior action
			foreach(EmailHandlingItem ehi in m_aitems)
			{
				currentaction = (WDBEmailAction)ehi.m_dbrec.get_PropDat(
					(WDBID)WDBSpamEmailID.WDBM_ACTION);
				// Raises the current action to the previous one when it is milder, copying the
				// settings that action needs from the previous record. After reroute, accept
				// becomes reroute with the same address. After reject, accept or reroute becomes
				// reject with the same finish-processing value and reject message. After delete,
				// accept or reroute becomes delete. Reject after delete and delete after reject
				// are left as they are. Example: SCL 3 reject followed by SCL 6 accept gives SCL 6
				// reject.
				switch(prevaction)
				{
					case WDBEmailAction.WDB_EMAIL_REROUTE:
						if(currentaction == WDBEmailAction.WDB_EMAIL_ACCEPT)
						{
							currentaction = WDBEmailAction.WDB_EMAIL_REROUTE;
							ehi.m_dbrec.set_PropDat(
								(WDBID)WDBEmailPropertyID.WDBM_ADDRESS,
								ehiprev.m_dbrec.get_PropDat(
									(WDBID)WDBEmailPropertyID.WDBM_ADDRESS));
						}
						break;
					case WDBEmailAction.WDB_EMAIL_REJECT:
						if(currentaction == WDBEmailAction.WDB_EMAIL_ACCEPT)
						{
							currentaction = WDBEmailAction.WDB_EMAIL_REJECT;
							ehi.m_dbrec.set_PropDat(
								(WDBID)WDBSpamEmailID.WDBM_FINISH_PROCESSING,
								ehiprev.m_dbrec.get_PropDat(
									(WDBID)WDBSpamEmailID.WDBM_FINISH_PROCESSING));
							ehi.m_dbrec.set_PropDat(
								(WDBID)WDBSpamEmailID.WDBM_EMAIL_REJECT_MESSAGE,
								ehiprev.m_dbrec.get_PropDat(
									(WDBID)WDBSpamEmailID.WDBM_EMAIL_REJECT_MESSAGE));
						}
						else if(currentaction == WDBEmailAction.WDB_EMAIL_REROUTE)
						{
							currentaction = WDBEmailAction.WDB_EMAIL_REJECT;
							ehi.m_dbrec.set_PropDat(
								(WDBID)WDBSpamEmailID.WDBM_FINISH_PROCESSING,
								ehiprev.m_dbrec.get_PropDat(
									(WDBID)WDBSpamEmailID.WDBM_FINISH_PROCESSING));
							ehi.m_dbrec.set_PropDat(
								(WDBID)WDBSpamEmailID.WDBM_EMAIL_REJECT_MESSAGE,
								ehiprev.m_dbrec.get_PropDat(
									(WDBID)WDBSpamEmailID.WDBM_EMAIL_REJECT_MESSAGE));
						}
						break;
					case WDBEmailAction.WDB_EMAIL_DELETE:
						if(currentaction == WDBEmailAction.WDB_EMAIL_ACCEPT)
						{
							currentaction = WDBEmailAction.WDB_EMAIL_DELETE;
						}
						else if(currentaction == WDBEmailAction.WDB_EMAIL_REROUTE)
						{
							currentaction = WDBEmailAction.WDB_EMAIL_DELETE;
						}
						break;
				}
				// The raised action is written into the record itself, so it becomes part of what
				// OnDeactivate saves.
				ehi.m_dbrec.set_PropDat(
					(WDBID)WDBSpamEmailID.WDBM_ACTION,
					currentaction);

				// remember the prior action
				ehi.m_prioraction = prevaction;

				// the previous rule covers the SCLs up to this one
				sclid = (int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
				// An SCL of 0 to 9 closes the previous in-range rule just below itself: rules at 0
				// and 4 give the first one m_sclhi 3. A value outside that range closes the
				// previous in-range rule at 9. An in-range rule that is last in the list keeps
				// m_sclhi -1 and is shown as a single value.
				if(sclid >= 0 && sclid <= 9)
				{
					if(isrecord)
					{
						ehiprev.m_sclhi = sclid - 1;
					}
					isrecord = true;
				}
				else
				{
					if(isrecord)
					{
						ehiprev.m_sclhi = 9;
					}
					isrecord = false;
				}
				// ehiprev is the record just before, whether or not its SCL is in range; isrecord
				// says whether its bound may be set.
				ehiprev = ehi;
				prevaction = currentaction;
			}

			// pass three: add all to list view
			m_lvitems.Items.Clear();
			foreach(EmailHandlingItem ehi in m_aitems)
			{
				System.Windows.Forms.ListViewItem lvi;
				lvi = AddSCLItem(ehi);
				// engage the selection
				if(ehiselect != null && ehi == ehiselect)
				{
					lvi.Selected = true;
				}
			}
			// Called directly so the Edit and Remove buttons match the rebuilt selection.
			m_lvitems_SelectedIndexChanged(null, null);
			m_lvitems.Focus();
		}

		/// <summary>
		/// Saves the list view layout. Then, only if something was changed, it deletes each stored
		/// suspect e-mail record and appends the record of each item in m_aitems, replacing the
		/// stored table with the edited list.
		/// </summary>
		public bool OnDeactivate()
		{
			ArrayList arrec;

			WDBUIHlps.UI.Helpers.ListViewStatePersist.SaveState(this, m_lvitems);
			arrec = DBMan.MainCfg.GetRecordList(WDBID.WDB_TUNE_SUSPECT_EMAIL_ID);
			if (m_modified)
			{
				foreach(WDBRecClass rec in arrec)
				{
					DBMan.MainCfg.DeleteRecord(rec);
				}
				foreach(EmailHandlingItem ehi in m_aitems)
				{
					DBMan.MainCfg.WDB.Append(ehi.m_dbrec);
				}
			}
			// m_aitems is dropped in every case; OnActivate builds it again.
			m_aitems = null;
			return true;
		}

		/// <summary>
		/// Pairs with the SaveState call in OnDeactivate for the same list view.
		/// </summary>
		public void OnAttach()
		{
			WDBUIHlps.UI.Helpers.ListViewStatePersist.LoadState(this, m_lvitems);
		}

		private void InitializeToolbar()
		{
			// Each button gets an image file name, a tool tip and its click handler. Add, Remove
			// and Edit are kept in fields so the selection handler can enable or disable them and
			// Dispose can release them.
			m_toolbtnAdd = new XPToolBarButton(
				"new_24x24.png",		// filename
				"Add",					// tool tip
				new EventHandler(this.toolbtnAddClick)	// on click
				);
			m_utilitytoolbar.AddButton(m_toolbtnAdd);
			m_toolbtnRemove = new XPToolBarButton(
				"remove_24x24.png",	// filename
				"Remove",				// tool tip
				new EventHandler(this.toolbtnRemoveClick)	// on click
				);
			m_utilitytoolbar.AddButton(m_toolbtnRemove);

			// use an empty button for a separator
			m_utilitytoolbar.AddButton(new XPToolBarButton());

			m_toolbtnEdit = new XPToolBarButton(
				"edit_24x24.png",		// filename
				"Edit",					// tool tip
				new EventHandler(this.toolbtnEditClick)	// on click
				);
			m_utilitytoolbar.AddButton(m_toolbtnEdit);
		}

		/// <summary>
		/// Builds ten SCL slots from the current rows and refuses when all ten are taken. Otherwise
		/// it opens EmailHandlingActionForm on a new record, offering only the free slots. Only
		/// when the dialog returns OK is the item added, the table re-sorted with the new item
		/// selected and the page marked modified.
		/// </summary>
		private void toolbtnAddClick(object sender, EventArgs e)
		{
			EmailHandlingItem ehi;

			// SCL slots:
			//	given an array of the valid sclid 0~9 to denote SCL 0~9
			//	-1 to denote a used slot

			EmailSCLItem[] aitems = new EmailSCLItem[10];
			WDBEmailAction datprioraction;
			bool bfreespace;
			foreach(int i in new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 })
			{
				aitems[i] = new EmailSCLItem(i);
			}
			datprioraction = WDBEmailAction.WDB_EMAIL_ACCEPT;
			// pass 1, mark intentional ones
			foreach(System.Windows.Forms.ListViewItem lvi in m_lvitems.Items)
			{
				ehi = (EmailHandlingItem)lvi.Tag;
				int sclid = (int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
				if(sclid >= 0 && sclid <= 9)
				{
					// intentional
					aitems[sclid].m_sclid = -1;
					// A taken slot gets, as its prior action, the action of the row before it,
					// since datprioraction is updated only below.
					aitems[sclid].m_prioraction = datprioraction;
				}

				// prior action
				datprioraction = (WDBEmailAction)ehi.m_dbrec.get_PropDat(
					(WDBID)WDBSpamEmailID.WDBM_ACTION);
				// Every higher slot inherits this row's action, so after the loop each free slot
				// holds the action of the nearest rule below it. Example: rules 0 accept and 5
				// reject leave slots 1 to 4 with accept and 6 to 9 with reject.
				if(sclid >= 0 && sclid <= 9)
				{
					// propagate it down
					for(int i = 0 + sclid + 1; i <= 9; i++)
					{
						aitems[i].m_prioraction = datprioraction;
					}
				}
			}

			// see if there are free SCL slots
			bfreespace = false;
			// bfreespace stays false only when all ten slots, 0 to 9, already have a rule.
			foreach(EmailSCLItem o in aitems)
			{
				if(o.m_sclid != -1)
				{
					bfreespace = true;
				}
			}
			if(!bfreespace)
			{
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxError(
					Res["warningAdd"].Value
					);
				return;
			}

			// add an empty record
			WDBRecClass rec = new WDBRecClass();
			rec.SetType(WDBID.WDB_TUNE_SUSPECT_EMAIL_ID);
			rec.set_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID, 1);
			ehi = new EmailHandlingItem(rec);

			// open the window
			using(EmailHandlingActionForm eha = new EmailHandlingActionForm(ehi))
			{
				foreach(EmailSCLItem o in aitems)
				{
					// offer only the free SCL slots
					if(o.m_sclid != -1)
					{
						eha.m_cmbSCLfrom.Items.Add(o);
					}
				}
				// The lowest free slot is preselected; the check above ensures the combo holds at
				// least one entry.
				eha.m_cmbSCLfrom.SelectedIndex = 0;
				if(eha.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}
				m_aitems.Add(ehi);
				SortFixAddItems(ehi);
				m_modified = true;
				MainForm.Modified();
			}
		}

		/// <summary>
		/// Removes the selected rules after confirmation. A rule whose SCL is 0 or less, or above
		/// 9, is kept and reported with one message at the end, so SCL 0 and the special entries
		/// cannot be removed here. The re-sort afterwards lets the rule below a removed one extend
		/// over its SCLs.
		/// </summary>
		private void toolbtnRemoveClick(object sender, EventArgs e)
		{
			EmailHandlingItem ehi;

			if(m_lvitems.SelectedItems.Count <= 0)
			{
				return;
			}
			if(!WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxQuestion(
				Res["questionDelete"].Value))
			{
				return;
			}

			bool bhasreserved = false;
			foreach(System.Windows.Forms.ListViewItem lvi in m_lvitems.SelectedItems)
			{
				ehi = (EmailHandlingItem)lvi.Tag;
				int sclid = (int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
				if(sclid <= 0 || sclid > 9)
				{
					bhasreserved = true;
					continue;
				}
				m_aitems.Remove(ehi);
				m_modified = true;
				MainForm.Modified();
			}
			if(bhasreserved)
			{
				WDBUIHlps.UI.Helpers.MsgBoxHlps.MsgBoxInfo(
					Res["warningDelete"].Value
					);
			}

			// order things again
			SortFixAddItems(null);
		}

		/// <summary>
		/// Works only with exactly one row selected. For a rule at SCL 1 to 9, it builds the same
		/// slot table as Add, then frees the rule's own slot again so the combo offers it and
		/// preselects it. For SCL 0 and the special entries, this code adds no SCL choices. The
		/// item stays in m_aitems, so after OK a re-sort picks up any changes made to its record.
		/// </summary>
		private void toolbtnEditClick(object sender, EventArgs e)
		{
			EmailHandlingItem ehi;

			if(m_lvitems.SelectedItems.Count != 1)
			{
				return;
			}
			EmailSCLItem[] aitems = new EmailSCLItem[10];
			ehi = (EmailHandlingItem)m_lvitems.SelectedItems[0].Tag;
			int sclidtarget = (int)ehi.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
			if(sclidtarget > 0 && sclidtarget <= 9)
			{
				// only fill in other items when required
				WDBEmailAction datprioraction;
				foreach(int i in new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 })
				{
					aitems[i] = new EmailSCLItem(i);
				}
				datprioraction = WDBEmailAction.WDB_EMAIL_ACCEPT;
				// pass 1, mark intentional ones
				foreach(System.Windows.Forms.ListViewItem lvi in m_lvitems.Items)
				{
					EmailHandlingItem ehiitem = (EmailHandlingItem)lvi.Tag;
					int sclid = (int)ehiitem.m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
					if(sclid >= 0 && sclid <= 9)
					{
						// intentional
						aitems[sclid].m_sclid = -1;
						aitems[sclid].m_prioraction = datprioraction;
					}

					// prior action
					datprioraction = (WDBEmailAction)ehiitem.m_dbrec.get_PropDat(
						(WDBID)WDBSpamEmailID.WDBM_ACTION);
					if(sclid >= 0 && sclid <= 9)
					{
						// propagate it down
						for(int i = 0 + sclid + 1; i <= 9; i++)
						{
							aitems[i].m_prioraction = datprioraction;
						}
					}
				}
				// the edited slot stays available
				if(sclidtarget > 0)
				{
					aitems[sclidtarget].m_sclid = sclidtarget;
				}
			}

			// open the window
			using(EmailHandlingActionForm eha = new EmailHandlingActionForm(ehi))
			{
				if(sclidtarget > 0 && sclidtarget <= 9)
				{
					foreach(EmailSCLItem o in aitems)
					{
						// offer only the free SCL slots
						if(o.m_sclid != -1)
						{
							eha.m_cmbSCLfrom.Items.Add(o);
						}
					}
					foreach(EmailSCLItem o in eha.m_cmbSCLfrom.Items)
					{
						if(o.m_sclid == sclidtarget)
						{
							eha.m_cmbSCLfrom.SelectedItem = o;
						}
					}
				}
				if(eha.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}
				SortFixAddItems(null);
				m_modified = true;
				MainForm.Modified();
			}
		}

		/// <summary>
		/// Edit needs exactly one selected row and Remove at least one; SortFixAddItems also calls
		/// this with null arguments after rebuilding the rows.
		/// </summary>
		private void m_lvitems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_toolbtnEdit.Enabled = m_lvitems.SelectedItems.Count == 1;
			m_toolbtnRemove.Enabled = m_lvitems.SelectedItems.Count >= 1;
		}

		private void m_lvitems_DoubleClick(object sender, System.EventArgs e)
		{
			toolbtnEditClick(sender, e);
		}

		/// <summary>
		/// Return acts like Edit and Delete like Remove; both handlers check the selection
		/// themselves.
		/// </summary>
		private void m_lvitems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				toolbtnEditClick(null, null);
			}
			else if(e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				toolbtnRemoveClick(null, null);
			}
		}
	}

	/// <summary>
	/// Orders EmailHandlingItem objects by their stored SCL, ascending unless Column has switched
	/// it to descending; SortFixAddItems relies on the default ascending order.
	/// </summary>
	public class EmailHandlingItemComparer : IComparer
	{ 
		private int m_col;
		private System.Windows.Forms.SortOrder m_sortorder = System.Windows.Forms.SortOrder.Ascending;
    
		// Constructor.
		public EmailHandlingItemComparer() 
		{
			// default
			m_col = 0;
		}

		public EmailHandlingItemComparer(int col)
		{
			m_col = col;
		}

		public int Column
		{
			get
			{
				return m_col;
			}
			set
			{
				// Setting the same column again flips ascending to descending; setting a different
				// column, or any column while descending, gives ascending. Example: from column 0
				// ascending, Column = 0 gives descending, and Column = 0 again gives ascending.
				m_sortorder = 
					m_col != value || m_sortorder == System.Windows.Forms.SortOrder.Descending
					? System.Windows.Forms.SortOrder.Ascending
					: System.Windows.Forms.SortOrder.Descending;
				m_col = value;
			}
		}
  
		// Compare two email handling items by their SCL.
		// 
		public int Compare(Object x, Object y) 
		{ 
			int iy, ix;

			// Both arguments are cast without checks, so the list being sorted must hold only
			// EmailHandlingItem objects.
			iy = (int)((EmailHandlingItem)y).m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
			ix = (int)((EmailHandlingItem)x).m_dbrec.get_PropDat((WDBID)WDBSpamEmailID.WDBM_SCLID);
			// Descending swaps the roles of x and y: for x at SCL 2 and y at SCL 7, descending
			// returns 1 and ascending returns -1.
			if(m_sortorder == System.Windows.Forms.SortOrder.Descending)
			{
				// descending
				if(iy > ix)
					return(1);
				else if(iy < ix)
					return(-1);
				else
					return(0);
			}
			else
			{
				if(ix > iy)
					return(1);
				else if(ix < iy)
					return(-1);
				else
					return(0);
			}
		}
	}
}
