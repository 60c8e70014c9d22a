/*
 * Wizard page that only shows text before the operation runs; it stores no values and validates
 * nothing. Next, Back and Finish all return true through OnNext, the page is never skipped,
 * closing is always allowed, and its activation hooks do nothing beyond logging. Like the other
 * pages it exposes a title, description and large image, taking its strings from the
 * BackupRestoreReadyForm section of IniConfig.FormStrings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace BackupRestore
{
    public class BackupRestoreReadyForm : System.Windows.Forms.Form, IUIWizardForm
    {
		/// <summary>
		/// Stored by SetParent but not read anywhere in this class.
		/// </summary>
		IUIWizardContainer	m_parent = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label m_lblClickNext;
        private System.Windows.Forms.Label m_lblReadyText;

        private IniSection m_res = IniConfig.FormStrings["BackupRestoreReadyForm"];

        public BackupRestoreReadyForm()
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
			WDBUIHlps.Log.Log.I("Ready page activating");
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
		/// Back goes through the same path as Next, which accepts unconditionally.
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
			return true;
		}

		public bool CanClose
		{
			get { return true; }
		}

		/// <summary>
		/// Always false, so the wizard shows this page whatever the selected mode.
		/// </summary>
		public bool Skip
		{
			get { return false; }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestoreReadyForm));
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_lblClickNext = new System.Windows.Forms.Label();
			this.m_lblReadyText = new System.Windows.Forms.Label();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.AutoScroll = true;
			this.m_mainpanel.Controls.Add(this.m_lblReadyText);
			this.m_mainpanel.Controls.Add(this.m_lblClickNext);
			this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
			this.m_mainpanel.TabIndex = 0;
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
			// m_lblClickNext
			// 
			this.m_lblClickNext.AutoSize = true;
			this.m_lblClickNext.Location = new System.Drawing.Point(21, 174);
			this.m_lblClickNext.Name = "m_lblClickNext";
			this.m_lblClickNext.Size = new System.Drawing.Size(62, 13);
			this.m_lblClickNext.TabIndex = 0;
			this.m_lblClickNext.Text = "lblClickNext";
			// 
			// m_lblReadyText
			// 
			this.m_lblReadyText.Location = new System.Drawing.Point(21, 24);
			this.m_lblReadyText.Name = "m_lblReadyText";
			this.m_lblReadyText.Size = new System.Drawing.Size(498, 118);
			this.m_lblReadyText.TabIndex = 1;
			this.m_lblReadyText.Text = "lblReadyText";
			// 
			// BackupRestoreReadyForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 237);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "BackupRestoreReadyForm";
			this.Text = "BackupRestoreReadyForm";
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion InitializeComponent
    }

}
