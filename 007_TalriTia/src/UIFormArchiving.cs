/*
 * Console page that lists the email archiving profiles. Each profile is a configuration record
 * holding a name, a target folder, some flags and a collection of SCL ranges. OnActivate loads the
 * records into the list and keeps each record in its item's Tag. Add, edit and remove work on
 * those records and on the list, and OnDeactivate writes the list back to the store only when
 * m_modified is set. GetFreeSCLs and EditEntry let a profile pick only levels that are free or
 * already its own, so a level ends up in at most one profile of the list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;


using wdbnet20;

using msg = WDBUIHlps.UI.Helpers.MsgBoxHlps;

namespace TalriTia {
    public class UIFormArchiving : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm {
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.Panel m_mainpanel;
        private WDBUIHlps.Controls.XPToolBar m_utilitytoolbar;
        private System.Windows.Forms.ListView m_lvitems;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.ComponentModel.Container components;
    
        /// <summary>
        /// The key of this page's string section. It is set in the constructor, before Res is first
        /// read.
        /// </summary>
        private string       m_sresname;
        private WDBUIHlps.Data.IniSection   m_res;
        /// <summary>
        /// Set by add, edit and remove, and cleared by OnActivate. OnDeactivate uses it to decide
        /// whether to rewrite the stored profiles.
        /// </summary>
        private bool         m_modified;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnAdd;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnRemove;
        private WDBUIHlps.Controls.XPToolBarButton m_toolbtnEdit;

        /// <summary>
        /// Reads the SCL ids stored in the archiving profile's column collection. Any failure, such as a new
        /// record that has no collection yet, gives an empty list instead of an exception.
        /// </summary>
        private System.Collections.ArrayList GetSCLValues(WDBRecClass dbrec) {
            try {
                // Each item of the collection is a range record. Only its low bound is read,
                // because EditEntry writes every range with equal low and high bounds.
                IWDBCollection sclcol = (IWDBCollection)dbrec.get_PropDat(WDBID.WDBFLD_SCLLIST_ID);
                ArrayList al = new ArrayList();
                foreach (IWDBRec r in sclcol) {
                    al.Add(r.get_PropDat(WDBID.WDBFLD_SCLLO_ID));                
                }
                return al;
            } catch {
                return new ArrayList();
            }
        }

        public UIFormArchiving() {
            m_sresname = "UIFormArchiving";
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            InitializeToolbar();
            // The comparer is installed once here. m_lvitems_ColumnClick later changes its column.
            m_lvitems.ListViewItemSorter = new WDBUIHlps.UI.Helpers.ListViewItemComparer();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
                // The toolbar buttons are created in InitializeToolbar and are not part of
                // components, so they are disposed separately.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormArchiving));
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
			this.columnHeader1.Width = 130;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 228;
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
			// UIFormArchiving
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 239);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_imglarge,
																		  this.m_mainpanel});
			this.Name = "UIFormArchiving";
			this.Text = "UIFormArchiving";
			this.m_mainpanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        // IUIForm members
        public WDBUIHlps.Data.IniSection Res {
            get {
                // Loaded on first access. It depends on m_sresname already being set.
                if (m_res == null) m_res = WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
                return m_res;
            }
        }

        public string Title {
            get { return Res["Title"].Value; }
        }

        public string Description {
            get { return Res["Description"].Value; }
        }

        public Image LargeImage {
            get { return m_imglarge.Image; }
        }

        public Control MainPanel {
            get { return m_mainpanel; }
        }

        public bool OnActivate() {
            // Cleared on activation, so leaving the page without any change does not rewrite the
            // stored records.
            m_modified = false;
            // Scan profiles and populate the list view
            ArrayList all = DBMan.MainCfg.GetRecordList(WDBID.WDBREC_IMF_EMLARC_ID);
            m_lvitems.Items.Clear();
            foreach (WDBRecClass r in all) {
                AddItem(r);
            }
            // Called with null arguments to set the toolbar buttons for the current, empty
            // selection.
            m_lvitems_SelectedIndexChanged(null, null);
            return true;
        }

        public bool OnDeactivate() {
            // Scan profiles and rebuild them from the list view
            ArrayList all = DBMan.MainCfg.GetRecordList(WDBID.WDBREC_IMF_EMLARC_ID);
            // The store is rebuilt from the list: every stored profile record is deleted, then
            // each item's Tag record is appended in the list's current order. An item removed from
            // the list is therefore what drops a profile from the store.
            if (m_modified) {
                // First remove all
                foreach (WDBRecClass r in all) {
                    DBMan.MainCfg.DeleteRecord(r);
                }
                // Now add them back
                foreach (ListViewItem item in m_lvitems.Items) {
                    DBMan.MainCfg.WDB.Append((WDBRec)item.Tag);
                }
            }
            // The list view's layout state is saved whether or not anything changed.
            WDBUIHlps.UI.Helpers.ListViewStatePersist.SaveState(this,m_lvitems);
            return true;
        }
      
        public void OnAttach() {
            WDBUIHlps.UI.Helpers.ListViewStatePersist.LoadState(this,m_lvitems);
        }
        // End of IUIForm members

        public string SCL2String(int sclid) {
            // The three special ids map to resource strings. Any other level is shown as its
            // number, so 5 becomes "5".
            if (sclid == WDBCONST.SCL_UNPROCESSED) {
                return Res["strUnprocessed"].Value; 
            }
            if (sclid == WDBCONST.SCL_WHITELISTED) {
                return Res["strWhitelisted"].Value; 
            }
            if (sclid == WDBCONST.SCL_BLACKLISTED) {
                return Res["strBlacklisted"].Value; 
            }
            return sclid.ToString();
        }

        // Construct a listview item  and add it to the list view
        private ListViewItem AddItem(WDBRecClass dbrec) {
            // For example, levels SCL_UNPROCESSED and 3 give the text of strUnprocessed followed
            // by ", 3".
            ArrayList sclvals = GetSCLValues(dbrec);
            // convert to string
            StringBuilder sb = new StringBuilder();
            foreach (int sclid in sclvals) {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(SCL2String(sclid));
            }
            // add item to listview
            ListViewItem lvi = m_lvitems.Items.Add((string)dbrec.get_PropDat(WDBID.WDBFLD_NAME_ID), 0);
            lvi.SubItems.Add(sb.ToString());
            lvi.Tag = dbrec;
            return lvi;
        }

        // Update a listview item for the edited entry
        private void UpdateItem(ListViewItem lvi, WDBRecClass dbrec) {
            // Builds the same text as AddItem. SubItems[0] is the item's own text, so the name
            // column is replaced too.
            ArrayList sclvals = GetSCLValues(dbrec);
            // convert to string
            StringBuilder sb = new StringBuilder();
            foreach (int sclid in sclvals) {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(SCL2String(sclid));
            }
            // modify the entry
            lvi.SubItems[0].Text = (string)dbrec.get_PropDat(WDBID.WDBFLD_NAME_ID);
            lvi.SubItems[1].Text = sb.ToString();
            lvi.Tag = dbrec;
        }

        private void InitializeToolbar() {
            // Each button gets its image name, its caption and its click handler. The buttons are
            // kept in fields so their Enabled state can be changed later.
            m_toolbtnAdd = new WDBUIHlps.Controls.XPToolBarButton("new_24x24.png", "Add", new System.EventHandler(this.toolbtnAddClick));
            m_utilitytoolbar.AddButton(m_toolbtnAdd);
            m_toolbtnRemove = new WDBUIHlps.Controls.XPToolBarButton("remove_24x24.png", "Remove", new System.EventHandler(this.toolbtnRemoveClick));
            m_utilitytoolbar.AddButton(m_toolbtnRemove);
            m_utilitytoolbar.AddButton(new WDBUIHlps.Controls.XPToolBarButton());
            m_toolbtnEdit = new WDBUIHlps.Controls.XPToolBarButton("edit_24x24.png", "Edit", new System.EventHandler(this.toolbtnEditClick));
            m_utilitytoolbar.AddButton(m_toolbtnEdit);
        }

        private bool EditEntry(WDBRecClass dbrec) {
            // The profile dialog is disposed at the end of the using block, whichever way it
            // closes.
            using (ArchivingProfileForm uit = new ArchivingProfileForm()) {
                // set the profile name
                uit.m_txtProfileName.Text = (string)dbrec.get_PropDat(WDBID.WDBFLD_NAME_ID);
                // set the target folder: the archive root, this server's folder below it, or a
                // folder of the user's
                switch ((WDBMainPathType)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_TYP_ID)) {
                    // A path type outside these three leaves every folder radio button unticked.
                    case WDBMainPathType.PTCOMMON:
                        uit.m_radFolderRoot.Checked = true;
                        break;
                    case WDBMainPathType.PTAPPSPECIFIC:
                        uit.m_radFolderSubDir.Checked = true;
                        break;
                    case WDBMainPathType.PTOVERRIDE:
                        uit.m_radFolderOverride.Checked = true;
                        uit.m_txtFolderOverride.Text = (string)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_PATH_ID);
                        break;
                }
                uit.m_chkInsertSCLSubject.Checked = (bool)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_SCLSUBJECT_ID);
                uit.m_chkInsertSCLHeader.Checked = (bool)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_SCLHEADER_ID);
                uit.m_chkRemoveAttachments.Checked = (bool)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_DELATTACH_ID);
                uit.m_chkInsertHeaders.Checked = (bool)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_SMTPHEADER_ID);
                uit.m_chkAddToQuarantine.Checked = (bool)dbrec.get_PropDat(WDBID.WDBFLD_EMLARC_QUAR_ID);
                // map each SCL id to its check box
                SortedList sl = new SortedList();
                // Keyed by SCL id. The same ids are used by GetFreeSCLs, so every lookup below
                // finds a check box.
                sl.Add(WDBCONST.SCL_UNPROCESSED,uit.m_chkSCLUnprocessed);
                sl.Add(WDBCONST.SCL_WHITELISTED,uit.m_chkSCLWhitelisted);
                sl.Add(0,uit.m_chkSCL0);
                sl.Add(1,uit.m_chkSCL1);
                sl.Add(2,uit.m_chkSCL2);
                sl.Add(3,uit.m_chkSCL3);
                sl.Add(4,uit.m_chkSCL4);
                sl.Add(5,uit.m_chkSCL5);
                sl.Add(6,uit.m_chkSCL6);
                sl.Add(7,uit.m_chkSCL7);
                sl.Add(8,uit.m_chkSCL8);
                sl.Add(9,uit.m_chkSCL9);
                sl.Add(WDBCONST.SCL_BLACKLISTED,uit.m_chkSCLBlacklisted);
                // First disable all
                foreach (DictionaryEntry de in sl) {
                    ((CheckBox)de.Value).Enabled = false;
                }
                // then enable only free ids
                ArrayList freeids = GetFreeSCLs();
                // A level that another profile in the list uses stays disabled.
                foreach (int id in freeids) {
                    ((CheckBox)sl[id]).Enabled = true;
                }
                // Finally enable those in use by this profile
                ArrayList usedids = GetSCLValues(dbrec);
                // This profile's own levels were counted as used in GetFreeSCLs, so they are
                // enabled again here and shown ticked.
                foreach (int id in usedids) {
                    ((CheckBox)sl[id]).Enabled = true;
                    ((CheckBox)sl[id]).Checked = true;
                }
                // we are ready now
                if (uit.ShowDialog() != DialogResult.OK) return false;
                // update the entries
                m_modified = true;
				// Nothing is written to the record before OK. Cancel leaves the record and the
				// modified flag untouched.
				MainForm.Modified();
                dbrec.set_PropDat(WDBID.WDBFLD_NAME_ID,uit.m_txtProfileName.Text);
                if (uit.m_radFolderRoot.Checked) {
                    dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_TYP_ID,WDBMainPathType.PTCOMMON);
                } else if (uit.m_radFolderSubDir.Checked) {
                    dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_TYP_ID,WDBMainPathType.PTAPPSPECIFIC);
                } else if (uit.m_radFolderOverride.Checked) {
                    dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_TYP_ID,WDBMainPathType.PTOVERRIDE);
                }
                // The path field takes the override text when that option is chosen, and otherwise
                // the sub-folder text.
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_PATH_ID,uit.m_radFolderOverride.Checked ? uit.m_txtFolderOverride.Text : uit.m_txtFolderSubDir.Text);
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_SCLSUBJECT_ID,uit.m_chkInsertSCLSubject.Checked);
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_SCLHEADER_ID,uit.m_chkInsertSCLHeader.Checked);
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_DELATTACH_ID,uit.m_chkRemoveAttachments.Checked);
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_SMTPHEADER_ID,uit.m_chkInsertHeaders.Checked);
                dbrec.set_PropDat(WDBID.WDBFLD_EMLARC_QUAR_ID,uit.m_chkAddToQuarantine.Checked);
                // update the collection.  This is a bit tricky
                IWDBCollection sclcol = (IWDBCollection)(dbrec.get_PropDat(WDBID.WDBFLD_SCLLIST_ID));
                // Remove all entries from this collection 
                while (sclcol.Count > 0) {
                    // Removes the entry at index 0 until the collection is empty, so it is rebuilt
                    // completely from the check boxes.
                    sclcol.Remove(0);
                }
                // Scan the id, check for the enabled box and add record
                foreach (DictionaryEntry de in sl) {
                    // Only boxes that are both enabled and ticked are written. A level held by
                    // another profile cannot be taken over.
                    if ((((CheckBox)de.Value).Enabled) && (((CheckBox)de.Value).Checked)) {
                        // Add the record
                        WDBRecClass wdbr = new WDBRecClass();
                        // Each level is stored as a one-level range, so level 4 becomes low 4 and
                        // high 4. The SortedList enumerates its keys in ascending order, so the
                        // ranges are added in that order.
                        wdbr.SetType(WDBID.WDBREC_IMF_SCLRANGE_ID);
                        wdbr.set_PropDat(WDBID.WDBFLD_SCLLO_ID,(int)de.Key);
                        wdbr.set_PropDat(WDBID.WDBFLD_SCLHI_ID,(int)de.Key);
                        sclcol.Add(wdbr);
                    }
                }
            }
            return true;
        }
        private void toolbtnAddClick(object sender, System.EventArgs e) {
            // Check if we have free SCL ids
            ArrayList freeids = GetFreeSCLs();
            // Adding is refused when every level already belongs to a profile, since a new profile
            // could not archive any level.
            if (freeids.Count <= 0) {
                msg.MsgBoxError(Res["errorNoMoreFreeSCLs"].Value);
                return;
            }
            // The record is only given its type here. EditEntry fills its fields, and it reaches
            // the store only through OnDeactivate.
            WDBRecClass newrec = new WDBRecClass();
            newrec.SetType(WDBID.WDBREC_IMF_EMLARC_ID);

            if (EditEntry(newrec)) {
                m_lvitems.SelectedItems.Clear();
                // The new item becomes the only selection and is then sorted into place with the
                // comparer's current column.
                AddItem(newrec).Selected = true;
                m_lvitems.Sort();
                m_lvitems.Focus();
            }
        }

        /// <summary>
        /// Starts with all thirteen ids marked free and clears each one used by any profile in the
        /// list. Because it checks the list rather than the store, edits not yet saved are counted.
        /// </summary>
        private ArrayList GetFreeSCLs() {
            SortedList used = new SortedList();
            // Initialize all to available
            used[WDBCONST.SCL_UNPROCESSED] = true;
            used[WDBCONST.SCL_WHITELISTED] = true;
            used[WDBCONST.SCL_BLACKLISTED] = true;
            for (int i = 0;i<10;i++) {
                used[i] = true;
            }
            // now find which are taken (removed from)
            foreach (ListViewItem lvi in m_lvitems.Items) {
                WDBRecClass wdbr = (WDBRecClass)lvi.Tag;
                // enumerate the scl ids
                ArrayList sclids = GetSCLValues(wdbr);
                // mark each as used
                foreach (int s in sclids) {
                    // For example, a profile holding levels 3 and 4 marks both of them as taken.
                    used[s] = false;
                }
            }
            // Now check to see which are still free
            ArrayList free = new ArrayList();
            // The SortedList enumerates in ascending key order, so the free ids come back sorted.
            foreach (DictionaryEntry de in used) {
                if ((bool)(de.Value) == true) {
                    free.Add((int)de.Key);
                }
            }
            return free;
        }

        private void toolbtnRemoveClick(object sender, System.EventArgs e) {
            if (m_lvitems.SelectedItems.Count <= 0) return;
            if (!msg.MsgBoxQuestion(Res["questionDelete"].Value)) return;
            foreach (ListViewItem lvi in m_lvitems.SelectedItems) {
                // The item is removed only from the list. Its record leaves the store when
                // OnDeactivate rebuilds the profiles.
                lvi.Remove();
                m_modified = true;
                MainForm.Modified();
            }
        }

        private void toolbtnEditClick(object sender, System.EventArgs e) {
            // Editing needs exactly one selected item.
            if (m_lvitems.SelectedItems.Count != 1) return;
            ListViewItem lvi = m_lvitems.SelectedItems[0];
            WDBRecClass dbrec = (WDBRecClass)lvi.Tag;
            // The record is changed in place, so the Tag already holds the new values. UpdateItem
            // then refreshes the item's text.
            if (EditEntry(dbrec)) {
                UpdateItem(lvi,dbrec);
                m_lvitems.Sort();
            }
        }

        private void m_lvitems_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Edit needs exactly one selected item, while Remove works on any number of them.
            m_toolbtnEdit.Enabled = m_lvitems.SelectedItems.Count == 1;
            m_toolbtnRemove.Enabled = m_lvitems.SelectedItems.Count > 0;
        }

        private void m_lvitems_DoubleClick(object sender, System.EventArgs e) {
            toolbtnEditClick(null,null);
        }

        private void m_lvitems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Return edits and Delete removes, both through the toolbar handlers, so the same
            // selection checks apply.
            if (e.KeyCode == Keys.Return) {
                toolbtnEditClick(null,null);
            } else if (e.KeyCode == Keys.Delete) {
                toolbtnRemoveClick(null,null);
            }
        }

        private void m_lvitems_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
            // The comparer installed in the constructor is switched to the clicked column, and the
            // list is sorted again.
            WDBUIHlps.UI.Helpers.ListViewItemComparer ci = (WDBUIHlps.UI.Helpers.ListViewItemComparer)m_lvitems.ListViewItemSorter;
            ci.Column = e.Column;
            m_lvitems.Sort();
        }
    }
}
