/*
 * Three wizard pages for restoring a backup: one picks the source file, one picks which items to
 * restore, and one sets a replicate option. Each page reads its strings from an INI section and
 * talks to its wizard container, given through SetParent. In OnNext each page writes its result
 * into named values on that container ("g_restorefile", "g_restoreitems", "g_replicate"). OnBack
 * and OnFinish both route through OnNext, so leaving a page in any direction runs its checks and
 * stores its choice. All three pages skip themselves in Export mode, and the options page's Skip
 * reads "g_restoreitems", so it depends on the selection page having stored that value first.
 */
using System;
using System.IO;

using WDBUIHlps.Log;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;

namespace BackupRestore
{
    public partial class RestoreOptionsForm : System.Windows.Forms.Form, IUIWizardForm
    {
        /// <summary>
        /// Pairs a display text with a backup flag value; a list control shows the text through
        /// ToString.
        /// </summary>
        private class ChkLstItem
        {
            private wdbnet20.IMFBackup m_val;
            private string m_text;

            public ChkLstItem(string stext, wdbnet20.IMFBackup enumval)
            {
                this.m_text = stext;
                m_val = enumval;
            }

            public override string ToString()
            {
                return m_text;
            }

            public wdbnet20.IMFBackup Value
            {
                get
                {
                    return m_val;
                }
            }
        }

        /// <summary>
        /// Wizard container set by SetParent; its indexer holds the values shared between pages.
        /// Skip and OnNext dereference it, so SetParent must run before either is used.
        /// </summary>
        private WDBUIHlps.UI.Helpers.IUIWizardContainer m_parent;

        /// <summary>
        /// Localized strings for this page, looked up once when the form is constructed; Title and
        /// Description read keys from it.
        /// </summary>
        private WDBUIHlps.Data.IniSection m_res = IniConfig.FormStrings["RestoreOptionsForm"];
        public RestoreOptionsForm()
        {
            InitializeComponent();    
        }


        #region IUIWizardForm Members

        public string Title
        {
            get { return m_res["Title"].Value; }
        }

        public string Description
        {
            get { return m_res["Description"].Value; }
        }

        public System.Drawing.Image LargeImage
        {
            get { return m_imglarge.Image; }
        }

        public System.Windows.Forms.Control MainPanel
        {
            get { return m_mainpanel; }
        }

        public bool OnActivate()
        {
            WDBUIHlps.Log.Log.I("Restore Options page activating");
            return true;
        }

        public bool OnDeactivate()
        {
            return true;
        }

        public void OnAttach()
        {
        }

        #endregion

        public IniSection Res
        {
            get { return m_res; }
        }

        #region IUIForm Members

        public void SetParent(IUIWizardContainer parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// Going back stores the checkbox state exactly as going forward does.
        /// </summary>
        public bool OnBack()
        {
            return OnNext();
        }

        public bool OnFinish()
        {
            return OnNext();
        }

        public bool OnNext()
        {
            // Stored as a bool; the selection page resets this to false, so only a visit to this
            // page can turn it on.
            m_parent["g_replicate"] = m_chkReplicate.Checked;
            return true;
        }

        public bool CanClose
        {
            get { return true; }
        }

        public bool Skip
        {
            get
            {
                // Restore pages have no role when the wizard is exporting.
                if ((int)m_parent["g_backupmode"] == (int)BackupDlg.BackupModeEnum.Export)
                    return true;

                // The page is shown when Everything was chosen, or when the chosen flags contain
                // every bit of Recommended. For example, if Recommended combines two flags and
                // only one was ticked, the AND drops a bit, no longer equals Recommended, and the
                // page is skipped.
                wdbnet20.IMFBackup val = (wdbnet20.IMFBackup)m_parent["g_restoreitems"];
                if (val != wdbnet20.IMFBackup.IMFBackup_Everything)
                {
                    if ((val & wdbnet20.IMFBackup.IMFBackup_Recommended) != wdbnet20.IMFBackup.IMFBackup_Recommended)
                        return true;
                }
                return false;
            }
        }

        public void OnActivated()
        {
        }

        public void OnDeactivated()
        {
        }

        #endregion
    }

