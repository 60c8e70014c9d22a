/*
 * Lets the user edit a maintenance schedule through public controls that the caller fills in and
 * reads back. The constructor loads the week and weekday lists from the resource strings week0 to
 * week3 and day0 to day6. It then selects the first item of each list and chooses the days mode.
 * OK and Cancel only set DialogResult, so nothing is validated here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	/// <summary>
	/// The maintenance schedule: on the ticked days of each week, or on one weekday of a week of
	/// each month, at a time of day. The caller fills the controls and reads them back.
	/// </summary>
	public class ScheduleForm : System.Windows.Forms.Form
	{
		private IniSection m_res = IniConfig.FormStrings["ScheduleForm"];

		public RadioButton m_radDays;
		public RadioButton m_radMonths;
		public CheckBox m_chkSunday;
		public CheckBox m_chkMonday;
		public CheckBox m_chkTuesday;
		public CheckBox m_chkWednesday;
		public CheckBox m_chkThursday;
		public CheckBox m_chkFriday;
		public CheckBox m_chkSaturday;
		public ComboBox m_cmbWeek;
		public ComboBox m_cmbDayOfMonth;
		public DateTimePicker m_dtRunTime;
		private Label m_lblRunTime;
		private Button m_btnOK;
		private Button m_btnCancel;

		public ScheduleForm()
		{
			InitializeComponent();
			Text = m_res["Title"].Value;
			ResourceHelpers.SetTextFromResource(m_res, Controls);
			// Four week entries, so m_cmbWeek indices run from 0 to 3.
			for (int i = 0; i < 4; i++)
				m_cmbWeek.Items.Add(m_res["week" + i].Value);
			for (int i = 0; i < 7; i++)
				m_cmbDayOfMonth.Items.Add(m_res["day" + i].Value);
			m_cmbWeek.SelectedIndex = 0;
			m_cmbDayOfMonth.SelectedIndex = 0;
			// Changing Checked from false to true raises CheckedChanged, which disables the two
			// month combo boxes.
			m_radDays.Checked = true;
		}

		private void InitializeComponent()
		{
			m_radDays = new RadioButton();
			m_radMonths = new RadioButton();
			m_chkSunday = new CheckBox();
			m_chkMonday = new CheckBox();
			m_chkTuesday = new CheckBox();
			m_chkWednesday = new CheckBox();
			m_chkThursday = new CheckBox();
			m_chkFriday = new CheckBox();
			m_chkSaturday = new CheckBox();
			m_cmbWeek = new ComboBox();
			m_cmbDayOfMonth = new ComboBox();
			m_dtRunTime = new DateTimePicker();
			m_lblRunTime = new Label();
			m_btnOK = new Button();
			m_btnCancel = new Button();
			SuspendLayout();

			m_radDays.Name = "m_radDays";
			m_radDays.SetBounds(12, 12, 300, 20);
			m_radDays.CheckedChanged += new EventHandler(m_radDays_CheckedChanged);
			CheckBox[] days = { m_chkSunday, m_chkMonday, m_chkTuesday, m_chkWednesday, m_chkThursday, m_chkFriday, m_chkSaturday };
			string[] names = { "m_chkSunday", "m_chkMonday", "m_chkTuesday", "m_chkWednesday", "m_chkThursday", "m_chkFriday", "m_chkSaturday" };
			for (int i = 0; i < days.Length; i++)
			{
				days[i].Name = names[i];
				days[i].SetBounds(32 + (i % 4) * 95, 36 + (i / 4) * 22, 95, 20);
			}
			m_radMonths.Name = "m_radMonths";
			m_radMonths.SetBounds(12, 88, 300, 20);
			m_cmbWeek.Name = "m_cmbWeek";
			m_cmbWeek.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cmbWeek.SetBounds(32, 112, 120, 21);
			m_cmbDayOfMonth.Name = "m_cmbDayOfMonth";
			m_cmbDayOfMonth.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cmbDayOfMonth.SetBounds(160, 112, 120, 21);
			m_lblRunTime.Name = "m_lblRunTime";
			m_lblRunTime.SetBounds(12, 148, 140, 20);
			m_dtRunTime.Name = "m_dtRunTime";
			m_dtRunTime.Format = DateTimePickerFormat.Time;
			m_dtRunTime.ShowUpDown = true;
			m_dtRunTime.SetBounds(160, 145, 120, 21);
			m_btnOK.Name = "m_btnOK";
			m_btnOK.DialogResult = DialogResult.OK;
			m_btnOK.SetBounds(240, 184, 75, 23);
			m_btnCancel.Name = "m_btnCancel";
			m_btnCancel.DialogResult = DialogResult.Cancel;
			m_btnCancel.SetBounds(321, 184, 75, 23);

			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			ClientSize = new Size(408, 219);
			Controls.AddRange(new Control[] { m_radDays, m_radMonths, m_cmbWeek, m_cmbDayOfMonth, m_lblRunTime, m_dtRunTime, m_btnOK, m_btnCancel });
			Controls.AddRange(days);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ScheduleForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		/// <summary>
		/// Only m_radDays has a handler. The two radio buttons share a container, so ticking
		/// m_radMonths clears m_radDays, and this handler runs for both directions.
		/// </summary>
		private void m_radDays_CheckedChanged(object sender, EventArgs e)
		{
			foreach (CheckBox c in new CheckBox[] { m_chkSunday, m_chkMonday, m_chkTuesday, m_chkWednesday, m_chkThursday, m_chkFriday, m_chkSaturday })
				c.Enabled = m_radDays.Checked;
			m_cmbWeek.Enabled = m_cmbDayOfMonth.Enabled = !m_radDays.Checked;
		}
	}
}
