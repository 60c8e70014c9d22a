/*
 * Hosts a sequence of wizard pages in one dialog and moves between them on Back, Next and Finish,
 * or when a page calls GoBack, GoNext or GoFinish. SetupAddPage adds pages in order and places all
 * their panels in one container; the first page is shown on load. Every move goes through
 * ChangePageTo, which asks the current page to deactivate, refreshes the header from the new page
 * and activates it. Pages can veto leaving through OnNext, OnBack, deactivation and CanClose. The
 * shared named values live in one sorted list, which also holds each page under its name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace WDBUIHlps {
    /// <summary>
    /// A wizard dialog for IUIWizardForm pages: a header with the page's title, description and
    /// image, the page's panel, and Back, Next, Finish and Cancel. The pages share named values
    /// through the indexer. The wizard gives them "__ressectname" (the name it was made with) and
    /// "__ressectprefix" (that name and '|'), the start of the strings sections of its pages; its
    /// own strings are the section "&lt;name&gt;|BaseWizardForm" (Title, btnBack, btnNext,
    /// btnFinish, btnCancel). Finish ends with DialogResult.OK, Cancel with DialogResult.Cancel.
    /// </summary>
    public class BaseWizardForm : Form, IUIWizardContainer {
        private IniSection m_res;
        private List<IUIWizardForm> m_pages = new List<IUIWizardForm>();
        /// <summary>
        /// -1 while no page is shown.
        /// </summary>
        private int m_curpage = -1;
        private SortedList<string, object> m_globalvars = new SortedList<string, object>();

        private Panel m_panelHeader;
        private Label m_lblTitle;
        private Label m_lblDescription;
        private PictureBox m_iconPage;
        private Panel m_panelPageContainer;
        private Panel m_panelButtons;
        private Button m_btnBack;
        private Button m_btnNext;
        private Button m_btnFinish;
        private Button m_btnCancel;

        /// <summary>
        /// InitializeComponent comes first, and the two section values exist before any page is
        /// attached later. SetTitle with empty text shows the section's Title alone.
        /// </summary>
        public BaseWizardForm(string sressectname) {
            InitializeComponent();
            this["__ressectname"] = sressectname;
            this["__ressectprefix"] = sressectname + "|";
            m_res = IniConfig.FormStrings[sressectname + "|BaseWizardForm"];
            ResourceHelpers.SetTextFromResource(m_res, this.Controls);
            SetTitle(string.Empty);
        }

        /// <summary>
        /// A name never set reads as null.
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
                // Setting an existing name overwrites its value; storing null makes the name read
                // the same as one never set.
                m_globalvars[svar] = value;
            }
        }

        /// <summary>
        /// Adds a page after those already added and keeps it under sname too. The values that
        /// the page reads in OnAttach must be set before.
        /// </summary>
        public void SetupAddPage(string sname, IUIWizardForm wizform) {
            // A page stored under an existing name replaces that value, but it is still appended
            // as a separate page.
            this[sname] = wizform;
            m_pages.Add(wizform);
            wizform.SetParent(this);
            UIFormHelpers.InitialAttach(wizform);
            m_panelPageContainer.Controls.Add(wizform.MainPanel);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // With no pages, m_curpage stays -1 and no page is shown.
            if (m_pages.Count > 0) {
                ChangePageTo(0);
            }
        }

        private void UpdateButtons() {
            // From the position alone; the page's OnActivate, which runs after, may change them.
            m_btnNext.Enabled = m_curpage < (m_pages.Count - 1);
            m_btnBack.Enabled = m_curpage > 0;
        }

        /// <summary>
        /// The current page's OnNext may refuse; pages whose Skip is true are passed over.
        /// </summary>
        private bool NextPage() {
            // The current page's OnNext runs even when no later page turns out to be available.
            if (m_curpage >= 0 && !m_pages[m_curpage].OnNext()) {
                return false;
            }
            int nnextpage = m_curpage + 1;
            // With four pages, the current page 0 and page 1 skipped, Next goes to page 2.
            while (nnextpage < m_pages.Count && m_pages[nnextpage].Skip) {
                nnextpage++;
            }
            // Past the last page nothing changes and false is returned.
            if (nnextpage >= m_pages.Count) {
                return false;
            }
            return ChangePageTo(nnextpage);
        }

        private bool PrevPage() {
            if (m_curpage >= 0 && !m_pages[m_curpage].OnBack()) {
                return false;
            }
            int nprevpage = m_curpage - 1;
            // Searches backwards the same way, stopping below index 0.
            while (nprevpage >= 0 && m_pages[nprevpage].Skip) {
                nprevpage--;
            }
            if (nprevpage < 0) {
                return false;
            }
            return ChangePageTo(nprevpage);
        }

        /// <summary>
        /// A page that refuses to be left keeps the wizard where it is.
        /// </summary>
        private bool ChangePageTo(int pagenum) {
            // Choosing the page already shown counts as success, without deactivating or
            // reactivating it.
            if (m_curpage == pagenum) {
                return true;
            }
            if (m_curpage >= 0 && !UIFormHelpers.Deactivate(m_pages[m_curpage])) {
                return false;
            }
            // The index, header and buttons change before Activate runs, so a false from Activate
            // still leaves this page current.
            m_curpage = pagenum;
            m_lblTitle.Text = m_pages[m_curpage].Title;
            m_lblDescription.Text = m_pages[m_curpage].Description;
            m_iconPage.Image = m_pages[m_curpage].LargeImage;
            UpdateButtons();
            return UIFormHelpers.Activate(m_pages[m_curpage]);
        }

        /// <summary>
        /// Every page not skipped, in order, must accept Finish and allow closing; the first that
        /// does not is shown instead.
        /// </summary>
        private void Finish() {
            // Checks all pages from first to last, including pages never shown.
            for (int ii = 0; ii < m_pages.Count; ii++) {
                if (m_pages[ii].Skip) {
                    continue;
                }
                if (!m_pages[ii].OnFinish() || !m_pages[ii].CanClose) {
                    // Showing the failing page can itself be refused by the current page's
                    // deactivation; the wizard then stays where it is and remains open.
                    ChangePageTo(ii);
                    return;
                }
            }
            // Setting DialogResult closes the form when it is shown as a dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void m_btnNext_Click(object sender, EventArgs e) {
            NextPage();
        }

        private void m_btnBack_Click(object sender, EventArgs e) {
            PrevPage();
        }

        private void m_btnFinish_Click(object sender, EventArgs e) {
            Finish();
        }

        private void m_btnCancel_Click(object sender, EventArgs e) {
            // Only the current page's CanClose is consulted.
            if (m_curpage >= 0 && !m_pages[m_curpage].CanClose) {
                return;
            }
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            // Covers closing by other means, such as the title-bar button. An OK result is let
            // through because Finish has already checked CanClose on every page not skipped.
            if (this.DialogResult != DialogResult.OK && m_curpage >= 0 && !m_pages[m_curpage].CanClose) {
                e.Cancel = true;
            }
        }

        #region IUIWizardContainer Members

        /// <summary>
        /// "Edit" gives "Edit - " and the wizard's Title; an empty text gives the Title alone.
        /// </summary>
        public void SetTitle(string stitle) {
            string stitletext = string.Empty;
            if (!string.IsNullOrEmpty(stitle)) {
                stitletext = stitle + " - ";
            }
            // The Title value is read from the resource section on every call.
            this.Text = stitletext + m_res["Title"].Value;
        }

        public void EnableFinish(bool benable) {
            // UpdateButtons never touches Finish, so only this call changes whether Finish is
            // enabled.
            m_btnFinish.Enabled = benable;
        }

        public void EnableBack(bool benable) {
            m_btnBack.Enabled = benable;
        }

        public void EnableNext(bool benable) {
            // UpdateButtons overwrites Next and Back again on every page change.
            m_btnNext.Enabled = benable;
        }

        public void EnableCancel(bool benable) {
            m_btnCancel.Enabled = benable;
        }

        public void GoFinish() {
            Finish();
        }

        public void GoBack() {
            PrevPage();
        }

        public void GoNext() {
            // Takes the same path as the Next button, so the current page's OnNext still decides.
            NextPage();
        }

        #endregion

        /// <summary>
        /// The Fill container is added before the Bottom and Top panels, so docking places those
        /// two first and the container takes the space between them. Cancel gets no DialogResult,
        /// so both Escape and the button go through m_btnCancel_Click.
        /// </summary>
        private void InitializeComponent() {
            this.m_panelHeader = new System.Windows.Forms.Panel();
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_iconPage = new System.Windows.Forms.PictureBox();
            this.m_panelPageContainer = new System.Windows.Forms.Panel();
            this.m_panelButtons = new System.Windows.Forms.Panel();
            this.m_btnBack = new System.Windows.Forms.Button();
            this.m_btnNext = new System.Windows.Forms.Button();
            this.m_btnFinish = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPage)).BeginInit();
            this.m_panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_panelHeader
            // 
            this.m_panelHeader.BackColor = System.Drawing.SystemColors.Window;
            this.m_panelHeader.Controls.Add(this.m_lblTitle);
            this.m_panelHeader.Controls.Add(this.m_lblDescription);
            this.m_panelHeader.Controls.Add(this.m_iconPage);
            this.m_panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelHeader.Location = new System.Drawing.Point(0, 0);
            this.m_panelHeader.Name = "m_panelHeader";
            this.m_panelHeader.Size = new System.Drawing.Size(544, 64);
            this.m_panelHeader.TabIndex = 0;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(12, 8);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(460, 18);
            this.m_lblTitle.TabIndex = 0;
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.Location = new System.Drawing.Point(24, 28);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(448, 32);
            this.m_lblDescription.TabIndex = 1;
            // 
            // m_iconPage
            // 
            this.m_iconPage.Location = new System.Drawing.Point(484, 8);
            this.m_iconPage.Name = "m_iconPage";
            this.m_iconPage.Size = new System.Drawing.Size(48, 48);
            this.m_iconPage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.m_iconPage.TabIndex = 2;
            this.m_iconPage.TabStop = false;
            // 
            // m_panelPageContainer
            // 
            this.m_panelPageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panelPageContainer.Location = new System.Drawing.Point(0, 64);
            this.m_panelPageContainer.Name = "m_panelPageContainer";
            this.m_panelPageContainer.Size = new System.Drawing.Size(544, 300);
            this.m_panelPageContainer.TabIndex = 1;
            // 
            // m_panelButtons
            // 
            this.m_panelButtons.Controls.Add(this.m_btnBack);
            this.m_panelButtons.Controls.Add(this.m_btnNext);
            this.m_panelButtons.Controls.Add(this.m_btnFinish);
            this.m_panelButtons.Controls.Add(this.m_btnCancel);
            this.m_panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_panelButtons.Location = new System.Drawing.Point(0, 364);
            this.m_panelButtons.Name = "m_panelButtons";
            this.m_panelButtons.Size = new System.Drawing.Size(544, 40);
            this.m_panelButtons.TabIndex = 2;
            // 
            // m_btnBack
            // 
            this.m_btnBack.Location = new System.Drawing.Point(214, 8);
            this.m_btnBack.Name = "m_btnBack";
            this.m_btnBack.Size = new System.Drawing.Size(75, 23);
            this.m_btnBack.TabIndex = 0;
            this.m_btnBack.Text = "btnBack";
            this.m_btnBack.Click += new System.EventHandler(this.m_btnBack_Click);
            // 
            // m_btnNext
            // 
            this.m_btnNext.Location = new System.Drawing.Point(295, 8);
            this.m_btnNext.Name = "m_btnNext";
            this.m_btnNext.Size = new System.Drawing.Size(75, 23);
            this.m_btnNext.TabIndex = 1;
            this.m_btnNext.Text = "btnNext";
            this.m_btnNext.Click += new System.EventHandler(this.m_btnNext_Click);
            // 
            // m_btnFinish
            // 
            this.m_btnFinish.Location = new System.Drawing.Point(376, 8);
            this.m_btnFinish.Name = "m_btnFinish";
            this.m_btnFinish.Size = new System.Drawing.Size(75, 23);
            this.m_btnFinish.TabIndex = 2;
            this.m_btnFinish.Text = "btnFinish";
            this.m_btnFinish.Click += new System.EventHandler(this.m_btnFinish_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(457, 8);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 3;
            this.m_btnCancel.Text = "btnCancel";
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // BaseWizardForm
            // 
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(544, 404);
            this.Controls.Add(this.m_panelPageContainer);
            this.Controls.Add(this.m_panelButtons);
            this.Controls.Add(this.m_panelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseWizardForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.m_panelHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPage)).EndInit();
            this.m_panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