    public partial class RestoreSelectionForm : System.Windows.Forms.Form, IUIWizardForm
    {
        /// <summary>
        /// List entry pairing the INI value text with its parsed flag; the list shows ToString, and
        /// OnNext ORs together the Value of each checked entry.
        /// </summary>
        private class ChkLstItem 
        {
            private wdbnet20.IMFBackup m_val;
            private string m_text;

            public ChkLstItem(string stext, wdbnet20.IMFBackup enumval)
            {
                this.m_text = stext;
                m_val = enumval;
            }

            public override string  ToString()
            {
                return m_text;
            }

            public wdbnet20.IMFBackup Value
            {
                get
                {
                    return m_val;
                }
            }
        }

        private WDBUIHlps.UI.Helpers.IUIWizardContainer m_parent;

        private WDBUIHlps.Data.IniSection m_res = IniConfig.FormStrings["RestoreSelectionForm"];
        public RestoreSelectionForm()
        {
            InitializeComponent();

        }

        #region IUIWizardForm Members

        public string Title
        {
            get { return m_res["Title"].Value; }
        }

        public string Description
        {
            get { return m_res["Description"].Value; }
        }

        public System.Drawing.Image LargeImage
        {
            get { return m_imglarge.Image; }
        }

        public System.Windows.Forms.Control MainPanel
        {
            get { return m_mainpanel; }
        }

        public bool OnActivate()
        {
            WDBUIHlps.Log.Log.I("Restore Selection page activating");
            return true;
        }

        public bool OnDeactivate()
        {
            return true;
        }

        public void OnAttach()
        {
            // Each key of the form CHKSELITEM.<name> becomes one pre-checked list entry whose text
            // is the INI value. The name after the prefix is parsed as an IMFBackup member,
            // ignoring case.
            foreach (IniValue v in Res)
            {
                if (v.Key.ToUpper().StartsWith("CHKSELITEM."))
                {
                    string sVal = v.Key.Substring("CHKSELITEM.".Length).ToUpper();
                    // A name that Enum.Parse rejects throws, and the empty catch drops only that
                    // entry, so the page still opens.
                    try
                    {
                        wdbnet20.IMFBackup val = (wdbnet20.IMFBackup)System.Enum.Parse(typeof(wdbnet20.IMFBackup), sVal, true);
                        m_chklstSelItems.Items.Add(new ChkLstItem(v.Value, val), true); 
                    }
                    catch
                    {}
                }
            }

            m_radAll.Checked = true;
            m_radSelect.Checked = false;

            // Setting Checked raises CheckedChanged only when the value actually changes, so the
            // handler is called directly to set the list's enabled state. It ignores its
            // arguments, so nulls are fine.
            m_radSelect_CheckedChanged(null, null);
        }

        #endregion

        public IniSection Res
        {
            get { return m_res; }
        }

        #region IUIForm Members

        public void SetParent(IUIWizardContainer parent)
        {
            m_parent = parent;
        }

        public bool OnBack()
        {
            return OnNext();
        }

        public bool OnFinish()
        {
            return OnNext();
        }

        public bool OnNext()
        {
            // Starts with no flags set. If neither radio button is checked, this zero value is
            // stored as it is.
            wdbnet20.IMFBackup val = 0;
            if (m_radAll.Checked)
                val = wdbnet20.IMFBackup.IMFBackup_Everything;
            else if (m_radSelect.Checked)
            {
                // With two items ticked, say flags 1 and 4, the result is 5. With none ticked it
                // stays 0, and the check below keeps the wizard on this page.
                foreach (ChkLstItem citem in m_chklstSelItems.CheckedItems)
                {
                    val |= citem.Value;
                }

                if (val == 0)
                {
                    MsgBoxHlps.MsgBoxError(Res["errorOneOption"].Value);
                    return false;
                }
            }

            m_parent["g_restoreitems"] = val;
            // The options page sets it again when it is shown; skipped, no stale choice remains.
            m_parent["g_replicate"] = false;
            return true;
        }

