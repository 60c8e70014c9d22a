/*
 * Settings page that edits seed-calc options held in DBMan.MainCfg: a choice between two radio
 * buttons, two exception checkboxes and a list of exception keys. OnActivate copies the stored
 * values into the controls and OnDeactivate writes them back. The key list is rewritten only when
 * m_modified shows that an add, remove or label edit happened since activation. Toolbar buttons,
 * key presses and double-clicks all lead to the same add, remove and in-place edit handlers.
 * UpdateEnablement recomputes which controls are usable after each state change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using wdbnet20;

namespace TalriTia {
    public class UIFormSCLZero : Form, IUIForm {

        private XPToolBarButton m_toolbtnAdd;
        private XPToolBarButton m_toolbtnRemove;
        private XPToolBarButton m_toolbtnEdit;

        /// <summary>
        /// Key into IniConfig.FormStrings that Res uses to find this page's strings.
        /// </summary>
        private string m_sresname = "UIFormSCLZero";
        private IniSection m_res;
        /// <summary>
        /// Set only by list changes (add, remove, edit), not by radio or checkbox changes; those
        /// values are written back on every OnDeactivate regardless.
        /// </summary>
        private bool m_modified = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel m_mainpanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label m_lblSCLAssign;
        private System.Windows.Forms.RadioButton m_radZeroSCL;
        private System.Windows.Forms.RadioButton m_radKeepSCL;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox m_chkExceptKeys;
        private System.Windows.Forms.CheckBox m_chkExceptAuth;
        private XPToolBar m_utilitytoolbar;
        private System.Windows.Forms.ListView m_lvKeyExcept;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.PictureBox m_imglarge;

        /// <summary>
        /// Initializes a new instance of <see cref="UIFormSCLZero"/> class.
        /// </summary>
        public UIFormSCLZero() {
            InitializeComponent();
            InitializeToolbar();
            // ColumnClick casts ListViewItemSorter back to ListViewItemComparer, so installing a
            // sorter of another type would make that cast throw.
            m_lvKeyExcept.ListViewItemSorter = new ListViewItemComparer();
        }

        #region IUIForm Members

        public IniSection Res {
            get {
                // Looked up on first use and cached, so later changes to IniConfig.FormStrings are
                // not picked up.
                if (m_res == null) m_res = IniConfig.FormStrings[m_sresname];
                return m_res;
            }
        }

        public string Title { get { return Res["Title"].Value; } }

        public string Description {
            get { return Res["Description"].Value; }
        }

        public Image LargeImage { get { return m_imglarge.Image; } }

        public Control MainPanel {
            get { return m_mainpanel; }
        }

        public bool OnActivate() {
            m_modified = false;
            // Changing Checked raises CheckedChanged, whose handlers call MainForm.Modified();
            // m_modified is reset just before this line.
            m_radZeroSCL.Checked = (bool)DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_IMPLEMENT_BRAND_ZERCALC];
            // The two radio buttons are kept as exact opposites.
            m_radKeepSCL.Checked = !m_radZeroSCL.Checked;

            m_chkExceptAuth.Checked = (bool)DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_EXCEPT_AUTHLIST];
            m_chkExceptKeys.Checked = (bool)DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_EXCEPT_SIMPKEYS];
            IWDBCollection lst = (IWDBCollection)DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_V_SIMPKEY_ARRAY];
            // Cleared first so repeated activation does not pile up items. AddExceptKey also
            // merges case-insensitive duplicates: loading "Abc" then "abc" leaves a single item
            // reading "abc".
            m_lvKeyExcept.Items.Clear();
            foreach (string s in lst) {
                AddExceptKey(s);
            }
            // Called explicitly because CheckedChanged only fires when a value actually changes,
            // so the handlers may not have run.
            UpdateEnablement();
            return true;
        }

        public bool OnDeactivate() {
            DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_IMPLEMENT_BRAND_ZERCALC] =
                m_radZeroSCL.Checked;
            DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_EXCEPT_AUTHLIST] =
                m_chkExceptAuth.Checked;
            DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_P_EXCEPT_SIMPKEYS] =
                m_chkExceptKeys.Checked;
            // The stored collection is emptied by removing index 0 until Count is 0, then refilled
            // in the list's current display order.
            if (m_modified) {
                IWDBCollection lst = (IWDBCollection)DBMan.MainCfg[WDBRoles.wdbrSeedCalc]
                    [WDBUIHlps.Data.ConfigProp.configtypes_MPINFO_tag_V_SIMPKEY_ARRAY];
                while (lst.Count > 0) lst.Remove(0);
                foreach (ListViewItem lvi in m_lvKeyExcept.Items) {
                    lst.Add(lvi.Text);
                }
            }
            // Pairs with the LoadState call in OnAttach.
            ListViewStatePersist.SaveState(this, m_lvKeyExcept);
            return true;
        }

        public void OnAttach() {
            ListViewStatePersist.LoadState(this, m_lvKeyExcept);
        }

        #endregion

        #region Form Logic
        /// <summary>
        /// Buttons are added in display order: Add, Remove, an argument-less button, Edit, and
        /// another argument-less button.
        /// </summary>
        private void InitializeToolbar() {
            #region Auxiliary Toolbar
            m_toolbtnAdd = new XPToolBarButton("new_24x24.png",
                "Add", new EventHandler(toolbtnAddClick));
            m_utilitytoolbar.AddButton(m_toolbtnAdd);

            m_toolbtnRemove = new XPToolBarButton("remove_24x24.png",
                "Remove", new EventHandler(toolbtnRemoveClick));
            m_utilitytoolbar.AddButton(m_toolbtnRemove);

            m_utilitytoolbar.AddButton(new XPToolBarButton());

            m_toolbtnEdit = new XPToolBarButton("edit_24x24.png",
                "Edit", new EventHandler(toolbtnEditClick));
            m_utilitytoolbar.AddButton(m_toolbtnEdit);

            m_utilitytoolbar.AddButton(new XPToolBarButton());
            #endregion
        }

        /// <summary>
        /// Case-insensitive upsert. A matching item takes the new casing and is returned; otherwise
        /// a new item is appended. The item is returned so callers can select it.
        /// </summary>
        private ListViewItem AddExceptKey(string str) {
            foreach (ListViewItem lvi in m_lvKeyExcept.Items) {
                if (string.Compare(lvi.Text, str, true) == 0) {
                    lvi.Text = str;
                    return lvi;
                }
            }
            return m_lvKeyExcept.Items.Add(str);
        }

        /// <summary>
        /// Returns null when an item other than lvi already matches str ignoring case. With items
        /// "foo" and "bar", editing "foo" to "BAR" fails, but editing "foo" to "FOO" succeeds
        /// because lvi itself is skipped.
        /// </summary>
        private ListViewItem EditExceptKey(ListViewItem  lvi, string str) {
            foreach (ListViewItem lvj in m_lvKeyExcept.Items) {
                if (string.Compare(lvj.Text, str, true) == 0 && lvj != lvi) {
                    return null;
                }
            }
            return UpdateExceptKey(lvi, str);
        }

        private ListViewItem UpdateExceptKey(ListViewItem lvi, string str) {
            lvi.Text = str;
            return lvi;
        }
        #endregion

        #region Toolbar
        private void toolbtnAddClick(object sender, System.EventArgs e) {
            // CheckEntryHandler is passed to the dialog as its entry check.
            using (MultipleEntryForm f = new MultipleEntryForm("SimpleKeywordsForm", new MultipleEntryForm.CheckEntryEvent(CheckEntryHandler))) {
                if (f.ShowDialog() != DialogResult.OK) return;   // Canceled

                m_modified = true;
                MainForm.Modified();
                // Clearing first leaves selected only the entries just added or updated.
                m_lvKeyExcept.SelectedItems.Clear();
                foreach (string sentry in f.Entries) {
                    AddExceptKey(sentry).Selected = true;
                }
                // Sorted here because new items are appended at the end.
                m_lvKeyExcept.Sort();
                m_lvKeyExcept.Focus();
            }
        }

        private void toolbtnRemoveClick(object sender, System.EventArgs e) {
            // Nothing happens without a selection or if the confirmation question is declined.
            if (m_lvKeyExcept.SelectedItems.Count <= 0) return;
            if (!MsgBoxHlps.MsgBoxQuestion(Res["questionDelete"].Value)) return;

            foreach (ListViewItem lvi in m_lvKeyExcept.SelectedItems) {
                lvi.Remove();
                m_modified = true;
                MainForm.Modified();
            }
        }

        /// <summary>
        /// Editing needs exactly one selected item. LabelEdit is switched on only for this edit and
        /// switched off again in AfterLabelEdit, so plain clicks do not start edits.
        /// </summary>
        private void toolbtnEditClick(object sender, System.EventArgs e) {
            if (m_lvKeyExcept.SelectedItems.Count != 1) return;
            ListViewItem lvi = m_lvKeyExcept.SelectedItems[0];
            m_lvKeyExcept.LabelEdit = true;
            lvi.BeginEdit();
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Returns false to reject the entry; because sentry is passed by ref, ValidateTextData can
        /// change the text that is stored.
        /// </summary>
        private bool CheckEntryHandler(ref string sentry) {
            return DBMan.ValidateTextData("::SIMPLEKEY::", ref sentry);
        }

        private void m_lvKeyExcept_AfterLabelEdit(object sender, LabelEditEventArgs e) {
            m_lvKeyExcept.LabelEdit = false;

            // WinForms passes a null Label when the user cancels the edit.
            if (e.Label == null) {
                return;
            }

            string str = e.Label;
            // The ListView is told not to apply the typed text itself. The validated, possibly
            // rewritten text is applied only through EditExceptKey, after the duplicate check.
            e.CancelEdit = true;
            if (!CheckEntryHandler(ref str)) return;

            if (EditExceptKey(m_lvKeyExcept.Items[e.Item], str) == null) {
                MsgBoxHlps.MsgBoxError(Res["errorSameItem"].Value);
                return;
            }
            m_modified = true;
            MainForm.Modified();
            m_lvKeyExcept.Sort();
        }

        /// <summary>
        /// F2 with no modifier keys, or Enter, starts an edit; Delete removes. The handlers ignore
        /// their sender and args, so null is passed.
        /// </summary>
        private void m_lvKeyExcept_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.F2 && !e.Alt && !e.Control && !e.Shift) {
                toolbtnEditClick(null, null);
            } else if (e.KeyCode == Keys.Return) {
                toolbtnEditClick(null, null);
            } else if (e.KeyCode == Keys.Delete) {
                toolbtnRemoveClick(null, null);
            }
        }

        /// <summary>
        /// Points the comparer at the clicked column and re-sorts.
        /// </summary>
        private void m_lvKeyExcept_ColumnClick(object sender,
            ColumnClickEventArgs e) {
            ListViewItemComparer ic = (ListViewItemComparer)
                m_lvKeyExcept.ListViewItemSorter;
            ic.Column = e.Column;
            m_lvKeyExcept.Sort();
        }

        private void m_lvKeyExcept_DoubleClick(object sender, EventArgs e) {
            toolbtnEditClick(sender, e);
        }

        private void m_lvKeyExcept_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateEnablement();
        }

        private void m_radKeepSCL_CheckedChanged(object sender, EventArgs e) {
            UpdateEnablement();
            MainForm.Modified();
        }

        private void m_radZeroSCL_CheckedChanged(object sender, EventArgs e) {
            UpdateEnablement();
            MainForm.Modified();
        }

        private void m_chkExceptAuth_CheckedChanged(object sender, EventArgs e) {
            MainForm.Modified();
        }

        private void m_chkExceptKeys_CheckedChanged(object sender, EventArgs e) {
            UpdateEnablement();
            MainForm.Modified();
        }

        /// <summary>
        /// The exception checkboxes are usable only when the zero option is chosen. The list and
        /// toolbar also need the keys checkbox checked. Edit needs exactly one selected item;
        /// Remove needs at least one.
        /// </summary>
        private void UpdateEnablement() {
            m_chkExceptAuth.Enabled = m_radZeroSCL.Checked;
            m_chkExceptKeys.Enabled = m_radZeroSCL.Checked;
            m_utilitytoolbar.Enabled = m_lvKeyExcept.Enabled =
                m_radZeroSCL.Checked && m_chkExceptKeys.Checked;
            m_toolbtnEdit.Enabled = m_lvKeyExcept.SelectedItems.Count == 1;
            m_toolbtnRemove.Enabled = m_lvKeyExcept.SelectedItems.Count > 0;
        }
        #endregion

        /// <summary>
        /// The toolbar buttons created in InitializeToolbar are not in components, so they are
        /// disposed one by one here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) components.Dispose();
                if (m_toolbtnAdd != null) m_toolbtnAdd.Dispose();
                if (m_toolbtnRemove != null) m_toolbtnRemove.Dispose();
                if (m_toolbtnEdit != null) m_toolbtnEdit.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Places the option panel, checkbox panel, toolbar and list in rows 0 to 3 of m_mainpanel
        /// and wires the list, radio and checkbox events.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormSCLZero));
            this.m_mainpanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_lvKeyExcept = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_utilitytoolbar = new WDBUIHlps.Controls.XPToolBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_radZeroSCL = new System.Windows.Forms.RadioButton();
            this.m_radKeepSCL = new System.Windows.Forms.RadioButton();
            this.m_lblSCLAssign = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_chkExceptKeys = new System.Windows.Forms.CheckBox();
            this.m_chkExceptAuth = new System.Windows.Forms.CheckBox();
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.ColumnCount = 1;
            this.m_mainpanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_mainpanel.Controls.Add(this.m_lvKeyExcept, 0, 3);
            this.m_mainpanel.Controls.Add(this.m_utilitytoolbar, 0, 2);
            this.m_mainpanel.Controls.Add(this.panel1, 0, 0);
            this.m_mainpanel.Controls.Add(this.panel2, 0, 1);
            this.m_mainpanel.Location = new System.Drawing.Point(24, 21);
            this.m_mainpanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.RowCount = 4;
            this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_mainpanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_mainpanel.Size = new System.Drawing.Size(504, 348);
            this.m_mainpanel.TabIndex = 0;
            // 
            // m_lvKeyExcept
            // 
            this.m_lvKeyExcept.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_lvKeyExcept.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_lvKeyExcept.FullRowSelect = true;
            this.m_lvKeyExcept.HideSelection = false;
            this.m_lvKeyExcept.Location = new System.Drawing.Point(3, 183);
            this.m_lvKeyExcept.Name = "m_lvKeyExcept";
            this.m_lvKeyExcept.Size = new System.Drawing.Size(498, 162);
            this.m_lvKeyExcept.TabIndex = 3;
            this.m_lvKeyExcept.UseCompatibleStateImageBehavior = false;
            this.m_lvKeyExcept.View = System.Windows.Forms.View.Details;
            this.m_lvKeyExcept.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_lvKeyExcept_AfterLabelEdit);
            this.m_lvKeyExcept.SelectedIndexChanged += new System.EventHandler(this.m_lvKeyExcept_SelectedIndexChanged);
            this.m_lvKeyExcept.DoubleClick += new System.EventHandler(this.m_lvKeyExcept_DoubleClick);
            this.m_lvKeyExcept.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_lvKeyExcept_ColumnClick);
            this.m_lvKeyExcept.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_lvKeyExcept_KeyDown);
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
            this.m_utilitytoolbar.Location = new System.Drawing.Point(3, 143);
            this.m_utilitytoolbar.Name = "m_utilitytoolbar";
            this.m_utilitytoolbar.Size = new System.Drawing.Size(498, 34);
            this.m_utilitytoolbar.TabIndex = 2;
            this.m_utilitytoolbar.UniformWidth = false;
            this.m_utilitytoolbar.Vertical = false;
            this.m_utilitytoolbar.WrapButtons = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_radZeroSCL);
            this.panel1.Controls.Add(this.m_radKeepSCL);
            this.panel1.Controls.Add(this.m_lblSCLAssign);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(498, 84);
            this.panel1.TabIndex = 0;
            // 
            // m_radZeroSCL
            // 
            this.m_radZeroSCL.AutoSize = true;
            this.m_radZeroSCL.Location = new System.Drawing.Point(30, 62);
            this.m_radZeroSCL.Name = "m_radZeroSCL";
            this.m_radZeroSCL.Size = new System.Drawing.Size(82, 17);
            this.m_radZeroSCL.TabIndex = 2;
            this.m_radZeroSCL.TabStop = true;
            this.m_radZeroSCL.Text = "radZeroSCL";
            this.m_radZeroSCL.UseVisualStyleBackColor = true;
            this.m_radZeroSCL.CheckedChanged += new System.EventHandler(this.m_radZeroSCL_CheckedChanged);
            // 
            // m_radKeepSCL
            // 
            this.m_radKeepSCL.AutoSize = true;
            this.m_radKeepSCL.Location = new System.Drawing.Point(30, 40);
            this.m_radKeepSCL.Name = "m_radKeepSCL";
            this.m_radKeepSCL.Size = new System.Drawing.Size(85, 17);
            this.m_radKeepSCL.TabIndex = 1;
            this.m_radKeepSCL.TabStop = true;
            this.m_radKeepSCL.Text = "radKeepSCL";
            this.m_radKeepSCL.UseVisualStyleBackColor = true;
            this.m_radKeepSCL.CheckedChanged += new System.EventHandler(this.m_radKeepSCL_CheckedChanged);
            // 
            // m_lblSCLAssign
            // 
            this.m_lblSCLAssign.AutoSize = true;
            this.m_lblSCLAssign.Location = new System.Drawing.Point(12, 12);
            this.m_lblSCLAssign.Margin = new System.Windows.Forms.Padding(3);
            this.m_lblSCLAssign.Name = "m_lblSCLAssign";
            this.m_lblSCLAssign.Size = new System.Drawing.Size(68, 13);
            this.m_lblSCLAssign.TabIndex = 0;
            this.m_lblSCLAssign.Text = "lblSCLAssign";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.m_chkExceptKeys);
            this.panel2.Controls.Add(this.m_chkExceptAuth);
            this.panel2.Location = new System.Drawing.Point(3, 93);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(498, 44);
            this.panel2.TabIndex = 1;
            // 
            // m_chkExceptKeys
            // 
            this.m_chkExceptKeys.AutoSize = true;
            this.m_chkExceptKeys.Location = new System.Drawing.Point(48, 22);
            this.m_chkExceptKeys.Name = "m_chkExceptKeys";
            this.m_chkExceptKeys.Size = new System.Drawing.Size(100, 17);
            this.m_chkExceptKeys.TabIndex = 1;
            this.m_chkExceptKeys.Text = "chkExceptKeys";
            this.m_chkExceptKeys.UseVisualStyleBackColor = true;
            this.m_chkExceptKeys.CheckedChanged += new System.EventHandler(this.m_chkExceptKeys_CheckedChanged);
            // 
            // m_chkExceptAuth
            // 
            this.m_chkExceptAuth.AutoSize = true;
            this.m_chkExceptAuth.Location = new System.Drawing.Point(48, 0);
            this.m_chkExceptAuth.Name = "m_chkExceptAuth";
            this.m_chkExceptAuth.Size = new System.Drawing.Size(99, 17);
            this.m_chkExceptAuth.TabIndex = 0;
            this.m_chkExceptAuth.Text = "chkExceptAuth";
            this.m_chkExceptAuth.UseVisualStyleBackColor = true;
            this.m_chkExceptAuth.CheckedChanged += new System.EventHandler(this.m_chkExceptAuth_CheckedChanged);
            // 
            // m_imglarge
            // 
            this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
            this.m_imglarge.Location = new System.Drawing.Point(531, 24);
            this.m_imglarge.Name = "m_imglarge";
            this.m_imglarge.Size = new System.Drawing.Size(50, 50);
            this.m_imglarge.TabIndex = 3;
            this.m_imglarge.TabStop = false;
            // 
            // UIFormSCLZero
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(590, 378);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormSCLZero";
            this.Text = "UIFormSCLZero";
            this.m_mainpanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
