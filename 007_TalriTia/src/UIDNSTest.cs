/*
 * Checks a list of IP addresses one at a time and writes each outcome into a list box. Load wraps
 * each uint in a CWdbIP row and starts a timer with a 2-second interval. Each tick tests the row
 * at m_iPos and replaces it with a status string. The timer stops on the first tick after the last
 * row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
//
using WDBUIHlps.Controls;
using WDBUIHlps.Data;
using WDBUIHlps.UI.Helpers;

namespace TalriTia
{
	public class UIDNSTest : Form
	{
		private IniSection m_res = null;
		private ICollection<uint> m_ipList;
		/// <summary>
		/// Index of the next row to test; it advances by one on each tick.
		/// </summary>
		int m_iPos = 0;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.ListBox m_listRes;

		public IniSection Res
		{
			get
			{
				if (m_res == null) { m_res = IniConfig.FormStrings["UIDNSTest"]; }
				return m_res;
			}
		}

		/// <summary>
		/// This WinForms timer raises Tick on the UI thread, so the list can be changed directly;
		/// it is not in components, so Dispose stops and frees it itself.
		/// </summary>
		private System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer();
		public UIDNSTest(ICollection<uint> ipList)
		{
			InitializeComponent();
			m_ipList = ipList;
		}

		private void UIDNSTest_Load(object sender, System.EventArgs e)
		{
			//
			// the titles
			//
			Text = Res["Title"].Value;
			ResourceHelpers.SetTextFromResource(Res, Controls);

			foreach (uint ip in m_ipList)
			{
				m_listRes.Items.Add(new CWdbIP(ip, uint.MaxValue, wdbnet20.WDBIPPair.WDBIPPAIR_MATCH));
			}

			m_Timer.Interval = 2000;
			m_Timer.Tick += new EventHandler(MyTimer_Tick);
			m_Timer.Start();
		}

		private void  MyTimer_Tick(object sender, System.EventArgs e)
		{
		    if (m_iPos < m_listRes.Items.Count) 
			{
                // Rows that have already been replaced by strings fail this type check, so only
                // untested CWdbIP rows are queried.
                if (m_listRes.Items[m_iPos].GetType() == typeof(CWdbIP))
	            {
		            CWdbIP p1 = (CWdbIP)m_listRes.Items[m_iPos];
					uint n = CWdbIP.IP2NET(p1.IP1);
					// The IP is converted with IP2NET first; a zero return counts as a working
					// connection.
					if (peltatix.wdbdefs.HrTestDNS(n) == 0)
                    {
                        m_listRes.Items[m_iPos] = string.Format("{0,-15} ...connection OK", m_listRes.Items[m_iPos].ToString());
                    }
					else
                    {
                        m_listRes.Items[m_iPos] = string.Format("{0,-15} ...connection FAILED", m_listRes.Items[m_iPos].ToString());
                    }
				}
				m_iPos++;
		    }
			else
			{
				// With an empty list, the first tick lands here.
				m_Timer.Stop();
			}
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closes at once, even while rows are still waiting to be tested.
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Timer.Stop();
				m_Timer.Dispose();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_listRes = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(260, 217);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.TabIndex = 15;
			this.m_btnCancel.Text = "btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_listRes
			// 
			this.m_listRes.Enabled = false;
			this.m_listRes.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.m_listRes.FormattingEnabled = true;
			this.m_listRes.ItemHeight = 14;
			this.m_listRes.Location = new System.Drawing.Point(12, 12);
			this.m_listRes.Name = "m_listRes";
			this.m_listRes.Size = new System.Drawing.Size(323, 186);
			this.m_listRes.TabIndex = 16;
			// 
			// UIDNSTest
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(347, 252);
			this.Controls.Add(this.m_listRes);
			this.Controls.Add(this.m_btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UIDNSTest";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UIDNSTest";
			this.Load += new System.EventHandler(this.UIDNSTest_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
