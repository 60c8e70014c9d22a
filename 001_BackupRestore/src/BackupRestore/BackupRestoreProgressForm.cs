/*
 * Wizard page that runs the backup or restore on a background thread and shows its progress
 * messages in a read-only console-style text box. On activation it disables Back, Next and Cancel
 * and starts DoBackupRestoreThread. That thread reads the mode and paths the earlier pages left in
 * the container and calls peltatix.wdbdefs.DoBackup or DoRestore with BackProgress as the
 * callback. Messages from the worker, whether from the library or from an exception, are
 * marshalled to the UI thread before being appended. m_inprogress, guarded by m_lock, is shared
 * between the worker and CanClose so the window cannot close mid-operation, and the worker enables
 * Finish when it ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Log;

namespace BackupRestore
{
    public class BackupRestoreProgressForm : System.Windows.Forms.Form, IUIWizardForm
    {
        /// <summary>
        /// Matches the signature of both AddText and MsgBoxHlps.MsgBoxError, so either can be
        /// invoked on the UI thread with a single string argument.
        /// </summary>
        private delegate void AddTextDelegate(string stext);

		IUIWizardContainer	m_parent = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_mainpanel;
        private System.Windows.Forms.PictureBox m_imglarge;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox m_txtProgress;
		/// <summary>
		/// Guards m_inprogress, which the worker thread writes and CanClose reads on the UI thread.
		/// </summary>
		object                 m_lock = new object();
		bool m_inprogress = false;

        private IniSection m_res = IniConfig.FormStrings["BackupRestoreProgressForm"];

        public BackupRestoreProgressForm()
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
			WDBUIHlps.Log.Log.I("Progress page activating");
			return true;
		}

		// progress callback from the backup library
		uint BackProgress(string stext, IntPtr lParam)
		{
			if (m_mainpanel.InvokeRequired)
			{
				m_mainpanel.Invoke(new AddTextDelegate(AddText), new object[] { stext });
			}
			else
			{
				AddText(stext);
			}
			return 1;
		}

		// thread safe addtext
		private void AddText(string stext)
		{
			WDBUIHlps.Log.Log.I(stext);

			// Line endings are normalised in three steps so any mix becomes CRLF, which a
			// multiline TextBox needs to break lines: a\rb\nc\r\n becomes a\rb\nc\n, then
			// a\nb\nc\n, then a\r\nb\r\nc\r\n. Replacing lone LF first would turn an existing CRLF
			// into CR CR LF.
			stext = stext.Replace("\r\n", "\n");
			stext = stext.Replace("\r", "\n");
			stext = stext.Replace("\n", "\r\n");

			m_txtProgress.AppendText(stext);

			// Moving the caret to the end before ScrollToCaret keeps the newest line in view.
			m_txtProgress.SelectionStart = m_txtProgress.Text.Length;
			m_txtProgress.SelectionLength = 0;

			m_txtProgress.ScrollToCaret();

		}

		// dotask in thread (fundamental otherwise UI blocks)
        void DoBackupRestoreThread()
        {
        	lock(m_lock)
			{
				m_inprogress = true;
			}

            WDBUIHlps.Log.Log.I("Operation thread started.");

			try
			{
				// Waits one second before calling into the library.
				Thread.Sleep(1000);

				string srollbackfile = null;
				string serrormessage = null;
				uint rv = 0;

				// g_backupmode chooses the branch: Export runs DoBackup into g_backupdir, and any
				// other value runs a restore.
				if ((int)m_parent["g_backupmode"] == (int)BackupDlg.BackupModeEnum.Export)
				{
				    WDBUIHlps.Log.Log.I("Starting backup...");
					rv = peltatix.wdbdefs.DoBackup((string)m_parent["g_backupdir"], ref srollbackfile, ref serrormessage, new peltatix.wdbdefs.BackProgress(BackProgress), IntPtr.Zero);
				    WDBUIHlps.Log.Log.I("Ended backup");
				}
				else
				{
				    WDBUIHlps.Log.Log.I("Starting restore...");

					// g_restoreitems is unboxed as wdbnet20.IMFBackup and passed as int, and the
					// g_replicate flag is passed as 1 or 0.
					rv = peltatix.wdbdefs.DoRestore((string)m_parent["g_restorefile"], (int)(wdbnet20.IMFBackup)m_parent["g_restoreitems"], (uint)((bool)m_parent["g_replicate"] ? 1 : 0), ref serrormessage, new peltatix.wdbdefs.BackProgress(BackProgress), IntPtr.Zero);

				    WDBUIHlps.Log.Log.I("Ending restore.");
				}

				// A return value of 0 is treated as failure; the error text is shown through
				// Invoke because this code runs on the worker thread.
				if (rv == 0)
				{
					// error
					m_mainpanel.Invoke(new AddTextDelegate(MsgBoxHlps.MsgBoxError), new object[] { serrormessage });
					WDBUIHlps.Log.Log.E("Operation error: {0}", serrormessage);
				}
			}
			catch(Exception ex)
			{
				string s = string.Format("{0}:{1} - {2}", ex.GetType().Name, ex.Message, ex.StackTrace);
				WDBUIHlps.Log.Log.E("Operation thread error: {0}", s);
				// Exception text goes through BackProgress rather than AddText so it is marshalled
				// to the UI thread.
				BackProgress(s, System.IntPtr.Zero);
			}

			// Reached after success, library failure or exception alike, so Finish is offered once
			// the worker leaves the try block.
			m_mainpanel.Invoke(new System.Windows.Forms.MethodInvoker(delegate { m_parent.EnableFinish(true); }));

			WDBUIHlps.Log.Log.I("Finished operation thread.");

			// allow close
			lock(m_lock)
			{
				m_inprogress = false;
			}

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
		/// Disables Finish and then accepts the move; the page itself has nothing to validate.
		/// </summary>
		public bool OnBack()
		{
			m_parent.EnableFinish(false);
			
			return OnNext(); // go NEXT from BACK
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
			get 
			{ 
				// While the worker holds m_inprogress true, closing is refused with an error box,
				// which is shown while the lock is held.
				lock(m_lock)
				{
					if (m_inprogress)
					{
						MsgBoxHlps.MsgBoxError(Res["errorCannotClose"].Value);
						return false;
					}
				}

				return true; 
			}
		}

		public bool Skip
		{
			get { return false; }
		}

		/// <summary>
		/// Navigation is locked before the worker starts. The worker re-enables Finish when it
		/// ends, or the catch below does if the thread cannot start. That catch writes straight to
		/// the box because it runs on the UI thread.
		/// </summary>
		public void OnActivated()
		{
			m_parent.EnableBack(false);
			
			m_parent.EnableNext(false);
			m_parent.EnableCancel(false);

			try
			{
				WDBUIHlps.Log.Log.I("Starting operation thread...");
				Thread bgthread = new Thread(new ThreadStart(DoBackupRestoreThread));
				bgthread.Start();
			}
			catch(Exception ex)
			{
				string s = string.Format("{0}:{1} - {2}", ex.GetType().Name, ex.Message, ex.StackTrace);
				WDBUIHlps.Log.Log.E("OnActivated: {0}", s);
				AddText(s);
				m_parent.EnableFinish(true);
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRestoreProgressForm));
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_txtProgress = new System.Windows.Forms.TextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.SuspendLayout();
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.AutoScroll = true;
			this.m_mainpanel.Controls.Add(this.m_txtProgress);
			this.m_mainpanel.Location = new System.Drawing.Point(12, 12);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(544, 207);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_txtProgress
			// 
			this.m_txtProgress.BackColor = System.Drawing.Color.Black;
			this.m_txtProgress.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_txtProgress.ForeColor = System.Drawing.Color.Lime;
			this.m_txtProgress.Location = new System.Drawing.Point(3, 3);
			this.m_txtProgress.Multiline = true;
			this.m_txtProgress.Name = "m_txtProgress";
			this.m_txtProgress.ReadOnly = true;
			this.m_txtProgress.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.m_txtProgress.Size = new System.Drawing.Size(538, 201);
			this.m_txtProgress.TabIndex = 0;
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
			// BackupRestoreProgressForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 237);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "BackupRestoreProgressForm";
			this.Text = "BackupRestoreProgressForm";
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion InitializeComponent
    }

}
