/*
 * Hosts a linear wizard built from IUIWizardForm pages, whose panels all sit in one container
 * panel. The Back, Next, Finish and Cancel buttons move a current index through that page list.
 * Pages share data through the string-keyed store behind the indexer, and Load seeds that store
 * with defaults before the first page activates. A move asks the current page's OnNext or OnBack
 * first, passes over pages whose Skip is true, then deactivates the old page and activates the new
 * one. Finish runs OnFinish on every non-skipped page and closes with OK only when all of them
 * accept and can close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Log;
using wdbnet20;

namespace BackupRestore {
    public partial class MainWizardForm : Form, IUIWizardContainer {
        private string m_sinitialattachmentpath = string.Empty;

        private BackupRestoreChooseForm m_chooseform;
        private BackupChooseDirForm m_bakchoosedir;
        private RestoreChooseFileForm m_reschoosefile;
        private RestoreSelectionForm m_resselform;
        private RestoreOptionsForm m_resoptform;
        private BackupRestoreReadyForm m_readyform;
        private BackupRestoreProgressForm m_progressform;

        /// <summary>
        /// -1 means no page is current yet; the navigation, Cancel and FormClosing code check for
        /// it before indexing m_pages.
        /// </summary>
        private int m_curpage = -1;
        /// <summary>
        /// The order of AddPage calls sets each page's index, and so the order of the wizard.
        /// </summary>
        private List<IUIWizardForm> m_pages = new List<IUIWizardForm>();
        private IniSection m_res = IniConfig.FormStrings["MainWizardForm"];
        private SortedList<string, object> m_globalvars = new SortedList<string, object>();

        public MainWizardForm(string sinitialattachmentpath) {
            InitializeComponent();
            m_sinitialattachmentpath = sinitialattachmentpath;
        }

        public MainWizardForm() {
            InitializeComponent();
        }

        /// <summary>
        /// A key that was never set reads as null instead of throwing, and the setter adds a new
        /// key or overwrites an existing one.
        /// </summary>
        public object this[string svar] {
            get {
                object obj;
                if (m_globalvars.TryGetValue(svar, out obj)) {
                    return obj;
                }
                return null;
            }

            set {
                m_globalvars[svar] = value;
            }
        }

        private void MainWizardForm_Load(object sender, EventArgs e) {
            // Update the resources
            ResourceHelpers.SetTextFromResource(m_res, this.Controls);
            // Set the default title
            this.SetTitle(string.Empty);
            // Create this controls on the forms
            // The choose form
            m_chooseform = new BackupRestoreChooseForm();
            // The backup form
            m_bakchoosedir = new BackupChooseDirForm();
            // The restore form
            m_reschoosefile = new RestoreChooseFileForm();
            m_resselform = new RestoreSelectionForm();
            m_resoptform = new RestoreOptionsForm();
            // The ready form (for everything)
            m_readyform = new BackupRestoreReadyForm();
            // The progress form
            m_progressform = new BackupRestoreProgressForm();
            // Default global variable settings
            this["g_backupmode"] = (int)BackupDlg.BackupModeEnum.Export;
            this["g_backupdir"] = string.Empty;
            this["g_restorefile"] = string.Empty;
            // unchecked lets -1 convert even if the underlying type is unsigned, so the stored
            // value has every bit set.
            this["g_restoreitems"] = unchecked((IMFBackup)(-1));
            this["g_replicate"] = false;
            // Wizard pages
            m_pages.Clear();
            // Reset so the ChangePageTo(0) below neither deactivates a stale page nor treats index
            // 0 as already current.
            m_curpage = -1;
            this.AddPage(m_chooseform);
            this.AddPage(m_bakchoosedir);
            this.AddPage(m_reschoosefile);
            this.AddPage(m_resselform);
            this.AddPage(m_resoptform);
            this.AddPage(m_readyform);
            this.AddPage(m_progressform);
            // Start at initial page
            this.ChangePageTo(0);
        }

        private void AddPage(IUIWizardForm wizform) {
            m_pages.Add(wizform);
            // The parent is attached before UIFormHelpers.InitialAttach runs on the page.
            wizform.SetParent(this);
            UIFormHelpers.InitialAttach(wizform);
            m_panelPageContainer.Controls.Add(wizform.MainPanel);
        }

        /// <summary>
        /// Only the position in the list counts, not Skip. With 7 pages, Next is disabled at index
        /// 6 and Back is disabled at index 0. Pages can still override both through EnableNext and
        /// EnableBack during activation, which runs after this.
        /// </summary>
        private void UpdateButtons() {
            m_btnNext.Enabled = m_curpage < (m_pages.Count - 1);
            m_btnBack.Enabled = m_curpage > 0;
        }

        /// <summary>
        /// The current page can veto the move through OnNext. Otherwise the scan takes the first
        /// later page that is not skipped. For example, from index 1 with pages 2 and 3 skipped, it
        /// lands on 4. It returns false when nothing is left.
        /// </summary>
        private bool NextPage() {
            if (m_curpage >= 0) {
                if (!m_pages[m_curpage].OnNext()) {
                    return false;
                }
            }
            if (m_curpage >= m_pages.Count - 1) {
                return false;
            }
            int nnextpage = m_curpage + 1;
            for (; nnextpage < m_pages.Count; nnextpage++) {
                if (!m_pages[nnextpage].Skip) {
                    break;
                }
            }
            if (nnextpage >= m_pages.Count) {
                return false;
            }
            return this.ChangePageTo(nnextpage);
        }

        /// <summary>
        /// Mirror of NextPage: OnBack can veto, then the scan walks backward over skipped pages and
        /// stops below index 0.
        /// </summary>
        private bool PrevPage() {
            if (m_curpage >= 0) {
                if (!m_pages[m_curpage].OnBack()) {
                    return false;
                }
            }
            if (m_curpage < 1) return false;
            int nprevpage = m_curpage - 1;
            for (; nprevpage >= 0; nprevpage--) {
                if (!m_pages[nprevpage].Skip) {
                    break;
                }
            }
            if (nprevpage < 0) return false;
            return this.ChangePageTo(nprevpage);
        }

        /// <summary>
        /// Finds the page by reference; a page that is not in the list gives false.
        /// </summary>
        private bool ChangePageTo(IUIWizardForm wizfrm) {
            for (int ii = 0; ii < m_pages.Count; ii++) {
                if (m_pages[ii] == wizfrm) {
                    return this.ChangePageTo(ii);
                }
            }
            return false;
        }

        /// <summary>
        /// Asking for the current page again returns true without reactivating it. A veto from
        /// deactivation keeps the old page. The index and header change before Activate, so a
        /// failed activation still leaves them on the new page.
        /// </summary>
        private bool ChangePageTo(int pagenum) {
            if (m_curpage == pagenum) {
                return true;
            }
            if (m_curpage >= 0) {
                if (!UIFormHelpers.Deactivate(m_pages[m_curpage])) {
                    return false;
                }
            }
            m_curpage = pagenum;
            m_lblTitle.Text = m_pages[m_curpage].Title;
            m_lblDescription.Text = m_pages[m_curpage].Description;
            m_iconPage.Image = m_pages[m_curpage].LargeImage;
            this.UpdateButtons();
            if (!UIFormHelpers.Activate(m_pages[m_curpage])) {
                return false;
            }
            return true;
        }

        private void m_btnNext_Click(object sender, EventArgs e) {
            this.NextPage();
        }

        private void m_btnBack_Click(object sender, EventArgs e) {
            this.PrevPage();
        }

        private void m_btnCancel_Click(object sender, EventArgs e) {
            if (m_curpage >= 0) {
                // A page reporting CanClose false blocks Cancel; Close below also passes through
                // FormClosing, which checks the same flag.
                if (!m_pages[m_curpage].CanClose) {
                    return;
                }
            }
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    #region IUIWizardContainer Members

        public void EnableBack(bool benable) {
            m_btnBack.Enabled = benable;
        }

        public void EnableFinish(bool benable) {
            m_btnFinish.Enabled = benable;
        }

        public void EnableNext(bool benable) {
            m_btnNext.Enabled = benable;
        }

        public void EnableCancel(bool benable) {
            m_btnCancel.Enabled = benable;
        }

        /// <summary>
        /// "Restore" gives "Restore - ZaldeRia " followed by the Title resource. A null or empty
        /// stitle drops the prefix.
        /// </summary>
        public void SetTitle(string stitle) {
            string stitletext = string.Empty;
            if (!string.IsNullOrEmpty(stitle)) {
                stitletext = stitle + " - ";
            }
            // The Title resource is always appended, whether or not a prefix was given.
            stitletext += "ZaldeRia " + m_res["Title"].Value;
            this.Text = stitletext;
        }

        public void GoFinish() {
        }

        public void GoBack() {
            this.PrevPage();
        }

        public void GoNext() {
            this.NextPage();
        }

    #endregion

        private void m_btnFinish_Click(object sender, EventArgs e) {
            // Validate all pages
            foreach (IUIWizardForm wizform in m_pages) {
                if (!wizform.Skip) {
                    if (!wizform.OnFinish() || !wizform.CanClose) {
                        // Redirect to the page that refused to accept "Finish"
                        this.ChangePageTo(wizform);
                        return;
                    }
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void MainWizardForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Any close is blocked while the current page reports CanClose false, including the OK
            // close after Finish and the window's close box.
            e.Cancel = m_curpage >= 0 && !m_pages[m_curpage].CanClose;
        }
    }
}
