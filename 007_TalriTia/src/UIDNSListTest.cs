/*
 * Runs a test query against one DNS block-list zone and shows the outcome in a small dialog. The
 * constructor stores the list type and a normalized zone name. The Load handler fills in the
 * localized texts and a sample query. The Test button checks the input, sends an IP or URI query
 * through wdbdefs, then sorts the result into error, warning or plain info messages. An IP query
 * works only when m_iphandler was created, which the constructor does just for IP lists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
//
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

using wdbdefs = peltatix.wdbdefs;

namespace TalriTia
{
	/// <summary>
	/// Pairs a display string with a WDBDnsMatch value; ToString returns the display text, so a
	/// list or combo box holding these shows that text.
	/// </summary>
	public class CDNSMatchType
	{
		private string m_sdisplay;
		private wdbnet20.WDBDnsMatch m_mtype;

		public CDNSMatchType(string sdisplay, wdbnet20.WDBDnsMatch mtype)
		{
			m_sdisplay = sdisplay;
			m_mtype = mtype;
		}
		public string Display
		{
			get { return m_sdisplay; }
		}
		public wdbnet20.WDBDnsMatch DnsMatchType
		{
			get { return m_mtype; }
		}
		public override string ToString()
		{
			return m_sdisplay;
		}
	}
	#region "UIDNSListTest"
	public class UIDNSListTest : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label m_lblDescr;
		private System.Windows.Forms.Label m_lblQuery;
		private System.Windows.Forms.TextBox m_txtQuery;
		private System.Windows.Forms.Button m_btnTest;
		private System.Windows.Forms.Button m_btnCancel;

		/// <summary>
		/// Created only for DnsListTypes.IPs lists and otherwise stays null, so every use of it has
		/// to check the list type first.
		/// </summary>
		private IPTextBoxHandler m_iphandler = null;
		private DnsListTypes m_lt;
		private string m_sProvZone;

		#region "HELPERS"
		private DnsListTypes DnsListType
		{
			get { return m_lt; }
		}
		private string ProvZone
		{
			get { return m_sProvZone; }
		}

		private IniSection m_res = null;
		/// <summary>
		/// Loads the form's string section on first access and caches it for later calls.
		/// </summary>
		private IniSection Res
		{
			get
			{
				if (m_res == null) { m_res = IniConfig.FormStrings["UIDNSListTest"]; }
				return m_res;
			}
		}
		#endregion

		public UIDNSListTest(DnsListTypes lt, string sProvZone)
		{
			m_lt = lt;
			// The zone is trimmed and lower-cased once here, so the suffix checks on load and
			// every query use the same form; a null zone throws at this point.
			m_sProvZone = sProvZone.Trim().ToLowerInvariant();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (DnsListType == DnsListTypes.IPs)
			{
				m_iphandler = new IPTextBoxHandler(m_txtQuery);
			}
		}

		private void UIDNSListTest_Load(object sender, System.EventArgs e)
		{
			//
			// the titles
			//
			Text = Res["Title"].Value;
			ResourceHelpers.SetTextFromResource(Res, Controls);
			// The description and query labels take IP or URI resource keys depending on the list
			// type.
			m_lblDescr.Text = Res[DnsListType == DnsListTypes.IPs ? "lblDescrIP" : "lblDescrURI"].Value;
			m_lblQuery.Text = Res[DnsListType == DnsListTypes.IPs ? "lblQueryIP" : "lblQueryURI"].Value;
			if (DnsListType == DnsListTypes.IPs)
			{
				m_txtQuery.Text = "127.0.0.2";
			}
			else
			{
				// For URI lists, the sample query depends on the zone's suffix; a zone matching
				// none of the suffixes leaves the box empty.
				if (m_sProvZone.EndsWith(".spamhaus.org", StringComparison.InvariantCultureIgnoreCase))
				{
					m_txtQuery.Text = "dbltest.com";
				}
				else if (m_sProvZone.EndsWith(".surbl.org", StringComparison.InvariantCultureIgnoreCase))
				{
					m_txtQuery.Text = "surbl-org-permanent-test-point.com";
				}
				else if (m_sProvZone.EndsWith(".rbl.jp", StringComparison.InvariantCultureIgnoreCase))
				{
					m_txtQuery.Text = "we-wish-nobody-register-this-domain.co.jp";
				}
				else if (m_sProvZone.EndsWith(".spameatingmonkey.net", StringComparison.InvariantCultureIgnoreCase))
				{
					m_txtQuery.Text = "_DNSBL_.test";
				}
			}
		}

		private void m_btnTest_Click(object sender, System.EventArgs e)
		{
			uint hr = 0;
			uint nMatch = 0;
			string sMatchMessage = "";
			uint hrProv = 0;
			uint r = 0;
			string sResultMessage = "";

			// Prepare the query
			if (DnsListType == DnsListTypes.IPs)
			{
				// A null IP means the text did not give a usable address, so the query is never
				// sent.
				if (m_iphandler.IP == null)
				{
					MsgBoxHlps.MsgBoxError(Res["errorIPAddress"].Value);
					m_txtQuery.Focus();
					return;
				}
				Cursor.Current = Cursors.WaitCursor;
				// The address goes through IP2NET before the call; nMatch and sMatchMessage are
				// filled by reference.
				hr = wdbdefs.HrTestDNS_IPList(ProvZone, CWdbIP.IP2NET(m_iphandler.IP), ref nMatch, ref sMatchMessage);
				Cursor.Current = Cursors.Default;
			}
			else
			{
				if (m_txtQuery.Text.Trim().Length == 0)
				{
					MsgBoxHlps.MsgBoxError(Res["errorURI"].Value);
					m_txtQuery.Focus();
					return;
				}
				string s = m_txtQuery.Text;
				// ValidateTextData may rewrite s, and the rewritten value is put back so the query
				// uses it. On failure only focus is restored, because no message is shown here.
				if (!DBMan.ValidateTextData("::DBLURI::", ref s))
				{
					m_txtQuery.Focus();
					return;
				}
				else
				{
					m_txtQuery.Text = s;
				}
				Cursor.Current = Cursors.WaitCursor;
				hr = wdbdefs.HrTestDNS_URIList(ProvZone, m_txtQuery.Text, ref nMatch, ref sMatchMessage);
				Cursor.Current = Cursors.Default;
			}

			// Process the result
			if (hr == 0)
			{
				if ((DnsListType == DnsListTypes.IPs) && (CWdbIP.IP2UINT(m_iphandler.IP) == 2130706434) && (nMatch == 6))
				{
					//127.0.0.2
					MsgBoxHlps.MsgBoxError(Res["error127002NotListed"].Value + Environment.NewLine + Environment.NewLine +
						Res["errorMalfunc"].Value);
				}
				else if ((DnsListType == DnsListTypes.IPs) && (CWdbIP.IP2UINT(m_iphandler.IP) == 2130706433) && (nMatch == 5))
				{
					MsgBoxHlps.MsgBoxError(Res["error127001Listed"].Value + Environment.NewLine + Environment.NewLine +
						Res["errorMalfunc"].Value);
				}
				else
				{
					//list provider test
					hrProv = wdbdefs.HrTestDNS_Provider(ProvZone, ref r, ref sResultMessage);
					// A failed provider test still shows the match result, with a DNS resolution
					// warning appended.
					if (hrProv != 0)
					{
						MsgBoxHlps.MsgBoxInfo(sMatchMessage + Environment.NewLine + Environment.NewLine +
							Res["wrnDNSResolve"].Value);
					}
					else
					{
						MsgBoxHlps.MsgBoxInfo(sMatchMessage);
					}
				}
			}
			else
			{
				// A nonzero query result shows the message returned by the query as an error.
				MsgBoxHlps.MsgBoxError(sMatchMessage);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_lblDescr = new System.Windows.Forms.Label();
			this.m_lblQuery = new System.Windows.Forms.Label();
			this.m_txtQuery = new System.Windows.Forms.TextBox();
			this.m_btnTest = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_lblDescr
			// 
			this.m_lblDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.m_lblDescr.Location = new System.Drawing.Point(14, 9);
			this.m_lblDescr.Name = "m_lblDescr";
			this.m_lblDescr.Size = new System.Drawing.Size(356, 96);
			this.m_lblDescr.TabIndex = 0;
			this.m_lblDescr.Text = "lblDescr";
			this.m_lblDescr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblQuery
			// 
			this.m_lblQuery.Location = new System.Drawing.Point(14, 119);
			this.m_lblQuery.Name = "m_lblQuery";
			this.m_lblQuery.Size = new System.Drawing.Size(356, 19);
			this.m_lblQuery.TabIndex = 1;
			this.m_lblQuery.Text = "lblQuery";
			this.m_lblQuery.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtQuery
			// 
			this.m_txtQuery.Location = new System.Drawing.Point(17, 141);
			this.m_txtQuery.Name = "m_txtQuery";
			this.m_txtQuery.Size = new System.Drawing.Size(353, 22);
			this.m_txtQuery.TabIndex = 2;
			// 
			// m_btnTest
			// 
			this.m_btnTest.Location = new System.Drawing.Point(204, 168);
			this.m_btnTest.Name = "m_btnTest";
			this.m_btnTest.Size = new System.Drawing.Size(80, 23);
			this.m_btnTest.TabIndex = 3;
			this.m_btnTest.Text = "btnTest";
			this.m_btnTest.UseVisualStyleBackColor = true;
			this.m_btnTest.Click += new System.EventHandler(this.m_btnTest_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(290, 168);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(80, 23);
			this.m_btnCancel.TabIndex = 4;
			this.m_btnCancel.Text = "btnCancel";
			// 
			// UIDNSListTest
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(382, 203);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnTest);
			this.Controls.Add(this.m_txtQuery);
			this.Controls.Add(this.m_lblQuery);
			this.Controls.Add(this.m_lblDescr);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UIDNSListTest";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UIDNSListTest";
			this.Load += new System.EventHandler(this.UIDNSListTest_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
	#endregion
}
