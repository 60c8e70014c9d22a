/*
 * Edits the log-file maintenance settings stored under the WDBID_MAIN_LOGFILES_DIR entry of
 * DBMan.MainCfg: the log folder, the size and day thresholds, and the compression and deletion
 * switches and day counts. OnActivate copies the stored values into the controls, and OnDeactivate
 * checks them and writes them back. The host reads Title, Description, LargeImage and MainPanel
 * through IUIForm and shows the panel's content. Every user edit calls MainForm.Modified, and the
 * two checkboxes enable or disable the nested compression and deletion panels. The schedule button
 * is separate: it edits the schedule properties of the same entry through a ScheduleForm dialog
 * and saves them as soon as the dialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WDBUIHlps;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;
using WDBUIHlps.Controls;
using wdbnet20 ;
namespace TalriTia
{
	/// <summary>
	/// Summary description for UIFormLogsReports.
	/// </summary>
	public class UIFormLogsReports : System.Windows.Forms.Form, IUIForm
	{

		#region Controls
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		/// <summary>
		/// Holds m_paneldeletion as a child, so disabling this panel also disables the deletion
		/// box, whatever m_chkDeleteBackup says.
		/// </summary>
		private System.Windows.Forms.Panel m_panelcompress;
		private System.Windows.Forms.Panel m_paneldeletion;
		private System.Windows.Forms.TextBox m_txtdeletedays;
		private System.Windows.Forms.TextBox m_txtcompressdays;
		private System.Windows.Forms.Label m_lblMaintenanceDir;
		private System.Windows.Forms.Button m_btnSchedule;
		private System.Windows.Forms.CheckBox m_chkDeleteBackup;
		private System.Windows.Forms.CheckBox m_chkCompressAndBackup;
		private System.Windows.Forms.Button m_btnBrowse;
		private System.Windows.Forms.Label m_lblCreateSize;
		private System.Windows.Forms.Label m_lblCreateDays;
		/// <summary>
		/// Read-only, so the folder changes only through m_btnBrowse_Click or OnActivate.
		/// </summary>
		private System.Windows.Forms.TextBox m_txtlogfolder;
		private System.Windows.Forms.TextBox m_txtCreateSize;
		private System.Windows.Forms.TextBox m_txtCreateDays;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Created in the constructor, not by InitializeComponent, even though they are declared in
		/// this region.
		/// </summary>
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_compressdays;
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_deletedays;
		#endregion
		// handlers used to control edit boxes
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_createsize;
		/// <summary>
		/// Each handler wraps one text box and exposes its content as an int Value, which
		/// OnActivate sets and OnDeactivate reads.
		/// </summary>
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_createdays;
		// section name in resource file
		string m_sresname;
		// res access
		IniSection m_res = null;

		/// <summary>
		/// The handlers are built after InitializeComponent because they wrap text boxes that it
		/// creates; if they were built earlier they would receive null fields.
		/// </summary>
		public UIFormLogsReports()
		{
			// Key into IniConfig.FormStrings, which the Res property looks up lazily on first use.
			m_sresname = "UIFormLogsReports";
			InitializeComponent();

			// init handlers
			m_ntbh_createsize = new NumericTextBoxHandler(m_txtCreateSize);
			m_ntbh_createdays = new NumericTextBoxHandler(m_txtCreateDays);
			m_ntbh_compressdays = new NumericTextBoxHandler(m_txtcompressdays);
			m_ntbh_deletedays = new NumericTextBoxHandler(m_txtdeletedays);
			// init ranges
			m_ntbh_compressdays.Minimum = 1 ;
			m_ntbh_compressdays.Maximum = 999;
			m_ntbh_deletedays.Minimum = 1 ;
			m_ntbh_deletedays.Maximum = 999;
			m_ntbh_createsize.Minimum = 1024 ;
			m_ntbh_createsize.Maximum = 999999;
			m_ntbh_createdays.Minimum = 1 ;
			m_ntbh_createdays.Maximum = 999;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UIFormLogsReports));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_lblMaintenanceDir = new System.Windows.Forms.Label();
			this.m_panelcompress = new System.Windows.Forms.Panel();
			this.m_paneldeletion = new System.Windows.Forms.Panel();
			this.m_txtdeletedays = new System.Windows.Forms.TextBox();
			this.m_txtcompressdays = new System.Windows.Forms.TextBox();
			this.m_btnSchedule = new System.Windows.Forms.Button();
			this.m_chkDeleteBackup = new System.Windows.Forms.CheckBox();
			this.m_chkCompressAndBackup = new System.Windows.Forms.CheckBox();
			this.m_btnBrowse = new System.Windows.Forms.Button();
			this.m_lblCreateSize = new System.Windows.Forms.Label();
			this.m_txtlogfolder = new System.Windows.Forms.TextBox();
			this.m_lblCreateDays = new System.Windows.Forms.Label();
			this.m_txtCreateSize = new System.Windows.Forms.TextBox();
			this.m_txtCreateDays = new System.Windows.Forms.TextBox();
			this.m_mainpanel.SuspendLayout();
			this.m_panelcompress.SuspendLayout();
			this.m_paneldeletion.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(464, 16);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_lblMaintenanceDir);
			this.m_mainpanel.Controls.Add(this.m_panelcompress);
			this.m_mainpanel.Controls.Add(this.m_chkCompressAndBackup);
			this.m_mainpanel.Controls.Add(this.m_btnBrowse);
			this.m_mainpanel.Controls.Add(this.m_lblCreateSize);
			this.m_mainpanel.Controls.Add(this.m_txtlogfolder);
			this.m_mainpanel.Controls.Add(this.m_lblCreateDays);
			this.m_mainpanel.Controls.Add(this.m_txtCreateSize);
			this.m_mainpanel.Controls.Add(this.m_txtCreateDays);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(432, 272);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_lblMaintenanceDir
			// 
			this.m_lblMaintenanceDir.Location = new System.Drawing.Point(16, 8);
			this.m_lblMaintenanceDir.Name = "m_lblMaintenanceDir";
			this.m_lblMaintenanceDir.Size = new System.Drawing.Size(208, 16);
			this.m_lblMaintenanceDir.TabIndex = 0;
			this.m_lblMaintenanceDir.Text = "lblMaintenanceDir";
			// 
			// m_panelcompress
			// 
			this.m_panelcompress.Controls.Add(this.m_paneldeletion);
			this.m_panelcompress.Controls.Add(this.m_txtcompressdays);
			this.m_panelcompress.Controls.Add(this.m_btnSchedule);
			this.m_panelcompress.Controls.Add(this.m_chkDeleteBackup);
			this.m_panelcompress.Location = new System.Drawing.Point(8, 152);
			this.m_panelcompress.Name = "m_panelcompress";
			this.m_panelcompress.Size = new System.Drawing.Size(408, 104);
			this.m_panelcompress.TabIndex = 8;
			// 
			// m_paneldeletion
			// 
			this.m_paneldeletion.Controls.Add(this.m_txtdeletedays);
			this.m_paneldeletion.Location = new System.Drawing.Point(8, 56);
			this.m_paneldeletion.Name = "m_paneldeletion";
			this.m_paneldeletion.Size = new System.Drawing.Size(392, 40);
			this.m_paneldeletion.TabIndex = 3;
			// 
			// m_txtdeletedays
			// 
			this.m_txtdeletedays.Location = new System.Drawing.Point(16, 8);
			this.m_txtdeletedays.Name = "m_txtdeletedays";
			this.m_txtdeletedays.Size = new System.Drawing.Size(96, 20);
			this.m_txtdeletedays.TabIndex = 0;
			this.m_txtdeletedays.Text = "";
			this.m_txtdeletedays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtdeletedays.TextChanged += new System.EventHandler(this.m_txtdeletedays_TextChanged);
			// 
			// m_txtcompressdays
			// 
			this.m_txtcompressdays.Location = new System.Drawing.Point(24, 8);
			this.m_txtcompressdays.Name = "m_txtcompressdays";
			this.m_txtcompressdays.Size = new System.Drawing.Size(96, 20);
			this.m_txtcompressdays.TabIndex = 0;
			this.m_txtcompressdays.Text = "";
			this.m_txtcompressdays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtcompressdays.TextChanged += new System.EventHandler(this.m_txtcompressdays_TextChanged);
			// 
			// m_btnSchedule
			// 
			this.m_btnSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnSchedule.Location = new System.Drawing.Point(128, 6);
			this.m_btnSchedule.Name = "m_btnSchedule";
			this.m_btnSchedule.TabIndex = 1;
			this.m_btnSchedule.Text = "btnSchedule";
			this.m_btnSchedule.Click += new System.EventHandler(this.m_btnSchedule_Click);
			// 
			// m_chkDeleteBackup
			// 
			this.m_chkDeleteBackup.Location = new System.Drawing.Point(8, 40);
			this.m_chkDeleteBackup.Name = "m_chkDeleteBackup";
			this.m_chkDeleteBackup.Size = new System.Drawing.Size(368, 16);
			this.m_chkDeleteBackup.TabIndex = 2;
			this.m_chkDeleteBackup.Text = "chkDeleteBackup";
			this.m_chkDeleteBackup.CheckedChanged += new System.EventHandler(this.m_chkDeleteBackup_CheckedChanged);
			// 
			// m_chkCompressAndBackup
			// 
			this.m_chkCompressAndBackup.Location = new System.Drawing.Point(16, 136);
			this.m_chkCompressAndBackup.Name = "m_chkCompressAndBackup";
			this.m_chkCompressAndBackup.Size = new System.Drawing.Size(368, 16);
			this.m_chkCompressAndBackup.TabIndex = 7;
			this.m_chkCompressAndBackup.Text = "chkCompressAndBackup";
			this.m_chkCompressAndBackup.CheckedChanged += new System.EventHandler(this.m_chkCompressAndBackup_CheckedChanged);
			// 
			// m_btnBrowse
			// 
			this.m_btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnBrowse.Location = new System.Drawing.Point(328, 24);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.TabIndex = 2;
			this.m_btnBrowse.Text = "btnBrowse";
			this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
			// 
			// m_lblCreateSize
			// 
			this.m_lblCreateSize.Location = new System.Drawing.Point(16, 64);
			this.m_lblCreateSize.Name = "m_lblCreateSize";
			this.m_lblCreateSize.Size = new System.Drawing.Size(280, 16);
			this.m_lblCreateSize.TabIndex = 3;
			this.m_lblCreateSize.Text = "lblCreateSize";
			// 
			// m_txtlogfolder
			// 
			this.m_txtlogfolder.Location = new System.Drawing.Point(16, 24);
			this.m_txtlogfolder.Name = "m_txtlogfolder";
			this.m_txtlogfolder.ReadOnly = true;
			this.m_txtlogfolder.Size = new System.Drawing.Size(304, 20);
			this.m_txtlogfolder.TabIndex = 1;
			this.m_txtlogfolder.Text = "";
			// 
			// m_lblCreateDays
			// 
			this.m_lblCreateDays.Location = new System.Drawing.Point(16, 96);
			this.m_lblCreateDays.Name = "m_lblCreateDays";
			this.m_lblCreateDays.Size = new System.Drawing.Size(280, 16);
			this.m_lblCreateDays.TabIndex = 5;
			this.m_lblCreateDays.Text = "lblCreateDays";
			// 
			// m_txtCreateSize
			// 
			this.m_txtCreateSize.Location = new System.Drawing.Point(304, 62);
			this.m_txtCreateSize.Name = "m_txtCreateSize";
			this.m_txtCreateSize.Size = new System.Drawing.Size(96, 20);
			this.m_txtCreateSize.TabIndex = 4;
			this.m_txtCreateSize.Text = "";
			this.m_txtCreateSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtCreateSize.TextChanged += new System.EventHandler(this.m_txtCreateSize_TextChanged);
			// 
			// m_txtCreateDays
			// 
			this.m_txtCreateDays.Location = new System.Drawing.Point(304, 94);
			this.m_txtCreateDays.Name = "m_txtCreateDays";
			this.m_txtCreateDays.Size = new System.Drawing.Size(96, 20);
			this.m_txtCreateDays.TabIndex = 6;
			this.m_txtCreateDays.Text = "";
			this.m_txtCreateDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtCreateDays.TextChanged += new System.EventHandler(this.m_txtCreateDays_TextChanged);
			// 
			// UIFormLogsReports
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 319);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormLogsReports";
			this.Text = "UIFormLogsReports";
			this.m_mainpanel.ResumeLayout(false);
			this.m_panelcompress.ResumeLayout(false);
			this.m_paneldeletion.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// implements IUIForm interface
		#region IUIForm implementation
		/// <summary>
		/// returns strings associated with a form
		/// </summary>
		public IniSection Res { get { if(m_res==null)m_res=IniConfig.FormStrings[m_sresname] ; return m_res ; } }
		/// <summary>
		/// returns title for the form
		/// </summary>
		public string Title { get { return Res["Title"].Value ; } }
		/// <summary>
		/// returns description for the form
		/// </summary>
		public string Description { get { return Res["Description"].Value ; } }
		/// <summary>
		/// returns images used in title bar of the UIScrollForm
		/// </summary>
		public Image LargeImage { get { return m_imglarge.Image ; } }
		/// <summary>
		/// returns the panel of the form. The panel content is used as content of the UIScrollForm
		/// </summary>
		public Control MainPanel { get { return m_mainpanel ; } }
		/// <summary>
		/// called when the form is activated
		/// </summary>
		public bool OnActivate()
		{
			// Each value is unboxed straight to string, int or bool, so a stored value of another
			// type makes the cast throw.
			m_txtlogfolder.Text = (string)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_USER_DIR);
			m_ntbh_createsize.Value = (int)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_CHECK_SIZE) ;
			m_ntbh_createdays.Value = (int)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_CHECK_DAYS) ;
			m_ntbh_compressdays.Value = (int)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_COMPRESS_DAYS) ;
			m_chkCompressAndBackup.Checked = (bool)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_ENABLED) ;
			m_ntbh_deletedays.Value = (int)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_DELETE_DAYS) ;
			m_chkDeleteBackup.Checked = (bool)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_DELETE_ENABLED) ;
			// Assigning Checked raises CheckedChanged only when the value actually changes, so
			// both handlers are called directly to bring the panel Enabled states into line with
			// the loaded flags. These calls also call MainForm.Modified.
			m_chkCompressAndBackup_CheckedChanged(null,null);
			m_chkDeleteBackup_CheckedChanged(null,null) ;
			return true;
		}
		/// <summary>
		/// called when the form is deactivated
		/// </summary>
		public bool OnDeactivate()
		{
			// The check applies only while compression is enabled: the create-days value must not
			// exceed the compress-days value. For example, create 30 and compress 7 shows
			// errorCreateDays and returns false before anything is written, while equal values
			// pass.
			if(m_chkCompressAndBackup.Checked)
			{
				if(m_ntbh_createdays.Value > m_ntbh_compressdays.Value)
				{
					MsgBoxHlps.MsgBoxError(Res["errorCreateDays"].Value);
					return false;
				}
			}
			// All seven settings are written, including the day counts of disabled sections, so
			// those counts survive the next OnActivate.
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_USER_DIR,m_txtlogfolder.Text)  ;
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_CHECK_SIZE,m_ntbh_createsize.Value);
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_CHECK_DAYS,m_ntbh_createdays.Value);
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_ENABLED,m_chkCompressAndBackup.Checked);
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_COMPRESS_DAYS,m_ntbh_compressdays.Value);
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_DELETE_ENABLED,m_chkDeleteBackup.Checked)  ;
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_DELETE_DAYS,m_ntbh_deletedays.Value);
			return true;
		}
		/// <summary>
		/// called after the form is attached to a UISchedForm
		/// </summary>
		public void OnAttach()
		{
		}
		#endregion
		#region Events handlers
		/// <summary>
		/// Called by the checkbox and also from OnActivate, where sender and e are null; neither
		/// argument is used.
		/// </summary>
		private void m_chkCompressAndBackup_CheckedChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
			m_panelcompress.Enabled = m_chkCompressAndBackup.Checked ;
		}

		private void m_chkDeleteBackup_CheckedChanged(object sender, System.EventArgs e)
		{
			m_paneldeletion.Enabled = m_chkDeleteBackup.Checked ;
			MainForm.Modified();
		}
		/// <summary>
		/// Loads the stored schedule into the dialog and, on OK, writes it straight back to MainCfg
		/// rather than waiting for OnDeactivate. The using block disposes the dialog on every path,
		/// including the early return.
		/// </summary>
		private void m_btnSchedule_Click(object sender, System.EventArgs e)
		{
			using (ScheduleForm dlg = new ScheduleForm())
			{

			
			// A stored type other than days or month leaves both radio buttons at the dialog's
			// defaults.
			WDBMainSchedType typesched = (WDBMainSchedType)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_TYPE);
			switch(typesched)
			{
				case WDBMainSchedType.WDBMST_DAYS :
					dlg.m_radDays.Checked = true;
					break;
				case WDBMainSchedType.WDBMST_MONTH:
					dlg.m_radMonths.Checked = true ;
					break;
			}

			WDBScheduleDay schedday = (WDBScheduleDay)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAY);
			// The day value is a set of bit flags, and each checkbox tests its own bit; a value of
			// Monday|Friday checks only those two boxes.
			dlg.m_chkSunday.Checked = (schedday & WDBScheduleDay.WDBSD_SUNDAY)==WDBScheduleDay.WDBSD_SUNDAY;
			dlg.m_chkMonday.Checked = (schedday & WDBScheduleDay.WDBSD_MONDAY)==WDBScheduleDay.WDBSD_MONDAY;
			dlg.m_chkTuesday.Checked = (schedday & WDBScheduleDay.WDBSD_TUESDAY)==WDBScheduleDay.WDBSD_TUESDAY;
			dlg.m_chkWednesday.Checked = (schedday & WDBScheduleDay.WDBSD_WEDNESDAY)==WDBScheduleDay.WDBSD_WEDNESDAY;
			dlg.m_chkThursday.Checked = (schedday & WDBScheduleDay.WDBSD_THURSDAY)==WDBScheduleDay.WDBSD_THURSDAY;
			dlg.m_chkFriday.Checked = (schedday & WDBScheduleDay.WDBSD_FRIDAY)==WDBScheduleDay.WDBSD_FRIDAY;
			dlg.m_chkSaturday.Checked = (schedday & WDBScheduleDay.WDBSD_SATURDAY)==WDBScheduleDay.WDBSD_SATURDAY;

			// The four week values map to combo indexes 0..3; any other value leaves the combo's
			// selection unchanged.
			WDBMainSchedWeek schedweek = (WDBMainSchedWeek)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_WEEK);
			switch(schedweek)
			{
				case WDBMainSchedWeek.WDBMSW_FIRST  : 
					dlg.m_cmbWeek.SelectedIndex = 0 ;
					break;
				case WDBMainSchedWeek.WDBMSW_SECOND : 
					dlg.m_cmbWeek.SelectedIndex = 1 ;
					break;
				case WDBMainSchedWeek.WDBMSW_THIRD : 
					dlg.m_cmbWeek.SelectedIndex = 2 ;
					break;
				case WDBMainSchedWeek.WDBMSW_FOURTH : 
					dlg.m_cmbWeek.SelectedIndex = 3 ;
					break;
			}
			// Weekdays map to indexes 0..6 starting with Sunday, and this order must match the one
			// used when saving further down.
			WDBMainSchedWeekDay daysched = (WDBMainSchedWeekDay)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK);
			switch(daysched)
			{
				case WDBMainSchedWeekDay.WDBMSWD_SUNDAY     :
					dlg.m_cmbDayOfMonth.SelectedIndex = 0 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_MONDAY     :
					dlg.m_cmbDayOfMonth.SelectedIndex = 1 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_TUESDAY    :
					dlg.m_cmbDayOfMonth.SelectedIndex = 2 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_WEDNESDAY  :
					dlg.m_cmbDayOfMonth.SelectedIndex = 3 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_THURSDAY   :
					dlg.m_cmbDayOfMonth.SelectedIndex = 4 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_FRIDAY     :
					dlg.m_cmbDayOfMonth.SelectedIndex = 5 ;
					break;
				case WDBMainSchedWeekDay.WDBMSWD_SATURDAY   :
					dlg.m_cmbDayOfMonth.SelectedIndex = 6 ;
					break;
			}
			// The stored time is seconds since midnight, and today's date is used only to build a
			// valid DateTime. For example, 5400 gives (5400/3600)%24 = 1 and (5400/60)%60 = 30, so
			// 01:30. The %24 keeps the hour in range even for values of 86400 and above.
			DateTime now = DateTime.Now ;
			int timesched = (int)DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].get_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_TIME);
			dlg.m_dtRunTime.Value = new DateTime(now.Year,now.Month,now.Day, (timesched/3600)%24 , (timesched/60)%60 , 0);

			// Cancel leaves the configuration untouched and does not mark the form modified.
			if(dlg.ShowDialog()!=DialogResult.OK)
				return ;

			MainForm.Modified();

			// Any state other than m_radDays being checked is saved as the month type.
			if(dlg.m_radDays.Checked)
			{
				DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_TYPE,WDBMainSchedType.WDBMST_DAYS);
			}
			else
			{
				DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_TYPE,WDBMainSchedType.WDBMST_MONTH);

			}
			// The mask is rebuilt from zero so that unchecked days are cleared; with no day
			// checked, 0 is stored.
			schedday = (WDBScheduleDay)0;
			if(dlg.m_chkSunday.Checked)
				schedday |= WDBScheduleDay.WDBSD_SUNDAY;
			if(dlg.m_chkMonday.Checked)
				schedday |= WDBScheduleDay.WDBSD_MONDAY;
			if(dlg.m_chkTuesday.Checked)
				schedday |= WDBScheduleDay.WDBSD_TUESDAY;
			if(dlg.m_chkWednesday.Checked)
				schedday |= WDBScheduleDay.WDBSD_WEDNESDAY;
			if(dlg.m_chkThursday.Checked)
				schedday |= WDBScheduleDay.WDBSD_THURSDAY;
			if(dlg.m_chkFriday.Checked)
				schedday |= WDBScheduleDay.WDBSD_FRIDAY;
			if(dlg.m_chkSaturday.Checked)
				schedday |= WDBScheduleDay.WDBSD_SATURDAY;
			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAY,schedday);


			// A SelectedIndex outside 0..3, such as -1 when nothing is selected, writes nothing
			// and keeps the stored week.
			switch(dlg.m_cmbWeek.SelectedIndex)
			{
				case 0 : 
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_WEEK,WDBMainSchedWeek.WDBMSW_FIRST) ;
					break;
				case 1 : 
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_WEEK,WDBMainSchedWeek.WDBMSW_SECOND) ;
					break;
				case 2 : 
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_WEEK,WDBMainSchedWeek.WDBMSW_THIRD) ;
					break;
				case 3 : 
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_WEEK,WDBMainSchedWeek.WDBMSW_FOURTH) ;
					break;
			}
			// Same rule for the weekday: only indexes 0..6 are written, using the Sunday-first
			// order from the load step.
			switch(dlg.m_cmbDayOfMonth.SelectedIndex)
			{
				case 0:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_SUNDAY);
					break;
				case 1:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_MONDAY);
					break;
				case 2:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_TUESDAY);
					break;
				case 3:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_WEDNESDAY) ;
					break;
				case 4:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_THURSDAY);
					break;
				case 5:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_FRIDAY);
					break;
				case 6:
					DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_DAYWEEK,WDBMainSchedWeekDay.WDBMSWD_SATURDAY);
					break;
			}
			// Converts the picker back to seconds since midnight and drops its seconds; 13:45
			// gives 13*3600 + 45*60 = 49500.
			timesched = dlg.m_dtRunTime.Value.Hour*3600 + dlg.m_dtRunTime.Value.Minute*60 ;		

			DBMan.MainCfg[WDBIDDefs.WDBID_MAIN_LOGFILES_DIR].set_PropDat(WDBPropertyIDDefs.WDBP_MAINT_LOGFILES_SCHED_TIME,timesched);
			}
		}
		private void m_btnBrowse_Click(object sender, System.EventArgs e)
		{
			// A 4096-character buffer receives the chosen path, and its capacity is passed along
			// as the size limit.
			System.Text.StringBuilder path = new System.Text.StringBuilder(4096);
			// The form's window handle is passed as the picker's owner. Only a zero result updates
			// the folder and marks the form modified; any other result leaves the previous folder
			// in place.
			if(peltatix.wdbdefs.HrFolderPicker((ulong)this.Handle.ToInt64(),Res["infoBrowse"].Value,m_txtlogfolder.Text,path,path.Capacity)==0)
			{
				m_txtlogfolder.Text = path.ToString() ;
				MainForm.Modified();
			}

		}
		#endregion
		/// <summary>
		/// Each numeric box marks the form modified on every text change, whether it comes from
		/// typing or from a value being assigned.
		/// </summary>
		private void m_txtcompressdays_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}
		private void m_txtCreateSize_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}

		private void m_txtCreateDays_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}

		private void m_txtdeletedays_TextChanged(object sender, System.EventArgs e)
		{
			MainForm.Modified();
		}
	}
}
