/*
 * Registers this machine with a SQL Server quarantine database, or removes that registration. The
 * constructor fills the fields through Get, and the stored handle decides two things: which of the
 * Register and Unregister buttons is shown, and whether the server and database can be edited.
 * Register opens a connection with the entered values, looks up or creates a server entry named
 * after this machine, and only after getting a non-negative id writes the settings through Set.
 * Unregister removes the stored id from the database and then sets it back to -1. If either step
 * throws, an error is shown and the configuration is left as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using wdbnet20;
using FenraLor;
using peltatix;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	/// <summary>
	/// Registers this server with the quarantine database, or removes its registration. The
	/// server id that the database gives is kept as DBIDs.QDB_RegHandle (-1: not registered),
	/// with the SQL server and database names, in the main configuration.
	/// </summary>
	public class DBRegistrationForm : System.Windows.Forms.Form
	{
		private IniSection m_res = IniConfig.FormStrings["DBRegistrationForm"];
		private Label m_lblSQLServer;
		private TextBox m_txtSQLServer;
		private Label m_lblSQLDatabase;
		private TextBox m_txtSQLDatabase;
		private CheckBox m_chkWinAuth;
		private Label m_lblUser;
		private TextBox m_txtUser;
		private Label m_lblPassword;
		private TextBox m_txtPassword;
		private Button m_btnRegister;
		private Button m_btnUnRegister;
		private Button m_btnCancel;

		public DBRegistrationForm()
		{
			InitializeComponent();
			Text = m_res["Title"].Value;
			ResourceHelpers.SetTextFromResource(m_res, Controls);
			m_txtSQLServer.Text = (string)Get(DBIDs.SQL_Server);
			m_txtSQLDatabase.Text = (string)Get(DBIDs.SQL_Database);
			m_chkWinAuth.Checked = (bool)Get(WDBID.WDBFLD_QDB_WINSEC_ID);
			// The registration state is read only here. Each button closes the dialog when it
			// succeeds, so the form never needs to switch between the two states while it is open.
			bool bregistered = (int)Get(DBIDs.QDB_RegHandle) != -1;
			m_txtSQLServer.ReadOnly = m_txtSQLDatabase.ReadOnly = bregistered;
			m_btnRegister.Visible = !bregistered;
			m_btnUnRegister.Visible = bregistered;
			// Setting Checked above raises CheckedChanged only when the value changes, so this
			// direct call brings the login fields in line with the stored flag in every case.
			m_chkWinAuth_CheckedChanged(null, null);
		}

		// Each quarantine setting is a record of its own, typed by its field id (see DBIDs), as the
		// quarantine page reads it; the start-up checks read them all, and the registration handle,
		// from the main configuration record, so Set writes them there too.
		private static WDBRecClass Rec(WDBID id)
		{
			// QDB_RegHandle is kept in the main quarantine control record, and every other id
			// selects a record of its own.
			return DBMan.MainCfg[id == DBIDs.QDB_RegHandle ? WDBID.WDBIDTUNEMAINQRTNCTL : id];
		}

		private static object Get(WDBID id)
		{
			return Rec(id).get_PropDat(id);
		}

		private static void Set(WDBID id, object val)
		{
			Rec(id).set_PropDat(id, val);
			// Every value is also copied into the control record. For QDB_RegHandle both writes go
			// to the same record.
			DBMan.MainCfg[WDBID.WDBIDTUNEMAINQRTNCTL].set_PropDat(id, val);
		}

		private void InitializeComponent()
		{
			m_lblSQLServer = new Label();
			m_txtSQLServer = new TextBox();
			m_lblSQLDatabase = new Label();
			m_txtSQLDatabase = new TextBox();
			m_chkWinAuth = new CheckBox();
			m_lblUser = new Label();
			m_txtUser = new TextBox();
			m_lblPassword = new Label();
			m_txtPassword = new TextBox();
			m_btnRegister = new Button();
			m_btnUnRegister = new Button();
			m_btnCancel = new Button();
			SuspendLayout();
			m_lblSQLServer.Name = "m_lblSQLServer";
			m_lblSQLServer.SetBounds(12, 15, 120, 20);
			m_txtSQLServer.Name = "m_txtSQLServer";
			m_txtSQLServer.SetBounds(140, 12, 220, 20);
			m_lblSQLDatabase.Name = "m_lblSQLDatabase";
			m_lblSQLDatabase.SetBounds(12, 41, 120, 20);
			m_txtSQLDatabase.Name = "m_txtSQLDatabase";
			m_txtSQLDatabase.SetBounds(140, 38, 220, 20);
			m_chkWinAuth.Name = "m_chkWinAuth";
			m_chkWinAuth.SetBounds(140, 64, 220, 20);
			m_chkWinAuth.CheckedChanged += new EventHandler(m_chkWinAuth_CheckedChanged);
			m_lblUser.Name = "m_lblUser";
			m_lblUser.SetBounds(12, 93, 120, 20);
			m_txtUser.Name = "m_txtUser";
			m_txtUser.SetBounds(140, 90, 220, 20);
			m_lblPassword.Name = "m_lblPassword";
			m_lblPassword.SetBounds(12, 119, 120, 20);
			m_txtPassword.Name = "m_txtPassword";
			m_txtPassword.UseSystemPasswordChar = true;
			m_txtPassword.SetBounds(140, 116, 220, 20);
			m_btnRegister.Name = "m_btnRegister";
			m_btnRegister.SetBounds(204, 152, 75, 23);
			m_btnRegister.Click += new EventHandler(m_btnRegister_Click);
			m_btnUnRegister.Name = "m_btnUnRegister";
			m_btnUnRegister.SetBounds(204, 152, 75, 23);
			m_btnUnRegister.Click += new EventHandler(m_btnUnRegister_Click);
			m_btnCancel.Name = "m_btnCancel";
			m_btnCancel.DialogResult = DialogResult.Cancel;
			m_btnCancel.SetBounds(285, 152, 75, 23);
			CancelButton = m_btnCancel;
			ClientSize = new Size(372, 187);
			Controls.AddRange(new Control[] { m_lblSQLServer, m_txtSQLServer, m_lblSQLDatabase, m_txtSQLDatabase, m_chkWinAuth,
				m_lblUser, m_txtUser, m_lblPassword, m_txtPassword, m_btnRegister, m_btnUnRegister, m_btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DBRegistrationForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		private void m_chkWinAuth_CheckedChanged(object sender, EventArgs e)
		{
			// Only the enabled state changes. Connect still passes the text of both boxes when
			// Windows authentication is ticked.
			m_txtUser.Enabled = m_txtPassword.Enabled = !m_chkWinAuth.Checked;
		}

		private SrvQuar Connect()
		{
			SrvQuar q = new SrvQuar();
			// The server and database names are trimmed, but the user and password are passed
			// exactly as typed.
			q.Init((int)QDBTyp.QDB_HOME_QTYP_MSQL, m_txtSQLServer.Text.Trim(), m_txtSQLDatabase.Text.Trim(),
				m_txtUser.Text, m_txtPassword.Text, m_chkWinAuth.Checked, false);
			return q;
		}

		private void m_btnRegister_Click(object sender, EventArgs e)
		{
			if (m_txtSQLServer.Text.Trim().Length == 0 || m_txtSQLDatabase.Text.Trim().Length == 0)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorServerEmpty"].Value);
				return;
			}
			int id;
			try
			{
				SrvQuar q = Connect();
				// A negative id means there is no entry for this machine name. An existing entry
				// is reused, so registering again from the same machine gives back the same id.
				id = q.GetServer(Environment.MachineName, false);
				// the server is entered with this program's version, 8.0 (012's QConst.IMFTUNEV8_MAJOR);
				// a version of 0 reads as a deleted server
				if (id < 0)
					id = q.CreateServer(Environment.MachineName, "", 8, 0);
				q.Close();
			}
			catch (Exception ex)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorRegister"].Value + "\n\n" + ex.Message);
				return;
			}
			// CreateServer can also return a negative id. That case is reported without any
			// exception text.
			if (id < 0)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorRegister"].Value);
				return;
			}
			Set(DBIDs.SQL_Server, m_txtSQLServer.Text.Trim());
			Set(DBIDs.SQL_Database, m_txtSQLDatabase.Text.Trim());
			Set(WDBID.QTNSAV_TYP_PROVIDER, QDBTyp.QDB_HOME_QTYP_MSQL);
			Set(WDBID.WDBFLD_QDB_WINSEC_ID, m_chkWinAuth.Checked);
			// The handle is written last. It is the value the constructor checks the next time the
			// dialog opens.
			Set(DBIDs.QDB_RegHandle, id);
			// the SQL login that the start-up checks and the users page read
			if (!m_chkWinAuth.Checked)
				wdbdefs.WriteSrvCred(m_txtUser.Text, m_txtPassword.Text);
			MainForm.Modified();
			DialogResult = DialogResult.OK;
		}

		private void m_btnUnRegister_Click(object sender, EventArgs e)
		{
			try
			{
				SrvQuar q = Connect();
				// The id comes from the configuration, not from a text box. The server and
				// database fields were filled from the stored values and are read-only while the
				// machine is registered.
				q.RemoveServer((int)Get(DBIDs.QDB_RegHandle), true, false);
				q.Close();
			}
			catch (Exception ex)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorUnregister"].Value + "\n\n" + ex.Message);
				return;
			}
			// The handle is reset only after the database removal succeeded. On failure the form
			// returns early and the machine stays registered.
			Set(DBIDs.QDB_RegHandle, -1);
			MainForm.Modified();
			DialogResult = DialogResult.OK;
		}
	}
}
