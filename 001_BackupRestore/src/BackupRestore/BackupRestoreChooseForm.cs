/*
 * Wizard page that lets the user pick backup or restore and records the pick for later pages. Its
 * title and description come from the "BackupRestoreChooseForm" ini section, and the container
 * shows its panel and image. SetParent must be called before OnActivate or OnNext, because both
 * use the stored parent. Leaving the page by Next, Back or Finish writes the chosen mode as an int
 * into the shared "g_backupmode" variable.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Log;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;

namespace BackupRestore {
    /// <summary>
    /// Wizard page to choose between backup and restore.
    /// </summary>
    public partial class BackupRestoreChooseForm : Form, IUIWizardForm {
        /// <summary>
        /// Stays null until SetParent runs, and OnActivate and OnNext dereference it.
        /// </summary>
        private IUIWizardContainer m_parent = null;

        /// <summary>
        /// Read once when the page is constructed, then served by Title, Description and Res.
        /// </summary>
        private IniSection m_res = IniConfig.FormStrings["BackupRestoreChooseForm"];

        public BackupRestoreChooseForm() {
            InitializeComponent();
        }

    #region IUIWizardForm Members

        public string Title {
            get {
                return m_res["Title"].Value;
            }
        }

        public string Description {
            get {
                return m_res["Description"].Value;
            }
        }

        public Image LargeImage {
            get {
                return m_imglarge.Image;
            }
        }

        public Control MainPanel {
            get {
                return m_mainpanel;
            }
        }

        public bool OnActivate() {
            Log.I("Backup Restore Choose page activating");
            // Finish stays unavailable while this first page is showing.
            m_parent.EnableFinish(false);
            return true;
        }

        public bool OnDeactivate() {
            return true;
        }

        public void OnAttach() {
        }

        public IniSection Res {
            get {
                return m_res;
            }
        }

        public void SetParent(IUIWizardContainer parent) {
            m_parent = parent;
        }

        /// <summary>
        /// Back and Finish store the choice the same way Next does, so "g_backupmode" matches the
        /// radio buttons however the page is left.
        /// </summary>
        public bool OnBack() {
            return this.OnNext();
        }

        public bool OnFinish() {
            return this.OnNext();
        }

        public bool OnNext() {
            // Import includes the case where neither button is checked.
            m_parent["g_backupmode"] = (int)(m_radBackup.Checked ? BackupDlg.BackupModeEnum.Export : BackupDlg.BackupModeEnum.Import);
            return true;
        }

        public bool CanClose {
            get {
                return true;
            }
        }

        public bool Skip {
            get {
                return false;
            }
        }

    #endregion

    #region IUIFormEx Members

        public void OnActivated() {
        }

        public void OnDeactivated() {
        }

    #endregion
    }
}
