/*
 * Lists the stored auto-reply profile records in a list view and lets the user add, edit and
 * remove them through toolbar buttons, the Enter and Delete keys and double-click. OnActivate
 * rebuilds the list from the main configuration, and each list item's Tag holds its record, which
 * EditEntry changes in place through a profile dialog, including a rebuilt collection of SCL
 * entries. When a profile is edited, the dialog enables only SCL values no other listed profile
 * uses, plus the profile's own. Any change sets m_modified, and OnDeactivate then replaces every
 * stored auto-reply record with the records held by the list items.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using wdbnet20;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormAutoReply.
	/// </summary>
	public class UIFormAutoReply : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
        private WDBUIHlps.Controls.XPToolBar m_utilitytoolbar;
		private System.Windows.Forms.ListView m_lvitems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.ComponentModel.Container components = null;
		private string m_sresname = "UIFormAutoReply";
		private WDBUIHlps.Data.IniSection m_res = null;
		private bool m_modified = false;
        private XPToolBarButton m_toolbtnAdd;
        private XPToolBarButton m_toolbtnRemove;
        private XPToolBarButton m_toolbtnEdit;

        /// <summary>
        /// Reads the SCL field of each entry in the record's SmartHosts collection, in collection
        /// order. Any exception while reading, such as a failed cast, discards the partial result
        /// and yields an empty list, so callers treat the profile as having no SCL values.
        /// </summary>
        private ArrayList GetSCLValues(WDBRecClass dbrec)
        {
            try
            {
                IWDBCollection scllist =
                    (IWDBCollection)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_SmartHosts];

                ArrayList al = new ArrayList();
                foreach (IWDBRec dbsclentry in scllist)
                {
                    al.Add((int)dbsclentry[WDBDEFIDs.Cfg_MatchCriteria_SCL]);
                }

                return al;
            }
            catch
            {
                return new ArrayList();
            }
        }


		public UIFormAutoReply()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Must follow InitializeComponent because it adds buttons to the toolbar created
            // there, and it must run before any selection handler touches m_toolbtnEdit or
            // m_toolbtnRemove.
            InitializeToolbar();
            // Installed once here; m_lvitems_ColumnClick casts ListViewItemSorter back to
            // ListViewItemComparer, so replacing it with another comparer type would make that
            // cast throw.
            m_lvitems.ListViewItemSorter = new ListViewItemComparer();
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
                // The toolbar buttons are created in code rather than registered with the
                // designer's container, so they are disposed here explicitly.
                if (m_toolbtnAdd != null) m_toolbtnAdd.Dispose();
                if (m_toolbtnRemove != null) m_toolbtnRemove.Dispose();
                if (m_toolbtnEdit != null) m_toolbtnEdit.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormAutoReply));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lvitems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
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
			this.m_lvitems.Location = new System.Drawing.Point(0, 34);
			this.m_lvitems.Name = "m_lvitems";
			this.m_lvitems.Size = new System.Drawing.Size(424, 174);
			this.m_lvitems.TabIndex = 2;
			this.m_lvitems.View = System.Windows.Forms.View.Details;
			this.m_lvitems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvitems_KeyDown);
			this.m_lvitems.DoubleClick += new System.EventHandler(this.m_lvitems_DoubleClick);
			this.m_lvitems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvitems_ColumnClick);
			this.m_lvitems.SelectedIndexChanged += new System.EventHandler(this.m_lvitems_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 127;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 210;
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
			// UIFormAutoReply
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 239);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormAutoReply";
			this.Text = "UIFormAutoReply";
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Loads the resources for the form (if required).  The resources should be stored
		/// in the m_res IniSection object.
		/// </summary>
		/// <returns></returns>
		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				// Fetched on first use and cached; Title, Description, SCL2String and the message
				// boxes all read their strings through this property.
				if (m_res == null)
				{
					m_res = IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}

		/// <summary>
		/// Should return the Title for the form, extracted from the string resources.
		/// </summary>
		public string Title
		{
			get
			{
				return Res["Title"].Value;
			}
		}

		/// <summary>
		/// Should return the Description for the form, extrated from the string resources.
		/// </summary>
		public string Description
		{
			get
			{
				return Res["Description"].Value;
			}
		}

		/// <summary>
		/// Should return the large image for the form.
		/// </summary>
		public Image LargeImage
		{
			get
			{
				return m_imglarge.Image;
			}
		}

		/// <summary>
		/// A reference to the Control instance that holds the main body of the form.
		/// </summary>
		public Control MainPanel
		{
			get
			{
				return m_mainpanel;
			}
		}

		/// <summary>
		/// This method will be called when the form is about to be activation.
		/// </summary>
		/// <returns>true to allow form activation, or, false to cancel the form activation</returns>
		public bool OnActivate()
		{
			// The list is rebuilt from the stored records, so it starts out matching the store and
			// the flag is cleared.
			m_modified = false;

            ArrayList alitems = DBMan.MainCfg.GetRecordList(WDBDEFIDs.Cfg_CfgAutoReply);
            m_lvitems.Items.Clear();
            foreach (WDBRecClass dbrec in alitems)
            {
                AddItem(dbrec);
            }

            
            // Called directly with null arguments so the Edit and Remove buttons are disabled for
            // the freshly cleared selection.
            m_lvitems_SelectedIndexChanged(null, null);
			return true;
		}

		/// <summary>
		/// This method will be called when the form is about to be deactivated
		/// (having been replaced by another form).
		/// </summary>
		/// <returns>true to allow form deactivation, or, false to cancel form deactivation attempt</returns>
		public bool OnDeactivate()
		{
            ArrayList alitems = DBMan.MainCfg.GetRecordList(WDBDEFIDs.Cfg_CfgAutoReply);
            
			// When modified, the store is replaced wholesale: every existing auto-reply record is
			// deleted, then each list item's record is appended in current list order. Removed
			// items are therefore dropped, and edited records, being the same objects held in Tag,
			// are written back.
			if (m_modified)
			{
                foreach (WDBRecClass dbrec in alitems)
                {
                    DBMan.MainCfg.DeleteRecord(dbrec);
                }

                foreach(ListViewItem lvi in m_lvitems.Items)
                {
                    DBMan.MainCfg.WDB.Append((WDBRecClass)lvi.Tag);
                }
			}

			// List view state is saved on every deactivation, whether or not records changed.
			ListViewStatePersist.SaveState(this, m_lvitems);
			return true;
		}

		/// <summary>
		/// This method will be called just after the instance of the custom
		/// form has been created, and AFTER the IUIForm.WDB property has been
		/// set.
		/// </summary>
		public void OnAttach()
		{
			ListViewStatePersist.LoadState(this, m_lvitems);
		}


        /// <summary>
        /// The three named constants map to text from the form's resources; any other value is
        /// shown as its number, so 3 becomes "3".
        /// </summary>
        public string SCL2String(int sclid)
        {
            if (sclid == WDBCONST.SCL_UNPROCESSED)
            {
                return Res["strUnprocessed"].Value;
            }

            if (sclid == WDBCONST.SCL_WHITELISTED)
            {
                return Res["strWhitelisted"].Value;
            }

            if (sclid == WDBCONST.SCL_BLACKLISTED)
            {
                return Res["strBlacklisted"].Value;
            }

            return sclid.ToString();
        }


        /// <summary>
        /// Builds comma-separated SCL text, so a profile with values 3 and 5 shows "3, 5". The item
        /// is not sorted here; callers sort after adding.
        /// </summary>
        private ListViewItem AddItem(WDBRecClass dbrec)
        {
            ArrayList alscl = GetSCLValues(dbrec);
            StringBuilder sbSCL = new StringBuilder();
            foreach(int sclid in alscl)
            {
                if (sbSCL.Length > 0) sbSCL.Append(", ");
                sbSCL.Append(SCL2String(sclid));
            }

            ListViewItem lvi = m_lvitems.Items.Add(
                (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_ProfileName], 0);
            lvi.SubItems.Add(sbSCL.ToString());
            lvi.Tag = dbrec;

            return lvi;
        }


        /// <summary>
        /// Produces the same text as AddItem but rewrites an existing item; SubItems[0] is the
        /// item's own text, the profile name column.
        /// </summary>
        private void UpdateItem(ListViewItem lvi, WDBRecClass dbrec)
        {
            ArrayList alscl = GetSCLValues(dbrec);
            StringBuilder sbSCL = new StringBuilder();
            foreach (int sclid in alscl)
            {
                if (sbSCL.Length > 0) sbSCL.Append(", ");
                sbSCL.Append(SCL2String(sclid));
            }

            lvi.SubItems[0].Text = (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_ProfileName];
            lvi.SubItems[1].Text = sbSCL.ToString();
            lvi.Tag = dbrec;
        }

        private void InitializeToolbar()
        {
            m_toolbtnAdd = new XPToolBarButton(
                "new_24x24.png",
                "Add",
                new EventHandler(toolbtnAddClick));
            m_utilitytoolbar.AddButton(m_toolbtnAdd);

            m_toolbtnRemove = new XPToolBarButton(
                "remove_24x24.png",
                "Remove",
                new EventHandler(toolbtnRemoveClick));
            m_utilitytoolbar.AddButton(m_toolbtnRemove);
            m_utilitytoolbar.AddButton(new XPToolBarButton());
            m_toolbtnEdit = new XPToolBarButton(
                "edit_24x24.png",
                "Edit",
                new EventHandler(toolbtnEditClick));
            m_utilitytoolbar.AddButton(m_toolbtnEdit);
        }

        /// <summary>
        /// Returns false on cancel, leaving the record untouched; on OK it writes the dialog's
        /// values into the same record object and marks this form and the main form modified,
        /// leaving the list item for the caller to add or refresh.
        /// </summary>
        private bool EditEntry(WDBRecClass dbrec)
        {
            using(AutoReplyProfileForm dlg = new AutoReplyProfileForm())
            {
                dlg.m_txtProfileName.Text = (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_ProfileName];
                dlg.m_txtFrom.Text = (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_From];
                dlg.m_txtSubject.Text = (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Subject];
                dlg.m_txtBody.Text = (string)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Body];
                dlg.m_chkOriginalSubject.Checked = (bool)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Orig_Subject];

                // Maps each SCL value to its checkbox; keys must be distinct, since SortedList.Add
                // throws on a duplicate, and ascending key order decides the order of the rebuilt
                // SCL entries.
                SortedList slsclchk = new SortedList();
                slsclchk.Add(WDBCONST.SCL_UNPROCESSED, dlg.m_chkSCLUnprocessed);
                slsclchk.Add(WDBCONST.SCL_WHITELISTED, dlg.m_chkSCLWhitelisted);
                slsclchk.Add(0, dlg.m_chkSCL0);
                slsclchk.Add(1, dlg.m_chkSCL1);
                slsclchk.Add(2, dlg.m_chkSCL2);
                slsclchk.Add(3, dlg.m_chkSCL3);
                slsclchk.Add(4, dlg.m_chkSCL4);
                slsclchk.Add(5, dlg.m_chkSCL5);
                slsclchk.Add(6, dlg.m_chkSCL6);
                slsclchk.Add(7, dlg.m_chkSCL7);
                slsclchk.Add(8, dlg.m_chkSCL8);
                slsclchk.Add(9, dlg.m_chkSCL9);
                slsclchk.Add(WDBCONST.SCL_BLACKLISTED, dlg.m_chkSCLBlacklisted);


                // Everything is disabled first, then free values are enabled, then the record's
                // own values are enabled and checked, so values owned by other profiles stay
                // disabled. Every stored SCL value must be a key here, because a missing key
                // returns null and the cast checkbox cannot be used.
                foreach (DictionaryEntry de in slsclchk)
                {
                    ((CheckBox)de.Value).Enabled = false;
                }

                ArrayList alfreescl = GetFreeSCLs();
                foreach (int sclid in alfreescl)
                {
                    ((CheckBox)slsclchk[sclid]).Enabled = true;
                }

                ArrayList alssclvalids = GetSCLValues(dbrec);
                foreach(int sclid in alssclvalids)
                {
                    ((CheckBox)slsclchk[sclid]).Enabled = true;
                    ((CheckBox)slsclchk[sclid]).Checked = true;
                }
                
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                m_modified = true;
                MainForm.Modified();
                dbrec[WDBDEFIDs.Cfg_CfgAutoReply_ProfileName] = dlg.m_txtProfileName.Text;
                dbrec[WDBDEFIDs.Cfg_CfgAutoReply_From] = dlg.m_txtFrom.Text;
                dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Subject] = dlg.m_txtSubject.Text;
                dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Body] = dlg.m_txtBody.Text;
                dbrec[WDBDEFIDs.Cfg_CfgAutoReply_Orig_Subject] = dlg.m_chkOriginalSubject.Checked;


                // The collection is emptied by removing index 0 until none remain, then rebuilt
                // only from checkboxes that are both enabled and checked.
                IWDBCollection scllist = 
                    (IWDBCollection)dbrec[WDBDEFIDs.Cfg_CfgAutoReply_SmartHosts];

                while (scllist.Count > 0) scllist.Remove(0);

                foreach (DictionaryEntry de in slsclchk)
                {
                    if (((CheckBox)de.Value).Enabled && ((CheckBox)de.Value).Checked)
                    {
                        // add
                        WDBRecClass dbsclentry = new WDBRecClass();
                        dbsclentry.SetType(WDBDEFIDs.Cfg_MatchCriteria);
                        dbsclentry[WDBDEFIDs.Cfg_MatchCriteria_SCL] = (int)de.Key;
                        // Both fields of each new match-criteria entry receive the same SCL key.
                        dbsclentry[WDBDEFIDs.Cfg_MatchCriteria_AdmMaintainSCLScore] = (int)de.Key;
                        scllist.Add(dbsclentry);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Refused with an error when every SCL value is already used by some profile. The new
        /// record joins the list only if the dialog is confirmed, and reaches the store only on
        /// OnDeactivate.
        /// </summary>
        private void toolbtnAddClick(object sender, EventArgs e)
        {
            ArrayList alfreescl = GetFreeSCLs();
            if (alfreescl.Count <= 0)
            {
                MsgBoxHlps.MsgBoxError(Res["errorNoMoreFreeSCLs"].Value);
                return;
            }

            WDBRecClass dbnewprofile = new WDBRecClass();
            dbnewprofile.SetType(WDBDEFIDs.Cfg_CfgAutoReply);

            if (EditEntry(dbnewprofile))
            {
                // Clearing the selection first leaves the new item as the only selected one.
                m_lvitems.SelectedItems.Clear();
                AddItem(dbnewprofile).Selected = true;
                m_lvitems.Sort();
                m_lvitems.Focus();
            }
        }

        /// <summary>
        /// Starts with the three named constants and 0 through 9 marked free, then marks each value
        /// used by any listed profile as taken. For example, if the only profile uses 0 and 5,
        /// every other value is returned, in ascending order. The indexer assignment adds a taken
        /// value outside this set as a false entry instead of throwing, so it is never returned.
        /// </summary>
        private ArrayList GetFreeSCLs()
        {
            //-2 is the unprocessed scl id, -1 is the whitelisted scl id
            //999 is the blacklisted scl id
            SortedList sllistavail = new SortedList();
            sllistavail[WDBCONST.SCL_UNPROCESSED] = true;
            sllistavail[WDBCONST.SCL_WHITELISTED] = true;
            sllistavail[WDBCONST.SCL_BLACKLISTED] = true;

            for (int i = 0; i < 10; i ++) sllistavail[i] = true;

            // The profile being edited is included in this scan, so its own values are not free;
            // EditEntry enables them separately.
            foreach(ListViewItem lvi in m_lvitems.Items)
            {
                WDBRecClass dbrec = (WDBRecClass)lvi.Tag;
                ArrayList alscl = GetSCLValues(dbrec);
                foreach (int sclid in alscl)
                {
                    sllistavail[sclid] = false;
                }
            }

            ArrayList alfree = new ArrayList();
            foreach (DictionaryEntry de in sllistavail)
            {
                if ((bool)de.Value) alfree.Add((int)de.Key);
            }

            return alfree;
        }

        private void toolbtnRemoveClick(object sender, EventArgs e)
        {
            if (m_lvitems.SelectedItems.Count <= 0) return;

            // A single confirmation covers all selected items.
            if (!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) return;

            foreach (ListViewItem lvi in m_lvitems.SelectedItems)
            {
                lvi.Remove();
                m_modified = true;
                MainForm.Modified();
            }
        }

        private void toolbtnEditClick(object sender, EventArgs e)
        {
            // Editing needs exactly one selected item, matching the Edit button's enabled state.
            if (m_lvitems.SelectedItems.Count != 1) return;

            ListViewItem lvi = m_lvitems.SelectedItems[0];
            WDBRecClass dbrec = (WDBRecClass)lvi.Tag;

            if (EditEntry(dbrec))
            {
                // The record was changed in place, so only the displayed text is refreshed, then
                // the list is re-sorted because the profile name may have changed.
                UpdateItem(lvi, dbrec);
                m_lvitems.Sort();
            }
        }

        private void m_lvitems_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit needs exactly one selected item and Remove at least one; the click handlers
            // check the same conditions, so keyboard and double-click paths obey them too.
            m_toolbtnEdit.Enabled = m_lvitems.SelectedItems.Count == 1;
            m_toolbtnRemove.Enabled = m_lvitems.SelectedItems.Count > 0;
        }

        private void m_lvitems_DoubleClick(object sender, EventArgs e)
        {
            toolbtnEditClick(null, null);
        }

        private void m_lvitems_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Delete call the toolbar handlers with null arguments, which those handlers
            // never read.
            if (e.KeyCode == Keys.Return)
            {
                toolbtnEditClick(null, null);
                return;
            }
            if (e.KeyCode == Keys.Delete)
            {
                toolbtnRemoveClick(null, null);
                return;
            }
        }

        private void m_lvitems_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The clicked column becomes the comparer's sort column before re-sorting.
            ListViewItemComparer lvcomparer = (ListViewItemComparer)m_lvitems.ListViewItemSorter;
            lvcomparer.Column = e.Column;
            m_lvitems.Sort();
        }
    }
}