        public bool CanClose
        {
            get { return true; }
        }

        public bool Skip
        {
            get { return (int)m_parent["g_backupmode"] == (int)BackupDlg.BackupModeEnum.Export; }
        }

        public void OnActivated()
        {
        }

        public void OnDeactivated()
        {
        }

        /// <summary>
        /// The list can only be edited while "select" is chosen. With "all" chosen, OnNext ignores
        /// its ticks.
        /// </summary>
        private void m_radSelect_CheckedChanged(object sender, EventArgs e)
        {
            m_chklstSelItems.Enabled = m_radSelect.Checked;
        }
        #endregion
    }
    public partial class RestoreChooseFileForm : System.Windows.Forms.Form, IUIWizardForm
    {
        private WDBUIHlps.UI.Helpers.IUIWizardContainer m_parent;
        /// <summary>
        /// Strings for this page, including the error text and the file-dialog filter labels.
        /// </summary>
        private WDBUIHlps.Data.IniSection m_res = IniConfig.FormStrings["RestoreChooseFileForm"];

        public RestoreChooseFileForm()
        {
            InitializeComponent();
        }
        #region IUIWizardForm Members

        public string Title
        {
            get { return m_res["Title"].Value; }
        }

        public string Description
        {
            get { return m_res["Description"].Value; }
        }

        public System.Drawing.Image LargeImage
        {
            get { return m_imglarge.Image; }
        }

        public System.Windows.Forms.Control MainPanel
        {
            get { return m_mainpanel; }
        }

        public bool OnActivate()
        {
            WDBUIHlps.Log.Log.I("Restore Choose File page activating");
            return true;
        }

        public bool OnDeactivate()
        {
            return true;
        }

        public void OnAttach()
        {
        }

        #endregion

        public IniSection Res
        {
            get { return m_res; }
        }

        #region IUIForm Members

        public void SetParent(IUIWizardContainer parent)
        {
            m_parent = parent;
        }

        public bool OnBack()
        {
            return OnNext();
        }

        public bool OnFinish()
        {
            return OnNext();
        }

        public bool OnNext()
        {
            // File.Exists also returns false for an empty or malformed path, so this one check
            // covers typed text as well as browsed paths. Returning false keeps the wizard on this
            // page.
            if (!File.Exists(m_txtSourceFile.Text))
            {
                MsgBoxHlps.MsgBoxError(Res["errorInvalidFile"].Value);
                return false;
            }

            // The path is stored exactly as typed, without normalizing it.
            m_parent["g_restorefile"] = m_txtSourceFile.Text;

            return true;
        }

        public bool CanClose
        {
            get { return true; }
        }

        public bool Skip
        {
            // Same Export test as the other restore pages.
            get { return (int)m_parent["g_backupmode"] == (int)BackupDlg.BackupModeEnum.Export; }
        }

        public void OnActivated()
        {
        }

        public void OnDeactivated()
        {
        }

        #endregion

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog whether or not a file was chosen.
            using (System.Windows.Forms.OpenFileDialog fdlg = new System.Windows.Forms.OpenFileDialog())
            {
                // The first filter entry lists *.ibak files and the second lists all files; both
                // labels come from the INI section.
                fdlg.Filter = string.Format("{0} (*.ibak)|*.ibak|{1} (*.*)|*.*",
                    m_res["strFilterIBAK"].Value,
                    m_res["strFilterAll"].Value);

                fdlg.CheckFileExists = true;
                fdlg.CheckPathExists = true;
                fdlg.Multiselect = false;

                // Cancelling leaves the current text box contents unchanged.
                if (fdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // Overwrites anything typed; OnNext still checks that the file exists.
                m_txtSourceFile.Text = fdlg.FileName;

            }
        }

    }
}
