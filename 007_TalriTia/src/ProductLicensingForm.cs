/*
 * Accepts a licence key. OK trims the key, rejects an empty one and hands the rest to
 * cfgdefs.ProcessKey. The dialog closes with OK only when ProcessKey returns 1; any other result
 * leaves it open for another try.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	/// <summary>
	/// Enters a licence key. OK hands the key to the licence check (cfgdefs.ProcessKey, which
	/// shows why a key is refused) and closes only when the key is accepted; DomLic tells
	/// whether the key needs a list of licensed domains.
	/// </summary>
	public class ProductLicensingForm : System.Windows.Forms.Form
	{
		private IniSection m_res = IniConfig.FormStrings["ProductLicensingForm"];
		private bool m_domlic = false;
		private Label m_lblLicenseKey;
		public TextBox m_txtLicenseKey;
		private Button m_btnOK;
		private Button m_btnCancel;

		public ProductLicensingForm()
		{
			InitializeComponent();
			Text = m_res["Title"].Value;
			ResourceHelpers.SetTextFromResource(m_res, Controls);
		}

		public bool DomLic
		{
			get { return m_domlic; }
		}

		private void InitializeComponent()
		{
			m_lblLicenseKey = new Label();
			m_txtLicenseKey = new TextBox();
			m_btnOK = new Button();
			m_btnCancel = new Button();
			SuspendLayout();
			m_lblLicenseKey.Name = "m_lblLicenseKey";
			m_lblLicenseKey.SetBounds(12, 12, 400, 20);
			m_txtLicenseKey.Name = "m_txtLicenseKey";
			m_txtLicenseKey.SetBounds(12, 36, 400, 20);
			m_btnOK.Name = "m_btnOK";
			m_btnOK.SetBounds(256, 70, 75, 23);
			m_btnOK.Click += new EventHandler(m_btnOK_Click);
			m_btnCancel.Name = "m_btnCancel";
			m_btnCancel.DialogResult = DialogResult.Cancel;
			m_btnCancel.SetBounds(337, 70, 75, 23);
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			ClientSize = new Size(424, 105);
			Controls.AddRange(new Control[] { m_lblLicenseKey, m_txtLicenseKey, m_btnOK, m_btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ProductLicensingForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			// The trimmed text is written back into the public box, so a caller reading it
			// afterwards gets the key without surrounding spaces.
			m_txtLicenseKey.Text = m_txtLicenseKey.Text.Trim();
			if (m_txtLicenseKey.Text.Length == 0)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorKeyEmpty"].Value);
				return;
			}
			// A 512-character buffer is handed to ProcessKey. Its contents are not read by this
			// form.
			StringBuilder sbupg = new StringBuilder(512);
			// DomLic reports whatever this call set, including on a refused key.
			if (configtypes.cfgdefs.ProcessKey(m_txtLicenseKey.Text, sbupg, out m_domlic) != 1)
				return;
			DialogResult = DialogResult.OK;
		}
	}
}
