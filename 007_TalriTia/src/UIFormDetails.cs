/*
 * A form that shows the creation and last-modified times of one main configuration record and lets
 * the user edit that record's comment text. InitializeComponent builds the controls, and the
 * IUIForm members expose the title, description, image and main panel. OnActivate fills the fields
 * from DBMan.MainCfg, and OnDeactivate writes the comment back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps.UI.Helpers;
using wdbnet20;
using peltatix;

namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormDetails.
	/// </summary>
	public class UIFormDetails : System.Windows.Forms.Form, IUIForm
	{
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.Label m_lblCreationDate;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label m_lblLastModified;
		private System.Windows.Forms.TextBox m_txtCreationDate;
		private System.Windows.Forms.TextBox m_txtLastModified;
		private System.Windows.Forms.Label m_lblAdminNote;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox m_txtComment;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Key of this form's section in IniConfig.FormStrings, used by Res to look up localized
		/// strings.
		/// </summary>
		private string m_sresname;
		private WDBUIHlps.Data.IniSection m_res;

		public UIFormDetails()
		{
			m_sresname = "UIFormDetails";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormDetails));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.m_txtComment = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_lblAdminNote = new System.Windows.Forms.Label();
			this.m_txtLastModified = new System.Windows.Forms.TextBox();
			this.m_txtCreationDate = new System.Windows.Forms.TextBox();
			this.m_lblLastModified = new System.Windows.Forms.Label();
			this.m_lblCreationDate = new System.Windows.Forms.Label();
			this.m_mainpanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(24, 296);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.panel2);
			this.m_mainpanel.Controls.Add(this.panel1);
			this.m_mainpanel.DockPadding.All = 2;
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(456, 272);
			this.m_mainpanel.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.m_txtComment);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.DockPadding.All = 8;
			this.panel2.Location = new System.Drawing.Point(2, 82);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(452, 188);
			this.panel2.TabIndex = 1;
			// 
			// m_txtComment
			// 
			this.m_txtComment.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_txtComment.Location = new System.Drawing.Point(8, 8);
			this.m_txtComment.Multiline = true;
			this.m_txtComment.Name = "m_txtComment";
			this.m_txtComment.Size = new System.Drawing.Size(436, 172);
			this.m_txtComment.TabIndex = 0;
			this.m_txtComment.Text = "";
			this.m_txtComment.TextChanged += new System.EventHandler(this.m_txtComment_TextChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_lblAdminNote);
			this.panel1.Controls.Add(this.m_txtLastModified);
			this.panel1.Controls.Add(this.m_txtCreationDate);
			this.panel1.Controls.Add(this.m_lblLastModified);
			this.panel1.Controls.Add(this.m_lblCreationDate);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(2, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(452, 80);
			this.panel1.TabIndex = 0;
			// 
			// m_lblAdminNote
			// 
			this.m_lblAdminNote.Location = new System.Drawing.Point(0, 64);
			this.m_lblAdminNote.Name = "m_lblAdminNote";
			this.m_lblAdminNote.Size = new System.Drawing.Size(432, 16);
			this.m_lblAdminNote.TabIndex = 4;
			this.m_lblAdminNote.Text = "lblAdminNote";
			this.m_lblAdminNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtLastModified
			// 
			this.m_txtLastModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_txtLastModified.Location = new System.Drawing.Point(24, 48);
			this.m_txtLastModified.Name = "m_txtLastModified";
			this.m_txtLastModified.ReadOnly = true;
			this.m_txtLastModified.Size = new System.Drawing.Size(360, 13);
			this.m_txtLastModified.TabIndex = 3;
			this.m_txtLastModified.Text = "";
			// 
			// m_txtCreationDate
			// 
			this.m_txtCreationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_txtCreationDate.Location = new System.Drawing.Point(24, 16);
			this.m_txtCreationDate.Name = "m_txtCreationDate";
			this.m_txtCreationDate.ReadOnly = true;
			this.m_txtCreationDate.Size = new System.Drawing.Size(360, 13);
			this.m_txtCreationDate.TabIndex = 1;
			this.m_txtCreationDate.Text = "";
			// 
			// m_lblLastModified
			// 
			this.m_lblLastModified.Location = new System.Drawing.Point(0, 32);
			this.m_lblLastModified.Name = "m_lblLastModified";
			this.m_lblLastModified.Size = new System.Drawing.Size(432, 16);
			this.m_lblLastModified.TabIndex = 2;
			this.m_lblLastModified.Text = "lblLastModified";
			this.m_lblLastModified.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblCreationDate
			// 
			this.m_lblCreationDate.Location = new System.Drawing.Point(0, 0);
			this.m_lblCreationDate.Name = "m_lblCreationDate";
			this.m_lblCreationDate.Size = new System.Drawing.Size(432, 16);
			this.m_lblCreationDate.TabIndex = 0;
			this.m_lblCreationDate.Text = "lblCreationDate";
			this.m_lblCreationDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// UIFormDetails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 375);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormDetails";
			this.Text = "UIFormDetails";
			this.m_mainpanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public WDBUIHlps.Data.IniSection Res
		{
			get
			{
				// The section is looked up on first access and cached; while the lookup yields
				// null it is repeated on each access.
				if(m_res==null)
				{
					m_res = WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
				}
				return m_res;
			}
		}
		#region IUIForm Members

		public string Title
		{
			get
			{
				return Res["Title"].Value;
			}
		}

		public string Description
		{
			get
			{
				return Res["Description"].Value;
			}
		}

		public System.Drawing.Image LargeImage
		{
			get 
			{			
				return m_imglarge.Image;
			}
		}

		public System.Windows.Forms.Control MainPanel
		{
			get
			{
				return m_mainpanel;
			}
		}

		public bool OnActivate()
		{
			ulong val = 0;

			wdbdefs.ReadRecQWORD(DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID],WDBID.WDBFLD_CREATEDATE_ID,ref val ); //created
			// The stored value is read as a Windows FILETIME (100-nanosecond ticks since 1601
			// UTC), which FromFileTime converts to local time for display.
			m_txtCreationDate.Text = DateTime.FromFileTime((long)val).ToString();  
			
			wdbdefs.ReadRecQWORD(DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID],WDBID.WDBFLD_CHANGEDATE_ID,ref val ); //last modified
			m_txtLastModified.Text = DateTime.FromFileTime((long)val).ToString();  
			
			// Assigning the text here can raise TextChanged, so loading the page may also flag the
			// main form as modified.
			m_txtComment.Text = (string)DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID].get_PropDat(WDBID.WDBFLD_SET_STR3_ID) ; //comment

			return true;
		}

		public bool OnDeactivate()
		{
			// The box's current text is written back on every deactivation, whether or not the
			// user edited it.
			DBMan.MainCfg[WDBID.WDBREC_IMF_CFG_ID].set_PropDat(WDBID.WDBFLD_SET_STR3_ID,m_txtComment.Text); //comment

			return true;
		}

		public void OnAttach()
		{
		}

		#endregion

		private void m_txtComment_TextChanged(object sender, System.EventArgs e)
		{
			// Any change to the comment marks the main form as having unsaved changes.
			MainForm.Modified();
		}
	}
}
