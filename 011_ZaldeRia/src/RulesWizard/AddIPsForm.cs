/*
 * A modal dialog where the user builds a list of IP entries, either as address/mask pairs or as
 * start/end ranges, and gets them back as packed 64-bit values. The caller can seed the list and
 * mode with LoadIPData before showing the form; Load then sets the radio buttons and labels from
 * that mode. Add checks the two text boxes and puts a new entry at the top of the list. Switching
 * the mode rewrites every listed entry into the other format. OK copies the list into m_ipList,
 * which IPListData and IPPairType hand back to the caller.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ZaldeRia.Controls;
using WDBUIHlps.Controls;
using WDBUIHlps.UI.Helpers;

namespace ZaldeRia.RulesWizard
{
	/// <summary>
	/// Holds the dialog's entry mode in m_pType; every handler reads it to decide how to check,
	/// label and convert entries.
	/// </summary>
	public class AddIPsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button AddBtn;
		private System.Windows.Forms.Label m_lblIPAddress;
		private System.Windows.Forms.Button RemoveBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.TextBox m_txtIPAddress;
		private System.Windows.Forms.TextBox m_txtSubnet;
		private System.Windows.Forms.ListBox m_listAddress;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stored by the constructor but not read anywhere in this class.
		/// </summary>
		private ClickListItemData m_clid;
		private System.Windows.Forms.Label m_lblSubnet;
		private System.Windows.Forms.Label lblIPType;
		private System.Windows.Forms.RadioButton m_radRange;
		private System.Windows.Forms.RadioButton m_radSubnet;

		private const string LABEL_SUBNET_IP1="IP A&ddress:";
		private const string LABEL_SUBNET_IP2="Subnet &mask:";
		private const string LABEL_RANGE_IP1="IP Range &Start:";
		private const string LABEL_RANGE_IP2="IP Range &End:";

		private IPTextBoxHandler m_ipTextHandler;
		private IPTextBoxHandler m_subnetTextHandler;
		/// <summary>
		/// Stays null until OK succeeds with at least one entry, so IPListData is null after a
		/// cancel.
		/// </summary>
		private ulong[] m_ipList;
		/// <summary>
		/// Starts in subnet mode; LoadIPData or a mode switch are the only places that change it.
		/// </summary>
		wdbnet20.WDBIPPair m_pType = wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET;
		public AddIPsForm(ClickListItemData clid)
		{
			m_clid=clid;
			InitializeComponent();
			// The handlers wrap the text boxes, so they can only be built after
			// InitializeComponent has created those boxes.
			m_ipTextHandler=new IPTextBoxHandler(m_txtIPAddress);
			m_subnetTextHandler=new IPTextBoxHandler(m_txtSubnet);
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

		private void InitializeComponent()
		{
			this.m_listAddress = new System.Windows.Forms.ListBox();
			this.AddBtn = new System.Windows.Forms.Button();
			this.m_lblIPAddress = new System.Windows.Forms.Label();
			this.RemoveBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.m_txtIPAddress = new System.Windows.Forms.TextBox();
			this.m_txtSubnet = new System.Windows.Forms.TextBox();
			this.m_lblSubnet = new System.Windows.Forms.Label();
			this.lblIPType = new System.Windows.Forms.Label();
			this.m_radRange = new System.Windows.Forms.RadioButton();
			this.m_radSubnet = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// m_listAddress
			// 
			this.m_listAddress.Location = new System.Drawing.Point(12, 110);
			this.m_listAddress.Name = "m_listAddress";
			this.m_listAddress.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_listAddress.Size = new System.Drawing.Size(280, 147);
			this.m_listAddress.TabIndex = 5;
			this.m_listAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AddressList_KeyDown);
			// 
			// AddBtn
			// 
			this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddBtn.Location = new System.Drawing.Point(300, 80);
			this.AddBtn.Name = "AddBtn";
			this.AddBtn.Size = new System.Drawing.Size(90, 24);
			this.AddBtn.TabIndex = 3;
			this.AddBtn.Text = "&Add";
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// m_lblIPAddress
			// 
			this.m_lblIPAddress.Location = new System.Drawing.Point(12, 64);
			this.m_lblIPAddress.Name = "m_lblIPAddress";
			this.m_lblIPAddress.Size = new System.Drawing.Size(136, 14);
			this.m_lblIPAddress.TabIndex = 0;
			this.m_lblIPAddress.Text = LABEL_SUBNET_IP1;
			// 
			// RemoveBtn
			// 
			this.RemoveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RemoveBtn.Location = new System.Drawing.Point(300, 110);
			this.RemoveBtn.Name = "RemoveBtn";
			this.RemoveBtn.Size = new System.Drawing.Size(90, 24);
			this.RemoveBtn.TabIndex = 6;
			this.RemoveBtn.Text = "&Remove";
			this.RemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(298, 267);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(90, 24);
			this.CancelBtn.TabIndex = 8;
			this.CancelBtn.Text = "&Cancel";
			// 
			// OKBtn
			// 
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(202, 267);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(90, 24);
			this.OKBtn.TabIndex = 7;
			this.OKBtn.Text = "&OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// m_txtIPAddress
			// 
			this.m_txtIPAddress.Location = new System.Drawing.Point(12, 80);
			this.m_txtIPAddress.Name = "m_txtIPAddress";
			this.m_txtIPAddress.Size = new System.Drawing.Size(136, 20);
			this.m_txtIPAddress.TabIndex = 1;
			// 
			// m_txtSubnet
			// 
			this.m_txtSubnet.Location = new System.Drawing.Point(156, 80);
			this.m_txtSubnet.Name = "m_txtSubnet";
			this.m_txtSubnet.Size = new System.Drawing.Size(136, 20);
			this.m_txtSubnet.TabIndex = 2;
			this.m_txtSubnet.Text = "255.255.255.255";
			// 
			// m_lblSubnet
			// 
			this.m_lblSubnet.Location = new System.Drawing.Point(156, 64);
			this.m_lblSubnet.Name = "m_lblSubnet";
			this.m_lblSubnet.Size = new System.Drawing.Size(136, 14);
			this.m_lblSubnet.TabIndex = 9;
			this.m_lblSubnet.Text = LABEL_SUBNET_IP2;
			// 
			// lblIPType
			// 
			this.lblIPType.Location = new System.Drawing.Point(12, 14);
			this.lblIPType.Name = "lblIPType";
			this.lblIPType.Size = new System.Drawing.Size(136, 14);
			this.lblIPType.TabIndex = 10;
			this.lblIPType.Text = "Specify IPs using:";
			// 
			// m_radRange
			// 
			this.m_radRange.AutoSize = true;
			this.m_radRange.Location = new System.Drawing.Point(185, 35);
			this.m_radRange.Name = "m_radRange";
			this.m_radRange.Size = new System.Drawing.Size(75, 17);
			this.m_radRange.TabIndex = 11;
			this.m_radRange.Text = "IP &Ranges";
			this.m_radRange.UseVisualStyleBackColor = true;
			this.m_radRange.CheckedChanged += new System.EventHandler(this.m_radRange_CheckedChanged);
			// 
			// m_radSubnet
			// 
			this.m_radSubnet.AutoSize = true;
			this.m_radSubnet.Checked = true;
			this.m_radSubnet.Location = new System.Drawing.Point(47, 35);
			this.m_radSubnet.Name = "m_radSubnet";
			this.m_radSubnet.Size = new System.Drawing.Size(84, 17);
			this.m_radSubnet.TabIndex = 12;
			this.m_radSubnet.TabStop = true;
			this.m_radSubnet.Text = "&IPs/Subnets";
			this.m_radSubnet.UseVisualStyleBackColor = true;
			this.m_radSubnet.CheckedChanged += new System.EventHandler(this.m_radSubnet_CheckedChanged);
			// 
			// AddIPsForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(400, 303);
			this.Controls.Add(this.m_radSubnet);
			this.Controls.Add(this.m_radRange);
			this.Controls.Add(this.lblIPType);
			this.Controls.Add(this.m_lblSubnet);
			this.Controls.Add(this.m_txtSubnet);
			this.Controls.Add(this.m_listAddress);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.m_lblIPAddress);
			this.Controls.Add(this.m_txtIPAddress);
			this.Controls.Add(this.RemoveBtn);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddIPsForm";
			this.ShowInTaskbar = false;
			this.Text = "IPs";
			this.Load += new System.EventHandler(this.AddIPsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void AddIPsForm_Load(object sender, System.EventArgs e)
		{
			CenterToParent();
			if(m_pType==wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET)
			{
				m_radSubnet.Checked=true;
				m_lblIPAddress.Text=LABEL_SUBNET_IP1;
				m_lblSubnet.Text=LABEL_SUBNET_IP2;
				m_txtSubnet.Text="255.255.255.255";

			}
			else
			{
				m_radRange.Checked=true;
				m_lblIPAddress.Text=LABEL_RANGE_IP1;
				m_lblSubnet.Text=LABEL_RANGE_IP2;
				m_txtSubnet.Text="";
			}
		}

		private void AddBtn_Click(object sender, System.EventArgs e)
		{
			if (m_ipTextHandler.IP==null)
			{
				MsgBoxHlps.MsgBoxError("Please specify a valid IP address.");
				m_txtIPAddress.Focus();
				return;
			}
			if (m_subnetTextHandler.IP==null)
			{
				if (m_pType==wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET)
				{
					MsgBoxHlps.MsgBoxError("Please specify a valid Subnet mask.");
				}
				else
				{
					MsgBoxHlps.MsgBoxError("Please specify a valid IP address.");
				}
				m_txtSubnet.Focus();
				return;
			}
			// Only ranges are checked for order; start equal to end is allowed and gives a
			// one-address range.
			if (m_pType==wdbnet20.WDBIPPair.WDB_IP_PAIR_RANGE && CWdbIP.IP2UINT(m_ipTextHandler.IP)>CWdbIP.IP2UINT(m_subnetTextHandler.IP))
			{
				MsgBoxHlps.MsgBoxError("Invalid IP range. The IP range end cannot be smaller than the IP range start.");
				m_txtSubnet.Focus();
				return;
			}

			// Inserting at index 0 puts the newest entry first, and that order is what OK copies
			// into m_ipList.
			m_listAddress.Items.Insert(0,new CWdbIP(m_ipTextHandler.IP,m_subnetTextHandler.IP,m_pType));

			m_txtSubnet.Text=m_pType==wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET?"255.255.255.255":string.Empty;

			m_txtIPAddress.Text=string.Empty;
			m_txtIPAddress.Focus();
		}

		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			//Make sure that we have nothing pending
			if (m_txtIPAddress.Focused && m_txtIPAddress.Text.Trim()!=string.Empty || m_txtSubnet.Focused)
			{
				AddBtn_Click(sender, e);
				return;
			}

			//Finalize the dude..
			int c=m_listAddress.Items.Count;
			// An empty list keeps the dialog open and leaves m_ipList unchanged.
			if (c<=0)
			{
				MsgBoxHlps.MsgBoxError("Please add some entries in the list.");
				return;
			}

			m_ipList=new ulong[c];

			for(int x=0; x<c ; x++)
			{
				m_ipList[x]= ((CWdbIP)m_listAddress.Items[x]).IPComposite;
			}
			
			//All done here..
			DialogResult=DialogResult.OK;
			//IMPORTANT: do not replace the form modality here, the bug should be
			//fixed for the next framework release, use Modal.
			if (Modal)
			{
				// A modal dialog is only hidden, so the caller can still read IPListData after
				// ShowDialog returns.
				Hide();
			}
			else
			{
				Close();
			}
		}

		private void AddressList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==Keys.Delete)
			{
				RemoveBtn_Click(sender, e);
				e.Handled=true;
			}
		}

		private void RemoveBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				int iidx=0;
				int c;

				// Removing from the highest selected index down keeps the lower indices valid.
				// iidx ends as the lowest removed index, or 0 when nothing was selected.
				for (int x=m_listAddress.SelectedIndices.Count-1; x>=0; x--)
				{
					iidx=m_listAddress.SelectedIndices[x];
					m_listAddress.Items.RemoveAt(iidx);
				}

				//Select the automatically selected item..
				c=m_listAddress.Items.Count-1;
				if (c>=0)
				{
					// Moves the selection to the item that took the removed one's place, or to the
					// last item. Example: five items, removing indices 3 and 4 leaves iidx=3 and
					// c=2, so index 2 is selected.
					if (iidx>=c)
					{
						iidx=c;
					}
					m_listAddress.SelectedIndex=iidx;
				}
			
			}
			finally
			{
				m_listAddress.Focus();
			}
		}

		/// <summary>
		/// Both radio buttons route here and the code reads their Checked state, not the sender.
		/// When m_pType already matches, only the labels are set, so a repeat or reentrant call
		/// changes nothing.
		/// </summary>
		private void m_radSubnet_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_radSubnet.Checked)
			{
				m_lblIPAddress.Text=LABEL_SUBNET_IP1;
				m_lblSubnet.Text=LABEL_SUBNET_IP2;

				if (m_pType!=wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET)
				{
					//Ranges are being converted to subnet, we can reload the IPs so there are more and display a warning message..
					if (m_listAddress.Items.Count==0 || MsgBoxHlps.MsgBoxQuestionWarning("This will cause all listed IP Ranges to be converted to the IP/Subnet format. Some ranges may create many entries to cover the complete range. Would you like to proceed?"))
					{
						m_pType=wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET;
						m_txtSubnet.Text="255.255.255.255";
						
						if (m_listAddress.Items.Count>0)
						{
							//Re-create the IPs..
							ulong[] ips=new ulong[m_listAddress.Items.Count];
							for (int x=0; x<m_listAddress.Items.Count; x++)
							{
								ips[x]=((CWdbIP)m_listAddress.Items[x]).IPComposite;
							}
							m_listAddress.Items.Clear();
							
							bool failed=false;
							foreach(ulong ip in ips)
							{
								ArrayList ipRange=new ArrayList();
								// The packed value is split with its low 32 bits as the first
								// argument and its high 32 bits as the second. One range can
								// become several subnet entries, all added in place of it.
								if (CIPConvert.Range2Subnet((uint)(ip & 0xFFFFFFFF), (uint)(ip>>32), ref ipRange))
								{
									foreach(ulong ipS in ipRange)
									{
										m_listAddress.Items.Add(new CWdbIP(ipS, wdbnet20.WDBIPPair.WDB_IP_PAIR_IP_SUBNET));
									}
								}
								else
								{
									// A failed range is dropped from the list; the message after
									// the loop covers all failures at once.
									failed=true;
								}
							}

							if (failed)
							{
								MsgBoxHlps.MsgBoxError("Errors were detected while converting some of the entries to the IP/Subnet format. Please review the list for any IPs you may want to add.");
							}
						}
					}
					else
					{
						m_lblIPAddress.Text=LABEL_RANGE_IP1;
						m_lblSubnet.Text=LABEL_RANGE_IP2;
						// Setting Checked here raises CheckedChanged again; since m_pType was not
						// changed, that call lands in the range branch and returns early.
						m_radSubnet.Checked=false;
						m_radRange.Checked=true;
					}
					
					m_txtIPAddress.Focus();
					return;
				}
				return;
			}

			if (m_radRange.Checked)
			{
				m_lblIPAddress.Text=LABEL_RANGE_IP1;
				m_lblSubnet.Text=LABEL_RANGE_IP2;

				if (m_pType!=wdbnet20.WDBIPPair.WDB_IP_PAIR_RANGE)
				{
					if (m_listAddress.Items.Count==0 )
					{
						m_pType=wdbnet20.WDBIPPair.WDB_IP_PAIR_RANGE;
						m_txtSubnet.Text="";
					}
					else
					{

						//Check if the IPs can be converted..
						bool noconvans=false;
						bool canceled=false;
						ulong range=0;
						// This first pass only tests convertibility and stops at the first entry
						// that fails.
						foreach(CWdbIP ip in m_listAddress.Items)
						{
							noconvans=!CIPConvert.Subnet2Range(CWdbIP.IP2UINT(ip.IP1), CWdbIP.IP2UINT(ip.IP2), ref range);
							if (noconvans)
							{
								break;
							}
						}

						if (noconvans)
						{
							canceled=!MsgBoxHlps.MsgBoxQuestionWarning("Conversion of non-contiguous subnets is not supported!"+Environment.NewLine+
								"IMF Tune is about the convert the list of IP/Subnets to IP Ranges. However this conversion cannot be applied to some of the entries currently configured."+Environment.NewLine+Environment.NewLine+
								"Would you like to proceed anyway? Select yes to go ahead with the conversion and lose any entries failing conversion. Select No to abort, entries that would fail conversion will be selected to facilitate review.");

							if (canceled)
							{
								// On No, the failing entries are selected so the user can review
								// them; the mode stays subnet.
								m_listAddress.ClearSelected();

								//Selected failed entries..
								for (int x=0, y=m_listAddress.Items.Count; x<y; x++)
								{
									CWdbIP ip=(CWdbIP)m_listAddress.Items[x];
									if (!CIPConvert.Subnet2Range(CWdbIP.IP2UINT(ip.IP1), CWdbIP.IP2UINT(ip.IP2), ref range))
									{
										m_listAddress.SelectedIndices.Add(x);
									}
								}
							}
						}
						else
						{
							canceled=!MsgBoxHlps.MsgBoxQuestionWarning("This will cause all listed IP/Subnets to be converted to IP Ranges. Would you like to proceed?");
						}
						
						if (!canceled)
						{
							m_pType=wdbnet20.WDBIPPair.WDB_IP_PAIR_RANGE;
							m_txtSubnet.Text="";


							//Re-create the IPs..
							ulong[] ips=new ulong[m_listAddress.Items.Count];
							for (int x=0; x<m_listAddress.Items.Count; x++)
							{
								ips[x]=((CWdbIP)m_listAddress.Items[x]).IPComposite;
							}
							m_listAddress.Items.Clear();
							
							foreach(ulong ip in ips)
							{
								ulong ipSr=0;
								// Entries that fail conversion are dropped without any message, as
								// the Yes answer above agreed to.
								if (CIPConvert.Subnet2Range((uint)(ip & 0xFFFFFFFF), (uint)(ip>>32), ref ipSr))
								{
									m_listAddress.Items.Add(new CWdbIP(ipSr, wdbnet20.WDBIPPair.WDB_IP_PAIR_RANGE));
								}
							}

						}
						else
						{
							m_lblIPAddress.Text=LABEL_SUBNET_IP1;
							m_lblSubnet.Text=LABEL_SUBNET_IP2;
							// Reverts the radio buttons; the reentrant call finds m_pType
							// unchanged and only resets the labels.
							m_radSubnet.Checked=true;
							m_radRange.Checked=false;
						}
					}
					
					m_txtIPAddress.Focus();
					return;
				}
				return;
			}
		}

		private void m_radRange_CheckedChanged(object sender, System.EventArgs e)
		{
			// Passes null because the shared handler uses neither argument.
			m_radSubnet_CheckedChanged(null, null);
		}

		public void LoadIPData(ulong[] ips, wdbnet20.WDBIPPair ptype)
		{
			if (ips==null)
			{
				return;
			}
			m_pType=ptype;
			// Inserting at 0 while walking backwards keeps the array's order and places it ahead
			// of any existing items. A null array leaves both the list and the mode unchanged.
			for(int x=ips.Length-1; x>=0; x--)
			{
				m_listAddress.Items.Insert(0, new CWdbIP(ips[x], ptype));
			}
		}

		public ulong[] IPListData
		{
			get
			{
				return m_ipList;
			}
		}

		public wdbnet20.WDBIPPair IPPairType
		{
			get
			{
				return m_pType;
			}
		}
	}
}
