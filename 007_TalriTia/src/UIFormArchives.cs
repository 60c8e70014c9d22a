/*
 * Settings page for archive maintenance: the folder, compress-and-backup, deletion,
 * delete-from-archive and retain-quarantine-days options, plus a run schedule. OnActivate copies
 * the values from the DBMan.MainCfg entry keyed by WDBID.quar_issues__vdirs into the controls, and
 * OnDeactivate writes the controls back to the same entry. The schedule is the exception: it is
 * edited through a ScheduleForm dialog and written to the config at once, when the dialog closes
 * with OK. Event handlers keep the panels' enabled state and the retain-quarantine minimum in step
 * with the checkboxes, and report each edit through MainForm.Modified.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;


using WDBID = wdbnet20.WDBID;
using WDBMainSchedType = wdbnet20.WDBMainSchedType;
using WDBScheduleDay = wdbnet20.WDBScheduleDay;
using WDBMainSchedWeek = wdbnet20.WDBMainSchedWeek;
using WDBMainSchedWeekDay = wdbnet20.WDBMainSchedWeekDay;

#endregion

namespace TalriTia {
	/// <summary>
	/// Implements IUIForm, so the host reads Title, Description, LargeImage and MainPanel from it
	/// and calls OnActivate and OnDeactivate around its edits.
	/// </summary>
	public class UIFormArchives : System.Windows.Forms.Form, WDBUIHlps.UI.Helpers.IUIForm {
		#region Designer Surface Controls
		private System.Windows.Forms.PictureBox m_imglarge;
		private System.Windows.Forms.Panel m_mainpanel;
		private System.Windows.Forms.TextBox m_txtarchivefolder;
		private System.Windows.Forms.Button m_btnbrowse;
		private System.Windows.Forms.TextBox m_txtcompressdays;
		private System.Windows.Forms.TextBox m_txtdeletedays;
		private System.Windows.Forms.Panel m_paneldeletion;
		private System.Windows.Forms.Panel m_panelcompress;
		private System.Windows.Forms.Button m_btnSchedule;
		private System.Windows.Forms.CheckBox m_chkDeleteBackup;
		private System.Windows.Forms.CheckBox m_chkCompressAndBackup;
		private System.Windows.Forms.Label m_lblMaintenanceDir;
		#endregion
		/// <summary>
		/// Stays null unless the designer adds components; Dispose releases it only when it is set.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Its Value is also used as the retain-quarantine minimum while compress-and-backup is
		/// checked.
		/// </summary>
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_compressdays;
		private PictureBox pictureBox1;
		private Label m_lblWarning;
		private TextBox m_txtRetainQuarantineDays;
		private Label m_lblRetainQuarantine;
		private CheckBox m_chkDelFromArchive;
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_deletedays;
		private WDBUIHlps.Controls.NumericTextBoxHandler m_ntbh_retainquarantinedays;
		/// <summary>
		/// Key into IniConfig.FormStrings; set in the constructor, before Res can first be read.
		/// </summary>
		private string m_sresname;
		/// <summary>
		/// Filled on the first read of Res and returned from then on.
		/// </summary>
		private WDBUIHlps.Data.IniSection m_res;

		public UIFormArchives() {
			m_sresname = "UIFormArchives";
			// Required for Windows Form Designer support
			InitializeComponent();
			// The handlers wrap text boxes that InitializeComponent creates, so they must be built
			// after it.
			m_ntbh_compressdays = new WDBUIHlps.Controls.NumericTextBoxHandler(m_txtcompressdays);
			m_ntbh_deletedays = new WDBUIHlps.Controls.NumericTextBoxHandler(m_txtdeletedays);
			m_ntbh_retainquarantinedays = new WDBUIHlps.Controls.NumericTextBoxHandler(m_txtRetainQuarantineDays);

            // All three fields start limited to 1..999; the retain-quarantine minimum is raised
            // later to the compress days.
            m_ntbh_compressdays.Minimum = 1;
			m_ntbh_compressdays.Maximum = 999;
			m_ntbh_deletedays.Minimum = 1;
			m_ntbh_deletedays.Maximum = 999;
			m_ntbh_retainquarantinedays.Minimum = 1;
			m_ntbh_retainquarantinedays.Maximum = 999;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIFormArchives));
			this.m_imglarge = new System.Windows.Forms.PictureBox();
			this.m_mainpanel = new System.Windows.Forms.Panel();
			this.m_txtRetainQuarantineDays = new System.Windows.Forms.TextBox();
			this.m_lblRetainQuarantine = new System.Windows.Forms.Label();
			this.m_chkDelFromArchive = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.m_lblWarning = new System.Windows.Forms.Label();
			this.m_panelcompress = new System.Windows.Forms.Panel();
			this.m_paneldeletion = new System.Windows.Forms.Panel();
			this.m_txtdeletedays = new System.Windows.Forms.TextBox();
			this.m_txtcompressdays = new System.Windows.Forms.TextBox();
			this.m_btnSchedule = new System.Windows.Forms.Button();
			this.m_chkDeleteBackup = new System.Windows.Forms.CheckBox();
			this.m_chkCompressAndBackup = new System.Windows.Forms.CheckBox();
			this.m_btnbrowse = new System.Windows.Forms.Button();
			this.m_lblMaintenanceDir = new System.Windows.Forms.Label();
			this.m_txtarchivefolder = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).BeginInit();
			this.m_mainpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.m_panelcompress.SuspendLayout();
			this.m_paneldeletion.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_imglarge
			// 
			this.m_imglarge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_imglarge.Image = ((System.Drawing.Image)(resources.GetObject("m_imglarge.Image")));
			this.m_imglarge.Location = new System.Drawing.Point(456, 16);
			this.m_imglarge.Name = "m_imglarge";
			this.m_imglarge.Size = new System.Drawing.Size(50, 50);
			this.m_imglarge.TabIndex = 2;
			this.m_imglarge.TabStop = false;
			// 
			// m_mainpanel
			// 
			this.m_mainpanel.Controls.Add(this.m_txtRetainQuarantineDays);
			this.m_mainpanel.Controls.Add(this.m_lblRetainQuarantine);
			this.m_mainpanel.Controls.Add(this.m_chkDelFromArchive);
			this.m_mainpanel.Controls.Add(this.pictureBox1);
			this.m_mainpanel.Controls.Add(this.m_lblWarning);
			this.m_mainpanel.Controls.Add(this.m_panelcompress);
			this.m_mainpanel.Controls.Add(this.m_chkCompressAndBackup);
			this.m_mainpanel.Controls.Add(this.m_btnbrowse);
			this.m_mainpanel.Controls.Add(this.m_lblMaintenanceDir);
			this.m_mainpanel.Controls.Add(this.m_txtarchivefolder);
			this.m_mainpanel.Location = new System.Drawing.Point(24, 16);
			this.m_mainpanel.Name = "m_mainpanel";
			this.m_mainpanel.Size = new System.Drawing.Size(424, 327);
			this.m_mainpanel.TabIndex = 0;
			// 
			// m_txtRetainQuarantineDays
			// 
			this.m_txtRetainQuarantineDays.Location = new System.Drawing.Point(32, 265);
			this.m_txtRetainQuarantineDays.Name = "m_txtRetainQuarantineDays";
			this.m_txtRetainQuarantineDays.Size = new System.Drawing.Size(96, 20);
			this.m_txtRetainQuarantineDays.TabIndex = 8;
			this.m_txtRetainQuarantineDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtRetainQuarantineDays.TextChanged += new System.EventHandler(this.m_txtRetainQuarantineDays_TextChanged);
			// 
			// m_lblRetainQuarantine
			// 
			this.m_lblRetainQuarantine.Location = new System.Drawing.Point(16, 246);
			this.m_lblRetainQuarantine.Name = "m_lblRetainQuarantine";
			this.m_lblRetainQuarantine.Size = new System.Drawing.Size(400, 16);
			this.m_lblRetainQuarantine.TabIndex = 7;
			this.m_lblRetainQuarantine.Text = "lblRetainQuarantine";
			// 
			// m_chkDelFromArchive
			// 
			this.m_chkDelFromArchive.Location = new System.Drawing.Point(16, 216);
			this.m_chkDelFromArchive.Name = "m_chkDelFromArchive";
			this.m_chkDelFromArchive.Size = new System.Drawing.Size(368, 16);
			this.m_chkDelFromArchive.TabIndex = 6;
			this.m_chkDelFromArchive.Text = "chkDelFromArchive";
			this.m_chkDelFromArchive.CheckedChanged += new System.EventHandler(this.m_chkDelFromArchive_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 58);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// m_lblWarning
			// 
			this.m_lblWarning.Location = new System.Drawing.Point(33, 59);
			this.m_lblWarning.Name = "m_lblWarning";
			this.m_lblWarning.Size = new System.Drawing.Size(367, 28);
			this.m_lblWarning.TabIndex = 3;
			this.m_lblWarning.Text = "lblWarning";
			// 
			// m_panelcompress
			// 
			this.m_panelcompress.Controls.Add(this.m_paneldeletion);
			this.m_panelcompress.Controls.Add(this.m_txtcompressdays);
			this.m_panelcompress.Controls.Add(this.m_btnSchedule);
			this.m_panelcompress.Controls.Add(this.m_chkDeleteBackup);
			this.m_panelcompress.Location = new System.Drawing.Point(8, 106);
			this.m_panelcompress.Name = "m_panelcompress";
			this.m_panelcompress.Size = new System.Drawing.Size(408, 104);
			this.m_panelcompress.TabIndex = 5;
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
			this.m_txtdeletedays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtdeletedays.TextChanged += new System.EventHandler(this.m_txtdeletedays_TextChanged);
			// 
			// m_txtcompressdays
			// 
			this.m_txtcompressdays.Location = new System.Drawing.Point(24, 8);
			this.m_txtcompressdays.Name = "m_txtcompressdays";
			this.m_txtcompressdays.Size = new System.Drawing.Size(96, 20);
			this.m_txtcompressdays.TabIndex = 0;
			this.m_txtcompressdays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_txtcompressdays.TextChanged += new System.EventHandler(this.m_txtcompressdays_TextChanged);
			// 
			// m_btnSchedule
			// 
			this.m_btnSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnSchedule.Location = new System.Drawing.Point(128, 6);
			this.m_btnSchedule.Name = "m_btnSchedule";
			this.m_btnSchedule.Size = new System.Drawing.Size(75, 23);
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
			this.m_chkCompressAndBackup.Location = new System.Drawing.Point(16, 90);
			this.m_chkCompressAndBackup.Name = "m_chkCompressAndBackup";
			this.m_chkCompressAndBackup.Size = new System.Drawing.Size(368, 16);
			this.m_chkCompressAndBackup.TabIndex = 4;
			this.m_chkCompressAndBackup.Text = "chkCompressAndBackup";
			this.m_chkCompressAndBackup.CheckedChanged += new System.EventHandler(this.m_chkCompressAndBackup_CheckedChanged);
			// 
			// m_btnbrowse
			// 
			this.m_btnbrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnbrowse.Location = new System.Drawing.Point(328, 30);
			this.m_btnbrowse.Name = "m_btnbrowse";
			this.m_btnbrowse.Size = new System.Drawing.Size(75, 23);
			this.m_btnbrowse.TabIndex = 2;
			this.m_btnbrowse.Text = "btnBrowse";
			this.m_btnbrowse.Click += new System.EventHandler(this.m_btnbrowse_Click);
			// 
			// m_lblMaintenanceDir
			// 
			this.m_lblMaintenanceDir.Location = new System.Drawing.Point(16, 16);
			this.m_lblMaintenanceDir.Name = "m_lblMaintenanceDir";
			this.m_lblMaintenanceDir.Size = new System.Drawing.Size(208, 16);
			this.m_lblMaintenanceDir.TabIndex = 0;
			this.m_lblMaintenanceDir.Text = "lblMaintenanceDir";
			// 
			// m_txtarchivefolder
			// 
			this.m_txtarchivefolder.Location = new System.Drawing.Point(16, 32);
			this.m_txtarchivefolder.Name = "m_txtarchivefolder";
			this.m_txtarchivefolder.ReadOnly = true;
			this.m_txtarchivefolder.Size = new System.Drawing.Size(304, 20);
			this.m_txtarchivefolder.TabIndex = 1;
			// 
			// UIFormArchives
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 355);
			this.Controls.Add(this.m_imglarge);
			this.Controls.Add(this.m_mainpanel);
			this.Name = "UIFormArchives";
			this.Text = "UIFormArchives";
			((System.ComponentModel.ISupportInitialize)(this.m_imglarge)).EndInit();
			this.m_mainpanel.ResumeLayout(false);
			this.m_mainpanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.m_panelcompress.ResumeLayout(false);
			this.m_panelcompress.PerformLayout();
			this.m_paneldeletion.ResumeLayout(false);
			this.m_paneldeletion.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region IUiForm implementation

		/// <summary>
		/// Looks the section up once and caches it; Title, Description and the browse prompt read
		/// the keys "Title", "Description" and "infoBrowse".
		/// </summary>
		public WDBUIHlps.Data.IniSection Res {
			get {
				if (m_res == null)
					m_res = WDBUIHlps.Data.IniConfig.FormStrings[m_sresname];
				return m_res;
			}
		}
		public string Title {
			get { return Res["Title"].Value; }
		}
		public string Description {
			get { return Res["Description"].Value; }
		}
		public Image LargeImage {
			get { return m_imglarge.Image; }
		}
		public Control MainPanel {
			get { return m_mainpanel; }
		}
		/// <summary>
		/// The casts assume the stored types (string, bool, int); a value of another type throws
		/// InvalidCastException.
		/// </summary>
		public bool OnActivate() {
			m_txtarchivefolder.Text = (string)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.quar_issues__vdirs__default);
			m_chkCompressAndBackup.Checked = (bool)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__do_cab);
			m_ntbh_compressdays.Value = (int)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__days_to_cab);
			m_chkDeleteBackup.Checked = (bool)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__do_delete);
			m_ntbh_deletedays.Value = (int)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__days_to_delete);
			m_chkDelFromArchive.Checked = (bool)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__delete_from_archive);
			m_ntbh_retainquarantinedays.Value = (int)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__retain_quarantine_days);
			m_chkCompressAndBackup_CheckedChanged(null, null);
			m_chkDeleteBackup_CheckedChanged(null, null);
			return true;
		}
		/// <summary>
		/// Writes back the seven values OnActivate reads; the schedule is left out because the
		/// dialog has already stored it. Always returns true.
		/// </summary>
		public bool OnDeactivate() {
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.quar_issues__vdirs__default, m_txtarchivefolder.Text);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__do_cab, m_chkCompressAndBackup.Checked);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__days_to_cab, m_ntbh_compressdays.Value);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__do_delete, m_chkDeleteBackup.Checked);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__days_to_delete, m_ntbh_deletedays.Value);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__delete_from_archive, m_chkDelFromArchive.Checked);
			DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__retain_quarantine_days, m_ntbh_retainquarantinedays.Value);
			return true;
		}
		public void OnAttach() {
		}
		#endregion

		#region Events

		/// <summary>
		/// m_panelcompress contains m_chkDeleteBackup and m_paneldeletion, so unchecking it
		/// disables the deletion controls too. Example: with 30 compress days, checking makes 30
		/// the retain-quarantine minimum; unchecking puts it back to 1.
		/// </summary>
		private void m_chkCompressAndBackup_CheckedChanged(object sender, EventArgs e) {
			m_panelcompress.Enabled = m_chkCompressAndBackup.Checked;
			if ((m_ntbh_retainquarantinedays != null) && (m_ntbh_compressdays != null)) {
				if (m_chkCompressAndBackup.Checked)
					m_ntbh_retainquarantinedays.Minimum = m_ntbh_compressdays.Value;
				else
					m_ntbh_retainquarantinedays.Minimum = 1;
			}
			MainForm.Modified();
		}

		/// <summary>
		/// m_paneldeletion sits inside m_panelcompress, so it is usable only when both checkboxes
		/// are checked.
		/// </summary>
		private void m_chkDeleteBackup_CheckedChanged(object sender, EventArgs e) {
			m_paneldeletion.Enabled = m_chkDeleteBackup.Checked;
			MainForm.Modified();
		}

		/// <summary>
		/// Fills the dialog from config, then writes every schedule value back only when the dialog
		/// returns OK. Cancel leaves the config untouched.
		/// </summary>
		private void m_btnSchedule_Click(object sender, EventArgs e) {
			using (ScheduleForm f = new ScheduleForm()) {
				// A type other than days or months leaves both radio buttons in the dialog's
				// default state.
				switch ((WDBMainSchedType)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__sched_type)) {
					case WDBMainSchedType.days:
						f.m_radDays.Checked = true;
						break;
					case WDBMainSchedType.months:
						f.m_radMonths.Checked = true;
						break;
				}

				// A bit mask of days; each checkbox tests its own bit.
				WDBScheduleDay day = (WDBScheduleDay)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__sched_dow);
				f.m_chkSunday.Checked = (day & WDBScheduleDay.sunday) == WDBScheduleDay.sunday;
				f.m_chkMonday.Checked = (day & WDBScheduleDay.monday) == WDBScheduleDay.monday;
				f.m_chkTuesday.Checked = (day & WDBScheduleDay.tuesday) == WDBScheduleDay.tuesday;
				f.m_chkWednesday.Checked = (day & WDBScheduleDay.wednesday) == WDBScheduleDay.wednesday;
				f.m_chkThursday.Checked = (day & WDBScheduleDay.thursday) == WDBScheduleDay.thursday;
				f.m_chkFriday.Checked = (day & WDBScheduleDay.friday) == WDBScheduleDay.friday;
				f.m_chkSaturday.Checked = (day & WDBScheduleDay.saturday) == WDBScheduleDay.saturday;

				// Week of month maps to combo index 0..3; any other value leaves the default
				// selection.
				switch ((WDBMainSchedWeek)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__sched_wom)) {
					case WDBMainSchedWeek.first:
						f.m_cmbWeek.SelectedIndex = 0;
						break;
					case WDBMainSchedWeek.second:
						f.m_cmbWeek.SelectedIndex = 1;
						break;
					case WDBMainSchedWeek.third:
						f.m_cmbWeek.SelectedIndex = 2;
						break;
					case WDBMainSchedWeek.fourth:
						f.m_cmbWeek.SelectedIndex = 3;
						break;
				}
				// Day of week maps to combo index 0..6, Sunday first.
				switch ((WDBMainSchedWeekDay)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__sched_mow)) {
					case WDBMainSchedWeekDay.sunday:
						f.m_cmbDayOfMonth.SelectedIndex = 0;
						break;
					case WDBMainSchedWeekDay.monday:
						f.m_cmbDayOfMonth.SelectedIndex = 1;
						break;
					case WDBMainSchedWeekDay.tuesday:
						f.m_cmbDayOfMonth.SelectedIndex = 2;
						break;
					case WDBMainSchedWeekDay.wednesday:
						f.m_cmbDayOfMonth.SelectedIndex = 3;
						break;
					case WDBMainSchedWeekDay.thursday:
						f.m_cmbDayOfMonth.SelectedIndex = 4;
						break;
					case WDBMainSchedWeekDay.friday:
						f.m_cmbDayOfMonth.SelectedIndex = 5;
						break;
					case WDBMainSchedWeekDay.saturday:
						f.m_cmbDayOfMonth.SelectedIndex = 6;
						break;
				}
				// The stored time is seconds since midnight. Example: 9000 gives (9000/3600)%24 =
				// 2 and (9000/60)%60 = 30, so 02:30. Today's date only fills the DateTime.
				DateTime dt = DateTime.Now;
				int time = (int)DBMan.MainCfg[WDBID.quar_issues__vdirs].get_PropDat(WDBID.archive_maint__sched_time);
				f.m_dtRunTime.Value = new DateTime(dt.Year, dt.Month, dt.Day, ((time / 3600) % 24), ((time / 60) % 60), 0);

				// Anything but OK returns before any write or MainForm.Modified call.
				if (f.ShowDialog() != DialogResult.OK) {
					return;
				}
				MainForm.Modified();

				if (f.m_radDays.Checked) {
					DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_type, WDBMainSchedType.days);
				}
				else {
					DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_type, WDBMainSchedType.months);
				}
				// The mask is rebuilt from zero, so days unchecked in the dialog are cleared.
				day = 0;
				if (f.m_chkSunday.Checked) {
					day |= WDBScheduleDay.sunday;
				}
				if (f.m_chkMonday.Checked) {
					day |= WDBScheduleDay.monday;
				}
				if (f.m_chkTuesday.Checked) {
					day |= WDBScheduleDay.tuesday;
				}
				if (f.m_chkWednesday.Checked) {
					day |= WDBScheduleDay.wednesday;
				}
				if (f.m_chkThursday.Checked) {
					day |= WDBScheduleDay.thursday;
				}
				if (f.m_chkFriday.Checked) {
					day |= WDBScheduleDay.friday;
				}
				if (f.m_chkSaturday.Checked) {
					day |= WDBScheduleDay.saturday;
				}
				DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_dow, day);

				// With no selection (-1), neither switch matches and the old stored value stays.
				switch (f.m_cmbWeek.SelectedIndex) {
					case 0:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_wom, WDBMainSchedWeek.first);
						break;
					case 1:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_wom, WDBMainSchedWeek.second);
						break;
					case 2:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_wom, WDBMainSchedWeek.third);
						break;
					case 3:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_wom, WDBMainSchedWeek.fourth);
						break;
				}
				switch (f.m_cmbDayOfMonth.SelectedIndex) {
					case 0:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.sunday);
						break;
					case 1:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.monday);
						break;
					case 2:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.tuesday);
						break;
					case 3:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.wednesday);
						break;
					case 4:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.thursday);
						break;
					case 5:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.friday);
						break;
					case 6:
						DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_mow, WDBMainSchedWeekDay.saturday);
						break;
				}
				// Seconds are dropped. Example: 14:05 gives 14*3600 + 5*60 = 50700.
				time = f.m_dtRunTime.Value.Hour * 3600 + f.m_dtRunTime.Value.Minute * 60;
				DBMan.MainCfg[WDBID.quar_issues__vdirs].set_PropDat(WDBID.archive_maint__sched_time, time);
			}
		}

		/// <summary>
		/// The buffer and its 4096-character capacity go to the picker along with the window handle
		/// as a ulong. Only a zero return copies the chosen path and marks the page modified;
		/// otherwise the folder text is kept.
		/// </summary>
		private void m_btnbrowse_Click(object sender, System.EventArgs e) {
			StringBuilder sb = new StringBuilder(4096);
			ulong wnd = (ulong)this.Handle.ToInt64();
			if (peltatix.wdbdefs.HrFolderPicker(wnd, Res["infoBrowse"].Value, m_txtarchivefolder.Text, sb, sb.Capacity) == 0u) {
				m_txtarchivefolder.Text = sb.ToString();
				MainForm.Modified();
			}
		}

		/// <summary>
		/// While compress-and-backup is on, each edit to compress days moves the retain-quarantine
		/// minimum with it; when it is off, the minimum stays 1.
		/// </summary>
		private void m_txtcompressdays_TextChanged(object sender, EventArgs e) {
			if ((m_ntbh_retainquarantinedays != null) && (m_ntbh_compressdays != null))
				if (m_chkCompressAndBackup.Checked)
					m_ntbh_retainquarantinedays.Minimum = m_ntbh_compressdays.Value;
			MainForm.Modified();
		}
		/// <summary>
		/// Every edit on the page marks it modified, so the host knows there is something to save.
		/// </summary>
		private void m_txtdeletedays_TextChanged(object sender, EventArgs e) {
			MainForm.Modified();
		}

		private void m_txtRetainQuarantineDays_TextChanged(object sender, EventArgs e) {
			MainForm.Modified();
		}
		private void m_chkDelFromArchive_CheckedChanged(object sender, EventArgs e) {
			MainForm.Modified();
		}

		#endregion
	}
}
