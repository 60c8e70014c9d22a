/*
 * Edits the keyword-reporting settings kept as properties of one MainCfg record: an enable flag, a
 * main path type chosen by two radio buttons, and an override file path. OnActivate loads these
 * into the controls and shows a read-only save path computed by wdbdefs.MainHtmPath from the
 * stored directory; OnDeactivate validates and writes them back. The enable check box gates the
 * whole keyword panel and each radio button gates its own sub-panel, and every handler notifies
 * MainForm that settings changed. The override path is set only through the browse dialog, which
 * refuses paths beginning with two backslashes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using wdbnet20;
using peltatix;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Data;

namespace TalriTia
{
	/// <summary>
	/// Define where the main htm will be saved.
	/// </summary>
	public class UIFormKeywordReporting : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox m_txtsave;
		private System.Windows.Forms.TextBox m_txtoverridefolder;
		private System.Windows.Forms.Panel m_paneloverride;
		private System.Windows.Forms.Panel m_panelsave;
		private System.Windows.Forms.Panel m_panelkeyword;
		private System.Windows.Forms.RadioButton m_radMaintenance;
		private System.Windows.Forms.Button m_btnBrowse;
		private System.Windows.Forms.Label m_lblWarning;
		private System.Windows.Forms.RadioButton m_radOverride;
		private System.Windows.Forms.CheckBox m_chkEnable;

		private System.ComponentModel.Container components = null;				// Required designer variable.
		/// <summary>
		/// Key into IniConfig.FormStrings used by Res; set in the constructor before
		/// InitializeComponent.
		/// </summary>
		private string m_sresname = null;
		private IniSection m_res = null;

		public UIFormKeywordReporting()
		{
			//
			// Required for Windows Form Designer support
			//
			m_sresname = "UIFormKeywordReporting";
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormKeywordReporting));
            this.m_imglarge = new System.Windows.Forms.PictureBox();
            this.m_mainpanel = new System.Windows.Forms.Panel();
            this.m_panelkeyword = new System.Windows.Forms.Panel();
            this.m_panelsave = new System.Windows.Forms.Panel();
            this.m_txtsave = new System.Windows.Forms.TextBox();
            this.m_radMaintenance = new System.Windows.Forms.RadioButton();
            this.m_paneloverride = new System.Windows.Forms.Panel();
            this.m_txtoverridefolder = new System.Windows.Forms.TextBox();
            this.m_btnBrowse = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_lblWarning = new System.Windows.Forms.Label();
            this.m_radOverride = new System.Windows.Forms.RadioButton();
            this.m_chkEnable = new System.Windows.Forms.CheckBox();
            this.m_mainpanel.SuspendLayout();
            this.m_panelkeyword.SuspendLayout();
            this.m_panelsave.SuspendLayout();
            this.m_paneloverride.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_imglarge
            // 
            this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
            this.m_imglarge.Location = new System.Drawing.Point(512, 16);
            this.m_imglarge.Name = "m_imglarge";
            this.m_imglarge.Size = new System.Drawing.Size(50, 50);
            this.m_imglarge.TabIndex = 2;
            this.m_imglarge.TabStop = false;
            // 
            // m_mainpanel
            // 
            this.m_mainpanel.Controls.Add(this.m_panelkeyword);
            this.m_mainpanel.Controls.Add(this.m_chkEnable);
            this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
            this.m_mainpanel.Name = "m_mainpanel";
            this.m_mainpanel.Size = new System.Drawing.Size(480, 240);
            this.m_mainpanel.TabIndex = 1;
            // 
            // m_panelkeyword
            // 
            this.m_panelkeyword.Controls.Add(this.m_panelsave);
            this.m_panelkeyword.Controls.Add(this.m_radMaintenance);
            this.m_panelkeyword.Controls.Add(this.m_paneloverride);
            this.m_panelkeyword.Controls.Add(this.m_radOverride);
            this.m_panelkeyword.Location = new System.Drawing.Point(16, 40);
            this.m_panelkeyword.Name = "m_panelkeyword";
            this.m_panelkeyword.Size = new System.Drawing.Size(448, 184);
            this.m_panelkeyword.TabIndex = 7;
            // 
            // m_panelsave
            // 
            this.m_panelsave.Controls.Add(this.m_txtsave);
            this.m_panelsave.Location = new System.Drawing.Point(16, 32);
            this.m_panelsave.Name = "m_panelsave";
            this.m_panelsave.Size = new System.Drawing.Size(416, 40);
            this.m_panelsave.TabIndex = 6;
            // 
            // m_txtsave
            // 
            this.m_txtsave.Location = new System.Drawing.Point(16, 8);
            this.m_txtsave.Name = "m_txtsave";
            this.m_txtsave.ReadOnly = true;
            this.m_txtsave.Size = new System.Drawing.Size(392, 20);
            this.m_txtsave.TabIndex = 2;
            this.m_txtsave.Text = "";
            // 
            // m_radMaintenance
            // 
            this.m_radMaintenance.Location = new System.Drawing.Point(16, 8);
            this.m_radMaintenance.Name = "m_radMaintenance";
            this.m_radMaintenance.Size = new System.Drawing.Size(288, 24);
            this.m_radMaintenance.TabIndex = 1;
            this.m_radMaintenance.Text = "radMaintenance";
            this.m_radMaintenance.CheckedChanged += new System.EventHandler(this.m_radMaintenance_CheckedChanged);
            // 
            // m_paneloverride
            // 
            this.m_paneloverride.Controls.Add(this.m_txtoverridefolder);
            this.m_paneloverride.Controls.Add(this.m_btnBrowse);
            this.m_paneloverride.Controls.Add(this.pictureBox1);
            this.m_paneloverride.Controls.Add(this.m_lblWarning);
            this.m_paneloverride.Location = new System.Drawing.Point(16, 104);
            this.m_paneloverride.Name = "m_paneloverride";
            this.m_paneloverride.Size = new System.Drawing.Size(416, 64);
            this.m_paneloverride.TabIndex = 5;
            // 
            // m_txtoverridefolder
            // 
            this.m_txtoverridefolder.Location = new System.Drawing.Point(16, 32);
            this.m_txtoverridefolder.Name = "m_txtoverridefolder";
            this.m_txtoverridefolder.ReadOnly = true;
            this.m_txtoverridefolder.Size = new System.Drawing.Size(304, 20);
            this.m_txtoverridefolder.TabIndex = 2;
            this.m_txtoverridefolder.Text = "";
            // 
            // m_btnBrowse
            // 
            this.m_btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnBrowse.Location = new System.Drawing.Point(328, 30);
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.TabIndex = 4;
            this.m_btnBrowse.Text = "btnBrowse";
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // m_lblWarning
            // 
            this.m_lblWarning.Location = new System.Drawing.Point(33, 9);
            this.m_lblWarning.Name = "m_lblWarning";
            this.m_lblWarning.Size = new System.Drawing.Size(272, 16);
            this.m_lblWarning.TabIndex = 3;
            this.m_lblWarning.Text = "lblWarning";
            // 
            // m_radOverride
            // 
            this.m_radOverride.Location = new System.Drawing.Point(16, 80);
            this.m_radOverride.Name = "m_radOverride";
            this.m_radOverride.Size = new System.Drawing.Size(288, 24);
            this.m_radOverride.TabIndex = 1;
            this.m_radOverride.Text = "radOverride";
            this.m_radOverride.CheckedChanged += new System.EventHandler(this.m_radOverride_CheckedChanged);
            // 
            // m_chkEnable
            // 
            this.m_chkEnable.Location = new System.Drawing.Point(16, 16);
            this.m_chkEnable.Name = "m_chkEnable";
            this.m_chkEnable.Size = new System.Drawing.Size(248, 24);
            this.m_chkEnable.TabIndex = 0;
            this.m_chkEnable.Text = "chkEnable";
            this.m_chkEnable.CheckedChanged += new System.EventHandler(this.m_chkEnable_CheckedChanged);
            // 
            // UIFormKeywordReporting
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(576, 279);
            this.Controls.Add(this.m_imglarge);
            this.Controls.Add(this.m_mainpanel);
            this.Name = "UIFormKeywordReporting";
            this.Text = "UIFormKeywordReporting";
            this.m_mainpanel.ResumeLayout(false);
            this.m_panelkeyword.ResumeLayout(false);
            this.m_panelsave.ResumeLayout(false);
            this.m_paneloverride.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region IUIForm Members

		public IniSection Res
		{
			// Looked up on first access and cached in m_res.
			get { return m_res == null ? m_res = IniConfig.FormStrings[m_sresname] : m_res; }
		}

		public string Title
		{
			get { return Res["Title"].Value; }
		}

		public string Description
		{
			get { return Res["Description"].Value; }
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

			//on to the database to get the information
			
			m_chkEnable.Checked = (bool)DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].get_PropDat( (WDBID)IniDB.KeywordRepFlagIds.ENABLED );

			WDBMainPathType mainpathtype;
			// Both radio buttons sit in m_panelkeyword, so WinForms keeps at most one checked; a
			// stored type matching neither value leaves both unchecked.
			mainpathtype = (WDBMainPathType)DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].get_PropDat( (WDBID)IniDB.KeywordRepFlagIds.MAINPATHTYPE );

			m_radMaintenance.Checked = (mainpathtype == WDBMainPathType.WDBVAL_MAINPATH_MAINTENANCE );
			m_radOverride.Checked = (mainpathtype == WDBMainPathType.WDBVAL_MAINPATH_OVERRIDE);

			// 4096-character buffer whose Capacity is passed as the size limit for MainHtmPath to
			// write into.
			System.Text.StringBuilder buff = new System.Text.StringBuilder(4096);

			wdbdefs.MainHtmPath( (string)DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].get_PropDat( (WDBID)IniDB.KeywordRepFlagIds.DIRECTORY ), 
				buff, buff.Capacity );


			m_txtsave.Text = buff.ToString();
			
			m_txtoverridefolder.Text = (string)DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].get_PropDat( (WDBID)IniDB.KeywordRepFlagIds.OVERRIDEFOLDER ) ;

			// set the controls
			m_chkEnable_CheckedChanged(null, null);
			// The three handlers are called directly because assigning a Checked value equal to
			// the current one raises no event, and the panels' enabled state must still follow the
			// loaded values.
			m_radMaintenance_CheckedChanged(null, null);
			m_radOverride_CheckedChanged(null, null);
		
			return true;
		}

		public bool OnDeactivate()
		{
			//if the override is selected then we need to put the filename
			if (m_chkEnable.Checked && m_radOverride.Checked && m_txtoverridefolder.Text.Trim() == string.Empty)
			{
				// With reporting enabled and override chosen, an empty path is refused: the error
				// is shown, the browse dialog opens, and false keeps the user on the page even if
				// a file is then picked, so the next attempt to leave validates again.
				MsgBoxHlps.MsgBoxError( Res["errorFileEmpty"].Value );
				m_btnBrowse_Click(null, null);
				return false;
			}

			//we have everything, saving the config in the database
			DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].set_PropDat( (WDBID)IniDB.KeywordRepFlagIds.ENABLED, m_chkEnable.Checked );

			// If neither radio button is checked, MAINPATHTYPE keeps its stored value.
			if (m_radMaintenance.Checked) 
			{
				DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].set_PropDat( (WDBID)IniDB.KeywordRepFlagIds.MAINPATHTYPE, WDBMainPathType.WDBVAL_MAINPATH_MAINTENANCE );
			}
			else if (m_radOverride.Checked) 
			{
				DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].set_PropDat( (WDBID)IniDB.KeywordRepFlagIds.MAINPATHTYPE, WDBMainPathType.WDBVAL_MAINPATH_OVERRIDE );
			}

			// The override path is written whatever the path type, so a path chosen earlier
			// survives switching back to maintenance.
			DBMan.MainCfg[(WDBID)(uint)WDBMAIN.WDBMAIN_KEYWORDREPORTING_ENABLED].set_PropDat( (WDBID)IniDB.KeywordRepFlagIds.OVERRIDEFOLDER, m_txtoverridefolder.Text );

			return true;
		}

		public void OnAttach()
		{
		}

		#endregion

	
		private void m_chkEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			m_panelkeyword.Enabled = m_chkEnable.Checked;
			TalriTia.MainForm.Modified();
		}

		private void m_radMaintenance_CheckedChanged(object sender, System.EventArgs e)
		{
			m_panelsave.Enabled = m_radMaintenance.Checked;

			TalriTia.MainForm.Modified();
		}

		private void m_radOverride_CheckedChanged(object sender, System.EventArgs e)
		{
			m_paneloverride.Enabled = m_radOverride.Checked;

			TalriTia.MainForm.Modified();
		}

		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Filter = "HTML Files (*.htm; *.html)|*.htm;*.html|All files (*.*)|*.*||";
	

				//retrieve current file
				sfd.FileName = m_txtoverridefolder.Text;
				while (true)
				{
					if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						return;

					// The loop reopens the dialog after each rejected path beginning with two
					// backslashes, a UNC path, and ends on an accepted path or on cancel, which
					// returns without changing the text box.
					if (!sfd.FileName.Trim().StartsWith("\\\\"))
						break;
					else
						MsgBoxHlps.MsgBoxError( Res["errorNoUNC"].Value );
				}
			
				// Only an accepted path reaches here; it replaces the text and marks the settings
				// modified.
				m_txtoverridefolder.Text = sfd.FileName;
				TalriTia.MainForm.Modified();
			}
		}

	
	}
}
