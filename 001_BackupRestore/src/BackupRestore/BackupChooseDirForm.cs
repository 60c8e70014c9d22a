/*
 * Wizard page that asks for the folder a backup is written to. The path box starts from a default
 * set in OnAttach. The user can type it with directory autocompletion or pick it with the Browse
 * dialog. It is checked for existence whenever the wizard leaves the page by Next, Back or Finish.
 * A valid path is stored in the container under g_backupdir, where the progress page reads it to
 * start the backup. The page is skipped unless the container's g_backupmode equals Export.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Helpers;

namespace BackupRestore
{
    public class BackupChooseDirForm : System.Windows.Forms.Form, IUIWizardForm
    {
		/// <summary>
		/// Wizard container, set through SetParent; OnNext and Skip index it, so SetParent must run
		/// before either is used.
		/// </summary>
		IUIWizardContainer	m_parent = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.TextBox m_txtDestinationFolder;
        private System.Windows.Forms.Label m_lblDestinationFolder;

        /// <summary>
        /// Localised strings for this page, looked up by the form's name in IniConfig.FormStrings
        /// when the instance is created.
        /// </summary>
        private IniSection m_res = IniConfig.FormStrings["BackupChooseDirForm"];

        public BackupChooseDirForm()
        {
            InitializeComponent();
        }

		#region IUIWizardForm members

		public string Title
		{
			get { return m_res["Title"].Value; }
		}

		public string Description
		{
			get { return m_res["Description"].Value; }
		}

		public Image LargeImage
		{
			get { return m_imglarge.Image; }
		}

		public Control MainPanel
		{
			get { return m_mainpanel; }
		}

		public bool OnActivate()
		{
			WDBUIHlps.Log.Log.I("Backup Choose Directory page activating");
			return true;
		}

		public bool OnDeactivate()
		{
			return true;
		}

		#endregion

		#region IUIForm members

		public void OnAttach()
		{
			// set your own initialization for this page
			m_txtDestinationFolder.Text = PathHelpers.NormalizePath(@".\backup\");
		}

		public IniSection Res
		{
			get { return m_res; }
		}

		public void SetParent(IUIWizardContainer parent)
		{
			m_parent = parent;
		}

		/// <summary>
		/// Back runs the same check as Next, so a missing folder also keeps the user on this page
		/// when going back.
		/// </summary>
		public bool OnBack()
		{
			return OnNext();
		}

		public bool OnFinish()
		{
			return OnNext();
		}

		/// <summary>
		/// Returning false vetoes the page change; the folder must already exist when checked, and
		/// it is not created here.
		/// </summary>
		public bool OnNext()
		{
			if (!System.IO.Directory.Exists(m_txtDestinationFolder.Text))
			{
				MsgBoxHlps.MsgBoxError(Res["errorDir"].Value);
				return false;
			}

			// save destination dir
			m_parent[ "g_backupdir" ] = m_txtDestinationFolder.Text;

			return true;
		}

		public bool CanClose
		{
			get { return true; }
		}

		/// <summary>
		/// Reads the container's g_backupmode, so that key must already hold a value castable to
		/// int when the wizard asks whether to skip.
		/// </summary>
		public bool Skip
		{
			get { return (int)m_parent["g_backupmode"] != (int)BackupDlg.BackupModeEnum.Export; }
		}

		public void OnActivated()
		{
			// does nothing
		}

		public void OnDeactivated()
		{
			// does nothing
		}

		#endregion

		/// <summary>
		/// Seeds the dialog with the trimmed current text and replaces the text only when the user
		/// confirms with OK; cancelling leaves the box unchanged.
		/// </summary>
		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
            using(System.Windows.Forms.FolderBrowserDialog f = new FolderBrowserDialog())
            {
                f.SelectedPath = m_txtDestinationFolder.Text.Trim();
                if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    m_txtDestinationFolder.Text = f.SelectedPath.Trim();
            }
		}

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region InitializeComponent
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupChooseDirForm));
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lblDestinationFolder = new System.Windows.Forms.Label();
			this.m_btnBrowse = new System.Windows.Forms.Button();
			this.m_txtDestinationFolder = new System.Windows.Forms.TextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.AutoScroll = true;
			this.m_mainpanel.Controls.Add(this.m_lblDestinationFolder);
			this.m_mainpanel.Controls.Add(this.m_btnBrowse);
			this.m_mainpanel.Controls.Add(this.m_txtDestinationFolder);
			this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_lblDestinationFolder
			// 
			this.m_lblDestinationFolder.AutoSize = true;
			this.m_lblDestinationFolder.Location = new System.Drawing.Point(26, 28);
			this.m_lblDestinationFolder.Name = "m_lblDestinationFolder";
			this.m_lblDestinationFolder.Size = new System.Drawing.Size(99, 13);
			this.m_lblDestinationFolder.TabIndex = 0;
			this.m_lblDestinationFolder.Text = "lblDestinationFolder";
			// 
			// m_btnBrowse
			// 
			this.m_btnBrowse.Location = new System.Drawing.Point(375, 45);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.m_btnBrowse.TabIndex = 2;
			this.m_btnBrowse.Text = "btnBrowse";
			this.m_btnBrowse.UseVisualStyleBackColor = true;
			this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
			// 
			// m_txtDestinationFolder
			// 
			this.m_txtDestinationFolder.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.m_txtDestinationFolder.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.m_txtDestinationFolder.Location = new System.Drawing.Point(26, 47);
			this.m_txtDestinationFolder.Name = "m_txtDestinationFolder";
			this.m_txtDestinationFolder.Size = new System.Drawing.Size(343, 20);
			this.m_txtDestinationFolder.TabIndex = 1;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "file_attachment_16x16.png");
			// 
			// m_imglarge
			// 
			this.m_imglarge.Image = ((System.Drawing.Image)(Properties.Resources.IMFTuneBackupRestore_48x48));
			this.m_imglarge.Location = new System.Drawing.Point(562, 171);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(48, 48);
			this.m_imglarge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_imglarge.TabIndex = 3;
			this.m_imglarge.TabStop = false;
			// 
			// BackupChooseDirForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 237);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "BackupChooseDirForm";
			this.Text = "BackupChooseDirForm";
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion InitializeComponent
    }

}
