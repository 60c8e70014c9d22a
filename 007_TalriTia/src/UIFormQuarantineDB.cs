/*
 * Shows and edits quarantine database settings kept in DBMan.MainCfg, as one page of a larger
 * settings UI. OnActivate copies six values from the config into the controls: server, database,
 * resubmit folder, store-info flag and two intervals. It then sets which registration button is
 * visible. OnDeactivate writes back only the folder, the flag and the two intervals, since the
 * server and database boxes are read-only. Each user edit calls MainForm.Modified, and the page's
 * strings come from an IniSection found under the form's name.
 */
namespace TalriTia
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Text;
	using WDBUIHlps.UI.Helpers;
	using WDBUIHlps.Data;
	using WDBUIHlps.Controls;
	using wdbnet20;
	using peltatix;
	using configtypes;
	using QDBUsers;

	/// <summary>
	/// Summary description for UIFormQuarantineDB.
	/// </summary>
	public class UIFormQuarantineDB : System.Windows.Forms.Form, IUIForm
	{
		// controls
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.TextBox m_txtSQLServer;
		private System.Windows.Forms.Button m_btnbrowse;
		private System.Windows.Forms.CheckBox m_chkStoreInfo;
		private System.Windows.Forms.Label m_lblSQLServer;
	
		// ui
		string m_sresname;
		IniSection m_res;

		// misc
		private System.ComponentModel.Container components;
		private NumericTextBoxHandler m_ntbh_processmoderatormins;
		private NumericTextBoxHandler m_ntbh_uploadnewmins;
		private System.Windows.Forms.Label m_lblSQLDatabase;
		private System.Windows.Forms.TextBox m_txtSQLDatabase;
		private System.Windows.Forms.TextBox m_txtResubmitFolder;
		private System.Windows.Forms.Label m_lblResubmitFolder;
		private System.Windows.Forms.Button m_btnUnRegister;
		private System.Windows.Forms.Button m_btnRegister;
		private System.Windows.Forms.Label m_lblProcessModerator;
		private System.Windows.Forms.TextBox m_txtUploadNew;
		private System.Windows.Forms.Label m_lblUploadNew;
		private System.Windows.Forms.TextBox m_txtProcessModerator;


		public UIFormQuarantineDB()
		{
			// Key into IniConfig.FormStrings used by Res. It is set here, before any Res access
			// can happen.
			m_sresname = "UIFormQuarantineDB";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The handlers wrap text boxes that InitializeComponent creates, so they must be built
			// after it; both interval fields get a lower limit of 1.
			m_ntbh_processmoderatormins = new NumericTextBoxHandler(m_txtProcessModerator);
			m_ntbh_uploadnewmins = new NumericTextBoxHandler(m_txtUploadNew);
			m_ntbh_processmoderatormins.Minimum = 1;
			m_ntbh_processmoderatormins.Maximum = int.MaxValue;
			m_ntbh_uploadnewmins.Minimum = 1;
			m_ntbh_uploadnewmins.Maximum = int.MaxValue;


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
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_txtUploadNew = new System.Windows.Forms.TextBox();
			this.m_lblUploadNew = new System.Windows.Forms.Label();
			this.m_txtProcessModerator = new System.Windows.Forms.TextBox();
			this.m_lblProcessModerator = new System.Windows.Forms.Label();
			this.m_txtResubmitFolder = new System.Windows.Forms.TextBox();
			this.m_lblResubmitFolder = new System.Windows.Forms.Label();
			this.m_btnUnRegister = new System.Windows.Forms.Button();
			this.m_btnRegister = new System.Windows.Forms.Button();
			this.m_lblSQLDatabase = new System.Windows.Forms.Label();
			this.m_txtSQLDatabase = new System.Windows.Forms.TextBox();
			this.m_chkStoreInfo = new System.Windows.Forms.CheckBox();
			this.m_btnbrowse = new System.Windows.Forms.Button();
			this.m_lblSQLServer = new System.Windows.Forms.Label();
			this.m_txtSQLServer = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.m_mainpanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(Properties.Resources.QuarantineDB_48x48));
			this.m_imglarge.Location = new System.Drawing.Point(456, 16);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_txtUploadNew);
			this.m_mainpanel.Controls.Add(this.m_lblUploadNew);
			this.m_mainpanel.Controls.Add(this.m_txtProcessModerator);
			this.m_mainpanel.Controls.Add(this.m_lblProcessModerator);
			this.m_mainpanel.Controls.Add(this.m_txtResubmitFolder);
			this.m_mainpanel.Controls.Add(this.m_lblResubmitFolder);
			this.m_mainpanel.Controls.Add(this.m_btnUnRegister);
			this.m_mainpanel.Controls.Add(this.m_btnRegister);
			this.m_mainpanel.Controls.Add(this.m_lblSQLDatabase);
			this.m_mainpanel.Controls.Add(this.m_txtSQLDatabase);
			this.m_mainpanel.Controls.Add(this.m_chkStoreInfo);
			this.m_mainpanel.Controls.Add(this.m_btnbrowse);
			this.m_mainpanel.Controls.Add(this.m_lblSQLServer);
			this.m_mainpanel.Controls.Add(this.m_txtSQLServer);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(424, 318);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_txtUploadNew
			// 
			this.m_txtUploadNew.Location = new System.Drawing.Point(32, 250);
			this.m_txtUploadNew.Name = "m_txtUploadNew";
			this.m_txtUploadNew.Size = new System.Drawing.Size(96, 20);
			this.m_txtUploadNew.TabIndex = 13;
			this.m_txtUploadNew.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtUploadNew.TextChanged += new System.EventHandler(this.m_txtUploadNew_TextChanged);
			// 
			// m_lblUploadNew
			// 
			this.m_lblUploadNew.Location = new System.Drawing.Point(16, 231);
			this.m_lblUploadNew.Name = "m_lblUploadNew";
			this.m_lblUploadNew.Size = new System.Drawing.Size(400, 16);
			this.m_lblUploadNew.TabIndex = 12;
			this.m_lblUploadNew.Text = "lblUploadNew";
			// 
			// m_txtProcessModerator
			// 
			this.m_txtProcessModerator.Location = new System.Drawing.Point(32, 208);
			this.m_txtProcessModerator.Name = "m_txtProcessModerator";
			this.m_txtProcessModerator.Size = new System.Drawing.Size(96, 20);
			this.m_txtProcessModerator.TabIndex = 11;
			this.m_txtProcessModerator.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtProcessModerator.TextChanged += new System.EventHandler(this.m_txtProcessModerator_TextChanged);
			// 
			// m_lblProcessModerator
			// 
			this.m_lblProcessModerator.Location = new System.Drawing.Point(16, 189);
			this.m_lblProcessModerator.Name = "m_lblProcessModerator";
			this.m_lblProcessModerator.Size = new System.Drawing.Size(400, 16);
			this.m_lblProcessModerator.TabIndex = 10;
			this.m_lblProcessModerator.Text = "lblProcessModerator";
			// 
			// m_txtResubmitFolder
			// 
			this.m_txtResubmitFolder.Location = new System.Drawing.Point(32, 122);
			this.m_txtResubmitFolder.Name = "m_txtResubmitFolder";
			this.m_txtResubmitFolder.ReadOnly = true;
			this.m_txtResubmitFolder.Size = new System.Drawing.Size(288, 20);
			this.m_txtResubmitFolder.TabIndex = 7;
			// 
			// m_lblResubmitFolder
			// 
			this.m_lblResubmitFolder.Location = new System.Drawing.Point(16, 103);
			this.m_lblResubmitFolder.Name = "m_lblResubmitFolder";
			this.m_lblResubmitFolder.Size = new System.Drawing.Size(400, 16);
			this.m_lblResubmitFolder.TabIndex = 6;
			this.m_lblResubmitFolder.Text = "lblResubmitFolder";
			// 
			// m_btnUnRegister
			// 
			this.m_btnUnRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnUnRegister.Location = new System.Drawing.Point(326, 32);
			this.m_btnUnRegister.Name = "m_btnUnRegister";
			this.m_btnUnRegister.Size = new System.Drawing.Size(75, 23);
			this.m_btnUnRegister.TabIndex = 3;
			this.m_btnUnRegister.Text = "btnUnRegister";
			this.m_btnUnRegister.Click += new System.EventHandler(this.m_btnUnRegister_Click);
			// 
			// m_btnRegister
			// 
			this.m_btnRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnRegister.Location = new System.Drawing.Point(326, 32);
			this.m_btnRegister.Name = "m_btnRegister";
			this.m_btnRegister.Size = new System.Drawing.Size(75, 23);
			this.m_btnRegister.TabIndex = 2;
			this.m_btnRegister.Text = "btnRegister";
			this.m_btnRegister.Click += new System.EventHandler(this.m_btnRegister_Click);
			// 
			// m_lblSQLDatabase
			// 
			this.m_lblSQLDatabase.Location = new System.Drawing.Point(16, 55);
			this.m_lblSQLDatabase.Name = "m_lblSQLDatabase";
			this.m_lblSQLDatabase.Size = new System.Drawing.Size(208, 16);
			this.m_lblSQLDatabase.TabIndex = 4;
			this.m_lblSQLDatabase.Text = "lblSQLDatabase";
			// 
			// m_txtSQLDatabase
			// 
			this.m_txtSQLDatabase.Location = new System.Drawing.Point(32, 71);
			this.m_txtSQLDatabase.Name = "m_txtSQLDatabase";
			this.m_txtSQLDatabase.ReadOnly = true;
			this.m_txtSQLDatabase.Size = new System.Drawing.Size(288, 20);
			this.m_txtSQLDatabase.TabIndex = 5;
			// 
			// m_chkStoreInfo
			// 
			this.m_chkStoreInfo.Location = new System.Drawing.Point(19, 155);
			this.m_chkStoreInfo.Name = "m_chkStoreInfo";
			this.m_chkStoreInfo.Size = new System.Drawing.Size(368, 16);
			this.m_chkStoreInfo.TabIndex = 9;
			this.m_chkStoreInfo.Text = "chkStoreInfo";
			this.m_chkStoreInfo.CheckedChanged += new System.EventHandler(this.m_chkStoreInfo_CheckedChanged);
			// 
			// m_btnbrowse
			// 
			this.m_btnbrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnbrowse.Location = new System.Drawing.Point(326, 120);
			this.m_btnbrowse.Name = "m_btnbrowse";
			this.m_btnbrowse.Size = new System.Drawing.Size(75, 23);
			this.m_btnbrowse.TabIndex = 8;
			this.m_btnbrowse.Text = "btnBrowse";
			this.m_btnbrowse.Click += new System.EventHandler(this.m_btnbrowse_Click);
			// 
			// m_lblSQLServer
			// 
			this.m_lblSQLServer.Location = new System.Drawing.Point(16, 16);
			this.m_lblSQLServer.Name = "m_lblSQLServer";
			this.m_lblSQLServer.Size = new System.Drawing.Size(208, 16);
			this.m_lblSQLServer.TabIndex = 0;
			this.m_lblSQLServer.Text = "lblSQLServer";
			// 
			// m_txtSQLServer
			// 
			this.m_txtSQLServer.Location = new System.Drawing.Point(32, 32);
			this.m_txtSQLServer.Name = "m_txtSQLServer";
			this.m_txtSQLServer.ReadOnly = true;
			this.m_txtSQLServer.Size = new System.Drawing.Size(288, 20);
			this.m_txtSQLServer.TabIndex = 1;
			// 
			// UIFormQuarantineDB
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(530, 358);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormQuarantineDB";
			this.Text = "UIFormQuarantineDB";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region IUIForm Members
		public IniSection Res
		{
			get
			{
				// Lazy cache: the first access looks up the section and later accesses return the
				// same instance.
				if( m_res == null )
				{
					m_res = IniConfig.FormStrings[ m_sresname ];
				}
				return m_res;
			}
		}
		public string Title
		{
			get { return Res[ "Title" ].Value; }
		}
		public string Description
		{
			get { return Res[ "Description" ].Value; }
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
			// Each value is read by indexing MainCfg with a DBIDs value cast to WDBID and then
			// asking that entry for the same id. The casts assume a string, bool or int is stored;
			// a value of another type throws InvalidCastException.
			m_txtSQLServer.Text = ( string )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.SQL_Server ) ].get_PropDat( ( WDBID )( ( int )DBIDs.SQL_Server ) );
			m_txtSQLDatabase.Text = ( string )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.SQL_Database ) ].get_PropDat( ( WDBID )( ( int )DBIDs.SQL_Database ) );
			m_txtResubmitFolder.Text = ( string )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Primary_Unit_Location ) ].get_PropDat( ( WDBID )( ( int )DBIDs.Primary_Unit_Location ) );
			m_chkStoreInfo.Checked = ( bool )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Is_Store_Extra_Info ) ].get_PropDat( ( WDBID )( ( int )DBIDs.Is_Store_Extra_Info ) );
			m_ntbh_processmoderatormins.Value = ( int )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Moderator_monitor_Interval_Hours ) ].get_PropDat( ( WDBID )( ( int )DBIDs.Moderator_monitor_Interval_Hours ) );
			m_ntbh_uploadnewmins.Value = ( int )DBMan.MainCfg[ (WDBID)( ( int )DBIDs.New_Unit_Modulation_Interval ) ].get_PropDat( ( WDBID )( ( int )DBIDs.New_Unit_Modulation_Interval ) );
			UpdateRegisterButtons();
			return true;
		}
		void UpdateRegisterButtons()
		{
			// Unlike the other reads, this indexes the entry WDBIDTUNEMAINQRTNCTL. A handle of -1
			// shows Register and hides UnRegister, and any other value, such as 5, does the
			// reverse. Both buttons sit at (326, 32), so only one is ever visible in that spot.
			int reghandle = ( int )DBMan.MainCfg[ WDBID.WDBIDTUNEMAINQRTNCTL ].get_PropDat( ( WDBID )( ( int )DBIDs.QDB_RegHandle ) );
			m_btnRegister.Enabled = m_btnRegister.Visible = ( reghandle == -1 );
			m_btnUnRegister.Enabled = m_btnUnRegister.Visible = ( reghandle != -1 );
		}
		public bool OnDeactivate()
		{
			// Server and database are not saved because the user cannot edit them on this page.
			DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Primary_Unit_Location ) ].set_PropDat( ( WDBID )( ( int )DBIDs.Primary_Unit_Location ), m_txtResubmitFolder.Text );
			DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Is_Store_Extra_Info ) ].set_PropDat( ( WDBID )( ( int )DBIDs.Is_Store_Extra_Info ), m_chkStoreInfo.Checked );
			DBMan.MainCfg[ (WDBID)( ( int )DBIDs.Moderator_monitor_Interval_Hours ) ].set_PropDat( ( WDBID )( ( int )DBIDs.Moderator_monitor_Interval_Hours ), m_ntbh_processmoderatormins.Value );
			DBMan.MainCfg[ (WDBID)( ( int )DBIDs.New_Unit_Modulation_Interval ) ].set_PropDat( ( WDBID )( ( int )DBIDs.New_Unit_Modulation_Interval ), m_ntbh_uploadnewmins.Value );
			return true;
		}
		public void OnAttach()
		{

		}
		#endregion

		private void m_btnbrowse_Click(object sender, System.EventArgs e)
		{
			// 0x1000 is 4096 characters, and the picker receives this capacity as its buffer size.
			StringBuilder chbuf = new StringBuilder( 0x1000 );
			uint HRESULT;

			HRESULT = wdbdefs.HrFolderPicker( ( ulong )Handle.ToInt64(), Res[ "infoBrowse" ].Value, m_txtResubmitFolder.Text, chbuf, chbuf.Capacity );

			// Only a result of 0 (S_OK) accepts the picked path. A cancel or failure leaves the
			// folder text unchanged and does not mark the settings modified.
			if( HRESULT == 0 )
			{
				m_txtResubmitFolder.Text = chbuf.ToString();
				MainForm.Modified();
			}
		}

		/// <summary>
		/// Any text change, valid or not, flags the settings as modified.
		/// </summary>
		private void m_txtProcessModerator_TextChanged( object sender, System.EventArgs e )
		{
			MainForm.Modified();
		}

		private void m_txtUploadNew_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();	
		}

		private void m_chkStoreInfo_CheckedChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();	
		}

		private void m_btnRegister_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal, and the register state is checked again after it closes so that
			// the visible button matches the new handle.
			using( DBRegistrationForm form = new DBRegistrationForm() )
			{
				form.ShowDialog();
				UpdateRegisterButtons();
			}
		}

		/// <summary>
		/// Uses the same registration dialog as Register; which action applies is left to that
		/// dialog.
		/// </summary>
		private void m_btnUnRegister_Click(object sender, System.EventArgs e)
		{
			using( DBRegistrationForm form = new DBRegistrationForm() )
			{
				form.ShowDialog();
				UpdateRegisterButtons();
			}
		}


	}
}
