/*
 * Edits one IP entry as text. Setting AddressEntry formats an existing entry into the text box. OK
 * validates the text and replaces the entry with a new CWdbIP built from the packed value that
 * validation returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using wdbnet20;
using peltatix;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	/// <summary>
	/// One IP entry of an accept or block list: an address, a network ("address/mask" or
	/// "address/bits") or a range ("first-last"). AddressEntry holds the entry in and out.
	/// </summary>
	public class IPEditForm : System.Windows.Forms.Form
	{
		private IniSection m_res = IniConfig.FormStrings["IPEditForm"];
		private CWdbIP m_entry = null;
		private Label m_lblAddress;
		private TextBox m_txtAddress;
		private Button m_btnOK;
		private Button m_btnCancel;

		public IPEditForm()
		{
			InitializeComponent();
			Text = m_res["Title"].Value;
			ResourceHelpers.SetTextFromResource(m_res, Controls);
		}

		public CWdbIP AddressEntry
		{
			get { return m_entry; }
			set
			{
				m_entry = value;
				// A null entry, or one with no first address, shows an empty box.
				if (value == null || value.IP1 == null)
					m_txtAddress.Text = "";
				else if (value.PType == WDBIPPair.IPPR_IPADDRRANGE)
					m_txtAddress.Text = value.IP1.Equals(value.IP2) ? value.IP1.ToString() : value.IP1 + "-" + value.IP2;
				else
					m_txtAddress.Text = value.IP2.ToString() == "255.255.255.255" ? value.IP1.ToString() : value.IP1 + "/" + value.IP2;
			}
		}

		private void InitializeComponent()
		{
			m_lblAddress = new Label();
			m_txtAddress = new TextBox();
			m_btnOK = new Button();
			m_btnCancel = new Button();
			SuspendLayout();
			m_lblAddress.Name = "m_lblAddress";
			m_lblAddress.SetBounds(12, 12, 330, 32);
			m_txtAddress.Name = "m_txtAddress";
			m_txtAddress.SetBounds(12, 48, 330, 20);
			m_btnOK.Name = "m_btnOK";
			m_btnOK.SetBounds(186, 80, 75, 23);
			m_btnOK.Click += new EventHandler(m_btnOK_Click);
			m_btnCancel.Name = "m_btnCancel";
			m_btnCancel.DialogResult = DialogResult.Cancel;
			m_btnCancel.SetBounds(267, 80, 75, 23);
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			ClientSize = new Size(354, 115);
			Controls.AddRange(new Control[] { m_lblAddress, m_txtAddress, m_btnOK, m_btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "IPEditForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			// Any hyphen in the text selects range validation. Everything else is validated as an
			// address or a network.
			bool brange = m_txtAddress.Text.Contains("-");
			string snorm = "";
			ulong ucomp = 0;
			// A non-zero result means the text is invalid and the dialog stays open. On success
			// ucomp holds the packed value from which the entry is built.
			if (wdbdefs.ValidateGeneral(brange ? WDBValidType.IpRange : WDBValidType.WV_IP, m_txtAddress.Text, ref snorm, 1, ref ucomp) != 0)
			{
				MsgBoxHlps.MsgBoxError(m_res["errorAddress"].Value);
				m_txtAddress.Focus();
				return;
			}
			// A new object is created, so the entry passed in through AddressEntry is never
			// changed in place.
			m_entry = new CWdbIP(ucomp, brange ? WDBIPPair.IPPR_IPADDRRANGE : WDBIPPair.IPPR_IPADDR);
			DialogResult = DialogResult.OK;
		}
	}
}
